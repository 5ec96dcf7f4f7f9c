namespace Phx.Components.ViewModelFactory.Base.Table;

using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;

/// <summary>
/// The ViewModel interface definition for the knitting <see cref="IKnittingRangePlacementData"/>.
/// </summary>
public interface IKnittingRangePlacementDataViewModel : IRepositoryItem
{
  /// <summary>
  /// Occurs when an item has changed.
  /// </summary>
  event EventHandler<EventArgs<KnittingRangePlacementDataProperties>>? ItemChanged;

  /// <summary>
  /// Gets or sets the calculated offset to the bottom reference in centimeters.
  /// </summary>
  /// <value>The calculated offset in cm.</value>
  /// <remarks>This property is also used by the UI. Changes with set are only affecting UI settings.</remarks>
  double CalculatedOffsetInCm { get; set; }

  /// <summary>
  /// Gets or sets the knitting height defined by type and measurement.
  /// </summary>
  /// <value>The height of the knitting.</value>
  KnittingHeight KnittingHeight { get; set; }

  /// <summary>
  /// Gets or sets the id.
  /// </summary>
  /// <value>The identifier.</value>
  Guid Id { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether is inside.
  /// </summary>
  /// <value><c>true</c> if is inside; otherwise, <c>false</c>.</value>
  bool IsInside { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether the oversized elements are hooked to all shapes at the same tour.
  /// </summary>
  /// <value><c>true</c> if rounded; otherwise, <c>false</c>.</value>
  bool IsRoundedOnTours { get; set; }

  /// <summary>
  /// Gets or sets the knitting range table item key.
  /// </summary>
  /// <value>The knitting range table item key.</value>
  Key16 KnittingRangeTableItemKey { get; set; }

  /// <summary>
  /// Gets the knitting range ViewModel.
  /// </summary>
  /// <value>The Knitting Range ViewModel.</value>
  ITableItemKnittingRangeViewModel KnittingRangeViewModel { get; }

  /// <summary>
  /// Gets or sets the offset to the counting shape end.
  /// </summary>
  /// <value>The wide cm to the top.</value>
  int OffsetStitchesToReferencePoint { get; set; }

  /// <summary>
  /// Gets or sets the offset to the bottom reference in centimeters.
  /// </summary>
  /// <value>The offset in cm.</value>
  double OffsetToReferencePoint { get; set; }

  /// <summary>
  /// Gets or sets the shape mark key.
  /// </summary>
  /// <value>The shape mark key.</value>
  Key16 ShapeMarkKey { get; set; }

  /// <summary>
  /// Gets the shape mark ViewModel.
  /// </summary>
  /// <value>The shape mark ViewModel.</value>
  ITableItemShapeMarkViewModel ShapeMarkViewModel { get; }

  /// <summary>
  /// Gets the sub knitting range type height asynchronous. This first height (index 0) is used for the sub knitting
  /// range on bottom, the second height (index 1) is used for the sub knitting range on the top.
  /// </summary>
  /// <value>The sub knitting range type height asynchronous.</value>
  /// <remarks>Sub ranges may take some time. Instead of calculating the heights directly, the already calculated heights
  /// of known ranges are taken.</remarks>
  IEnumerable<KnittingHeight> SubKnittingRangeTypeHeightsNew { get; }

  /// <summary>
  /// Gets or sets the z order.
  /// </summary>
  /// <value>The z order.</value>
  int ZIndex { get; set; }

  /// <summary>
  /// Gets the knitting range placement data.
  /// </summary>
  /// <value>The knitting range placement data.</value>
  IKnittingRangePlacementData KnittingRangePlacementData { get;}

  /// <summary>
  /// Gets the table item ViewModel.
  /// </summary>
  /// <value>The table item ref position information base view model.</value>
  ITableItemRefPositionInfoBaseViewModel TableItemPositionInfoBaseViewModel { get; }

  /// <summary>
  /// Gets the knitting range placement raster data View Model.
  /// </summary>
  /// <value>The knitting range placement ViewModel.</value>
  IKnittingRangePlacementRasterDataViewModel KnittingRangePlacementRasterDataViewModel { get; }

  /// <summary>
  /// Gets or sets a value indicating whether this instance is height negative error.
  /// </summary>
  /// <value><c>true</c> if this instance is height negative error; otherwise, <c>false</c>.</value>
  bool IsHeightNegativeError { get; set; }

  /// <summary>
  /// Adds the sub knitting range type height.
  /// </summary>
  /// <param name="knittingHeight">Height of the knitting.</param>
  /// <returns><c>true</c> if this height was not used before.</returns>
  bool AddSubKnittingRangeTypeHeight(KnittingHeight knittingHeight);

  /// <summary>
  /// Removes the sub knitting range type height.
  /// </summary>
  /// <param name="knittingHeight">Height of the knitting.</param>
  /// <returns><c>true</c> if this instance was removed.</returns>
  bool RemoveSubKnittingRangeTypeHeight(KnittingHeight knittingHeight);
}
