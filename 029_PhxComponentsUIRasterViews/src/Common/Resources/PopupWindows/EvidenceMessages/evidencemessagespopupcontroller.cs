/*
 * Opens a window that lists evidence messages at the mouse pointer and closes it again. The window
 * is bound to the single view model passed in at construction. The controller holds at most one
 * window reference. Show does not open a second window while the current one is visible. Close
 * cleans up the window's view model, closes the window and forgets it, so the next Show builds a
 * new one.
 */
using System.Windows;
using System.Windows.Input;
using Phx.Components.UI.RasterViews.ViewModels.EvidenceMessages;

namespace Phx.Components.UI.RasterViews.Common.Resources.PopupWindows.EvidenceMessages;

public class EvidenceMessagesPopupController
{
    #region Constructors and Destructors

    public EvidenceMessagesPopupController(EvidenceMessagesViewModel evidenceMessagesViewModel)
    {
        this.EvidenceMessagesViewModel = evidenceMessagesViewModel;
    }

    #endregion

    #region Properties

    private EvidenceMessagesPopupWindow? EvidenceMessagesPopupWindow { get; set; }

    private EvidenceMessagesViewModel EvidenceMessagesViewModel { get; }

    #endregion

    #region Members

    /// <summary>
    /// A second Close finds the reference null and returns, so calling it repeatedly is harmless.
    /// </summary>
    public void Close()
    {
        if (this.EvidenceMessagesPopupWindow == null)
        {
            return;
        }

        this.EvidenceMessagesPopupWindow.CleanupViewModel();
        this.EvidenceMessagesPopupWindow.Close();
        this.EvidenceMessagesPopupWindow = null;
    }

    public void Show()
    {
        if (this.EvidenceMessagesViewModel == null)
        {
            return;
        }

        // A visible window is left as it is. A window that exists but is not visible is dropped
        // without being closed, and a new one is created below.
        if (this.EvidenceMessagesPopupWindow != null)
        {
            if (this.EvidenceMessagesPopupWindow.IsVisible)
            {
                return;
            }

            this.EvidenceMessagesPopupWindow = null;
        }

        if (this.EvidenceMessagesPopupWindow == null)
        {
            // PointToScreen gives device pixels, which are converted to device-independent units
            // before being used as Top and Left.
            if (Application.Current.MainWindow != null)
            {
                var mousePosition = Application.Current.MainWindow
                    .PointToScreen(Mouse.GetPosition(Application.Current.MainWindow));
                var source = PresentationSource.FromVisual(Application.Current.MainWindow);
                if (source?.CompositionTarget != null)
                {
                    mousePosition = source.CompositionTarget.TransformFromDevice.Transform(mousePosition);
                }

                // The window constructor copies the converted point straight into Top and Left, so
                // the window's top-left corner opens exactly at the cursor, with no offset.
                this.EvidenceMessagesPopupWindow =
                    new EvidenceMessagesPopupWindow(mousePosition)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this.EvidenceMessagesViewModel,
                    };

                // Only reached when a window was created above.
                this.EvidenceMessagesPopupWindow!.InitViewModel();
                this.EvidenceMessagesPopupWindow?.Show();
            }
        }
    }

    #endregion
}
