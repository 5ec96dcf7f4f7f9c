/*
 * Mouse events on the tray icon or its balloon tool tip; values follow declaration order from
 * zero.
 */
namespace Hardcodet.Wpf.TaskbarNotification.Interop
{
    public enum MouseEvent
    {
        MouseMove,
        IconRightMouseDown,
        IconLeftMouseDown,
        IconRightMouseUp,
        IconLeftMouseUp,
        IconMiddleMouseDown,
        IconMiddleMouseUp,
        IconDoubleClick,
        BalloonToolTipClicked,
    }
}
