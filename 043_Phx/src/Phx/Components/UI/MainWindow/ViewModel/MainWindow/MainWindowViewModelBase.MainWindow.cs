using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.MainWindow.Helper;
using Phx.Components.ViewModelFactory.Option.Layout;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Translation;

namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow;

/// <summary>
/// The part of the main window view model that the view, the services and the ribbons call and
/// that no other piece holds: the single document flag, the layout getters, the key and mouse
/// routing from the view, the Actipro texts and the handlers of the interprocess notifications.
/// </summary>
public abstract partial class MainWindowViewModelBase
{
    /// <summary>
    /// True in the main windows that edit one element (knitting element, pattern element, colour
    /// and knitting arrangement, jacquard); they set it in their constructors. Their one document
    /// is not taken from the dock site's primary document.
    /// </summary>
    public bool IsSingleDocumentApplication
    {
        get => isSingleDocumentApplication;
        protected set => isSingleDocumentApplication = value;
    }

    /// <summary>
    /// True while InitializeLayout applies a saved layout, so that layout changes raised meanwhile
    /// can be told apart from the user's.
    /// </summary>
    public bool IsLoadingLayout { get; private set; }

    /// <summary>
    /// Applies the layout and the window placement of a layout configuration entry; the open
    /// document windows are kept.
    /// </summary>
    public void ReloadLayout(ILayoutConfigurationItemViewModel layoutConfigurationItemViewModel)
    {
        ReloadLayout(layoutConfigurationItemViewModel?.Layout, layoutConfigurationItemViewModel?.MainWindowPositionSizeAndWindowsState);
    }

    /// <summary>
    /// The layout of the tool windows, as a layout configuration stores it. Null while no dock
    /// site is assigned.
    /// </summary>
    public XElement GetToolWindowLayout()
    {
        return GetLayout(DockSiteSerializationBehavior.ToolWindowsOnly);
    }

    /// <summary>
    /// The layout of the tool windows and the document windows. Null while no dock site is
    /// assigned.
    /// </summary>
    public XElement GetCompleteLayout()
    {
        return GetLayout(DockSiteSerializationBehavior.All);
    }

    /// <summary>
    /// Written with the serializer that loaded the layout, so the data of tool windows that were
    /// not opened in this run of the program is written back out too.
    /// </summary>
    private XElement GetLayout(DockSiteSerializationBehavior serializationBehavior)
    {
        if (DockSiteControl == null)
        {
            return null;
        }

        var previousBehavior = dockSiteLayoutSerializer.SerializationBehavior;
        dockSiteLayoutSerializer.SerializationBehavior = serializationBehavior;
        try
        {
            return XElement.Parse(dockSiteLayoutSerializer.SaveToString(DockSiteControl));
        }
        finally
        {
            dockSiteLayoutSerializer.SerializationBehavior = previousBehavior;
        }
    }

    /// <summary>
    /// The views of the open document windows, one element each as LoadViewConfiguration reads
    /// them back; documents whose view has no serializer are not stored.
    /// </summary>
    public XElement GetCurrentViewConfiguration()
    {
        var viewConfiguration = new XElement("ViewConfiguration");
        foreach (var documentWindowViewModel in GetOpenDocumentWindowViewModels())
        {
            if (!documentWindowViewModel.OpenViewParameter.CanBeSerialized)
            {
                continue;
            }

            XElement view = documentWindowViewModel.OpenViewParameter switch
            {
                OpenStitchNotationViewParameterBase parameter => OpenStitchNotationViewParameterSerializer.Save(parameter),
                OpenFabricView2ParameterBase parameter => OpenFabricView2ParameterSerializer.Save(parameter),
                OpenFabricViewParameterBase parameter => OpenFabricViewParameterSerializer.Save(parameter),
                OpenGradingViewParameter parameter => OpenGradingViewParameterSerializer.Save(parameter),
                OpenLineShapeViewParameter parameter => OpenLineShapeViewParameterSerializer.Save(parameter),
                OpenRasterViewKnittingElementParameter parameter => OpenRasterViewKnittingElementParameterSerializer.Save(parameter),
                OpenRasterViewPatternElementParameter parameter => OpenRasterViewPatternElementParameterSerializer.Save(parameter),
                OpenRasterViewJacquardParameter parameter => OpenRasterViewJacquardParameterSerializer.Save(parameter),
                OpenRasterViewCaParameter parameter => OpenRasterViewColorArrangeElementParameterSerializer.Save(parameter),
                OpenRasterViewMaParameter parameter => OpenRasterViewKnittingArrangeElementParameterSerializer.Save(parameter),
                OpenRasterViewSinglePatternViewParameterBase parameter => OpenRasterViewSinglePatternViewParameterSerializer.Save(parameter),
                _ => null
            };

            if (view != null)
            {
                viewConfiguration.Add(view);
            }
        }

        return viewConfiguration;
    }

    /// <summary>
    /// Position, size and state of the main window as SetPositionSizeAndWindowsState reads it;
    /// null without a main window.
    /// </summary>
    public string GetMainWindowPositionSizeAndWindowsState()
    {
        return Application.Current?.MainWindow?.GetPositionSizeAndWindowsState();
    }

    /// <summary>
    /// Offers a key to one handler after another and stops at the first that handles it: the
    /// mouse-over client (when its hot key may be handled by mouse-over), the active docking
    /// window holding the key's source, the active tool window holding the keyboard focus, any
    /// focused window that is a hot key client, and finally this view model.
    /// </summary>
    public void DelegateHotKey(KeyEventArgs keyEventArgs)
    {
        var handled = false;

        var activeToolWindowViewModel = ToolWindowItems.FirstOrDefault(itm => itm.IsActive && itm.IsSelected && itm.IsOpen);

        if (currentHotKeyMouseOverClient != null)
        {
            var hotKey = HotkeyConfiguration.GetHotKey(currentHotKeyMouseOverClient, keyEventArgs);
            if (hotKey != null && hotKey.CanHandleByMouseOver)
            {
                handled = currentHotKeyMouseOverClient.HandleHotKey(keyEventArgs);
            }
        }

        if (!handled && DockSiteControl?.ActiveWindow?.DataContext is DockingViewModelBase viewModel &&
            viewModel.IsActive && viewModel.IsOpen && viewModel.IsSelected &&
            (keyEventArgs.OriginalSource as DependencyObject).FindVisualParentWithDataContext(viewModel) != null)
        {
            keyEventArgs.Handled = viewModel.HandleHotKey(keyEventArgs);
            handled = keyEventArgs.Handled;
        }

        if (!handled && activeToolWindowViewModel != null &&
            (keyEventArgs.OriginalSource as DependencyObject).FindVisualParentWithDataContext(activeToolWindowViewModel) is { IsKeyboardFocusWithin: true })
        {
            keyEventArgs.Handled = activeToolWindowViewModel.HandleHotKey(keyEventArgs);
            handled = keyEventArgs.Handled;
        }

        if (!handled && Application.Current != null)
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window.IsKeyboardFocusWithin && window is IHotKeyClient hotKeyClient)
                {
                    keyEventArgs.Handled = hotKeyClient.HandleHotKey(keyEventArgs);
                    handled = keyEventArgs.Handled;
                }
            }
        }

        if (!handled)
        {
            keyEventArgs.Handled = HandleHotKey(keyEventArgs);
        }
    }

    /// <summary>
    /// The hot keys that every main window shares, for the derived windows whose HandleHotKey
    /// looks at them first: the file, undo and search commands of the ribbon (a matched key is
    /// taken even when its command cannot run), then the hot keys of every view model.
    /// </summary>
    protected bool BaseHandleHotKey(KeyEventArgs e)
    {
        ActionRibbonCommand command = HotkeyConfiguration.GetHotKeyAction(this, e) switch
        {
            HotkeyActions.NewPatternCommand => RibbonViewModel?.NewPatternCommand,
            HotkeyActions.OpenCommand => RibbonViewModel?.OpenCommand,
            HotkeyActions.SaveCommand => RibbonViewModel?.SaveCommand,
            HotkeyActions.SaveAsCommand => RibbonViewModel?.SaveAsCommand,
            HotkeyActions.UndoCommand => RibbonViewModel?.UndoCommand,
            HotkeyActions.RedoCommand => RibbonViewModel?.RedoCommand,
            HotkeyActions.Search or HotkeyActions.SearchAndReplace => RibbonViewModel?.ShowSearchAndReplaceCommand,
            _ => null
        };

        if (command != null)
        {
            if (command.CanExecute())
            {
                command.Execute();
            }

            return true;
        }

        return base.HandleHotKey(e);
    }

    /// <summary>
    /// Stores what the user set up before the window closes: the ribbon's drawing option and quick
    /// access toolbar, the live layout in the current layout configuration, and the file options
    /// with the window placement, in the repository list when the element came from the
    /// repository.
    /// </summary>
    protected void SaveOptionBeforeClose(bool isLoadedFromRepository)
    {
        RibbonViewModel?.SaveOptionBeforeClose();

        var currentConfiguration = OptionManagementViewModel.LayoutConfigurationViewModel.CurrentConfigurationViewModel;
        if (currentConfiguration != null && DockSiteControl != null)
        {
            currentConfiguration.Layout = GetToolWindowLayout();
            currentConfiguration.ViewConfiguration = GetCurrentViewConfiguration();
            currentConfiguration.MainWindowPositionSizeAndWindowsState = GetMainWindowPositionSizeAndWindowsState();
        }

        OptionManagementViewModel.SaveBeforeClose(GetMainWindowPositionSizeAndWindowsState(), isLoadedFromRepository);
    }

    /// <summary>
    /// The preview key down of the main window and its menus goes to the active document window.
    /// </summary>
    public void DelegatePreviewWindowKeyDown(KeyEventArgs keyEventArgs)
    {
        CurrentActiveDocumentWindow?.HandlePreviewKeyDown(keyEventArgs);
    }

    /// <summary>
    /// The preview key up of the main window goes to the active document window.
    /// </summary>
    public void DelegatePreviewWindowKeyUp(KeyEventArgs keyEventArgs)
    {
        CurrentActiveDocumentWindow?.HandlePreviewKeyUp(keyEventArgs);
    }

    /// <summary>
    /// A mouse-over client keeps the hot keys only while the mouse is over it: a move over an
    /// element that neither is the client nor has it as data context lets the focus-based routing
    /// take the keys again.
    /// </summary>
    public void DelegateMouseMove(MouseEventArgs mouseEventArgs)
    {
        if (currentHotKeyMouseOverClient == null)
        {
            return;
        }

        for (var element = mouseEventArgs.OriginalSource as DependencyObject; element != null; element = GetParent(element))
        {
            if (ReferenceEquals(element, currentHotKeyMouseOverClient) ||
                (element is FrameworkElement frameworkElement && ReferenceEquals(frameworkElement.DataContext, currentHotKeyMouseOverClient)))
            {
                return;
            }
        }

        currentHotKeyMouseOverClient = null;
    }

    private static DependencyObject GetParent(DependencyObject element)
    {
        return element is Visual || element is System.Windows.Media.Media3D.Visual3D
            ? VisualTreeHelper.GetParent(element)
            : LogicalTreeHelper.GetParent(element);
    }

    /// <summary>
    /// Replaces the built-in docking, shared, ribbon and bars strings with translated text, as the
    /// other main windows of the programs do. Several library keys share one translation key, so
    /// that menu entries with the same meaning show the same word.
    /// </summary>
    private void UpdateActiProResources()
    {
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.AP_PinDocument, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_AutoHide"]);
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.AP_Unpin, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_AutoHide"]);
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.Close_Tab, Translation["MainWindow_RibbonWindow_ActiProCustomStringClose"]);
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.Close, Translation["MainWindow_RibbonWindow_ActiProCustomStringClose"]);
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.Close_Window, Translation["MainWindow_RibbonWindow_ActiProCustomStringClose"]);
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.Options, Translation["MainWindow_RibbonWindow_ActiProCustomStringOptions"]);
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.AP_Dock, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Dock"]);
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.AP_Float, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Float"]);
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.AP_Maximize, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Maximize"]);
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.AP_Restore, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Restore"]);
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.AP_MoveToNewHorizontal, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MoveToNewHorizontal"]);
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.AP_MoveToNewVertical, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MoveToNewVertical"]);
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.AP_MakeDocumentWindow, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MakeDocumentWindow"]);
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.AP_MoveToPrevious, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MoveToPrevious"]);
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.AP_MoveToNext, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MoveToNext"]);
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.AP_ActiveViews, Translation["MainWindow_RibbonWindow_ActiProCustomStringActiveViews"]);
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.AP_Close, Translation["MainWindow_RibbonWindow_ActiProCustomStringClose"]);
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.AP_FloatAll, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_FloatAll"]);
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.Maximize, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Maximize"]);
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.Restore, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Restore"]);
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.AP_MoveToPrimaryHost, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MoveToPrimaryHost"]);
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.AP_Close_Others, Translation["MainWindow_RibbonWindow_ActiProCustomStringClose_Others"]);
            SetActiProResource(ActiproSoftware.Products.Docking.SRName.AP_Close_All_Documents, Translation["MainWindow_RibbonWindow_ActiProCustomStringClose_All_Documents"]);
            SetActiProResource(ActiproSoftware.Products.Shared.SRName.Close, Translation["MainWindow_RibbonWindow_ActiProCustomStringClose"]);
            SetActiProResource(ActiproSoftware.Products.Shared.SRName.Maximize, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Maximize"]);
            SetActiProResource(ActiproSoftware.Products.Shared.SRName.Minimize, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Minimize"]);
            SetActiProResource(ActiproSoftware.Products.Shared.SRName.Restore, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Restore"]);
            SetActiProResource(ActiproSoftware.Products.Shared.SRName.Move, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Move"]);
            SetActiProResource(ActiproSoftware.Products.Shared.SRName.Size, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Size"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.AP_PressF1ForMoreHelp, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_PressF1ForMoreHelp"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.Ribbon_CustomizeQuickAccess, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_CustomizeQuickAccess"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.QuickAccessToolBar_CustomizeQuickAccess, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_CustomizeQuickAccess"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.QuickAccessToolBar_ShowBelowRibbon, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ShowQuickAccessBelow"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.Ribbon_ShowQuickAccessBelow, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ShowQuickAccessBelow"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.Ribbon_ShowQuickAccessAbove, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ShowQuickAccessAbove"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.QuickAccessToolBar_ShowAboveRibbon, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ShowQuickAccessAbove"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.MinimizeRibbon, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MinimizeRibbon"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.MinimizeRibbonDescription, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MinimizeRibbonDescription"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.MinimizeRibbonUpDescription, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MinimizeRibbonUpDescription"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.MinimizeRibbonUpHeader, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MinimizeRibbonUpHeader"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.Ribbon_MinimizeRibbon, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MinimizeRibbon"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.Ribbon_MoreCommands, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MoreCommands"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.Bm_RecentFiles, Translation["MainWindow_RibbonWindow_ActiProCustomStringRecentFiles"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.Bm_PinDocument, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_PinDocument"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.Bm_UnpinDocument, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UnpinDocument"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.QuickAccessToolBar_AddItemToQuickAccess, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_AddToQuickAccess"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.QuickAccessToolBar_RemoveFromQuickAccess, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_RemoveFromQuickAccess"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.AP_ApplicationButtonScreenTipHeader, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ApplicationButtonScreenTipHeader"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuHeaderCustomizeQatText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuHeaderCustomizeQatText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemShowBelowRibbonText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemShowBelowRibbonText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemHideQatText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemHideQatText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonQatCustomizeButtonText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonQatCustomizeButtonText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemShowAboveRibbonText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemShowAboveRibbonText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemShowQatItemLabelsText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemShowQatItemLabelsText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemHideQatItemLabelsText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemHideQatItemLabelsText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemAddGroupToQatText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemAddGroupToQatText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemRemoveFromQatText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemRemoveFromQatText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemCollapseRibbonText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemCollapseRibbonText"]);
    }

    /// <summary>
    /// Another instance was asked to open a file that this one holds: the main window of this
    /// instance is brought to the front.
    /// </summary>
    private void OnActiveByFileName(InterProcessDataKey key)
    {
        var fileName = InterProcessData.GetActiveInstanceByFileName();
        if (string.IsNullOrEmpty(fileName))
        {
            return;
        }

        var (lockedFileName, _) = DependencyInjectionFactory.GetInstance<IMainWindowService>().GetFileLockMutex();
        if (!string.Equals(lockedFileName, fileName, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
        {
            var mainWindow = Application.Current.MainWindow;
            if (mainWindow == null)
            {
                return;
            }

            if (mainWindow.WindowState == WindowState.Minimized)
            {
                mainWindow.WindowState = WindowState.Normal;
            }

            mainWindow.Activate();
        }));
    }

    /// <summary>
    /// Another instance stored a knitting element in the repository: the breadcrumb of the
    /// repository elements is built again when this project shows that element.
    /// </summary>
    private void RepositoryKnittingElementChanged(InterProcessDataKey key)
    {
        var id = InterProcessData.GetRepositoryKnittingElementChanged();
        if (id == Guid.Empty)
        {
            return;
        }

        Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
        {
            var repositoryCollectionViewModel = PatternProjectDataViewModel?.RepositoryCollectionViewModel;
            if (repositoryCollectionViewModel?.GetKnittingActionItemViewModel(new UnionKeyOrId(id)) != null)
            {
                repositoryCollectionViewModel.GenerateXmlForBreadcrumb(true);
            }
        }));
    }

    /// <summary>
    /// Another instance stored a yarn element in the repository: the bitmaps of the yarns of this
    /// project that stem from it are drawn again.
    /// </summary>
    private void RepositoryYarnElementChanged(InterProcessDataKey key)
    {
        var id = InterProcessData.GetRepositoryYarnElementChanged();
        if (id == Guid.Empty)
        {
            return;
        }

        Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
        {
            var yarnElementCollectionViewModel = PatternProjectDataViewModel?.YarnElementCollectionViewModel;
            if (yarnElementCollectionViewModel == null)
            {
                return;
            }

            var changedYarns = yarnElementCollectionViewModel.GetAllYarnElements().Where(yarn => yarn.Id == id).Select(yarn => yarn.YarnKey).ToList();
            if (changedYarns.Count > 0)
            {
                yarnElementCollectionViewModel.UpdateYarnBitmaps(changedYarns);
            }
        }));
    }
}
