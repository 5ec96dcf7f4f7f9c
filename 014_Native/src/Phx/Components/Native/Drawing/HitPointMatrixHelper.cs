using System;
using System.Runtime.InteropServices;

namespace Phx.Components.Native.Drawing;

internal class HitPointMatrixHelper
{
    public HitPointMatrixHelper()
    {
    }

    /// <summary>
    /// True only when the signed-in account name equals "devuser" exactly; the == comparison is
    /// ordinal and case-sensitive.
    /// </summary>
    public static bool IsInvolvedUser
    {
        // Marshalled as a one-byte boolean for native callers.
        [return: MarshalAs(UnmanagedType.U1)] get
        {
            var involvedUserName = "devuser";
            var userName = Environment.UserName;
            return userName == involvedUserName;
        }
    }
}
