/*
 * Which mouse clicks open a popup; All accepts every listed click.
 */
namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum PopupActivationMode
    {
        LeftClick = 0,
        RightClick = 1,
        DoubleClick = 2,
        LeftOrRightClick = 3,
        LeftOrDoubleClick = 4,
        MiddleClick = 5,
        All = 6,
    }
}
