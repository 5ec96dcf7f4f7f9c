/*
 * Code-behind for a Canvas-based cursor element; the constructor only loads its XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.RasterViews.Common.Resources.CursorControls
{
	/// <summary>
	/// Interaction logic for MouseCursorNdSearchAreaMaView.xaml
	/// </summary>
	public partial class MouseCursorNdSearchAreaMaView : Canvas
	{
		public MouseCursorNdSearchAreaMaView()
		{
			InitializeComponent();
		}
	}
}
