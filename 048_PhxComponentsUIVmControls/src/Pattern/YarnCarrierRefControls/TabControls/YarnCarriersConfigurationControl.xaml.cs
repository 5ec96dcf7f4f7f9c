/*
 * Code-behind for a user control that exposes its data context as a YarnCarriersDataViewModel and
 * clears it on cleanup.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModel;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.TabControls;

/// <summary>
/// Interaction logic for YarnCarriersConfigurationControl.xaml
/// </summary>
public partial class YarnCarriersConfigurationControl : UserControlBase
{
    public YarnCarriersConfigurationControl()
    {
        this.InitializeComponent();
    }

    public override void Cleanup()
    {
        this.DataContext = null;
    }

    /// <summary>
    /// Returns null when the data context is another type.
    /// </summary>
    public YarnCarriersDataViewModel ViewModel
    {
        get => this.DataContext as YarnCarriersDataViewModel;
        set => this.DataContext = value;
    }

    /// <summary>
    /// Marking the event handled stops it bubbling further to outer scroll handlers.
    /// </summary>
    private void ScrollViewerProperties_OnScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        e.Handled = true;
    }
}
