/*
 * Notify icon state: Visible is zero, and Hidden sets the hidden bit.
 */
namespace Hardcodet.Wpf.TaskbarNotification.Interop
{
    public enum IconState
    {
        Visible = 0x00,
        Hidden = 0x01,
    }
}
