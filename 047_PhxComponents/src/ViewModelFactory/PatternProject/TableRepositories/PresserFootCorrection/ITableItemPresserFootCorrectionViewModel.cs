/*
 * Declares the view model contract for one presser-foot-correction table item, built on the
 * generic ref-parameter item base with its node view model and node ref types. The index comes in
 * three forms: a nullable ushort, a string copy for editing, and a validator. ItemChanged carries
 * a TableItemRefPresserFootCorrectionProperties value.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection
{
	public interface ITableItemPresserFootCorrectionViewModel : ITableItemRefParameterBaseViewModel<ITableItemRefPresserFootCorrection, ITableItemNodePresserFootCorrectionViewModel, ITableItemRefNodePresserFootCorrection>
	{
		ushort? EsciIndex { get; set; }

		string EsciIndexEditable { get; set; }

		Validator IndexValidation { get; }

		TableItemPresserFootCorrectionType ItemType { get; set; }

		event EventHandler<EventArgs<TableItemRefPresserFootCorrectionProperties>> ItemChanged;

		/// <summary>
		/// Gets a per-pattern value view model for the given single pattern; the returned type
		/// implements ICleanup.
		/// </summary>
		ITableItemSinglePatternValuePresserFootCorrectionViewModel GetSinglePatternValuePresserFootCorrection(ISinglePatternDataViewModel singlePatternDataViewModel);
	}
}
