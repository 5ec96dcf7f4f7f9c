/*
 * Code-behind for a content control whose look comes from its XAML, adding a single bindable
 * brush, RightForeground, for the right slot. The brush stays null until a binding or setter
 * supplies one, and the constructor only loads the XAML.
 */
using System.Windows;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModel;
using static Phx.Components.Data.PatternData.Tables.ColorRanges;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;
using System.Windows.Controls;
using System.Windows.Media;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls.Slot;

/// <summary>
/// Interaktionslogik für YarnCarrierContentControl.xaml
/// </summary>
public partial class YarnCarrierContentControl : ContentControl
{
    /// <summary>
    /// Brush for the right slot
    /// </summary>
    public Brush RightForeground
    {
        get { return (Brush)GetValue(RightForegroundProperty); }
        set { SetValue(RightForegroundProperty, value); }
    }

    public static readonly DependencyProperty RightForegroundProperty =
        DependencyProperty.Register("RightForeground", typeof(Brush), typeof(YarnCarrierContentControl), new PropertyMetadata(null));

    public YarnCarrierContentControl()
    {
        InitializeComponent();
    }
}
