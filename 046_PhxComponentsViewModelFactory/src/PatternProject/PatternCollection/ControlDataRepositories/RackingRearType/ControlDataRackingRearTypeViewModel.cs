using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearType
{
	/// <summary>Represents the view model for the <see cref="RackingTypeKind"/> dropdown list in the <see cref="ControlDataItemRackingRearTypeViewModel"/>.</summary>
	public class ControlDataRackingRearTypeViewModel : ControlDataRepository<IControlDataItemRackingRearTypeViewModel, IControlDataRackingRearTypeRw>, IControlDataRackingRearTypeViewModel
	{
		#region Initialization

		/// <summary>Initializes a new instance of the <see cref="ControlDataRackingRearTypeViewModel"/> class.</summary>
		public ControlDataRackingRearTypeViewModel()
		{
			SetBaseInformation();
		}

		#endregion

		#region Overrides of ControlDataRepository

		/// <summary>Creates a new view model item (<see cref="ControlDataItemRackingRearTypeViewModel"/>) based on the parameter provided.</summary>
		/// <param name="cdItem">The (config) data object to map from.</param>
		/// <returns>The resultant item of type <see cref="ControlDataItemRackingRearTypeViewModel"/>.</returns>
		public override IControlDataItemRackingRearTypeViewModel CreateNewItem(IControlDataRackingRearTypeRw cdItem)
		{
			return new ControlDataItemRackingRearTypeViewModel(cdItem);
		}

		/// <summary>Enumerates an instance of type <see cref="IControlDataItemRackingRearTypeViewModel"/>.</summary>
		/// <returns>
		/// An instance of <see cref="ControlDataItemRackingRearTypeViewModel"/> wrapped by an instance of type <see cref="IEnumerable{IControlDataItemRackingRearTypeViewModel}"/>.
		/// </returns>
		public override IEnumerable<IControlDataItemRackingRearTypeViewModel> CreateNewEditableItems()
		{
			// One item per RackingTypeKind member in the order Enum.GetValues returns, which is
			// sorted by the underlying numeric value, not by declaration order.
			foreach (RackingTypeKind value in Enum.GetValues(typeof(RackingTypeKind)))
			{
				// A new instance per member, so the items do not share one model object.
				var newInstance = DependencyInjectionFactory.GetInstance<IControlDataRackingRearTypeRw>();
				newInstance.SetRackingType(value);

				yield return CreateNewItem(newInstance);
			}
		}

		#endregion
	}
}
