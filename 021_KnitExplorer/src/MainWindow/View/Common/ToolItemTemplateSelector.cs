/*
 * Picks the data template for a tool window item by the runtime type of its view model:
 * navigation, detail and element view models each get the template set on the matching property,
 * and anything else falls to the base selector.
 */
using KnitExplorer.MainWindow.View.ToolWindow;
using KnitExplorer.MainWindow.ViewModel.ToolWindow;
using System.Windows;
using System.Windows.Controls;

namespace KnitExplorer.MainWindow.View.Common
{
	public class ToolItemTemplateSelector : DataTemplateSelector
	{
		public DataTemplate ToolWindowNavigationTemplate { get; set; }

		public DataTemplate ToolWindowElementTemplate { get; set; }

		public DataTemplate ToolWindowDetailTemplate { get; set; }


		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			// The type tests run in this order, so an item that passed more than one would get the
			// first template that matches.
			if (item is ToolWindowNavigationViewModel)
				return this.ToolWindowNavigationTemplate;
			if (item is ToolWindowDetailViewModel)
				return this.ToolWindowDetailTemplate;
			if (item is ToolWindowElementViewModel)
				return this.ToolWindowElementTemplate;

			return base.SelectTemplate(item, container);
		}
	}
}
