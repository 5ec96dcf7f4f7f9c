/*
 * Handler type taking the connection state event's three parameters in the same order;
 * ComVisible(false) keeps it hidden from COM.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Online
{
    [ComVisible(false)]
    public delegate void _DOnlineEvents_ConnectionStateEventHandler(ConnectionStates eState, int lParam1, [MarshalAs(UnmanagedType.BStr)] string STR_Param2);
}
