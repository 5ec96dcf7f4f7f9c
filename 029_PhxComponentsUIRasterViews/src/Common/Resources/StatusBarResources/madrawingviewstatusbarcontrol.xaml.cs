/*
 * Code-behind for the MaDrawingViewStatusBarControl status bar. It has no code-level logic beyond
 * loading its markup.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.EnumBindings;
using Phx.Components.UI.BasicControls.Views;
using Phx.Components.UI.RasterViews.Common.ResourcesAndDefinitions.DrawingToolReaderElementStatus;
using Phx.Components.UI.RasterViews.ViewModels.DesignProjectControl;

namespace Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources;

/// <summary>
///     Interaction logic for MaDrawingViewStatusBarControl.xaml
/// </summary>
public partial class MaDrawingViewStatusBarControl
{
    #region Constructors and Destructors

    /// <summary>
    /// Named elements from the markup exist only after InitializeComponent has run in this
    /// constructor.
    /// </summary>
    public MaDrawingViewStatusBarControl()
    {
        this.InitializeComponent();
    }

    #endregion
}
