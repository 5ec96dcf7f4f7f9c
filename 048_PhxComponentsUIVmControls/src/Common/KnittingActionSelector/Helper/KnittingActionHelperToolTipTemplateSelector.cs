/*
 * Maps a selection item's Type to the data template for its tooltip, using one property for each
 * supported type. Folder entries, the change-directory entry and anything that is not a selection
 * item fall through to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper
{
	public class KnittingActionHelperToolTipTemplateSelector : DataTemplateSelector
	{
		#region public properties

		public DataTemplate? ColorArrangementKnittingActionToolTipSelectedItemDataTemplate { get; set; }
		public DataTemplate? DefaultKnittingActionToolTipSelectedItemDataTemplate { get; set; }
		public DataTemplate? EmptyKnittingActionToolTipSelectedItemDataTemplate { get; set; }
		public DataTemplate? KnittingElementKnittingActionToolTipSelectedItemDataTemplate { get; set; }
		public DataTemplate? KnittingElementNotFoundSelectedDataTemplate { get; set; }
		public DataTemplate? NeedleActionKnittingActionToolTipSelectedItemDataTemplate { get; set; }
		public DataTemplate? PatternElementKnittingActionToolTipSelectedItemDataTemplate { get; set; }
		#endregion public properties

		#region public methods

		/// <summary>
		/// A property left unset returns null for its type directly; the code does not fall back to
		/// the base selector in that case.
		/// </summary>
		public override DataTemplate SelectTemplate(object? item, DependencyObject? container)
		{
			if(item is KnittingActionSelectionItemViewModel itemViewModel)
			{
				switch(itemViewModel.Type)
				{
					case KnittingActionSelectionItemType.Default:
						return DefaultKnittingActionToolTipSelectedItemDataTemplate;
					case KnittingActionSelectionItemType.Empty:
						return EmptyKnittingActionToolTipSelectedItemDataTemplate;
					// This entry reuses the not-found template name from the combo box selector,
					// but the value is a separate property set on this selector.
					case KnittingActionSelectionItemType.KnittingElementNotFound:
						return KnittingElementNotFoundSelectedDataTemplate;
					case KnittingActionSelectionItemType.NeedleAction:
						return NeedleActionKnittingActionToolTipSelectedItemDataTemplate;
					case KnittingActionSelectionItemType.KnittingElement:
						return KnittingElementKnittingActionToolTipSelectedItemDataTemplate;
					case KnittingActionSelectionItemType.PatternElement:
						return PatternElementKnittingActionToolTipSelectedItemDataTemplate;
					case KnittingActionSelectionItemType.ColorArrangement:
						return ColorArrangementKnittingActionToolTipSelectedItemDataTemplate;
				}
			}

			// The base DataTemplateSelector returns null, so these items show no tooltip template.
			return base.SelectTemplate(item, container);
		}

		#endregion public methods
	}
}
