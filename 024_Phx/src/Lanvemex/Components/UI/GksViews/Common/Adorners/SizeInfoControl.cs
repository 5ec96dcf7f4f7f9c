/*
 * Templated control with no logic of its own. The static constructor makes it look up its default
 * style by its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.GksViews.Common.Adorners
{
    public class SizeInfoControl : Control
    {
        static SizeInfoControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(SizeInfoControl),
                new FrameworkPropertyMetadata(typeof(SizeInfoControl)));
        }
    }
}
