using System.Windows.Controls;

namespace Phx.Components.Tools.ImageImport.View;

/// <summary>
/// Interaction logic for ProcessingView.xaml
/// </summary>
public partial class ProcessingView: UserControl
{
#region Construction

	/// <summary>
	/// Initializes a new instance of the <see cref="ProcessingView"/> class.
	/// </summary>
	public ProcessingView()
	{
		// Loads the XAML-declared progress layout; named elements are null until this call
		// completes.
		InitializeComponent();
	}

#endregion
}
