/*
 * Holds global switches that HighlightControl reads whenever a state property changes. All are on
 * by default except HighlightVisible.
 */
namespace Phx.Components.UI.BasicControls.Controls;

public static class FocusHighlightSettings
{
    static FocusHighlightSettings()
    {
        HighlightFocus = true;
        HighlightVisible = false;
        HighlightOpen = true;
        HighlightMouseOver = true;
    }

    public static bool HighlightFocus { get; set; }

    public static bool HighlightVisible { get; set; }

    public static bool HighlightOpen { get; set; }

    public static bool HighlightMouseOver { get; set; }
}
