/*
 * A StackPanel whose content comes only from its paired XAML, loaded in the constructor, with no
 * properties or behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Phx.Components.Infrastructure.Icons;
using Phx.Components.UI.BasicControls.BasicResources;
using Phx.Components.UI.BasicControls.Interfaces.AlertBox;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Communication;
using Phx.Components.UI.BasicControls.RibbonResources;

namespace Phx.Components.UI.UserControls.GlobalStatusVisualizer;

/// <summary>
/// Interaction logic for GlobalStatusVisualizer.xaml
/// </summary>
public partial class GlobalStatusVisualizer : StackPanel
{
    #region Constructors

    /// <summary>
    /// InitializeComponent runs here so the XAML-defined children exist once construction finishes.
    /// </summary>
    public GlobalStatusVisualizer() => InitializeComponent();

    #endregion
}
