using System.Collections.Generic;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalRearValue
{
	/// <summary>Represents the view model for the AdditionalRearValue dropdown list in the <see cref="ControlDataItemRackingAdditionalRearValueViewModel"/>.</summary>
	public class ControlDataRackingAdditionalRearValueViewModel : ControlDataRepository<IControlDataItemRackingAdditionalRearValueViewModel, IControlDataRackingAdditionalRearValueRw>, IControlDataRackingAdditionalRearValueViewModel
	{
		/// <summary>Initializes a new instance of the <see cref="ControlDataRackingAdditionalRearValueViewModel"/> class.</summary>
		public ControlDataRackingAdditionalRearValueViewModel()
		{
			SetBaseInformation();
		}

		#region Overrides of ControlDataRepository

		/// <summary>Creates a new view model item (<see cref="ControlDataItemRackingAdditionalRearValueViewModel"/>) based on the parameter provided.</summary>
		/// <param name="cdItem">The (config) data object to map from.</param>
		/// <returns>The resultant item of type <see cref="ControlDataItemRackingAdditionalRearValueViewModel"/>.</returns>
		public override IControlDataItemRackingAdditionalRearValueViewModel CreateNewItem(IControlDataRackingAdditionalRearValueRw cdItem)
		{
			return new ControlDataItemRackingAdditionalRearValueViewModel(cdItem);
		}

		/// <summary>Enumerates an instance of type <see cref="IControlDataItemRackingAdditionalRearValueViewModel"/>.</summary>
		/// <returns>
		/// An instance of <see cref="ControlDataItemRackingAdditionalRearValueViewModel"/> wrapped by an instance of type <see cref="IEnumerable{IControlDataItemRackingAdditionalRearValueViewModel}"/>.
		/// </returns>
		public override IEnumerable<IControlDataItemRackingAdditionalRearValueViewModel> CreateNewEditableItems()
		{
			// One item for every value from minimum to maximum inclusive. The loop variable has
			// the range's type, so a maximum equal to the type's largest value would wrap around
			// and never end the loop.
			for (var value = ValueRanges.Cd_RackingAdditionalRearValue_MinValue;
				 value <= ValueRanges.Cd_RackingAdditionalRearValue_MaxValue;
				 value++)
			{
				// Each value gets its own model instance so that the list entries stay
				// independent.
				var newInstance = DependencyInjectionFactory.GetInstance<IControlDataRackingAdditionalRearValueRw>();
				newInstance.SetValue(value);
				yield return CreateNewItem(newInstance);
			}
		}
		#endregion
	}
}
