using System.Windows.Controls;

namespace Phx.Components.UI.Dialogs.YarnElement.YarnElementProperties;

/// <summary>
/// Interaction logic for YarnColorCollectionControl.xaml
/// </summary>
public partial class YarnColorCollectionControl : ScrollViewer
{
	/// <summary>
	/// Loads the XAML layout. This control is itself a ScrollViewer.
	/// </summary>
	public YarnColorCollectionControl()
	{
		InitializeComponent();
	}
}
