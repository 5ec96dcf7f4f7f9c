namespace Phx.Components.UI.Dialogs.Pattern.SinglePatternSelection.Properties;

/// <summary>
/// The translation keys the workflow worker takes by nameof from a resource class no file declares;
/// each constant is its own key, as the other key holders.
/// </summary>
internal static class Resources
{
    public const string MainWindow_StartTechnicProcessingWithAsyncYcView_MessageBox_Caption = nameof(MainWindow_StartTechnicProcessingWithAsyncYcView_MessageBox_Caption);
    public const string MainWindow_StartTechnicProcessingWithAsyncYcView_MessageBox_Content = nameof(MainWindow_StartTechnicProcessingWithAsyncYcView_MessageBox_Content);
    public const string MainWindow_StartTechnicProcessingWithModifiedTechnicState_MessageBox_Caption = nameof(MainWindow_StartTechnicProcessingWithModifiedTechnicState_MessageBox_Caption);
    public const string MainWindow_StartTechnicProcessingWithModifiedTechnicState_MessageBox_Content = nameof(MainWindow_StartTechnicProcessingWithModifiedTechnicState_MessageBox_Content);
    public const string MainWindow_StartTechnicProcessingWithYcViewOpen_MessageBox_Caption = nameof(MainWindow_StartTechnicProcessingWithYcViewOpen_MessageBox_Caption);
    public const string MainWindow_StartTechnicProcessingWithYcViewOpen_MessageBox_Content = nameof(MainWindow_StartTechnicProcessingWithYcViewOpen_MessageBox_Content);
}
