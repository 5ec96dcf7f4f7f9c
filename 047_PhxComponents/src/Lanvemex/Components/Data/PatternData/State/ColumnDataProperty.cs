using System;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Defines which additional data should be sent to a push client.
/// </summary>
[Flags]
public enum ColumnDataProperty
{
    /// <summary>
    /// Column number.
    /// </summary>
    ColumnNumber = 1,

    /// <summary>
    /// Gets whether the column is selected or not.
    /// </summary>
    IsColumnSelected = 2,

    /// <summary>
    /// Gets whether the column is needle bed change or not.
    /// </summary>
    IsNeedleBedCenter = 4,

    /// <summary>
    /// Identifier of the column. 
    /// </summary>
    ColumnId = 8
}
