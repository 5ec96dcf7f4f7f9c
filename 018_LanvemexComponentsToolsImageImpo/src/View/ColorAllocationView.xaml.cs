using System.Windows.Controls;

namespace Phx.Components.Tools.ImageImport.View;

/// <summary>
/// Interaction logic for ColorAllocationView.xaml
/// </summary>
public partial class ColorAllocationView: UserControl
{
#region Construction

	/// <summary>
	/// Initializes a new instance of the <see cref="ColorAllocationView"/> class.
	/// </summary>
	public ColorAllocationView()
	{
		// InitializeComponent loads the XAML and must run first, since named elements and bindings
		// do not exist until it returns.
		InitializeComponent();
	}

#endregion
}
