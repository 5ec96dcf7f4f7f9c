/*
 * Code-behind for the split vertical technic drawing view status bar control. It has no logic
 * beyond loading its markup in the constructor.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.EnumBindings;
using Phx.Components.UI.BasicControls.Views;
using Phx.Components.UI.RasterViews.Common.ResourcesAndDefinitions.DrawingToolReaderElementStatus;
using Phx.Components.UI.RasterViews.ViewModels.DesignProjectControl;

namespace Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources;

/// <summary>
///     Interaction logic for SplitVerticalTechnicDrawingViewStatusBarControl.xaml
/// </summary>
public partial class SplitVerticalTechnicDrawingViewStatusBarControl
{
    #region Constructors and Destructors

    /// <summary>
    /// InitializeComponent creates the markup-declared controls, so any use of named elements has
    /// to come after this call.
    /// </summary>
    public SplitVerticalTechnicDrawingViewStatusBarControl()
    {
        this.InitializeComponent();
    }

    #endregion
}
