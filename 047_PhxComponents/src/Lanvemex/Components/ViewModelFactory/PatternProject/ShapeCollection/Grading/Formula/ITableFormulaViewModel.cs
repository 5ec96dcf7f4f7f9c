#nullable enable
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.Validation;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;

/// <summary>
/// Table of formula items. Names produced by GetNewItemText must stay unique within this one table.
/// </summary>
public interface ITableFormulaViewModel : ITableRefBaseViewModel<ITableRefFormula, ITableItemRefFormula, ITableItemFormulaViewModel>, ITableRefBaseViewModel
{
	#region public methods
	/// <summary>
	/// Generates a unique new measurement name
	/// </summary>
	/// <returns>Returns "New item" if this is not already used in this table otherwise "New item (currentValue+1)"</returns>
	string GetNewItemText();

    /// <summary>
    /// Gets the a <see cref="Validator"/> object for user input which fields of a new formula item contains invalid data,
    /// and return chances to correct the input.
    /// </summary>
    /// <value>contains information which fields of a new formula item contains invalid data, and return chances to correct the input</value>
    Validator GetNewFormulaDescriptionValidation();
	#endregion


	#region events
	/// <summary>
	/// Raised for any item in the table, carrying both the item and the changed field, so a
	/// listener can react without subscribing to each item.
	/// </summary>
	event EventHandler<EventArgs<ITableItemFormulaViewModel, TableItemRefFormulaProperties>>? ItemChanged;
	#endregion
}
