using System.Windows.Controls;

namespace Phx.Components.UI.Dialogs.YarnElement.YarnElementProperties;

/// <summary>
/// Interaction logic for SimpleYarnColorParameterControl.xaml
/// </summary>
public partial class SimpleYarnColorParameterControl : Grid
{
	/// <summary>
	/// Loads the XAML layout. This control is itself a Grid.
	/// </summary>
	public SimpleYarnColorParameterControl()
	{
		InitializeComponent();
	}
}
