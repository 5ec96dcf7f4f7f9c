/*
 * Adds a "save as default" item to the docking context menu for this tool window; the item is
 * enabled only while the window floats. The command reads the hosting WPF window's size and
 * position and passes them to the abstract save methods that subclasses implement.
 */
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Translation;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.MainWindow.ViewModel;

public abstract class ToolWindowViewModelBaseDefaultLayout<TViewModel> : ToolWindowViewModelBase<TViewModel> where TViewModel : IToolWindowContentViewModel
{
    protected abstract void SaveInitialFloatingPoint(double initialLeft, double initialTop);
    protected abstract void SaveInitialSize(double initialHeight, double initialWidth);

    protected ToolWindowViewModelBaseDefaultLayout(MainWindowViewModelBase mainWindowViewModel, ToolWindowType toolWindowType, Func<TViewModel> getViewModelFunction) : base(mainWindowViewModel, toolWindowType, getViewModelFunction)
    {
        // A class handler on UIElement receives every MenuOpening event for all elements. Each
        // constructed instance adds its own handler, which then filters by sender and window
        // content.
        EventManager.RegisterClassHandler(typeof(UIElement), ActiproSoftware.Windows.Controls.Docking.DockSite.MenuOpeningEvent, new EventHandler<ActiproSoftware.Windows.Controls.Docking.DockingMenuEventArgs>(OnContextMenuOpeningEvent));
        SaveAsDefaultCommand = new(OnSaveAsDefaultCommandExecute, null, true);
    }

    protected ToolWindowViewModelBaseDefaultLayout(MainWindowViewModelBase mainWindowViewModel, ToolWindowType toolWindowType, TViewModel viewModel) : base(mainWindowViewModel, toolWindowType, viewModel)
    {
        EventManager.RegisterClassHandler(typeof(UIElement), ActiproSoftware.Windows.Controls.Docking.DockSite.MenuOpeningEvent, new EventHandler<ActiproSoftware.Windows.Controls.Docking.DockingMenuEventArgs>(OnContextMenuOpeningEvent));
        SaveAsDefaultCommand = new(OnSaveAsDefaultCommandExecute, null, true);
    }

    public ActionRibbonCommand<ActiproSoftware.Windows.Controls.Docking.ToolWindow> SaveAsDefaultCommand { get; set; }

    protected virtual void OnSaveAsDefaultCommandExecute(ActiproSoftware.Windows.Controls.Docking.ToolWindow sender)
    {
        // GetWindow returns null when the tool window is not hosted in a Window, and then nothing
        // is saved.
        var w = Window.GetWindow(sender);
        if (w == null)
        {
            return;
        }

        // Height is passed before width, matching the parameter order of SaveInitialSize.
        SaveInitialSize(w.Height, w.Width);
        SaveInitialFloatingPoint(w.Left, w.Top);
    }

    private void OnContextMenuOpeningEvent(object sender, ActiproSoftware.Windows.Controls.Docking.DockingMenuEventArgs e)
    {
        // Only menus raised with a DocumentWindow as sender go on.
        if (!(sender is ActiproSoftware.Windows.Controls.Docking.DocumentWindow))
        {
            return;
        }

        // When e.Window is set, the menu is handled only if that window's Content is this view
        // model. A null e.Window passes this filter.
        if (e.Window != null && ((ContentControl)e.Window).Content != this)
        {
            return;
        }

        MenuItem menuItem = new()
        {
            Header = TranslationManager.Translation["ToolWindow_SaveAsDefault_Label"].ToString(),
            Command = SaveAsDefaultCommand,
            CommandParameter = e.Window,
        };

        if (!IsFloating)
        {
            menuItem.IsEnabled = false;
        }

        // The item is inserted before the last existing entry. An empty menu would give index -1,
        // and Insert would throw ArgumentOutOfRangeException.
        e.Menu.Items.Insert(e.Menu.Items.Count - 1, menuItem);
    }
}
