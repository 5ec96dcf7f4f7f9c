using System.Windows;

using Phx.Components.Infrastructure;
using Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;

namespace Phx.Components.UI.RasterViews.ViewModels.Options.DrawingView;

/// <summary>
///   Controller for the ViewOptionEditor
/// </summary>
public class ViewOptionEditorController
{
    /// <summary>
    ///   The child window view
    /// </summary>
    private DrawingViewOptionWindow? drawingViewOptionWindow;

    /// <summary>
    ///   The closed weak event
    /// </summary>
    private readonly WeakEvent closedWeakEvent = new();

    /// <summary>
    ///   Closes this instance.
    /// </summary>
    public void Close()
    {
        // With no window open there is nothing to do. This also makes a repeated Close do nothing,
        // so Closed fires once per shown window.
        if (drawingViewOptionWindow == null)
        {
            return;
        }

        drawingViewOptionWindow.Close();
        if (drawingViewOptionWindow.DataContext is ViewOptionWindowViewModel viewOptionsWindowViewModel)
        {
            // The handler is removed before Cleanup so the view model can no longer call back into
            // this controller.
            viewOptionsWindowViewModel.Closed -= OnClosed;
            viewOptionsWindowViewModel.Cleanup();
        }

        // Clearing the field is what lets a later Show open a new window.
        drawingViewOptionWindow = null;
        closedWeakEvent.FireEvent(this, EventArgs.Empty);
    }

    /// <summary>
    ///   Occurs when [closed event].
    /// </summary>
    public event EventHandler<EventArgs> Closed
    {
        add => closedWeakEvent.Add(value);
        remove => closedWeakEvent.Remove(value);
    }

    /// <summary>
    ///   Shows the specified "is knitwear".
    /// </summary>
    /// <param name="vmfRasterViewBaseOptionsViewModel">The VMF raster view base options view model.</param>
    /// <param name="isKw">if set to <c>true</c> [is knitwear].</param>
    public void Show(IVmfRasterViewBaseOptionsViewModel vmfRasterViewBaseOptionsViewModel, bool isKw)
    {
        // Only one window exists at a time. A Show while one is open is ignored, even for a
        // different options view model.
        if (drawingViewOptionWindow != null)
        {
            return;
        }

        var viewModel = new ViewOptionWindowViewModel(vmfRasterViewBaseOptionsViewModel, isKw);
        drawingViewOptionWindow = new DrawingViewOptionWindow
        {
            Owner = Application.Current.MainWindow,
            DataContext = viewModel
        };
        // Views that show the knitting element border colour need a taller window, at least 260.
        if (viewModel.DrawingViewOptionsControlViewModel is { SupportKnittingElementBorder: true })
        {
            drawingViewOptionWindow.MinHeight = 260;
        }

        drawingViewOptionWindow.InitViewModel();
        // OnClosed is attached only after InitViewModel and before Show, so a close request from
        // the window view model always reaches Close.
        viewModel.Closed += OnClosed;
        drawingViewOptionWindow.Show();
    }

    /// <summary>
    ///   Called when [closed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="eventArgs">The <see cref="EventArgs" /> instance containing the event data.</param>
    private void OnClosed(object? sender, EventArgs eventArgs)
    {
        Close();
    }
}
