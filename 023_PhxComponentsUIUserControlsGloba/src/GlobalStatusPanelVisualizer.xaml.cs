/*
 * A StackPanel whose content is built by InitializeComponent from its paired XAML, adding one
 * bindable HostPanel property through which another Panel can be supplied by binding or markup.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.Infrastructure.Icons;
using Phx.Components.Infrastructure.UserSettings;
using Phx.Components.UI.BasicControls.BasicResources;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Communication;
using Phx.Components.UI.BasicControls.RibbonResources;

namespace Phx.Components.UI.UserControls.GlobalStatusVisualizer;

/// <summary>
/// Interaction logic for GlobalStatusPanelVisualizer.xaml
/// </summary>
public partial class GlobalStatusPanelVisualizer : StackPanel
{
    #region Data Fields

    /// <summary>
    /// Registered under the name "HostPanel" with a null default, so HostPanel reads null until
    /// something sets it.
    /// </summary>
    public static readonly DependencyProperty HostPanelProperty = DependencyProperty.Register(
        "HostPanel", typeof(Panel), typeof(GlobalStatusPanelVisualizer), new PropertyMetadata(null));

    #endregion

    #region Constructors

    public GlobalStatusPanelVisualizer() => InitializeComponent();

    #endregion

    #region Properties

    public Panel HostPanel
    {
        get => (Panel)GetValue(HostPanelProperty);
        set => SetValue(HostPanelProperty, value);
    }

    #endregion
}
