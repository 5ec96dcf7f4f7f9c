// Stand-in for ActiproSoftware.Windows.Controls: the side enum, the progress state enum and the
// advanced tab item (a WPF tab item).
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/shared", "ActiproSoftware.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/controls", "ActiproSoftware.Windows.Controls")]

namespace ActiproSoftware.Windows.Controls
{
    public enum Side
    {
        Left,
        Top,
        Right,
        Bottom,
    }

    public enum OperationState
    {
        Normal,
        Paused,
        Error,
    }

    public class AdvancedTabItem : TabItem
    {
    }
}
