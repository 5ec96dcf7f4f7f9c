namespace Phx.Components.ViewModelFactory.Base;

using System.Collections.Generic;

using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageControlDataKind;

/// <summary>
/// Repository of item view models for one control data kind. CreateNewItem wraps a given control
/// data entry in a new TItem, while CreateNewEditableItems builds the whole editable set. The
/// raster image kind and its item view model describe how this kind is shown in the raster image.
/// </summary>
public interface IControlDataRepository<TItem, TControlData> : IRepositoryBase where TItem : IRepositoryItem
                                                               where TControlData : IControlDataBaseRw
{
  /// <summary>
  /// Gets the control data kind.
  /// </summary>
  /// <value>The control data kind.</value>
  ControlDataKind ControlDataKind { get; }

  /// <summary>
  /// Gets the Kind of the raster image control data.
  /// </summary>
  /// <value>The Kind of the raster image control data.</value>
  RasterImageControlDataKind RasterImageControlDataKind { get; }

  /// <summary>
  /// Gets the raster image control data kind item view model.
  /// </summary>
  /// <value>The raster image control data kind item view model.</value>
  IRasterImageControlDataKindItemViewModel RasterImageControlDataKindItemViewModel { get; }

  /// <summary>
  /// Creates the a new item with the specified control data.
  /// </summary>
  /// <param name="cdItem">The control data item.</param>
  /// <returns>Returns a new item.</returns>
  TItem CreateNewItem(TControlData cdItem);

  /// <summary>
  /// Creates all items view models.
  /// </summary>
  /// <returns>Returns all view models.</returns>
  IEnumerable<TItem> CreateNewEditableItems();
}
