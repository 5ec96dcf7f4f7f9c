/*
 * Icon resource key plus tooltip text; both template selectors give it its own templates.
 */
namespace Phx.Components.UI.VmControls.Common.GlobalStatusTableControl
{
    public class GlobalStatusIconResourceKeyAndTooltip
    {
        public string IconResourceKey { get; set; }
        public string ToolTip { get; set; }
    }
}
