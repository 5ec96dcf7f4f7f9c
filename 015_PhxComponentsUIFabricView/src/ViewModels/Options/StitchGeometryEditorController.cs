/*
 * Keeps one modeless stitch geometry editor window alive at a time, owned by the main window and
 * bound to the OptionViewModel given to Open. Closing by code or by the user resets the window
 * field and notifies Closed subscribers once.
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
using Phx.Components.UI.RasterViews.Interactivity;
using Phx.Components.UI.WindowSystem.Service;
using Phx.Components.UI.WindowSystem.ValueTypes;
using Phx.Components.ViewModelFactory.Base;
using Phx.Plugins.Common;

namespace Phx.Components.UI.FabricView.ViewModels.Options;

public class StitchGeometryEditorController
{
    private readonly WeakEvent closedWeakEvent = new();

    private StitchGeometryEditorWindow stitchGeometryEditorWindow;
    
    /// <summary>
    /// Allows handlers to attach and detach
    /// </summary>
    public event EventHandler<EventArgs> Closed
    {
        add => closedWeakEvent.Add(value);
        remove => closedWeakEvent.Remove(value);
    }
 
    /// <summary>
    /// Unsubscribes OnClosed before closing so the window's own Closed event cannot run OnClosed
    /// and fire Closed twice.
    /// </summary>
    public void Close()
    {
        if (stitchGeometryEditorWindow == null)
        {
            return;
        }

        stitchGeometryEditorWindow.Closed -= OnClosed;
        stitchGeometryEditorWindow.Close();
        stitchGeometryEditorWindow = null;
        closedWeakEvent.FireEvent(this, EventArgs.Empty);
    }
    
    /// <summary>
    /// Returns at once while a window is open; otherwise InitViewModel runs on the new window
    /// before it is shown.
    /// </summary>
    public void Open(OptionViewModel viewmodel)
    {
        if (stitchGeometryEditorWindow != null)
        {
            return;
        }

        stitchGeometryEditorWindow = new StitchGeometryEditorWindow
        {
            Owner = Application.Current.MainWindow,
            DataContext = viewmodel
        };
        
        stitchGeometryEditorWindow.InitViewModel();

        stitchGeometryEditorWindow.Closed += OnClosed;
        stitchGeometryEditorWindow.Show();
    }
    
    /// <summary>
    /// Covers the user closing the window; the field is cleared so Close becomes a no-op and Open
    /// can build a new window.
    /// </summary>
    private void OnClosed(object sender, EventArgs eventArgs)
    {
        stitchGeometryEditorWindow.Closed -= OnClosed;
        stitchGeometryEditorWindow = null;
        closedWeakEvent.FireEvent(this, EventArgs.Empty);
    }
}
