/*
 * Code-behind for the raster form preview status bar control. It contains no logic of its own
 * beyond the constructor, which loads the markup-defined content.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.EnumBindings;
using Phx.Components.UI.BasicControls.PopupWindowControls;
using Phx.Components.UI.BasicControls.Views;
using Phx.Components.UI.RasterViews.Common.Resources.PopupWindows.DrawingToolInfo;
using Phx.Components.UI.RasterViews.Common.ResourcesAndDefinitions.DrawingToolReaderElementStatus;
using Phx.Components.UI.RasterViews.Views.SwitchCapstan;
using Phx.Components.ViewModelFactory.SwitchCapstan;

namespace Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources;

/// <summary>
///     Interaction logic for RasterformPreviewStatusBarControl.xaml
/// </summary>
public partial class RasterformPreviewStatusBarControl
{
    #region Constructors and Destructors

    /// <summary>
    /// InitializeComponent creates the controls declared in the markup. Named elements can be used
    /// only after this call.
    /// </summary>
    public RasterformPreviewStatusBarControl()
    {
        this.InitializeComponent();
    }

    #endregion
}
