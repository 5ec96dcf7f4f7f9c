/*
 * Table-level contract for the presser-foot-correction table, tying the generic ref-parameter
 * table base to its table, item, item view model, node ref and node view model types. ItemChanged
 * passes an item view model together with a properties value, while the item's own event passes
 * only the properties.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base.Table;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection
{
	public interface ITablePresserFootCorrectionViewModel : ITableRefParameterBaseViewModel<ITableRefPresserFootCorrection, ITableItemRefPresserFootCorrection, ITableItemPresserFootCorrectionViewModel, ITableItemRefNodePresserFootCorrection, ITableItemNodePresserFootCorrectionViewModel>
	{
		event EventHandler<EventArgs<ITableItemPresserFootCorrectionViewModel, TableItemRefPresserFootCorrectionProperties>> ItemChanged;

		/// <summary>
		/// A table-level validator, separate from the IndexValidation that each item exposes.
		/// </summary>
		Validator IndexDirectValidation { get; }
	}
}
