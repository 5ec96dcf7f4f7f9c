using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Defines all properties of class <see cref="ShapeCollectionMetaData"/>.
/// </summary>
[UsedImplicitly]
public enum ShapeCollectionMetaDataProperties
{
    /// <summary>
    /// Gets the name.
    /// </summary>
    Name,

    /// <summary>
    /// Gets the file path.
    /// </summary>
    FilePath,

    /// <summary>
    /// Fabric type of the design.
    /// </summary>
    FabricType,

    /// <summary>
    /// Gets the description.
    /// </summary>
    Description,

    /// <summary>
    /// Description of all modifications
    /// </summary>
    ModificationHistory
}
