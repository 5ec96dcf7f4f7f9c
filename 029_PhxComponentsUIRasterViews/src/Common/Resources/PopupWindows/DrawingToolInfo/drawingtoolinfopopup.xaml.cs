/*
 * Code-behind for the drawing tool info popup window; its constructor only loads the
 * markup-defined content through InitializeComponent.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.RasterViews.Common.Resources.PopupWindows.DrawingToolInfo;

/// <summary>
///     Interaction logic for DrawingToolInfoPopup.xaml
/// </summary>
public partial class DrawingToolInfoPopup
{
    #region Constructors and Destructors

    public DrawingToolInfoPopup()
    {
        this.InitializeComponent();
    }

    #endregion
}
