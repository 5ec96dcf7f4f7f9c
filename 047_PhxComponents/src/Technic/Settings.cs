/*
 * Declares an internal static class with an empty static constructor and no members.
 */
using Phx.Extensions;

namespace Phx.Components.Technic
{
    internal static class Settings
    {
        static Settings()
        {
        }
    }
}
