/*
 * Chooses between two status bar templates for the design view. Any item, including null or an
 * object that is not a DesignViewViewModel, receives NoDesignProjectStatusBarDataTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.RasterViews.ViewModels;

namespace Phx.Components.UI.RasterViews.Common.Selectors {
	public class DesignViewStatusBarDataTemplateSelector : DataTemplateSelector {
		public DataTemplate DesignProjectStatusBarDataTemplate { get; set; }

		public DataTemplate NoDesignProjectStatusBarDataTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container) {
			if(item is DesignViewViewModel designViewViewModel && false /* designViewViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.DesignProject (other version) */) {
				return this.DesignProjectStatusBarDataTemplate;
			}
			// This fallback keeps the status bar templated whatever item is bound.
			return this.NoDesignProjectStatusBarDataTemplate;
		}
	}
}
