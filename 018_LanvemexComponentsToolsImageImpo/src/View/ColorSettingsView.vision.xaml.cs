using System.Windows.Controls;

namespace Phx.Components.Tools.ImageImport.View;

/// <summary>
/// Interaction logic for ColorSettingsView.vision.xaml
/// </summary>
public partial class ColorSettingsView: UserControl
{
#region Construction

	/// <summary>
	/// Initializes a new instance of the <see cref="ColorSettingsView"/> class.
	/// </summary>
	public ColorSettingsView()
	{
		// InitializeComponent loads the vision XAML and must run before any member touches its
		// named elements or bindings.
		InitializeComponent();
	}

#endregion
}
