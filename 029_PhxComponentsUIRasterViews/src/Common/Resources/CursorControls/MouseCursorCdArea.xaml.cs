using System.Windows.Controls;

namespace Phx.Components.UI.RasterViews.Common.Resources.CursorControls
{
	/// <summary>
	/// Interaction logic for MouseCursorCdArea.xaml
	/// </summary>
	public partial class MouseCursorCdArea : Canvas
	{
		/// <summary>
		/// Only loads the overlay markup; the canvas has no other code-behind.
		/// </summary>
		public MouseCursorCdArea()
		{
			InitializeComponent();
		}
	}
}
