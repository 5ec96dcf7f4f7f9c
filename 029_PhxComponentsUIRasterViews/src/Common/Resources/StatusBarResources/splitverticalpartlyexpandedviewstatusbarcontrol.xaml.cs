/*
 * Code-behind for the split vertical partly expanded drawing view status bar. It only loads its
 * markup.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Views;
using Phx.Components.UI.RasterViews.Common.ResourcesAndDefinitions.DrawingToolReaderElementStatus;
using Phx.Components.UI.RasterViews.ViewModels.DesignProjectControl;

namespace Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources;

public partial class SplitVerticalPartlyExpandedDrawingViewStatusBarControl
{
    #region Constructors and Destructors

    public SplitVerticalPartlyExpandedDrawingViewStatusBarControl()
    {
        // Controls declared in the markup exist only after InitializeComponent has run here.
        this.InitializeComponent();
    }

    #endregion
}
