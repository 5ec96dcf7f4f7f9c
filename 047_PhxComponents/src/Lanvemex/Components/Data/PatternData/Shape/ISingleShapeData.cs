using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Interface for <see cref="SingleShapeData"/>.
/// </summary>
public interface ISingleShapeData : IDataContractRef, IPhxCloneable<ISingleShapeData>
{
    #region Events

    /// <summary>
    /// Occurs when one of the properties has been changed.
    /// </summary>
    event EventHandler<EventArgs<SingleShapeProperties>> Changed;

    /// <summary>
    /// Occurs when <see cref="IShapeElementData"/> have been added or removed from any collection, e.g.: <see cref="AdditionalShapeElements"/>.
    /// </summary>
    event EventHandler<EventArgs<SingleShapeShapeElementsChangeType, IShapeElementData>> ShapeElementsCollectionChanged;

    /// <summary>
    /// Occurs when one <see cref="IRangeAttributeItem"/> has been added or removed from <see cref="RangeAttributeItems"/>.
    /// </summary>
    event EventHandler<EventArgs<RangeAttributeItemsChangeType, IRangeAttributeItem>> RangeAttributeItemsCollectionChanged;

    #endregion

    #region References

    /// <summary>
    /// Gets the patternProject-Data.
    /// </summary>
    [NotNull]
    IPatternProjectData PatternProject { get; }

    /// <summary>
    /// Gets the shape collection.
    /// </summary>
    [NotNull]
    IShapeCollection ShapeCollection { get; }

    /// <summary>
    /// Gets the reference to the shape line table within the pattern state object.
    /// </summary>
    [NotNull]
    ITableRefShapeLine TableShapeLine { get; }

    /// <summary>
    /// Gets the reference to the shape marks table within the pattern state object.
    /// </summary>
    [NotNull]
    ITableRefShapeMark TableShapeMark { get; }

    /// <summary>
    /// Creates a new <see cref="IRangeAttributeItem"/>and returns the result.
    /// </summary>
    [NotNull]
    IRangeAttributeItem CreateRangeAttributeItem();

    /// <summary>
    /// Collection with all existing range attribute items.
    /// </summary>
    [NotNull]
    IReadOnlyList<IRangeAttributeItem> RangeAttributeItems { get; }

    /// <summary>
    /// Adds a new range attribute item via referemce.
    /// </summary>
    void AddRangeAttributeItem([NotNull] IRangeAttributeItem item);

    /// <summary>
    /// Removes a new range attribute item via referemce.
    /// </summary>
    void RemoveRangeAttributeItem([NotNull] IRangeAttributeItem item);

    /// <summary>
    /// Removes all range attributes.
    /// </summary>
    void RemoveAllRangeAttributes();

    /// <summary>
    /// Updates all 'IsUsed' flags.
    /// </summary>
    void UpdateUsedInformation();

    /// <summary>
    /// Disables all 'IsUsed' flags.
    /// </summary>
    void DisableUsedFlags();

    #endregion

    #region Properties

    /// <summary>
    /// Gets the unique identifier of the data.
    /// </summary>
    Guid Id { get; }

    /// <summary>
    /// Changes the unique identifier if you need that (in case of duplicating).
    /// </summary>
    /// <param name="newGuid">The new GUI. If not set, a new Guid will be generated.</param>
    void ChangeIdentity(Guid? newGuid = null);

    /// <summary>
    /// Gets or sets the <see cref="Key16"/>.
    /// </summary>
    Key16 Key { get; set; }

    /// <summary>
    /// Gets the reference of single shape fabric piece.
    /// </summary>
    Key16 FabricPieceKey { get; set; }

    /// <summary>
    /// Gets the reference of table item fabric piece.
    /// </summary>
    ITableItemRefFabricPiece TableItemFabricPiece { [CanBeNull] get; [NotNull] set; }

    /// <summary>
    /// Gets the meta data object.
    /// </summary>
    [NotNull]
    ISingleShapeMetaData MetaData { get; }

    /// <summary>
    /// Gets the width of the shape.
    /// </summary>
    int Width { get; }

    /// <summary>
    /// Gets the height of the shape.
    /// </summary>
    int Height { get; }

    /// <summary>
    /// Gets or sets a sort index for the shape.
    /// </summary>
    int SortIndex { get; set; }

    /// <summary>
    /// Sets a new width and height. Chosen shape elements are moved accordingly.
    /// </summary>
    /// <param name="newWidth">The new width.</param>
    /// <param name="newHeight">The new height.</param>
    void SetDimension(int newWidth, int newHeight);

    /// <summary>
    /// Creates a new base shape element and returns it.
    /// </summary>
    [NotNull]
    IShapeElementData CreateBaseShapeElement();

    /// <summary>
    /// Gets or sets the base shape element.
    /// </summary>
    [CanBeNull]
    IShapeElementData BaseShapeElement { get; set; }

    /// <summary>
    /// Creates a new additional shape element and returns it.
    /// </summary>
    [NotNull]
    IShapeElementData CreateAdditionalShapeElement(ShapeElementType shapeElementType);

    /// <summary>
    /// Adds a new additional shape element.
    /// </summary>
    void AddAdditionalShapeElement([NotNull] IShapeElementData element);

    /// <summary>
    /// gibt an, ob diese Form einen bestimmten Musterelement-Baustein oder einen bestimmten Standard-Baustein (Auto-Modus) verwendet
    /// </summary>
    bool IsUsing([NotNull] IPatternElementData patternElement);

    /// <summary>
    /// Pastes a single shape as a duplicate which keeps the original tube pattern size
    /// </summary>
    void PasteForDuplicate((IShapeElementData item, ITableItemRefShapeLine[] Lines) shapeElementTuple);

    /// <summary>
    /// Gets all additional shape elements.
    /// </summary>
    [NotNull]
    IReadOnlyList<IShapeElementData> AdditionalShapeElements { get; }

    /// <summary>
    /// Gets all shape elements (including 'base' and 'additional').
    /// </summary>
    [NotNull]
    IEnumerable<IShapeElementData> AllShapeElements { get; }

    /// <summary>
    /// Removes an additional shape element by element data reference.
    /// </summary>
    /// <param name="shapeElement">The shape element.</param>
    void RemoveAdditionalShapeElement([NotNull] IShapeElementData shapeElement);

    /// <summary>
    /// Removes an additional shape element by <see cref="Key16"/>.
    /// </summary>
    /// <param name="elementKey">The shape element.</param>
    void RemoveAdditionalShapeElement(Key16 elementKey);

    /// <summary>
    /// Returns the rounded calculated stitch value of the X point (horizontal).
    /// </summary>
    int XValueToStitches(double value);

    /// <summary>
    /// Returns the rounded calculated stitch value of the Y point (vertical).
    /// </summary>
    int YValueToStitches(double value);

    /// <summary>
    /// Gets/sets the type of shape input.
    /// </summary>
    ShapeInputType ShapeInputType { get; set; }

    /// <summary>
    /// gibt an, wie der erste Schritt nach dem StartSteppen zu raster (hart oder versetzt) ist bzw. ob es wie dies steht entschieden wird (automatisch)
    /// </summary>
    FirstWideningAfterStartSteppingLogic FirstWideningAfterStartSteppingLogic { get; set; }

    /// <summary>
    /// Gets the stitch density for the horizontal direction.
    /// </summary>
    double StitchDensityX { get; set; }

    /// <summary>
    /// Gets the stitch density for the vertical direction.
    /// </summary>
    double StitchDensityY { get; set; }

    /// <summary>
    /// Gets the target stitch density.
    /// </summary>
    double StitchDensityTo { get; set; }

    /// <summary>
    /// Gets the calculated stitch density in inch.
    /// </summary>
    double CalculatedStitchDensityToInch { get; set; }

    /// <summary>
    /// breite einer einzelnen uneben genadelten Masche
    /// </summary>
    short UnevenNumberedWidth { get; set; }

    /// <summary>
    /// Gets the reference to the filled knitting element or the needle action (if filled with a needle action).
    /// </summary>
    UnionKeKeyOrId FillKnittingElementOrNeedleAction { get; set; }

    /// <summary>
    /// gibt die referenz fillPatternElement oder NoPatternElementId zurück
    /// </summary>
    UnionKeyOrId FillPatternElement { get; set; }

    /// <summary>
    /// Gets data of single shape start.
    /// </summary>
    [NotNull]
    ISingleShapeStartData Start { get; }

    /// <summary>
    /// Gets the reference to the fill color.
    /// </summary>
    Key16 FillColorKey { get; set; }

    /// <summary>
    /// Gets the reference to the fill color from color table.
    /// </summary>
    [CanBeNull]
    ITableItemRefColor FillColorTableItem { get; set; }

    /// <summary>
    /// Renders a preview bitmap of this shape at the requested pixel size. The result is a WPF
    /// BitmapSource, so it carries WPF threading rules; a caller that stores it as bytes would keep
    /// them in the metadata's ThumbnailData, which may be null.
    /// </summary>
    System.Windows.Media.Imaging.BitmapSource CreateThumbnail(Dimension<int> thumbnailDimension);

    #endregion
}
