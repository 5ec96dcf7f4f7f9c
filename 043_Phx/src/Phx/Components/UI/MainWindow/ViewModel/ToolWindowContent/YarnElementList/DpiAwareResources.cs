namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.YarnElementList;

/// <summary>
/// Icon resource keys that the yarn element list names (declared nowhere; the list takes a key by
/// nameof, so each constant is its own key, as the other key holders).
/// </summary>
internal static class DpiAwareResources
{
    public const string Yarn16 = nameof(Yarn16);
}
