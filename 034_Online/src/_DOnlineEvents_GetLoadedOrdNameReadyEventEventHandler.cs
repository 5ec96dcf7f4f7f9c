/*
 * Handler type matching GetLoadedOrdNameReadyEvent, whose one name is marshalled as a BSTR.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Online
{
    [ComVisible(false)]
    public delegate void _DOnlineEvents_GetLoadedOrdNameReadyEventEventHandler([MarshalAs(UnmanagedType.BStr)] string STR_Name);
}
