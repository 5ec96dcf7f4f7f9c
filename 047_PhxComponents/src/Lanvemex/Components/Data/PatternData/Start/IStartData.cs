using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.Start;

/// <summary>
/// Interface to interact between instances of <see cref="StartData"/> and clients.
/// </summary>
[Guid("AAF386C5-43B4-4173-9D3F-4B99C39A304E")]
public interface IStartData : IDataContractRef, IPhxCloneable<IStartData>
{
    #region Events

    /// <summary>
    /// Occurs when one of the properties has been changed.
    /// </summary>
    event EventHandler<EventArgs<StartDataProperties>> Changed;

    /// <summary>
    /// Occurs when a <see cref="IMultiStepNarrowingItemRef"/> has been changed.
    /// </summary>
    event EventHandler<EventArgs<MultiStepNarrowingItemsChangeType, IMultiStepNarrowingItemRef>> MultiStepNarrowingItemsCollectionChanged;

    /// <summary>
    /// Occurs when a <see cref="IMultiStepWideningItemRef"/> has been changed.
    /// </summary>
    event EventHandler<EventArgs<MultiStepWideningItemsChangeType, IMultiStepWideningItemRef>> MultiStepWideningItemsCollectionChanged;

    #endregion

    #region Methods

    /// <summary>
    /// Copies the values of this instance to target object.
    /// </summary>
    /// <param name="target">The target object.</param>
    void CopyTo([NotNull] IStartData target);

    #endregion

    #region Properties

    /// <summary>
    /// The start element, which should be applied to start.
    /// </summary>
    UnionKeKeyOrId StartElementKeyOrId { get; set; }

    /// <summary>
    /// The step offset of calculated insert position from middle of start element.
    /// </summary>
    short MoveInsertPositionStartElementOffset { get; set; }

    /// <summary>
    /// Keys of row range mark, which should be used to calculate start row range.
    /// </summary>
    [CanBeNull]
    Key16[] StartRowRangeMarkKeys { get; set; }

    /// <summary>
    /// Default row range mark keys to be used when no start area was found.
    /// </summary>
    Key16[] DefaultRowRangeMarkKeysForDesign { get; }

    /// <summary>
    /// Specifies whether start repeat / end area shall be used in addition to main start area.
    /// </summary>
    bool UseStartRepeatAndEndArea { get; set; }

    /// <summary>
    /// The color of start area. The design height will be filled with this color.
    /// </summary>
    Key16 ColorKey { get; set; }

    /// <summary>
    /// Height of the design in rows.
    /// </summary>
    ushort DesignHeightInRows { get; set; }

    /// <summary>
    /// Determines whether doubling is enabled or not.
    /// </summary>
    bool UseDoubling { get; set; }

    /// <summary>
    /// Determines whether inverse doubling is enabled or not.
    /// </summary>
    bool UseInverseDoubling { get; set; }

    /// <summary>
    /// Gets or sets the element key or needle action id which is used to fill between doubling markers.
    /// </summary>
    UnionKeKeyOrId DoublingElementKeyOrId { get; set; }

    /// <summary>
    /// Gets or sets the element key or needle action id which is used to fill between inverse doubling markers.
    /// </summary>
    UnionKeKeyOrId InverseDoublingElementKeyOrId { get; set; }

    /// <summary>
    /// Doubling: Width in stitches from middle to left doubling anchor.
    /// </summary>
    ushort DoublingWidthLeft { get; set; }

    /// <summary>
    /// Doubling: Width in stitches from middle to right doubling anchor.
    /// </summary>
    ushort DoublingWidthRight { get; set; }

    /// <summary>
    /// Mode in which distance between middle of start and each anchor is determined.
    /// </summary>
    DistanceMode DoublingDistanceToMiddleMode { get; set; }

    /// <summary>
    /// The fixed distance between middle of start and each anchor.
    /// </summary>
    ushort DoublingDistanceToMiddleFixedValue { get; set; }

    /// <summary>
    /// Mode in which distance between anchors is determined.
    /// </summary>
    DistanceMode DoublingDistanceToEachOtherMode { get; set; }

    /// <summary>
    /// The fixed distance between anchors.
    /// </summary>
    ushort DoublingDistanceToEachOtherFixedValue { get; set; }

    /// <summary>
    /// How a DoublingNarrowing is displayed.
    /// </summary>
    ShapeNarrowingLook DoublingShapeNarrowingLook { get; set; }

    /// <summary>
    /// Determines how <see cref="MultiStepNarrowingItemData.StepWidth"/> of <see cref="MultiStepNarrowingItemData"/> is generated.
    /// </summary>
    ShapeOverlapWidthNarrowing DoublingShapeOverlapWidthNarrowing { get; set; }

    /// <summary>
    /// How step element should be moved automatically.
    /// </summary>
    StepAutoMoveMode DoublingStepAutoMoveMode { get; set; }

    /// <summary>
    /// Doubling: Width in stitches from middle to left doubling anchor.
    /// </summary>
    ushort InverseDoublingWidthLeft { get; set; }

    /// <summary>
    /// Doubling: Width in stitches from middle to right doubling anchor.
    /// </summary>
    ushort InverseDoublingWidthRight { get; set; }

    /// <summary>
    /// Collection of <see cref="IMultiStepNarrowingItemRef"/>.
    /// </summary>
    [NotNull]
    IReadOnlyList<IMultiStepNarrowingItemRef> MultiStepNarrowingItems { get; }

    /// <summary>
    /// Collection of <see cref="IMultiStepWideningItemRef"/>.
    /// </summary>
    [NotNull]
    IReadOnlyList<IMultiStepWideningItemRef> MultiStepWideningItems { get; }

    /// <summary>
    /// Creates a new <see cref="IMultiStepNarrowingItemData"/> and returns the result.
    /// </summary>
    [NotNull]
    IMultiStepNarrowingItemRef CreateMultiStepNarrowingItem();

    /// <summary>
    /// Creates a new <see cref="IMultiStepWideningItemData"/> and returns the result.
    /// </summary>
    [NotNull]
    IMultiStepWideningItemRef CreateMultiStepWideningItem();

    /// <summary>
    /// Adds a new narrowing item.
    /// </summary>
    void AddMultiStepNarrowingItem([NotNull] IMultiStepNarrowingItemRef item);

    /// <summary>
    /// Adds a widening item.
    /// </summary>
    void AddMultiStepWideningItem([NotNull] IMultiStepWideningItemRef item);

    /// <summary>
    /// Deletes a narrowing item.
    /// </summary>
    void DeleteMultiStepNarrowingItem([NotNull] IMultiStepNarrowingItemRef item);

    /// <summary>
    /// Deletes a widening item.
    /// </summary>
    void DeleteMultiStepWideningItem([NotNull] IMultiStepWideningItemRef item);

    #endregion
}
