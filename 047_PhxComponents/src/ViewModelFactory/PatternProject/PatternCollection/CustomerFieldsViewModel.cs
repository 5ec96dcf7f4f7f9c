/*
 * Pairs a per-field item contract, holding name, value and UI state, with a list contract. The
 * list exposes the fields read-only and routes adds, renames and deletes through ribbon commands.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Validation;

#nullable enable
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection;

public interface ICustomerFieldItemViewModel
{
	string FieldName { get; set; }

	bool IsLastItem { get; set; }

	string Value { get; set; }

	bool IsRenamingActive { get; set; }

	bool IsMouseOver { get; set; }
}

public interface ICustomerFieldsViewModel
{
	/// <summary>
	/// Read-only, so through this contract fields change only by the commands.
	/// </summary>
	ReadOnlyObservableCollection<ICustomerFieldItemViewModel> CustomerFields { get; }

	/// <summary>
	/// Paired with AlreadyUsedNames for checking field names.
	/// </summary>
	Validator NameValidation { get; }

	List<string> AlreadyUsedNames { get; set; }

	ActionRibbonCommand AddItemCommand { get; }

	ActionRibbonCommand<ICustomerFieldItemViewModel> RenameItemCommand { get; }

	ActionRibbonCommand<ICustomerFieldItemViewModel> DeleteItemCommand { get; }
}
