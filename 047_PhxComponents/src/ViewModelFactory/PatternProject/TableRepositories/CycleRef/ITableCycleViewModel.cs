using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef
{
	/// <summary>
	/// The cycle repository.
	/// </summary>
	public interface ITableCycleViewModel: ITableRefParameterBaseViewModel<ITableRefCycle, ITableItemRefCycle, ITableItemCycleViewModel, ITableItemRefNodeCycle, ITableItemNodeCycleViewModel>
	{

		/// <summary>
		/// Will be risen, when any relevant property in the wrapped data object changes through an internal
		/// or an external change.
		/// </summary>
		event EventHandler<EventArgs<ITableItemCycleViewModel, TableItemRefCycleProperties>> ItemChanged;
		/// <summary>
		/// Helper validation for the repository item.
		/// </summary>
		Validator IndexDirectValidation
		{
			// A repository-level validator. Each item carries its own IndexValidation as well.
			get;
		}

	}

}
