/*
 * Main ribbon window that sends key presses to its view model as hot keys. Its constructor adds
 * class-level PreviewKeyDown handlers for Window and Menu. After that, it sets a custom template
 * on the right side of the title bar.
 */
using ActiproSoftware.Windows.Themes;
using Phx.Components.UI.BasicControls.Contracts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace KnitExplorer.MainWindow.View.MainWindow
{
	/// <summary>
	/// Interaction logic for MainWindowKnitExplorer.vision.xaml
	/// </summary>
	public partial class MainWindowKnitExplorer : ActiproSoftware.Windows.Controls.Bars.RibbonWindow, IHotKeyReceiver
	{
		public MainWindowKnitExplorer()
		{
			ActiproSoftware.Windows.Controls.Ribbon.UI.ScreenTipService.AllowScreenTipsOnInactiveWindows = true;
			TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
			// Class handlers apply to every Window and Menu in the process, not only this one.
			// Keys pressed in any dialog therefore reach this window's view model.
			EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewKeyDownEvent, new KeyEventHandler(this.OnWindowKeyDown));
			EventManager.RegisterClassHandler(typeof(Menu), UIElement.PreviewKeyDownEvent, new KeyEventHandler(this.OnWindowKeyDown));
			this.InitializeComponent();

			// Set the right side content for the TitleBar replacing the default right side content
			DataTemplate dataTemplate = TryFindResource("TitleBarRightContent") as DataTemplate;
			if (dataTemplate != null)
				WindowChrome.GetChrome(this).TitleBarRightContentTemplate = dataTemplate;
		}

		/// <summary>
		/// Entry point for keys passed in through IHotKeyReceiver. Both paths do nothing unless
		/// DataContext is a MainWindowKnitExplorerViewModel.
		/// </summary>
		public void DelegateHotKey(KeyEventArgs e)
		{
			(this.DataContext as KnitExplorer.MainWindow.ViewModel.MainWindow.MainWindowKnitExplorerViewModel)?.DelegateHotKey(e);
		}

		private void OnWindowKeyDown(object sender, KeyEventArgs e)
		{
			(this.DataContext as KnitExplorer.MainWindow.ViewModel.MainWindow.MainWindowKnitExplorerViewModel)?.DelegateHotKey(e);
		}
	}
}
