/*
 * Selects the control-data area context-menu template. A Fournisseur-typed content element gets
 * ContextMenuCdAreaFournisseurDataTemplate, and every other item, null included, gets the default
 * template.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu;

namespace Phx.Components.UI.RasterViews.Common.Selectors {
	public class CurrentRasterImageControlDataKindContextMenuElementSelector : DataTemplateSelector {
		public DataTemplate ContextMenuCdAreaDefaultDataTemplate { get; set; }
 
		public DataTemplate ContextMenuCdAreaFournisseurDataTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container) {
			if(item is ControlDataTypedContextMenuContentElementsFournisseur) {
				return this.ContextMenuCdAreaFournisseurDataTemplate;
			}
			// Because of this fallback, an unrecognized or null item still receives a template.
			return this.ContextMenuCdAreaDefaultDataTemplate;
		}
	}
}
