using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Shape.ShapeGradingDefaults;

/// <summary>
/// Interaction logic for ShapeGradingDefaultsView.xaml
/// </summary>
public partial class ShapeGradingDefaultsView : UserControlBase
{
    #region Constructors, Destructors
    /// <summary>
    /// Initializes a new instance of the <see cref="ShapeGradingDefaultsView"/> class.
    /// </summary>
    public ShapeGradingDefaultsView()
    {
        InitializeComponent();
    }
    #endregion Constructors, Destructors

    #region ViewModel
    /// <summary>
    /// Returns null while no data context is set; any other data context type makes the cast throw.
    /// </summary>
    public ShapeGradingDefaultsViewModel? ViewModel => (ShapeGradingDefaultsViewModel?)DataContext;
    #endregion ViewModel
}
