/*
 * WPF view for the line-shape ribbon: it takes its view model through the constructor, keeps it in
 * ViewModel and sets it as DataContext, so XAML bindings resolve against it.
 */
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.LineShape;
using System.Windows.Controls;

namespace Phx.Components.UI.MainWindow.View.Ribbon.LineShape
{
	/// <summary>
	/// Interaktionslogik für RibbonLineShapeView.xaml
	/// </summary>
	public partial class RibbonLineShapeView : UserControl
	{
		public RibbonLineShapeView(RibbonLineShapeViewModel viewModel)
		{
			InitializeComponent();
			ViewModel = viewModel;
			DataContext = viewModel;
		}
		public new RibbonLineShapeViewModel ViewModel { get; private set; }
	}
}
