/*
 * Bit flags marking which notify icon data fields are valid; no member uses 0x20.
 */
using System;

namespace Hardcodet.Wpf.TaskbarNotification.Interop
{
    [Flags]
    public enum IconDataMembers
    {
        Message = 0x01,
        Icon = 0x02,
        Tip = 0x04,
        State = 0x08,
        Info = 0x10,
        Realtime = 0x40,
        UseLegacyToolTips = 0x80,
    }
}
