/*
 * Holds an indicator's text, resource key, colour and tooltip; the details template selector
 * matches it by type.
 */
using System.Windows.Media;

namespace Phx.Components.UI.VmControls.Common.GlobalStatusTableControl
{
    public class GlobalStatusIndicatorAndTooltip
    {
        public string IndicatorText { get; set; }
        public string IndicatorResourceKey { get; set; }
        public Color IndicatorColor { get; set; }
        public string ToolTip { get; set; }
    }
}
