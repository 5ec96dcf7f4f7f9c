/*
 * Shell notify icon commands: add, modify, delete, set focus and set version.
 */
namespace Hardcodet.Wpf.TaskbarNotification.Interop
{
    public enum NotifyCommand
    {
        Add = 0x00,
        Modify = 0x01,
        Delete = 0x02,
        SetFocus = 0x03,
        SetVersion = 0x04,
    }
}
