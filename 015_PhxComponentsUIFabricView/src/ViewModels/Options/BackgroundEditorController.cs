/*
 * Manages at most one modeless background editor window, owned by the application's main window
 * and bound to the option view model passed to Open. The window can end either through Close or by
 * the user closing it. Both paths drop the window reference and raise Closed through
 * closedWeakEvent, so subscribers hear of the end once per window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ExternalRasterView;
using Phx.Components.Infrastructure;
using Phx.Components.Native.Rendering.DirectX.DirectXFramework;
using Phx.Components.Native.Types;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Interfaces;
using Phx.Components.UI.FabricView.Common.Resources;
using BackgroundEditorWindow = Phx.Components.UI.YcView.Common.Resources.BackgroundEditorWindow;
using Phx.Components.UI.RasterViews.Interactivity;
using Phx.Components.UI.WindowSystem.Service;
using Phx.Components.UI.WindowSystem.ValueTypes;
using Phx.Components.ViewModelFactory.Base;
using Phx.Plugins.Common;

namespace Phx.Components.UI.FabricView.ViewModels.Options;

public class BackgroundEditorController
{
    private readonly WeakEvent closedWeakEvent = new();
    
    private BackgroundEditorWindow backgroundEditorWindow;

    /// <summary>
    /// Allows handlers to attach and detach
    /// </summary>
    public event EventHandler<EventArgs> Closed
    {
        add => closedWeakEvent.Add(value);
        remove => closedWeakEvent.Remove(value);
    }
 
    /// <summary>
    /// OnClosed is unhooked before the window is closed, so this path does not also run OnClosed
    /// and raise Closed a second time.
    /// </summary>
    public void Close()
    {
        if (backgroundEditorWindow == null)
        {
            return;
        }

        backgroundEditorWindow.Closed -= OnClosed;
        backgroundEditorWindow.Close();
        backgroundEditorWindow = null;
        closedWeakEvent.FireEvent(this, EventArgs.Empty);
    }
    
    /// <summary>
    /// A call while the window is open is ignored and keeps the first view model; InitViewModel
    /// runs before Show, so the window is prepared when it appears.
    /// </summary>
    public void Open(OptionViewModelBase viewmodel)
    {
        if (backgroundEditorWindow != null)
        {
            return;
        }

        backgroundEditorWindow = new BackgroundEditorWindow
        {
            Owner = Application.Current.MainWindow,
            DataContext = viewmodel
        };
        
        backgroundEditorWindow.InitViewModel();

        backgroundEditorWindow.Closed += OnClosed;
        backgroundEditorWindow.Show();
    }
    
    /// <summary>
    /// Runs when the user closes the window; clearing the field lets the next Open create a new
    /// one.
    /// </summary>
    private void OnClosed(object sender, EventArgs eventArgs)
    {
        backgroundEditorWindow.Closed -= OnClosed;
        backgroundEditorWindow = null;
        closedWeakEvent.FireEvent(this, EventArgs.Empty);
    }
}
