using System;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Eyelet type to be compared
/// </summary>
[Flags]
public enum CompareAttribut : ushort
{
    /// <summary>
    /// Flag values can be combined, so Equal together with Lower gives 3 and means lower or equal.
    /// </summary>
    Undefined = 0,
    Equal = 1,
    Lower = 2,
    Greater = 4
}
