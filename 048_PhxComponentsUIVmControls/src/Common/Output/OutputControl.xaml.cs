/*
 * Code-behind for the output view: the constructor loads the XAML layout, and a mouse-up handler
 * checks for a selected list item that holds a message entry.
 */
using System.Windows.Controls;
using System.Windows.Input;

using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.Output
{
	public partial class OutputControl : UserControlBase
	{
		public OutputControl()
		{
			InitializeComponent();
		}

		private void ListViewItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (sender is ListBoxItem item)
			{
				if (item.IsSelected && item.Content is MessageItemViewModel message)
				{
					var viewModel = base.DataContext as OutputControlViewModel;
				}
			}
		}
	}
}
