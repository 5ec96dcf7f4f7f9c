namespace Phx.Components.UI.MainWindow.Resources;

// The translation keys that the main window's view models take by nameof from key holders no file
// declares (Resources.Resource, Resources.PhxTexts, Translations.UI); each constant is its own key,
// as the other key holders.

/// <summary>Translation keys of the colour arrangement view's messages.</summary>
internal static class Resource
{
    public const string MainWindow_OpenCa_NoMatchingColorSegmentForJacquard = nameof(MainWindow_OpenCa_NoMatchingColorSegmentForJacquard);
    public const string MainWindow_OpenCa_NoMatchingColorSegmentForColor = nameof(MainWindow_OpenCa_NoMatchingColorSegmentForColor);
}

/// <summary>Translation keys of the main window's tool and document window titles.</summary>
internal static class PhxTexts
{
    public const string ShapeMeasureView = nameof(ShapeMeasureView);
    public const string Pattern_Tables_ShapeStitchDensityTable_ToolwindowName = nameof(Pattern_Tables_ShapeStitchDensityTable_ToolwindowName);
}

/// <summary>Translation keys of the Kw pattern ribbon's import commands.</summary>
internal static class Translations
{
    internal static class UI
    {
        public const string ImportKwPatternCommand = nameof(ImportKwPatternCommand);
        public const string ApplicationMenu_ImportShape_Label = nameof(ApplicationMenu_ImportShape_Label);
        public const string ApplicationMenu_ImportShape_Title = nameof(ApplicationMenu_ImportShape_Title);
        public const string ApplicationMenu_ImportShape_ToolTip = nameof(ApplicationMenu_ImportShape_ToolTip);
    }
}
