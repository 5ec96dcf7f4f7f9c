/*
 * Contract for one racking-correction table item on the ref-parameter item base. It has an item
 * type, a nullable ushort VciIndex with a string copy for editing and a validator, and an
 * ItemChanged event with a properties value. It also has a method that gives a per-pattern value
 * view model.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef
{
	public interface ITableItemRackingCorrectionViewModel : ITableItemRefParameterBaseViewModel<ITableItemRefRackingCorrection, ITableItemNodeRackingCorrectionViewModel, ITableItemRefNodeRackingCorrection>
	{
		TableItemRackingCorrectionType ItemType { get; set; }

		ushort? VciIndex { get; set; }

		string VciIndexEditable { get; set; }

		Validator IndexValidation { get; }

		event EventHandler<EventArgs<TableItemRefRackingCorrectionProperties>> ItemChanged;

		/// <summary>
		/// The returned view exposes only rear-needle-bed direction, correction, speed and
		/// overracking, not the additional-bed values.
		/// </summary>
		ITableItemSinglePatternValueRackingCorrectionViewModel GetSinglePatternValueRackingCorrection(ISinglePatternDataViewModel singlePatternDataViewModel);
	}
}
