/*
 * Ribbon panel for the main window; all of its content comes from its XAML.
 */
using System.Windows.Controls;

namespace KnitExplorer.MainWindow.View.Ribbon
{
	/// <summary>
	/// Interaction logic for RibbonKnitExplorerView.vision.xaml
	/// </summary>
	public partial class RibbonKnitExplorerView : ActiproSoftware.Windows.Controls.Bars.RibbonContainerPanel
	{
		public RibbonKnitExplorerView()
		{
			this.InitializeComponent();
		}
	}
}
