namespace Phx;

using System;

/// <summary>Native export.</summary>
[Flags]
public enum NetNeedle
{
    /// <summary>No specific net needle. Can be applied to digit or jacquard.</summary>
    NoNetNeedle = 0x7fff,

    /// <summary>Net needle.</summary>
    NetNeedle = 0x8000,
}
