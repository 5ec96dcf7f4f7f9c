/*
 * Repository of racking additional front value items. Its editable items cover every value in the
 * configured range, in ascending order, one item for each value.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using static Phx.Components.ViewModelFactory.ViewModel;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalFrontValue
{
	/// <inheritdoc cref="IControlDataRackingAdditionalFrontValueViewModel"/>
	public class ControlDataRackingAdditionalFrontValueViewModel : ControlDataRepository<IControlDataItemRackingAdditionalFrontValueViewModel, IControlDataRackingAdditionalFrontValueRw>, IControlDataRackingAdditionalFrontValueViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ControlDataRackingAdditionalFrontValueViewModel"/> class.
		/// </summary>
		public ControlDataRackingAdditionalFrontValueViewModel()
		{
			SetBaseInformation();
		}

		/// <inheritdoc/>
		public override IControlDataItemRackingAdditionalFrontValueViewModel CreateNewItem(IControlDataRackingAdditionalFrontValueRw cdItem)
		{
			// The item constructor works out the indicator text, the indicator color and the
			// display text with the value from the value it is given.
			return new ControlDataItemRackingAdditionalFrontValueViewModel(cdItem);
		}

		/// <inheritdoc/>
		public override IEnumerable<IControlDataItemRackingAdditionalFrontValueViewModel> CreateNewEditableItems()
		{
			// Both bounds are included in the range. For a range of -2 to 2, five items are
			// produced, with indicator texts L2, L1, 0, R1 and R2.
			for (sbyte value = ValueRanges.Cd_RackingAdditionalFrontValue_MinValue; value <= ValueRanges.Cd_RackingAdditionalFrontValue_MaxValue; value++)
			{
				// Each value gets its own control data request from the factory, and its value is
				// set before the item is built, so the item labels itself from that value.
				var newCdItemRacking = DependencyInjectionFactory.GetInstance<IControlDataRackingAdditionalFrontValueRw>();
				newCdItemRacking.SetValue(value);
				yield return CreateNewItem(newCdItemRacking);
			}
		}
	}
}
