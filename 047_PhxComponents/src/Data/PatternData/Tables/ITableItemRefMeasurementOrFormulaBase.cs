#nullable enable
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.Pattern;
using Phx;
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface that describes the local item reference for existing measurements/formula. 
/// </summary>
public partial interface ITableItemRefMeasurementOrFormulaBase : ITableItemRefBase
{
    /// <summary>
    /// Event appears, if the property SizeSpecificMeasurementOrFormulaDataCollection changed.
    /// </summary>
    event EventHandler<EventArgs<SizeSpecificMeasurementOrFormulaDataChangeType, ISizeSpecificMeasurementOrFormulaData>>? SizeSpecificMeasurementOrFormulaDataCollectionChanged;

    /// <summary>
    /// Gets or sets a description of the measurement or formula. 
    /// </summary>
    string Description { get; set; }

    /// <summary>
    /// Gets or sets the color of the measurement or formula.
    /// </summary>
    DataColor ItemColor { get; set; }

    /// <summary>
    /// Gets or sets the shape type control identifier.
    /// </summary>
    Guid ShapeTypeControlId { get; set; }

    /// <summary>
    /// Gets or sets a value to define the sequence of the actually used measurements or formula or the table.
    /// </summary>
    int Index { get; set; }

    /// <summary>
    /// Gets or sets a value that indicates whether a measurement is to be currently printed or not.
    /// </summary>
    bool IsPrintOut { get; set; }

    /// <summary>
    /// Gets all size specific measurement or formula data.
    /// </summary>
    IReadOnlyList<ISizeSpecificMeasurementOrFormulaData> SizeSpecificMeasurementOrFormulaDataCollection { get; }

    /// <summary>
    /// Creates new size specific measurement or formula data.
    /// </summary>
    /// <returns>The new created (still unassigned instance).</returns>
    ISizeSpecificMeasurementOrFormulaData CreateSizeSpecificMeasurementOrFormulaData();

    /// <summary>
    /// Adds the specified size specific measurement or formula data to collection,
    /// When there is no other instance in the collection with the same unique size data (width, height, umbind height)
    /// Throws an exception if properties Stitches or Rows of argumented data is not set.
    /// </summary>
    /// <param name="value">The size specific measurement or formula value to add.</param>
    void AddSizeSpecificMeasurementOrFormulaData(ISizeSpecificMeasurementOrFormulaData value);

    /// <summary>
    /// Removes the specified size specific measurement or formula data from collection.
    /// </summary>
    /// <param name="value">The value to remove.</param>
    /// <returns>Returns true, when collection contains the specified value and an it was successfylly remove.</returns>
    bool RemoveSizeSpecificMeasurementOrFormulaData(ISizeSpecificMeasurementOrFormulaData value);

    /// <summary>
    /// Clears all size specific measurement or formula data.
    /// </summary>
    void ClearAllSizeSpecificMeasurementOrFormulaData();
}
