// Stand-in for ActiproSoftware.Windows.Controls: the side enum, the progress state enum and the
// advanced tab item (a WPF tab item).
using System.Windows.Controls;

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
