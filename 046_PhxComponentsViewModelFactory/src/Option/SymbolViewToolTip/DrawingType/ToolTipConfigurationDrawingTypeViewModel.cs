/*
 * Holds the fixed list of drawing-type tool tip options. The constructor creates a fresh
 * collection and adds one item view model for every value of ToolTipConfigurationDrawingType, each
 * built through CreateNewItem.
 */
using Phx.Components.ViewModelFactory.Base;
using System;
using System.Reflection.Metadata.Ecma335;
using System.Windows.Media.Animation;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.DrawingType
{
	public class ToolTipConfigurationDrawingTypeViewModel : StaticRepository<IToolTipConfigurationDrawingTypeItemViewModel, ToolTipConfigurationDrawingType>,
		IToolTipConfigurationDrawingTypeViewModel
	{
		public ToolTipConfigurationDrawingTypeViewModel()
		{
			InternalItems = new UI.BasicControls.BaseClasses.AsyncObservableCollection<IToolTipConfigurationDrawingTypeItemViewModel>();

			// Enum.GetValues yields the values in ascending numeric order, so the list follows the
			// enum's numbers rather than the order the members are written in.
			foreach (ToolTipConfigurationDrawingType drawingTypeEnum in Enum.GetValues(typeof(ToolTipConfigurationDrawingType)))
			{
				InternalItems.Add(CreateNewItem(drawingTypeEnum));
			}
		}

		internal sealed override IToolTipConfigurationDrawingTypeItemViewModel CreateNewItem(ToolTipConfigurationDrawingType value)
		{
			return new ToolTipConfigurationDrawingTypeItemViewModel(value);
		}

		/// <summary>
		/// Left empty because the list is complete once the constructor finishes.
		/// </summary>
		protected override void SetBaseInformation()
		{ }
	}
}
