using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot
{
	/// <inheritdoc cref="IControlDataPresserFootSViewModel"/>
	public class ControlDataPresserFootSViewModel : ControlDataRepository<IControlDataItemPresserFootSViewModel, IControlDataPresserFootSRw>, IControlDataPresserFootSViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ControlDataPresserFootSViewModel"/> class.
		/// </summary>
		public ControlDataPresserFootSViewModel()
		{
			// Sets up the base repository before any items are created.
			SetBaseInformation();
		}

		/// <inheritdoc/>
		public override IControlDataItemPresserFootSViewModel CreateNewItem(IControlDataPresserFootSRw cdItem)
		{
			return new ControlDataItemPresserFootSViewModel(cdItem);
		}

		/// <inheritdoc/>
		public override IEnumerable<IControlDataItemPresserFootSViewModel> CreateNewEditableItems()
		{
			// Enum.GetValues returns the values sorted by their numeric value. Anything above
			// TypeSOnInTransferRow (the other version's OnWithTransfer) is skipped, so only instructions up to and including it are offered.
			foreach (var value in Enum.GetValues(typeof(PresserFootS)))
			{
				if ((PresserFootS)value > PresserFootS.TypeSOnInTransferRow)
				{
					continue;
				}

				// Each instruction gets its own data record, so the offered items stay
				// independent.
				var newCdItemPresserFoot = DependencyInjectionFactory.GetInstance<IControlDataPresserFootSRw>();
				newCdItemPresserFoot.SetPresserFootInstruction((PresserFootS)value);

				yield return CreateNewItem(newCdItemPresserFoot);
			}
		}
	}
}
