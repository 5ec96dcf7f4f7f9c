using System.Windows.Controls;

namespace Phx.Components.UI.RasterViews.Common.Resources.CursorControls
{
	/// <summary>
	/// Interaction logic for MouseCursorNdSearchArea.xaml
	/// </summary>
	public partial class MouseCursorNdSearchArea : Canvas
	{
		public MouseCursorNdSearchArea()
		{
			InitializeComponent();
		}
	}
}
