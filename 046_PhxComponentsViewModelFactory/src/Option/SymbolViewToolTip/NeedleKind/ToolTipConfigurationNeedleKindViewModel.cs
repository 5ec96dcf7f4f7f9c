/*
 * Holds the fixed list of needle-kind tool tip options. The constructor creates a fresh collection
 * and adds one item view model for every value of ToolTipConfigurationNeedleKind. CreateNewItem
 * wraps each value in a ToolTipConfigurationNeedleKindItemViewModel.
 */
using Phx.Components.ViewModelFactory.Base;
using System;
using System.Reflection.Metadata.Ecma335;
using System.Windows.Media.Animation;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.NeedleKind
{
	public class ToolTipConfigurationNeedleKindViewModel : StaticRepository<IToolTipConfigurationNeedleKindItemViewModel, ToolTipConfigurationNeedleKind>,
		IToolTipConfigurationNeedleKindViewModel
	{
		public ToolTipConfigurationNeedleKindViewModel()
		{
			InternalItems = new UI.BasicControls.BaseClasses.AsyncObservableCollection<IToolTipConfigurationNeedleKindItemViewModel>();

			// Enum.GetValues returns the values in ascending numeric order, which sets the order
			// of the list.
			foreach (ToolTipConfigurationNeedleKind drawingTypeEnum in Enum.GetValues(typeof(ToolTipConfigurationNeedleKind)))
            {
				if (true /* drawingTypeEnum != ToolTipConfigurationNeedleKind.ColorString: other version, no such kind here */)
				{
					InternalItems.Add(CreateNewItem(drawingTypeEnum));
				}
			}
		}

		internal sealed override IToolTipConfigurationNeedleKindItemViewModel CreateNewItem(ToolTipConfigurationNeedleKind value)
		{
			return new ToolTipConfigurationNeedleKindItemViewModel(value);
		}

		/// <summary>
		/// Left empty because all items are created in the constructor.
		/// </summary>
		protected override void SetBaseInformation()
		{ }
	}
}
