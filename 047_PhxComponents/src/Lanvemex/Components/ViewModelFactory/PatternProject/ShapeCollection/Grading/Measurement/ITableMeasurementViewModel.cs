#nullable enable

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.UI.BasicControls.Validation;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;

/// <summary>
/// Table of measurement items. The cm and inch validators report on the same quantities in either
/// unit, and GetNewItemText keeps names unique within this table.
/// </summary>
public interface ITableMeasurementViewModel : ITableRefBaseViewModel<ITableRefMeasurement, ITableItemRefMeasurement, ITableItemMeasurementViewModel>, ITableRefBaseViewModel
{
	#region public methods
	/// <summary>
    /// Generates a unique new measurement name
    /// </summary>
    /// <returns>Returns "New item" if this is not already used in this table otherwise "New item (currentValue+1)"</returns>
    string GetNewItemText();

    /// <summary>
    /// Gets a <see cref="Validator"/>.
    /// </summary>
    Validator LengthInCmValidation { get; }
	
    /// <summary>
    /// Gets a <see cref="Validator"/>.
    /// </summary>
    Validator LengthInInchValidation { get; }

    /// <summary>
    /// Gets a <see cref="Validator"/>.
    /// </summary>
    Validator DifferenceToNextSizeInInchValidation { get; }

    /// <summary>
    /// Gets a <see cref="Validator"/>.
    /// </summary>
    Validator DifferenceToNextSizeInCmValidation { get; }

    /// <summary>
    /// Gets the a <see cref="Validator"/> object for user input which fields of a new measurement item contains invalid data,
    /// and return chances to correct the input.
    /// </summary>
    /// <value>contains information which fields of a new measurement item contains invalid data, and return chances to correct the input</value>
    Validator GetNewMeasurementDescriptionValidation();
    #endregion


    #region events
    /// <summary>
    /// Raised for any measurement item, carrying the item and the changed field.
    /// </summary>
    event EventHandler<EventArgs<ITableItemMeasurementViewModel, TableItemRefMeasurementProperties>>? ItemChanged;
    #endregion
}
