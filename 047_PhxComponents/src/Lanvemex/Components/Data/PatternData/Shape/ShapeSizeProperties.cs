using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Defines all properties of class <see cref="ISizeData"/>.
/// </summary>
[UsedImplicitly]
public enum ShapeSizeProperties
{
    /// <summary>
    /// Gets the name.
    /// </summary>
    Name,

    /// <summary>
    /// Gets the information, if the shape size is the base shape size.
    /// </summary>
    IsBase,

    /// <summary>
    /// Gets the description.
    /// </summary>
    Description,

    /// <summary>
    /// Gets / Sets the id of the shape size object.
    /// </summary>
    Id,

    /// <summary>
    /// Gets collection of <see cref="IShapeSizesWithPrintLayoutData"/>.
    /// </summary>
    PrintLayouts,

    /// <summary>
    /// Gets / sets the fixed sort index of the shape size.
    /// </summary>
    SortIndex
}
