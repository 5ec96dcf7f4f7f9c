/*
 * Supplies casting-off-combine item view models, either by wrapping an existing record or by
 * building a fixed pair of new editable items. For the new pair it takes two records from the
 * dependency injection factory and sets an instruction on each, one On and one Off, before
 * wrapping them.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferCastingOffCombine;

public class ControlDataTransferCastingOffCombineViewModel : ControlDataRepository<IControlDataItemTransferCastingOffCombineViewModel, IControlDataTransferCastingOffCombineRw>, IControlDataTransferCastingOffCombineViewModel
{
	public ControlDataTransferCastingOffCombineViewModel() => SetBaseInformation();

	/// <inheritdoc />
	public override IControlDataItemTransferCastingOffCombineViewModel CreateNewItem(
		IControlDataTransferCastingOffCombineRw cdItem) =>
		new ControlDataItemTransferCastingOffCombineViewModel(cdItem);

	/// <inheritdoc />
	public override IEnumerable<IControlDataItemTransferCastingOffCombineViewModel> CreateNewEditableItems()
	{
		// Each new item gets its own record from the factory.
		var controlDataOn = DependencyInjectionFactory.GetInstance<IControlDataTransferCastingOffCombineRw>();
		var controlDataOff = DependencyInjectionFactory.GetInstance<IControlDataTransferCastingOffCombineRw>();

		// The instruction is set before CreateNewItem because the item computes its display text
		// and indicator in its constructor, from whatever instruction the record holds at that
		// moment.
		controlDataOn.SetTransferCastingOffCombineInstruction(IControlDataEnums.TransferCastingOffCombine.On);
		controlDataOff.SetTransferCastingOffCombineInstruction(IControlDataEnums.TransferCastingOffCombine.Off);

		// The returned list always has two items, On first and Off second.
		return new List<IControlDataItemTransferCastingOffCombineViewModel>
		{
			CreateNewItem(controlDataOn),
			CreateNewItem(controlDataOff)
		};
	}
}
