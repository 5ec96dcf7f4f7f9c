/*
 * Code-behind for a content control whose whole look comes from its XAML, which the constructor
 * loads.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls.Slot;

/// <summary>
/// Interaktionslogik für TechnicalColorContentControl.xaml
/// </summary>
public partial class TechnicalColorContentControl : ContentControl
{
    public TechnicalColorContentControl()
    {
        InitializeComponent();
    }
}
