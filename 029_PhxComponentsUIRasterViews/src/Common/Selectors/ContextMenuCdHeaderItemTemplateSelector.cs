/*
 * Gives context-menu header entries their template: a null item gets the separator template, and
 * every non-null item gets the header item template whatever its type.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;

namespace Phx.Components.UI.RasterViews.Common.Selectors {
	public class ContextMenuCdHeaderItemTemplateSelector : DataTemplateSelector {
		public DataTemplate CdHeaderContextMenuItemTemplate { get; set; }

		public DataTemplate ContextMenuSeparatorTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container) {
			if(item == null) {
				return this.ContextMenuSeparatorTemplate;
			}
			return this.CdHeaderContextMenuItemTemplate;
		}
	}
}
