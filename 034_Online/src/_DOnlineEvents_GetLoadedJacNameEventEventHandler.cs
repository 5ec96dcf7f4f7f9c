/*
 * Handler type with no parameters matching GetLoadedJacNameEvent, kept hidden from COM.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Online
{
    [ComVisible(false)]
    public delegate void _DOnlineEvents_GetLoadedJacNameEventEventHandler();
}
