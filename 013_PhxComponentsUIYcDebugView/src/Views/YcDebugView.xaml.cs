namespace Phx.Components.UI.YcDebugView.Views;

using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for YcDebugView.xaml.
/// </summary>
public partial class YcDebugView : Grid
{
    /// <summary>
    /// Initializes a new instance of the <see cref="YcDebugView"/> class.
    /// </summary>
    public YcDebugView()
    {
        // Builds the visual tree declared in YcDebugView.xaml; bindings to the view model take
        // effect only after this runs.
        this.InitializeComponent();
    }
}
