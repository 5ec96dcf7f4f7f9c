/*
 * Code-behind for a pattern element drawing view status bar. It does nothing beyond loading its
 * markup.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.Common.ResourcesAndDefinitions.DrawingToolReaderElementStatus;
using Phx.Components.UI.RasterViews.ViewModels.DesignProjectControl;

namespace Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources;

/// <summary>
///     Interaction logic for PatternElementDrawingViewStatusBarControl.xaml
/// </summary>
public partial class PatternElementDrawingViewStatusBarControl
{
    #region Constructors and Destructors

    /// <summary>
    /// InitializeComponent must run before any named element of this control is used.
    /// </summary>
    public PatternElementDrawingViewStatusBarControl()
    {
        this.InitializeComponent();
    }

    #endregion
}
