/*
 * Code-behind for a pattern element raster form drawing view status bar. Its constructor only
 * loads the markup.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.Common.ResourcesAndDefinitions.DrawingToolReaderElementStatus;
using Phx.Components.UI.RasterViews.ViewModels.DesignProjectControl;

namespace Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources;

/// <summary>
///     Interaction logic for PatternElementRasterformDrawingViewStatusBarControl.xaml
/// </summary>
public partial class PatternElementRasterformDrawingViewStatusBarControl
{
    #region Constructors and Destructors

    /// <summary>
    /// InitializeComponent builds the controls declared in the markup. They do not exist until it
    /// has run.
    /// </summary>
    public PatternElementRasterformDrawingViewStatusBarControl()
    {
        this.InitializeComponent();
    }

    #endregion
}
