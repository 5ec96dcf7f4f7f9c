/*
 * Code-behind for a user control; its constructor only loads the content defined in its XAML
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.RasterViews.Common.Resources.Controls
{
	/// <summary>
	/// Interaction logic for CommentItemsControl.xaml
	/// </summary>
	public partial class CommentItemsControl : UserControl
	{
		public CommentItemsControl()
		{
			InitializeComponent();
		}
	}
}
