/*
 * Controls the single modeless color parameter editor window, bound to a
 * StitchTextureOptionViewModel and owned by the main window. Open creates and shows it only when
 * none exists. The window is then ended either by Close or by the user, and either route clears
 * the field and raises Closed exactly once.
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

public class ColorParameterEditorController
{
    private readonly WeakEvent closedWeakEvent = new();

    private ColorParameterEditorWindow colorParameterEditorWindow;
    
    /// <summary>
    /// Allows handlers to attach and detach
    /// </summary>
    public event EventHandler<EventArgs> Closed
    {
        add => closedWeakEvent.Add(value);
        remove => closedWeakEvent.Remove(value);
    }
 
    /// <summary>
    /// Removing OnClosed first matters because closing the window raises its Closed event; if still
    /// subscribed, OnClosed would fire Closed before this method fires it again.
    /// </summary>
    public void Close()
    {
        if (colorParameterEditorWindow == null)
        {
            return;
        }
        
        colorParameterEditorWindow.Closed -= OnClosed;
        colorParameterEditorWindow.Close();
        colorParameterEditorWindow = null;
        closedWeakEvent.FireEvent(this, EventArgs.Empty);
    }
    
    /// <summary>
    /// Ignored while a window exists, even if a different view model is passed; the Closed
    /// subscription is made before Show so a user close is always seen.
    /// </summary>
    public void Open(StitchTextureOptionViewModel viewmodel)
    {
        if (colorParameterEditorWindow != null)
        {
            return;
        }

        colorParameterEditorWindow = new ColorParameterEditorWindow
        {
            Owner = Application.Current.MainWindow,
            DataContext = viewmodel
        };
        
        colorParameterEditorWindow.InitViewModel();

        colorParameterEditorWindow.Closed += OnClosed;
        colorParameterEditorWindow.Show();
    }
    
    /// <summary>
    /// Handles a close initiated from the window itself; after it, Close returns early and Open may
    /// create a fresh window.
    /// </summary>
    private void OnClosed(object sender, EventArgs eventArgs)
    {
        colorParameterEditorWindow.Closed -= OnClosed;
        colorParameterEditorWindow = null;
        closedWeakEvent.FireEvent(this, EventArgs.Empty);
    }
}
