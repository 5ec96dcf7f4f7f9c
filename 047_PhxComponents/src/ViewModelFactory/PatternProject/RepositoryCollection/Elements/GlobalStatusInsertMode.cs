using System;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

/// <summary>
/// Defines which kinds of data are inserted with a global status.
/// </summary>
[Flags]
public enum GlobalStatusInsertMode : byte
{
    /// <summary>
    /// Colors are inserted.
    /// </summary>
    Colors = 1,

    /// <summary>
    /// Control data is inserted.
    /// </summary>
    ControlData = 2,

    /// <summary>
    /// Needle actions are inserted.
    /// </summary>
    NeedleActions = 4,

    /// <summary>
    /// Shape symbols are inserted.
    /// </summary>
    ShapeSymbols = 8,

    /// <summary>
    /// Stitch length is inserted.
    /// </summary>
    StitchLength = 16,
}
