/*
 * Defines the view-model contract for one fournisseur-group table row, adding a model, name and
 * key, an edit-mode flag, a group validator and a rename command to the generic ref table-item
 * view model.
 */
using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurGroupRef
{
	public interface ITableItemFournisseurGroupViewModel
		: ITableItemRefBaseViewModel<ITableItemRefFournisseurGroup>
	{
		/// <summary>
		/// The event arguments carry the changed TableItemRefFournisseurGroupProperties value.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefFournisseurGroupProperties>>? ItemChanged;

		public FournisseurModel Model { get; set; }

		/// <summary>
		/// Callers can only read this name, while FournisseurKey can also be set.
		/// </summary>
		public string FournisseurName { get; }

		public string FournisseurKey { get; set; }

		public bool IsEditMode { get; set; }

		/// <summary>Gets the group validator.</summary>
		public Validator GroupValidation { get; }

		/// <summary>Gets the command to rename the fournisseur group.</summary>
		public ActionRibbonCommand RenameFournisseurGroupCommand { get; }
	}
}
