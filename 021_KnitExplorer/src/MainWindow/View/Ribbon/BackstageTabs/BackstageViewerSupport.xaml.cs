/*
 * Backstage support panel whose hyperlinks open their target through the shell, so the system's
 * default handler opens the link.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace KnitExplorer.MainWindow.View.Ribbon.BackstageTabs
{
	/// <summary>
	/// Interaction logic for BackstageViewerSupport.xaml
	/// </summary>
	public partial class BackstageViewerSupport : Grid
	{
		public BackstageViewerSupport()
		{
			this.InitializeComponent();
		}

		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			// Process.Start uses shell execute only because of UseShellExecute = true, since .NET
			// Core defaults it to false.
			Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
		}
	}
}
