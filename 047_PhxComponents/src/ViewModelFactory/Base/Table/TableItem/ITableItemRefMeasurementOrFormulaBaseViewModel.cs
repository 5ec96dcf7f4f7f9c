using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.ViewModelFactory.Base.Table.TableItem;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Table item for a measurement or a formula, holding one size specific entry per shape size;
/// CurrentSizeSpecificMeasurementOrFormula is the entry for the selected size. Index must be unique
/// within its reference table. Index 0 is kept for the additional value, and every other
/// measurement or formula needs an index above 0. DisplayIndex puts cp before a positive index, for
/// example index 3 shows as cp3. DescriptionWithoutTranslation gives the stored text, whereas
/// Description may be translated for display. Adding, removing and clearing size specific data
/// changes SizeSpecificMeasurementOrFormulaCollection. RemoveSizeSpecificMeasurementOrFormulaData
/// reports whether the entry was found. CreateSizeSpecificMeasurementOrFormulaData only creates the
/// data, which still has to be added.
/// </summary>
public interface ITableItemRefMeasurementOrFormulaBaseViewModel : ITableItemRefBaseViewModel
{
  /// <summary>
  /// Gets the current size specific measurement or formula.
  /// </summary>
  /// <value>The current size specific measurement or formula.</value>
  ISizeSpecificMeasurementOrFormulaViewModel CurrentSizeSpecificMeasurementOrFormula { get; }

  /// <summary>
  /// Gets or sets the description.
  /// </summary>
  /// <value>The description.</value>
  string Description { [NotNull] get; set; }

  /// <summary>
  /// Gets the description without translation.
  /// </summary>
  /// <value>The description without translation.</value>
  string DescriptionWithoutTranslation { get; }

  /// <summary>
  /// Gets the index as text.
  /// </summary>
  /// <value>The index as text (with cp before a positive index number).</value>
  string DisplayIndex { get; }

  /// <summary>
  /// Gets or sets the index.
  /// </summary>
  /// <value>The index.</value>
  /// <remarks>The index must be unique under each table item reference table in the project data. The index number 0
  /// is used for an additional value. The index value must be greater than 0 for any other measurement or formula item.</remarks>
  int Index { get; set; }

  /// <summary>
  /// Gets a value indicating whether this instance is formula.
  /// </summary>
  /// <value><c>true</c> if this instance is formula; otherwise, <c>false</c>.</value>
  bool IsFormula { get; }

  /// <summary>
  /// Gets a value indicating whether this instance is measurement.
  /// </summary>
  /// <value><c>true</c> if this instance is measurement; otherwise, <c>false</c>.</value>
  bool IsMeasurement { get; }

  /// <summary>
  /// Gets or sets the color of the item.
  /// </summary>
  /// <value>The color of the item.</value>
  [NotNull]
  DataColor ItemColor { get; set; }

  /// <summary>
  /// Gets the shape collection ViewModel.
  /// </summary>
  /// <value>The shape collection ViewModel.</value>
  IShapeCollectionViewModel ShapeCollectionViewModel { get; }

  /// <summary>
  /// Gets or sets the shape type control id.
  /// </summary>
  /// <value>The shape type control id.</value>
  Guid ShapeTypeControlId { get; set; }

  /// <summary>
  /// Gets the measurement or formula data ViewModel size specific collection.
  /// </summary>
  /// <value>The size specific measurement or formula data collection.</value>
  ReadOnlyObservableCollection<ISizeSpecificMeasurementOrFormulaViewModel> SizeSpecificMeasurementOrFormulaCollection { get; }

  /// <summary>
  /// Gets the measurement or formula data ViewModel size specific collection.
  /// </summary>
  /// <value>The size specific measurement or formula data collection.</value>
  IEnumerable<ISizeSpecificMeasurementOrFormulaData> SizeSpecificMeasurementOrFormulaDataCollection { get; }

  /// <summary>
  /// Adds the size specific measurement or formula data.
  /// </summary>
  /// <param name="value">The value.</param>
  void AddSizeSpecificMeasurementOrFormulaData(
    [NotNull] ISizeSpecificMeasurementOrFormulaData value);

  /// <summary>
  /// Clears the all size specific measurement or formula data.
  /// </summary>
  void ClearAllSizeSpecificMeasurementOrFormulaData();

  /// <summary>
  /// Creates the size specific measurement or formula data.
  /// </summary>
  /// <returns>Returns the create size specific measurement or formula data.</returns>
  [NotNull]
  ISizeSpecificMeasurementOrFormulaData CreateSizeSpecificMeasurementOrFormulaData();

  /// <summary>
  /// Gets the measurement description validation.
  /// </summary>
  /// <value>The measurement description validation.</value>
  Validator? MeasurementOrFormulaDescriptionValidation { get; }

  /// <summary>
  /// Removes the size specific measurement or formula data.
  /// </summary>
  /// <param name="value">The value.</param>
  bool RemoveSizeSpecificMeasurementOrFormulaData(
    [NotNull] ISizeSpecificMeasurementOrFormulaData value);
}
