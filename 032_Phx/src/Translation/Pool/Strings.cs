namespace Phx;

/// <summary>
/// The translation keys that the main windows name: as nameof(Strings.Key), and in the main
/// window service as Strings.ResourceManager.Key; each constant is the key of its own name.
/// </summary>
public static class Strings
{
    public const string MainWindow_PhxMessageBox_CaptionClosingYarnCarrierDefinition = "MainWindow_PhxMessageBox_CaptionClosingYarnCarrierDefinition";

    public const string MainWindow_PhxMessageBox_TextClosingYarnCarrierDefinition = "MainWindow_PhxMessageBox_TextClosingYarnCarrierDefinition";

    public const string Tables_ShapeStitchDensityTable_ToolwindowName = "Tables_ShapeStitchDensityTable_ToolwindowName";

    /// <summary>
    /// The keys that the main window service reads its messages and captions by.
    /// </summary>
    public static class ResourceManager
    {
        public const string CantLoadPE = "CantLoadPE";

        public const string Error = "Error";

        public const string FileIO_ErrorMsgBox_ = "FileIO_ErrorMsgBox_";

        public const string Loading_Version_Error = "Loading_Version_Error";

        public const string MainWindow_String_TextShapeLoadError = "MainWindow_String_TextShapeLoadError";

        public const string MainWindow_TaskDialog_PatternLoadFeatureError = "MainWindow_TaskDialog_PatternLoadFeatureError";

        public const string MainWindow_TaskDialog_PatternParameterTemplateLoadFailed = "MainWindow_TaskDialog_PatternParameterTemplateLoadFailed";

        public const string MainWindow_TaskDialog_PatternParameterTemplateLoadSuccessful = "MainWindow_TaskDialog_PatternParameterTemplateLoadSuccessful";

        public const string MainWindow_TaskDialog_TextPatternLoadError = "MainWindow_TaskDialog_TextPatternLoadError";

        public const string MsgBox_LoadFailedGKSVersion = "MsgBox_LoadFailedGKSVersion";

        public const string MsgBox_Title_Note = "MsgBox_Title_Note";
    }
}
