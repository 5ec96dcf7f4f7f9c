using System.Windows.Controls;

namespace Phx.Components.Tools.ImageImport.View;

/// <summary>
/// Interaction logic for SizeSettingsView.xaml
/// </summary>
public partial class SizeSettingsView: UserControl
{
#region Construction

	/// <summary>
	/// Initializes a new instance of the <see cref="SizeSettingsView"/> class.
	/// </summary>
	public SizeSettingsView()
	{
		// InitializeComponent must stay first, since the size controls declared in XAML exist only
		// after it runs.
		InitializeComponent();
	}

#endregion
}
