using System;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Filter function type to be applied to the stitches
/// </summary>
[Flags]
public enum FdfAttribute
{
    /// <summary>
    /// Filter function type not defined
    /// </summary>
    Undefined = 0,

    /// <summary>
    /// Filter function type Swing
    /// </summary>
    Swing = 1
}
