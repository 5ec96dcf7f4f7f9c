/*
 * Supplies multi-system transfer item view models, either by wrapping an existing record or by
 * building one new editable item for each member of the instruction enum. Each new item wraps a
 * fresh record from the dependency injection factory, with its instruction set before the item is
 * constructed.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferMultiSystem;

public class ControlDataTransferMultiSystemViewModel : ControlDataRepository<IControlDataItemTransferMultiSystemViewModel, IControlDataTransferMultiSystemRw>,
	IControlDataTransferMultiSystemViewModel
{
	public ControlDataTransferMultiSystemViewModel() => SetBaseInformation();

	/// <inheritdoc />
	public override IControlDataItemTransferMultiSystemViewModel CreateNewItem(
		IControlDataTransferMultiSystemRw cdItem) =>
		new ControlDataItemTransferMultiSystemViewModel(cdItem);

	/// <inheritdoc />
	public override IEnumerable<IControlDataItemTransferMultiSystemViewModel> CreateNewEditableItems()
	{
		// The items are yielded lazily, so records are created only as the caller enumerates. Each
		// new enumeration creates new records and items.
		foreach (var transferMultiSystemInstruction in Enum.GetValues(typeof(IControlDataEnums.TransferMultiSystem)))
		{
			var controlData = DependencyInjectionFactory.GetInstance<IControlDataTransferMultiSystemRw>();
			// The instruction must be set before CreateNewItem, because the item's constructor
			// derives its texts and indicator from the record at that moment.
			controlData.SetTransferMultiSystemInstruction(
				(IControlDataEnums.TransferMultiSystem)transferMultiSystemInstruction);
			yield return CreateNewItem(controlData);
		}
	}
}
