/*
 * Code-behind that loads the monitor layout and forwards the refresh button click to the view
 * model.
 */
using System.Windows;

namespace Phx.Components.UI.VmControls.Common.GlobalStatusMonitor;

/// <summary>
///     Interaction logic for GlobalStatusMonitorView.xaml
/// </summary>
public partial class GlobalStatusMonitorView
{
    public GlobalStatusMonitorView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// DataContext must be a GlobalStatusMonitorViewModel before the button is clicked; otherwise
    /// ViewModel is null.
    /// </summary>
    public GlobalStatusMonitorViewModel ViewModel => (DataContext as GlobalStatusMonitorViewModel)!;

    private void RefreshButton_Click(object sender, RoutedEventArgs e)
    {
        ViewModel.Refresh();
    }
}
