/*
 * Chooses the item container style from the selection item's Type. Element entries share one
 * style, folder entries share another and the change-directory entry has its own. Default, Empty
 * and not-found entries, and anything that is not a selection item, get DefaultStyle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper
{
	public class KnittingActionContainerTemplateSelector : StyleSelector
	{
		#region public properties

		public Style? ChangeDirectoryStyle { get; set; }
		public Style? FolderContainerStyle { get; set; }
		public Style? KnittingElementStyle { get; set; }
		public Style? DefaultStyle { get; set; }
		#endregion public properties

		#region public methods

		public override Style SelectStyle(object? item, DependencyObject? container)
		{
			if(item is KnittingActionSelectionItemViewModel selectionItem)
			{
				switch(selectionItem.Type)
				{
					case KnittingActionSelectionItemType.Default:
					case KnittingActionSelectionItemType.Empty:
					case KnittingActionSelectionItemType.KnittingElementNotFound:
						// Breaking out of the switch leads to DefaultStyle and not to null, unless
						// DefaultStyle itself was never set.
						break;
					case KnittingActionSelectionItemType.ChangeDirectory:
						return ChangeDirectoryStyle;
					case KnittingActionSelectionItemType.KnittingElement:
					case KnittingActionSelectionItemType.PatternElement:
					case KnittingActionSelectionItemType.ColorArrangement:
					case KnittingActionSelectionItemType.NeedleAction:
						// All four element kinds share one container style; their look differs
						// only through the data templates.
						return KnittingElementStyle;
					case KnittingActionSelectionItemType.LocalFolderInfo:
					case KnittingActionSelectionItemType.RepositryFolderInfo:
						return FolderContainerStyle;
				}
			}

			return DefaultStyle;
		}

		#endregion public methods
	}
}
