/*
 * Notify icon versions by their numeric value, for use with the SetVersion command.
 */
namespace Hardcodet.Wpf.TaskbarNotification.Interop
{
    public enum NotifyIconVersion
    {
        Win95 = 0x0,
        Win2000 = 0x3,
        Vista = 0x4,
    }
}
