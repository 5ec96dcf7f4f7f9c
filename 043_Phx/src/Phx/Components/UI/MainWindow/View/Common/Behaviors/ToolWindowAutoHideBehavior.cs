/*
 * Turns closing a tool window in a DockSite into auto-hiding it, and brings it back docked or
 * floating when its auto-hide popup opens. On close, each tool window's view model records whether
 * the window was floating in IsAlwaysFloatingAutoHideBehavior and is marked inactive and closed.
 * The window is then docked and auto-hidden, and the close is cancelled. When the popup opens, the
 * view model is marked active and open again, and that flag decides between docking and floating.
 * Both handlers do nothing while MainWindowBaseView.IsLoadingLayout is set. A floating window's
 * Activated event is hooked on reopen and unhooked on close.
 */
using System.Windows;
using System.Windows.Input;

using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Docking;

using Microsoft.Xaml.Behaviors;

using Phx.Components.UI.MainWindow.View.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel;

namespace Phx.Components.UI.MainWindow.View.Common.Behaviors;

public class ToolWindowAutoHideBehavior : Behavior<DockSite>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.WindowAutoHidePopupOpened += AssociatedObjectOnWindowAutoHidePopupOpened;
        AssociatedObject.WindowsClosing += AssociatedObjectOnWindowsClosing;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.WindowAutoHidePopupOpened -= AssociatedObjectOnWindowAutoHidePopupOpened;
        AssociatedObject.WindowsClosing -= AssociatedObjectOnWindowsClosing;
        base.OnDetaching();
    }

    /// <summary>
    /// Cancel is set for the whole event after the loop, so any non-tool windows in e.Windows stay
    /// open as well. During layout loading the early return leaves the close uncancelled.
    /// </summary>
    private void AssociatedObjectOnWindowsClosing(object sender, DockingWindowsEventArgs e)
    {
        if (MainWindowBaseView.IsLoadingLayout)
        {
            return;
        }

        foreach (var dockingWindow in e.Windows)
        {
            if (sender is DockSite)
            {
                if (dockingWindow is ToolWindow toolWindow)
                {
                    if (!toolWindow.IsFloating)
                    {
                        if (toolWindow.Content is ToolWindowViewModelBase toolWindowViewModelBase)
                        {
                            toolWindowViewModelBase.IsAlwaysFloatingAutoHideBehavior = false;
                            toolWindowViewModelBase.IsActive = false;
                            toolWindowViewModelBase.IsOpen = false;
                        }
                    }
                    else
                    {
                        if (toolWindow.Content is ToolWindowViewModelBase toolWindowViewModelBase)
                        {
                            toolWindowViewModelBase.IsAlwaysFloatingAutoHideBehavior = true;
                            toolWindowViewModelBase.IsActive = false;
                            toolWindowViewModelBase.IsOpen = false;
                        }
                    }

                    // Looked up before Dock(), while a floating tool window still sits in its own
                    // host window. Removing the handler first means a later float does not add it
                    // a second time.
                    var window = Window.GetWindow(toolWindow);
                    if (window != null)
                    {
                        window.Activated -= WindowToolWindow_Activated;
                    }

                    toolWindow.Dock();
                    toolWindow.AutoHide();
                }
            }
        }

        e.Cancel = true;
        e.Handled = true;
    }

    private void AssociatedObjectOnWindowAutoHidePopupOpened(object sender, DockingWindowEventArgs e)
    {
        if (MainWindowBaseView.IsLoadingLayout)
        {
            return;
        }

        // Every return after this point restores the saved cursor, so the wait cursor shows only
        // while the window is docked or floated.
        var oldCursor = Mouse.OverrideCursor;
        Mouse.OverrideCursor = Cursors.Wait;

        if (sender is DockSite dockSite)
        {
            if (e.Window is ToolWindow toolWindow)
            {
                if (toolWindow.Content is ToolWindowViewModelBase toolWindowViewModelBase)
                {
                    toolWindowViewModelBase.IsActive = true;
                    toolWindowViewModelBase.IsOpen = true;

                    // Windows that were docked when closed go back to docked and skip the floating
                    // logic.
                    if (!toolWindowViewModelBase.IsAlwaysFloatingAutoHideBehavior)
                    {
                        toolWindow.Dock();
                        Mouse.OverrideCursor = oldCursor;
                        return;
                    }

                    // If other floating hosts already exist, Float() is called without a position.
                    // Otherwise the window floats at the view model's InitialFloatingPoint and
                    // InitialFloatingSize, which default to (200, 200) and 600×480.
                    if (dockSite.FloatingDockHosts.Count > 0)
                    {
                        toolWindow.Float();

                        foreach (var floatingDockHost in dockSite.FloatingDockHosts)
                        {
                            if (floatingDockHost.Child is ToolWindowContainer toolWindowContainer)
                            {
                                // If any floating container already holds more than one window,
                                // the method stops after floating, without the position write-back
                                // or the Activated hook.
                                if (toolWindowContainer.Windows.Count > 1)
                                {
                                    Mouse.OverrideCursor = oldCursor;
                                    return;
                                }
                            }
                        }

                        var windowToolWindow = Window.GetWindow(toolWindow);
                        if (windowToolWindow == null)
                        {
                            Mouse.OverrideCursor = oldCursor;
                            return;
                        }

                        // The position read here is written back below, but only once every
                        // floating host's selected tool window is confirmed to belong to a window.
                        double windowLeft = windowToolWindow.Left;
                        double windowTop = windowToolWindow.Top;

                        foreach (var floatingDockHost in dockSite.FloatingDockHosts)
                        {
                            var selectedToolWindow = (floatingDockHost.Child as ToolWindowContainer)?.SelectedToolWindow;
                            if (selectedToolWindow != null)
                            {
                                var window = Window.GetWindow(selectedToolWindow);
                                if (window == null)
                                {
                                    Mouse.OverrideCursor = oldCursor;
                                    return;
                                }
                            }
                        }

                        windowToolWindow.Left = windowLeft;
                        windowToolWindow.Top = windowTop;

                        Mouse.OverrideCursor = oldCursor;

                        // Unhooked again in the closing handler.
                        windowToolWindow.Activated += WindowToolWindow_Activated;
                        return;
                    }
                    else
                    {
                        toolWindow.Float(toolWindowViewModelBase.InitialFloatingPoint, toolWindowViewModelBase.InitialFloatingSize);
                    }
                }
                else
                {
                    toolWindow.Dock();
                }

                // Reached only when the window was floated at its initial point or when the
                // content is not a tool window view model.
                toolWindow.SetValue(DockingWindow.IsSelectedProperty, true);
            }
        }

        Mouse.OverrideCursor = oldCursor;
    }

    /// <summary>
    /// Forwards activation of the floating host window to the view model of the DockSite's current
    /// active tool window. That view model is read from DataContext, unlike the other handlers,
    /// which read Content.
    /// </summary>
    private void WindowToolWindow_Activated(object sender, System.EventArgs e)
    {
        var activeWindow = AssociatedObject.ActiveWindow;
        if (activeWindow is ToolWindow toolWindow)
        {
            if (toolWindow.DataContext is ToolWindowViewModelBase toolWindowViewModelBase)
            {
                toolWindowViewModelBase.OnActivated();
            }
        }
    }
}
