/*
 * An ItemsControl subclass whose code-behind only loads its XAML-defined content through
 * InitializeComponent in the constructor, adding no behaviour in code.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.ActionCommands;

#nullable enable

namespace Phx.Components.UI.RasterViews.Common.Resources.Controls
{
	/// <summary>
	/// Interaction logic for ControlDataHeaderItemsControl.xaml
	/// </summary>
	public partial class ControlDataHeaderItemsControl : ItemsControl
	{
		public ControlDataHeaderItemsControl()
		{
			InitializeComponent();
		}
	}
}
