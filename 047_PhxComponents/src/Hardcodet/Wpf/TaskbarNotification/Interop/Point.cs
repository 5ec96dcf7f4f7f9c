/*
 * Native point layout: two int fields, X then Y, in that order.
 */
namespace Hardcodet.Wpf.TaskbarNotification.Interop
{
    public struct Point
    {
        public int X;
        public int Y;
    }
}
