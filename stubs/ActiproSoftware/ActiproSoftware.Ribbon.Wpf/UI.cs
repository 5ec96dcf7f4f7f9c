// Stand-in for ActiproSoftware.Windows.Controls.Ribbon.UI: the ribbon's measurements and the screen
// tip settings the callers set at start-up.
namespace ActiproSoftware.Windows.Controls.Ribbon.UI
{
    public static class RibbonMeasurements
    {
        public static double TabMinHeight { get; set; } = 23;

        public static double BackstageTabWidth { get; set; } = 132;
    }

    public static class ScreenTipService
    {
        public static bool AllowScreenTipsOnContextMenus { get; set; }

        public static bool AllowScreenTipsOnInactiveWindows { get; set; }
    }
}
