/*
 * Repository of E presser-foot items that belongs to a pattern project data view model. Each item
 * it creates takes its system-side visibility from the machine data, when machine data is
 * available. The list of editable items holds a single entry.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot
{
	/// <inheritdoc cref="IControlDataPresserFootEViewModel"/>
	public class ControlDataPresserFootEViewModel : ControlDataRepository<IControlDataItemPresserFootEViewModel, IControlDataPresserFootERw>, IControlDataPresserFootEViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ControlDataPresserFootEViewModel"/> class.
		/// </summary>
		public ControlDataPresserFootEViewModel(PatternProjectDataViewModel patternProjectDataViewModel)
		{
			// ParentViewModel is get-only, so it can be set only here, and it is set before
			// SetBaseInformation runs.
			ParentViewModel = patternProjectDataViewModel;
			SetBaseInformation();
		}

		/// <inheritdoc/>
		public PatternProjectDataViewModel ParentViewModel { get; }

		/// <inheritdoc/>
		public override IControlDataItemPresserFootEViewModel CreateNewItem(IControlDataPresserFootERw cdItem)
		{
			var newItem = new ControlDataItemPresserFootEViewModel(cdItem);
			// If either the pattern collection or its machine data is null, the item keeps its
			// default visibility of true.
			if (ParentViewModel.PatternCollectionViewModel?.MachineDataViewModel is not null)
			{
				// The internal setter rebuilds the indicator text, so the system-side letter is
				// added or dropped to match the machine setting.
				newItem.IsSystemSideKindVisible = ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.IsSystemSideKindVisiblePresserFootE;
			}

			return newItem;
		}

		/// <inheritdoc/>
		public override IEnumerable<IControlDataItemPresserFootEViewModel> CreateNewEditableItems()
		{
			// Only one item is offered, built around control data taken from the factory with no
			// values set on it here.
			yield return CreateNewItem(DependencyInjectionFactory.GetInstance<IControlDataPresserFootERw>());
		}
	}
}
