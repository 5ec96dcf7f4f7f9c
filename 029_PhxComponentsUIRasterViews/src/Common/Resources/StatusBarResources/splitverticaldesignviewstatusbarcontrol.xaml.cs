/*
 * Code-behind for the split vertical design view status bar control. Its only code is the
 * constructor, which loads the markup.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.EnumBindings;
using Phx.Components.UI.BasicControls.Views;
using Phx.Components.UI.RasterViews.Common.ResourcesAndDefinitions.DrawingToolReaderElementStatus;
using Phx.Components.UI.RasterViews.ViewModels.DesignProjectControl;

namespace Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources;

/// <summary>
///     Interaction logic for SplitVerticalDesignViewStatusBarControl.xaml
/// </summary>
public partial class SplitVerticalDesignViewStatusBarControl
{
    #region Constructors and Destructors

    /// <summary>
    /// Calling InitializeComponent creates the markup-declared controls. Code that uses named
    /// elements must run after it.
    /// </summary>
    public SplitVerticalDesignViewStatusBarControl()
    {
        this.InitializeComponent();
    }

    #endregion
}
