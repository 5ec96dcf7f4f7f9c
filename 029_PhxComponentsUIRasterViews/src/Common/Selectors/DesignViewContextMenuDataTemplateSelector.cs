/*
 * Chooses between two context-menu templates for the Nd area of the design view. Any item,
 * including null or an object that is not a DesignViewViewModel, receives
 * NoDesignProjectNdAreaContextMenuDataTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.RasterViews.ViewModels;

namespace Phx.Components.UI.RasterViews.Common.Selectors {
	public class DesignViewContextMenuDataTemplateSelector : DataTemplateSelector {
		public DataTemplate DesignProjectNdAreaContextMenuDataTemplate { get; set; }

		public DataTemplate NoDesignProjectNdAreaContextMenuDataTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container) {
			if(item is DesignViewViewModel designViewViewModel && false /* designViewViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.DesignProject (other version) */) {
				return this.DesignProjectNdAreaContextMenuDataTemplate;
			}
			// This fallback keeps the menu templated even when the item is not a design view
			// model.
			return this.NoDesignProjectNdAreaContextMenuDataTemplate;
		}
	}
}
