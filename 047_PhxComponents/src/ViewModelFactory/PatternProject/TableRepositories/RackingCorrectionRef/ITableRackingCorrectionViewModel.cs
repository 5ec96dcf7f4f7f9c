/*
 * Table-level contract for the racking-correction table, tying the generic ref-parameter table
 * base to its table, item, item view model, node ref and node view model types. ItemChanged passes
 * an item view model with a properties value. IndexDirectValidation is a table-level validator
 * apart from each item's IndexValidation.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base.Table;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef
{
	public interface ITableRackingCorrectionViewModel : ITableRefParameterBaseViewModel<ITableRefRackingCorrection, ITableItemRefRackingCorrection, ITableItemRackingCorrectionViewModel, ITableItemRefNodeRackingCorrection, ITableItemNodeRackingCorrectionViewModel>
	{
		event EventHandler<EventArgs<ITableItemRackingCorrectionViewModel, TableItemRefRackingCorrectionProperties>> ItemChanged;

		Validator IndexDirectValidation { get; }
	}
}
