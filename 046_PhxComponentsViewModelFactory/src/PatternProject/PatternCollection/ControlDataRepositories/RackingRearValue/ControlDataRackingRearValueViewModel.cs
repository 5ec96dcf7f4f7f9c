using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearValue
{
	/// <summary>Represents the view model for the <see cref="RackingRearValue"/> dropdown list in the <see cref="ControlDataItemRackingRearValueViewModel"/>.</summary>
	public class ControlDataRackingRearValueViewModel : ControlDataRepository<IControlDataItemRackingRearValueViewModel, IControlDataRackingRearValueRw>, IControlDataRackingRearValueViewModel
	{
		#region Initialization

		/// <summary>Initializes a new instance of the <see cref="ControlDataRackingRearValueViewModel"/> class.</summary>
		public ControlDataRackingRearValueViewModel()
		{
			SetBaseInformation();
		}

		#endregion

		#region Overrides of ControlDataRepository

		/// <summary>Creates a new view model item (<see cref="ControlDataItemRackingRearValueViewModel"/>) based on the parameter provided.</summary>
		/// <param name="cdItem">The (config) data object to map from.</param>
		/// <returns>The resultant item of type <see cref="ControlDataItemRackingRearValueViewModel"/>.</returns>
		public override IControlDataItemRackingRearValueViewModel CreateNewItem(IControlDataRackingRearValueRw cdItem)
		{
			return new ControlDataItemRackingRearValueViewModel(cdItem);
		}

		/// <summary>Enumerates an instance of type <see cref="IControlDataItemRackingRearValueViewModel"/>.</summary>
		/// <returns>
		/// An instance of <see cref="ControlDataItemRackingRearValueViewModel"/> wrapped by an instance of type <see cref="IEnumerable{IControlDataItemRackingRearValueViewModel}"/>.
		/// </returns>
		public override IEnumerable<IControlDataItemRackingRearValueViewModel> CreateNewEditableItems()
		{
			// Every value in the range is produced once for each racking relation, so the list has
			// (max - min + 1) times the number of relations items, e.g. a range of -4 to 4 with
			// two relations gives 18 value items.
			foreach (RackingRelation rackingRelation in Enum.GetValues(typeof(RackingRelation)))
			{
				// The loop variable has the range's type; if the maximum were the largest value of
				// that type, value++ would wrap around and the loop would never end.
				for (var value = ValueRanges.Cd_RackingRearValue_MinValue;
				     value <= ValueRanges.Cd_RackingRearValue_MaxValue;
				     value++)
				{
					// Each item gets a fresh instance from the factory so that editing one list
					// entry does not change another.
					var rackingRearValue = DependencyInjectionFactory.GetInstance<IControlDataRackingRearValueRw>();
					rackingRearValue.SetValue(value);
					rackingRearValue.SetRackingRelationInstruction(rackingRelation);

					yield return CreateNewItem(rackingRearValue);
				}
			}

			// The two max items and the unknown item follow the numeric items and keep the model's
			// default value and relation, so only their instruction or unknown flag sets them
			// apart.
			var lRackingRelativeMaxInstruction = DependencyInjectionFactory.GetInstance<IControlDataRackingRearValueRw>();
			lRackingRelativeMaxInstruction.SetRackingMaxInstruction(RackingMax.LMax);

			yield return CreateNewItem(lRackingRelativeMaxInstruction);

			var rRackingRelativeMaxInstruction = DependencyInjectionFactory.GetInstance<IControlDataRackingRearValueRw>();
			rRackingRelativeMaxInstruction.SetRackingMaxInstruction(RackingMax.RMax);

			yield return CreateNewItem(rRackingRelativeMaxInstruction);

			var isUnknown = DependencyInjectionFactory.GetInstance<IControlDataRackingRearValueRw>();
			isUnknown.IsUnknown = true;

			yield return CreateNewItem(isUnknown);
		}

		#endregion
	}
}
