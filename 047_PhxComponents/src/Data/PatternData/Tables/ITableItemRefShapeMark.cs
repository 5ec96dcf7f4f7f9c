namespace Phx.Components.Data.PatternData.Tables
{
    using System;

    using JetBrains.Annotations;

    using Phx.Components.Data.PatternData.Pattern;
    using Phx.Components.Data.PatternData.Shape;

    /// <summary>
    /// This interface provides a method to get and set the properties of a shape mark table item.
    /// </summary>
    public interface ITableItemRefShapeMark : ITableItemRefPositionInfoMarkBase
    {
        #region Events

        /// <summary>
        /// Occurs when properties changed.
        /// </summary>
        event EventHandler<EventArgs<TableItemRefShapeMarkProperties>> TableItemChanged;
        #endregion

        /// <summary>
        /// Creates a deep copy of the current shape mark table item plus its node items.
        /// </summary>
        /// <returns>The deep copy of the shape mark table item.</returns>
        [NotNull]
        ITableItemRefShapeMark PhxClone();

        /// <summary>
        /// Gets the parent shape mark table.
        /// </summary>
        [CanBeNull] ITableRefShapeMark Table { get; }

        /// <summary>
        /// Copies the attributes into an existing mark that must not be null. Unlike PhxClone, it
        /// creates no new item.
        /// </summary>
        void CopyAttributesTo([NotNull] ITableItemRefShapeMark targetItem);

        /// <summary>
        /// Kind of shape mark. It sets the meaning of the placement and content properties below.
        /// </summary>
        ShapeMarkKind ShapeMarkKind { get; set; }
        /// <summary>
        /// Never null. Use an empty string for an unnamed mark.
        /// </summary>
        [NotNull]
        string Name { get; set; }
        /// <summary>
        /// Place on the owning shape line where the mark is anchored. The offsets below are
        /// measured from this point.
        /// </summary>
        ShapeMarkLinePos PositionAtShapeLine { get; set; }
        /// <summary>
        /// Chooses which content applies: KnittingElement or PatternElement.
        /// </summary>
        MarkContentKind MarkContentKind { get; set; }
        /// <summary>
        /// Knitting element, held as a key or an id.
        /// </summary>
        UnionKeKeyOrId KnittingElement { get; set; }
        /// <summary>
        /// How the mark behaves when the shape is mirrored.
        /// </summary>
        MirrorKind MirrorKind { get; set; }
        /// <summary>
        /// Pattern element, held as a key or an id.
        /// </summary>
        UnionKeyOrId PatternElement { get; set; }
        /// <summary>
        /// Side of the shape the mark is aligned to.
        /// </summary>
        ShapeSideAnchor Alignment { get; set; }
        /// <summary>
        /// Offset from PositionAtShapeLine in length units. OffsetInStitchesAtShapeLine holds the
        /// same offset counted in stitches.
        /// </summary>
        Position<double> OffsetInUnitAtShapeLine { get; set; }
        /// <summary>
        /// Offset in whole stitches, for example X=3, Y=0 means three stitches along X with no
        /// course shift.
        /// </summary>
        Position<int> OffsetInStitchesAtShapeLine { get; set; }
        /// <summary>
        /// Drawing order among overlapping marks.
        /// </summary>
        int ZIndex { get; set; }
    }
}
