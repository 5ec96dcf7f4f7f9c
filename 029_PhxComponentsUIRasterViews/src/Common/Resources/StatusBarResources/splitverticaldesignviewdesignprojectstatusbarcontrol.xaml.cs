/*
 * Code-behind for a split vertical design view design project status bar. It does nothing beyond
 * loading its markup.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.Common.ResourcesAndDefinitions.DrawingToolReaderElementStatus;
using Phx.Components.UI.RasterViews.ViewModels.DesignProjectControl;

namespace Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources;

/// <summary>
///     Interaction logic for SplitVerticalDesignViewDesignProjectStatusBarControl.xaml
/// </summary>
public partial class SplitVerticalDesignViewDesignProjectStatusBarControl
{
    #region Constructors and Destructors

    /// <summary>
    /// InitializeComponent must run first, because the controls declared in the markup do not exist
    /// before it.
    /// </summary>
    public SplitVerticalDesignViewDesignProjectStatusBarControl()
    {
        this.InitializeComponent();
    }

    #endregion
}
