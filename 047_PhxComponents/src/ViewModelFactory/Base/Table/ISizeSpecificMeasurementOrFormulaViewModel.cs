namespace Phx.Components.ViewModelFactory.Base.Table;

using System;

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;

/// <summary>
/// The measurement ViewModel interface.
/// </summary>
public interface ISizeSpecificMeasurementOrFormulaViewModel : IRepositoryBindingBase
{
  /// <summary>
  /// Occurs when an item has changed.
  /// </summary>
  event EventHandler<EventArgs<SizeSpecificMeasurementOrFormulaDataProperties>>? ItemChanged;

  /// <summary>
  /// Gets the chilled temperature fabric length in centimeter.
  /// </summary>
  /// <value>The fabric length in centimeter.</value>
  double LengthInCm { get; set; }

  /// <summary>
  /// Gets the chilled temperature fabric length in inch.
  /// </summary>
  /// <value>The fabric length in inch.</value>
  double LengthInInch { get; }

  /// <summary>
  /// Gets the shape size id.
  /// </summary>
  /// <value>The shape size id.</value>
  Guid ShapeSizeId { get; set; }

  /// <summary>
  /// Gets the shape size data ViewModel.
  /// </summary>
  /// <value>The shape size data ViewModel.</value>
  IShapeSizeDataViewModel ShapeSizeDataViewModel { get; }

  /// <summary>
  /// Gets the size specific measurement of formula data.
  /// </summary>
  /// <value>The size specific measurement of formula data.</value>
  ISizeSpecificMeasurementOrFormulaData SizeSpecificMeasurementOrFormulaData { get; }

  /// <summary>
  /// Gets the measurement or formula as table item.
  /// </summary>
  /// <value>The Measurement or formula ViewModel table item.</value>
  ITableItemRefMeasurementOrFormulaBaseViewModel TableItemRefMeasurementOrFormulaBaseViewModel { get; }
}
