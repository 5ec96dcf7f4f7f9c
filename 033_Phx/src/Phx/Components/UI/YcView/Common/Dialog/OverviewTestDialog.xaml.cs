using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.YcView.Common.Dialog;

/// <summary>
/// Interaction logic for OverviewTestDialog.xaml
/// </summary>
public partial class OverviewTestDialog : DialogBase
{
	/// <summary>
	/// The dialog has an image and a canvas, and its view model supplies the view model of the
	/// view.
	/// </summary>
	public OverviewTestDialog()
	{
		InitializeComponent();
	}
}
