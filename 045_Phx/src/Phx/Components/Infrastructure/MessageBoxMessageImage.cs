/*
 * Three message box image kinds, implicitly numbered 0, 1 and 2.
 */
namespace Phx.Components.Infrastructure
{
    public enum MessageBoxMessageImage
    {
        Information,
        Warning,
        Error,
    }
}
