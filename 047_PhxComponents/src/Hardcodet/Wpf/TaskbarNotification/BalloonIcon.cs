/*
 * Balloon icon choice; the Info, Warning and Error values match those of BalloonFlags.
 */
namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon
    {
        None = 0,
        Info = 1,
        Warning = 2,
        Error = 3,
    }
}
