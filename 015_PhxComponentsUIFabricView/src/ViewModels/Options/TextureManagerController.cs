/*
 * Manages a single modeless texture manager window bound to a StitchTextureOptionViewModel and
 * owned by the main window. Open does nothing while the window exists. Whether ended by Close or
 * by the user, the window reference is dropped and Closed is raised once through closedWeakEvent.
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

public class TextureManagerController
{
    private readonly WeakEvent closedWeakEvent = new();

    private TextureManagerWindow textureManagerWindow;
    
    /// <summary>
    /// Allows handlers to attach and detach
    /// </summary>
    public event EventHandler<EventArgs> Closed
    {
        add => closedWeakEvent.Add(value);
        remove => closedWeakEvent.Remove(value);
    }
 
    /// <summary>
    /// OnClosed is detached first; otherwise closing the window here would also run OnClosed and
    /// raise Closed twice.
    /// </summary>
    public void Close()
    {
        if (textureManagerWindow == null)
        {
            return;
        }

        textureManagerWindow.Closed -= OnClosed;
        textureManagerWindow.Close();
        textureManagerWindow = null;
        closedWeakEvent.FireEvent(this, EventArgs.Empty);
    }
    
    /// <summary>
    /// A second Open while the window is shown is ignored; InitViewModel is called before Show, and
    /// the Closed hook is attached before the window appears.
    /// </summary>
    public void Open(StitchTextureOptionViewModel viewmodel)
    {
        if (textureManagerWindow != null)
        {
            return;
        }

        textureManagerWindow = new TextureManagerWindow
        {
            Owner = Application.Current.MainWindow,
            DataContext = viewmodel
        };
        
        textureManagerWindow.InitViewModel();

        textureManagerWindow.Closed += OnClosed;
        textureManagerWindow.Show();
    }
    
    /// <summary>
    /// Runs when the user closes the window; the cleared field makes a later Close a no-op and
    /// allows a new Open.
    /// </summary>
    private void OnClosed(object sender, EventArgs eventArgs)
    {
        textureManagerWindow.Closed -= OnClosed;
        textureManagerWindow = null;
        closedWeakEvent.FireEvent(this, EventArgs.Empty);
    }
}
