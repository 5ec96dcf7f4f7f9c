using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurGroupRef
{
	/// <summary>
	/// The fournisseur group repository.
	/// </summary>
	public interface ITableFournisseurGroupViewModel: ITableRefBaseViewModel<ITableRefFournisseurGroup, ITableItemRefFournisseurGroup, ITableItemFournisseurGroupViewModel>
	{
		/// <summary>
		/// Will be risen, when any relevant property in the wrapped data object changes through an internal
		/// or an external change.
		/// </summary>
		event EventHandler<EventArgs<ITableItemFournisseurGroupViewModel, TableItemRefFournisseurGroupProperties>> ItemChanged;

		/// <summary>
		/// The order this repository belongs to.
		/// </summary>
		IOrderDataViewModel OrderDataViewModel
		{
			get;
		}
	}
}
