/*
 * Code-behind for the evidence messages window. Besides loading its markup, it can open at a given
 * screen position.
 */
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.ViewModels.EvidenceMessages;

namespace Phx.Components.UI.RasterViews.Common.Resources.PopupWindows.EvidenceMessages;

/// <summary>
///     Interaction logic for EvidenceMessagesPopupWindow.xaml
/// </summary>
public partial class EvidenceMessagesPopupWindow
{
    #region Constructors and Destructors

    public EvidenceMessagesPopupWindow()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// The point is used as-is for Top and Left, so it must already be in device-independent units.
    /// </summary>
    public EvidenceMessagesPopupWindow(Point startupPosition)
    {
        this.InitializeComponent();

        this.Top = startupPosition.Y;
        this.Left = startupPosition.X;
    }

    #endregion
}
