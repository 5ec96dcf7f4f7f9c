/*
 * Handler type matching ErrorEvent's single ErrorCodes parameter, kept hidden from COM.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Online
{
    [ComVisible(false)]
    public delegate void _DOnlineEvents_ErrorEventEventHandler(ErrorCodes eErrorCode);
}
