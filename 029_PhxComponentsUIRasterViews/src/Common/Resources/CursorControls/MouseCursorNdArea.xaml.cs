using System.Windows.Controls;

namespace Phx.Components.UI.RasterViews.Common.Resources.CursorControls
{
	/// <summary>
	/// Interaction logic for MouseCursorNdArea.xaml
	/// </summary>
	public partial class MouseCursorNdArea : Canvas
	{
		public MouseCursorNdArea()
		{
			InitializeComponent();
		}
	}
}
