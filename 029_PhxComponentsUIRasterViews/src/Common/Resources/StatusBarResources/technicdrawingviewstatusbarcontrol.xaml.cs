/*
 * Code-behind for the technic drawing view status bar. Its constructor does nothing but load the
 * markup.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.Common.ResourcesAndDefinitions.DrawingToolReaderElementStatus;
using Phx.Components.UI.RasterViews.ViewModels.DesignProjectControl;

namespace Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources;

/// <summary>
///     Interaction logic for TechnicDrawingViewStatusBarControl.xaml
/// </summary>
public partial class TechnicDrawingViewStatusBarControl
{
    #region Constructors and Destructors

    /// <summary>
    /// Named elements from the markup are available only once InitializeComponent has returned.
    /// </summary>
    public TechnicDrawingViewStatusBarControl()
    {
        this.InitializeComponent();
    }

    #endregion
}
