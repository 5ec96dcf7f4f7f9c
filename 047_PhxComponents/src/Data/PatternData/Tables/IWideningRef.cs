using System;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the WideningPoint table.
/// </summary>
public interface IWideningRef : IDataContractRef
{
    /// <summary>
    /// Changed event handler.
    /// </summary>
    event EventHandler<EventArgs<WideningRefProperties>> Changed;

    /// <summary>
    /// Gets the associated ShapeLine item.
    /// </summary>
    [NotNull]
    ITableItemRefShapeLine TableItemShapeLine { get; }

    /// <summary>
    /// Copies the properties of this instance to another.
    /// </summary>
    /// <param name="target">The target object.</param>
    void CopyTo([NotNull] IWideningRef target);

    /// <summary>
    /// Gets or sets the ShapeOverlapWidthWidening.
    /// </summary>
    ShapeOverlapWidthWidening? ShapeOverlapWidthWidening { get; set; }

    /// <summary>
    /// Gets or sets the width.
    /// </summary>
    ushort? Width { get; set; }

    /// <summary>
    /// Gets or sets the Increase.
    /// </summary>
    int? Increase { get; set; }

    /// <summary>
    /// Gets or sets the FillingUnionKeyOrId.
    /// </summary>
    UnionKeKeyOrId? FillingUnionKeyOrId { get; set; }
}
