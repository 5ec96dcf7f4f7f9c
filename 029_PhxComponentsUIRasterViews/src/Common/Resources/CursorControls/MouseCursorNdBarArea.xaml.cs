using System.Windows.Controls;

namespace Phx.Components.UI.RasterViews.Common.Resources.CursorControls
{
	/// <summary>
	/// Interaction logic for MouseCursorNdBarArea.xaml
	/// </summary>
	public partial class MouseCursorNdBarArea : Canvas
	{
		public MouseCursorNdBarArea()
		{
			InitializeComponent();
		}
	}
}
