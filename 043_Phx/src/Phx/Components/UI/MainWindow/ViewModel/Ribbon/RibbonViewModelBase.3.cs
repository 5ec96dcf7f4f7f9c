/*
 * Implements the ribbon's command handlers: the enablement checks and actions for clipboard,
 * selection, undo and redo, dialogs, option popups and document layout. Most actions reach the
 * current document through ParentViewModel.CurrentActiveDocumentWindow and act only when it is a
 * drawing or state-data window, doing nothing otherwise. Dialogs are either resolved from
 * DependencyInjectionFactory and run as Init, then show, then Cleanup, or opened through the
 * dialog services on the container. The two option popups are built on first show, owned by the
 * main window, and reused by later show, hide and toggle calls. The new-product commands start a
 * separate application process and leave this window unchanged.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Data;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Business;
using Phx.Components.Business.Helpers;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ModuleFactory.Colorline;
using Phx.Components.ModuleFactory.Global;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.ProgressDialog;
using Phx.Components.UI.CommonControls.Localization;
using Phx.Components.UI.Dialogs.Common.AssignColorArrangements;
using Phx.Components.UI.Dialogs.Common.ChangeYarnCarrierColors;
using Phx.Components.UI.Dialogs.Common.ColorArrangement;
using Phx.Components.UI.Dialogs.Common.DxfImport;
using Phx.Components.UI.Dialogs.Common.FileOpen;
using Phx.Components.UI.Dialogs.Common.Options;
using Phx.Components.UI.Dialogs.Common.SelectionDelete;
using Phx.Components.UI.Dialogs.Common.SelectionInsert;
using Phx.Components.UI.Dialogs.Pattern.Argyle;
using Phx.Components.UI.Dialogs.Pattern.Jacquard;
using Phx.Components.UI.Dialogs.Pattern.SearchAndReplace;
using Phx.Components.UI.Dialogs.Pattern.ToolTipConfig;
using Phx.Components.UI.MainWindow.ConfigurationSections;
using Phx.Components.UI.MainWindow.Service;
using Phx.Components.UI.MainWindow.View.Resources;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.SubControls.DrawingOptions;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Shuttles.Auxiliary;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.ViewModels.Base;
using Phx.Components.UI.SingleDialogs.Dialogs.MainWindow;
using Phx.Components.UI.VmControls.Common.Console;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.ViewModelFactory.Drawing.DrawingArea;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;
using Phx.Framework;
using Phx.Framework.Colorline;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon;

public abstract partial class RibbonViewModelBase : ViewModelBase
{
    #region CanExecute methods for commands

    private bool OnChangeYarnCarrierColorsCommand_CanExecute(object obj)
    {
        // The null-conditional covers a project with no pattern collection: the command is then
        // disabled instead of throwing. It is also disabled while the collection has no current
        // single pattern.
        return ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel !=
               null;
    }

    #endregion

    #region Execute methods for commands

    private void OnOpenArgyleDialogCommand_Executed()
    {
        // The argyle dialog service owns its dialog's lifetime, so no Init or Cleanup happens
        // here.
        ParentViewModel.DialogContainerService.ArgyleDialogService.OpenDialog();
    }
    
    protected void OnNewDesignPatternCommandExecute()
    {
        // Starts another instance of the application with a single start-up switch, built by
        // prefixing the StartOptions value with "-". The current window and project are not
        // touched. The other New… handlers below follow the same pattern with a different switch.
        ProcessStarter.StartPhxApp("-" + StartOptions.ProductNewDesignPattern);
    }

    protected void OnNewGradingShapeCommandExecute()
    {
        ProcessStarter.StartPhxApp("-" + StartOptions.ProductNewGradingShape);
    }

    protected void OnNewKnittingElementCommandExecute()
    {
        ProcessStarter.StartPhxApp("-" + StartOptions.ProductNewKnittingElement);
    }

    protected void OnNewKwPatternCommandExecute()
    {
        ProcessStarter.StartPhxApp("-" + StartOptions.ProductNewKwPattern);
    }

    protected void OnNewMcJacquardCommandExecute()
    {
        ProcessStarter.StartPhxApp("-" + StartOptions.ProductNewMcJacquard);
    }

    protected void OnNewPatternCommandExecute()
    {
        ProcessStarter.StartPhxApp("-" + StartOptions.ProductNewPattern);
    }

    protected void OnNewShapeCommandExecute()
    {
        ProcessStarter.StartPhxApp("-" + StartOptions.ProductNewShape);
    }

    protected void OnNewShapeKwCommandExecute()
    {
        ProcessStarter.StartPhxApp("-" + StartOptions.ProductNewShapeKw);
    }

    protected void OnOpenCommandExecute()
    {
        // The dialog is parented to the main window so it opens over it.
        DependencyInjectionFactory.GetInstance<IFileOpenDialog>().DoFileOpen(Application.Current.MainWindow, string.Empty);
    }

    /// <summary>
    /// The base class does nothing here. Derived ribbons override this method to supply the real
    /// save-as behaviour.
    /// </summary>
    protected virtual void OnSaveAsCommandExecute()
    {
    }

    protected virtual bool OnSaveCommandCanExecute(object obj)
    {
        // Save is enabled only while the project reports unsaved changes. Derived classes may
        // widen or narrow this rule.
        return ParentViewModel.PatternProjectDataViewModel.IsModified;
    }

    /// <summary>
    /// Like save-as, this is an empty hook that derived ribbons override.
    /// </summary>
    protected virtual void OnSaveCommandExecute()
    {
    }

    protected void OnShowSearchAndReplaceCommandExecute()
    {
        ParentViewModel.DialogContainerService.SearchAndReplaceDialogService.OpenDialog();
    }

    protected void OnToggleToolWindowCommandExecute(IToolWindowViewModel toolWindowViewModel)
    {
        // A null tool window is ignored, so a command bound without a parameter does nothing.
        if (toolWindowViewModel != null)
        {
            ParentViewModel.Toggle(toolWindowViewModel);
        }
    }
    #endregion

    #region Methods

    internal void OnCopyCommandExecute()
    {
        // Copy works only on drawing document windows. Any other active window type, or none,
        // leaves the clipboard unchanged.
        if (ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase documentWindowDrawingViewViewModel)
        {
            documentWindowDrawingViewViewModel.DrawingViewViewModelBase?.CopySelectionToClipboard();
        }
    }

    internal void OnToggleShowDrawingToolPopupCommandExecute()
    {
        // If the popup already exists and is visible, this call hides it and returns. In every
        // other case, including the first call when the popup does not exist yet, the popup is
        // shown at the mouse.
        if (DrawingOptionsPopup != null)
        {
            if (DrawingOptionsPopup.Visibility.Equals(Visibility.Visible))
            {
                DrawingOptionsPopup.Hide();
                return;
            }
        }

        ShowDrawingToolPopupWindow();
    }

    internal void OnShowSteppingPresetOptionsPopupCommandExecute()
    {
        // Passing true places the popup at the mouse. The toggle path passes false instead.
        ShowSteppingPresetOptionsPopupWindow(true);
    }

    internal void OpenToolTipConfigurationDialog(ToolTipConfigurationType type)
    {
        // The steps run in the order Init, select the tooltip type, show modally, then Cleanup.
        // Cleanup runs only after the modal call returns.
        var dialog = DependencyInjectionFactory.GetInstance<IToolTipConfigDialog>();
        dialog.Init(ParentViewModel.PatternProjectDataViewModel);
        dialog.SetActiveToolTipConfig(type);
        dialog.DoModal(Application.Current.MainWindow, false);
        dialog.Cleanup();
    }

    internal void ShowDrawingToolPopupWindow()
    {
        // Without a main window there is no owner and no position reference, so nothing is shown.
        if (Application.Current.MainWindow == null)
        {
            return;
        }

        if (DrawingOptionsPopup == null)
        {
            // The popup is created once and reused afterwards. Its DataContext is the shared
            // drawing-options view model, assigned at creation.
            DrawingOptionsPopup = new DrawingOptionsPopup {
                DataContext = DrawingOptionsControlViewModel,
                Owner = Application.Current.MainWindow
            };
        }

        // The popup opens where the mouse is. The screen position is passed through the main
        // window's transform before it is used as Top and Left.
        var mousePositionInScreenCoordinate =
            WindowPositionHelper.GetMousePositionInScreenCoordinate(Application.Current.MainWindow);

        // Calculate new Position and modify position of popup.
        var calculatedPopupPoint = WindowPositionHelper.TransformScreenCoordinateToVisualCoordinate(
            Application.Current.MainWindow, mousePositionInScreenCoordinate);
        DrawingOptionsPopup.Top = calculatedPopupPoint.Y;
        DrawingOptionsPopup.Left = calculatedPopupPoint.X;
        DrawingOptionsPopup.Show();
        // InvalidateVisual asks WPF to re-render the reused popup after it moves.
        DrawingOptionsPopup.InvalidateVisual();
    }

    internal void HideSteppingPresetOptionsPopupWindow()
    {
        // This does nothing when the popup was never created or is already hidden.
        if (SteppingPresetOptionsPopup != null)
        {
            if (SteppingPresetOptionsPopup.Visibility.Equals(Visibility.Visible))
            {
                SteppingPresetOptionsPopup.Hide();
            }
        }
    }

    internal void ShowSteppingPresetOptionsPopupWindow(bool doPlaceAtMousePosition)
    {
        if (Application.Current.MainWindow == null)
        {
            return;
        }

        // A visible popup is left where it is, so a repeated show never moves it to the mouse.
        if (SteppingPresetOptionsPopup?.Visibility == Visibility.Visible)
        {
            return;
        }

        if (SteppingPresetOptionsPopup == null)
        {
            // The DataContext is taken once, at creation, from the active drawing area at that
            // moment. The "as" cast gives null when that area does not implement
            // IDrawingOptionLineTypeViewModel. Later calls reuse the popup with the same
            // DataContext.
            SteppingPresetOptionsPopup = new SteppingPresetOptionsPopup {
                DataContext = DrawingOptionsControlViewModel.CurrentActiveDrawingNdAreaViewModel as IDrawingOptionLineTypeViewModel,
                Owner = Application.Current.MainWindow
            };
        }

        // With false, the popup keeps its last Top and Left. A newly created popup keeps the
        // window's default placement.
        if (doPlaceAtMousePosition)
        {
            var mousePositionInScreenCoordinate =
                WindowPositionHelper.GetMousePositionInScreenCoordinate(Application.Current.MainWindow);

            // Calculate new Position and modify position of popup.
            var calculatedPopupPoint = WindowPositionHelper.TransformScreenCoordinateToVisualCoordinate(
                Application.Current.MainWindow, mousePositionInScreenCoordinate);
            SteppingPresetOptionsPopup.Top = calculatedPopupPoint.Y;
            SteppingPresetOptionsPopup.Left = calculatedPopupPoint.X;
        }

        SteppingPresetOptionsPopup.Show();
        SteppingPresetOptionsPopup.InvalidateVisual();
    }

    private void ToggleSteppingPresetOptionsPopupWindow()
    {
        if (SteppingPresetOptionsPopup != null)
        {
            // This is the same hide-or-show toggle as the drawing tool popup, except that showing
            // here does not follow the mouse.
            if (SteppingPresetOptionsPopup.Visibility.Equals(Visibility.Visible))
            {
                SteppingPresetOptionsPopup.Hide();
                return;
            }
        }

        ShowSteppingPresetOptionsPopupWindow(false);
    }

    /// <summary>
    /// The window is stepped backwards one container at a time, at most five times. It stops as
    /// soon as the docking library reports no previous container. For example, a window in the
    /// third container moves twice and then stops. A window more than five containers deep ends up
    /// five containers further forward.
    /// </summary>
    private void MoveDocumentWindowToFirstContainer(ActiproSoftware.Windows.Controls.Docking.DocumentWindow documentWindow)
    {
        // Move the window to the first container
        for (int i = 0; i < 5; i++)
        {
            if (!documentWindow.CanMoveToPreviousContainer)
            {
                break;
            }

            documentWindow.MoveToPreviousContainer();
        }
    }

    #endregion

    #region Can Execute methods for commands

    private void OnChangeYarnCarrierColorsCommandExecute()
    {
        // The dialog is run with the usual Init, modal show and Cleanup order. This dialog passes
        // true as DoModal's second argument.
        var dialog = DependencyInjectionFactory.GetInstance<IChangeYarnCarrierColorsDialog>();
        dialog.Init(ParentViewModel.PatternProjectDataViewModel);
        dialog.DoModal(Application.Current.MainWindow, true);
        dialog.Cleanup();
    }

    #endregion

    private bool OnCopyCommandCanExecute(object obj)
    {
        // Copy needs a drawing document window with state data. It is enabled when that state has
        // a selection, or when the globally active drawing area is working on this same state in a
        // mode other than Idle.
        if (ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase
            documentWindowDrawingViewViewModel)
        {
            if (documentWindowDrawingViewViewModel.DrawingViewViewModelBase?.StateData != null)
            {
                var stateData = documentWindowDrawingViewViewModel.DrawingViewViewModelBase.StateData;
                var hasStateSelection = stateData.IsSelected;
                var activeDrawingNdAreaViewModel = GlobalStatus.CurrentActiveDrawingNdAreaViewModel;
                var isInWorkingMode = false;
                // Working mode counts only if the global active area's current state is the very
                // state shown in this window. An area busy on another document does not enable
                // copy here.
                if (activeDrawingNdAreaViewModel?.CurrentActiveStateData != null &&
                    activeDrawingNdAreaViewModel.CurrentActiveStateData == stateData)
                {
                    isInWorkingMode = activeDrawingNdAreaViewModel.WorkingMode != Phx.Components.Native.Drawing.WorkingModeKind.Idle;
                }

                if (hasStateSelection || isInWorkingMode)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private bool OnCreateAndLocalizePatternElementFromSelectionCommandCanExecute(object obj)
    {
        // Both enablement and action delegate to helpers on another part of this class, so their
        // rules live there.
        return CanCreateAndLocalizePatternElementFromSelection();
    }

    private void OnCreateAndLocalizePatternElementFromSelectionCommandExecute()
    {
        CreateAndLocalizePatternElementFromSelection();
    }

    private bool OnCutCommandCanExecute(object obj)
    {
        if (ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase
            documentWindowDrawingViewViewModel)
        {
            if (documentWindowDrawingViewViewModel.DrawingViewViewModelBase?.StateData != null)
            {
                // Cut enablement comes from the drawing view model's own check. Without state data
                // it stays false.
                return documentWindowDrawingViewViewModel.DrawingViewViewModelBase.CanCutSelectionInStateData;
            }
        }

        return false;
    }

    private void OnCutCommandExecute()
    {
        if (ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase
            documentWindowDrawingViewViewModel)
        {
            // The null-conditional lets a drawing window that has no drawing view yet ignore the
            // command.
            documentWindowDrawingViewViewModel.DrawingViewViewModelBase?.CutSelectionToClipboard();
        }
    }

    private void OnDatabaseExplorerCommandExecute()
    {
        // Design mode opened the explorer with another version's protection-manager project kind
        // (no such kind here, so it opens nothing); otherwise the current project's kind is used.
        if (IsDesign)
        {
            // other version: ProcessStarter.OpenKeExplorer(PatternProjectKind.ProjectTypeProtectionManager.ToString());
        }
        else
        {
            // The explorer is opened with the current project's kind, passed as its enum name.
            ProcessStarter.OpenKeExplorer(
                ParentViewModel.PatternProjectDataViewModel.PatternProjectData.ProjectKind.ToString());
        }
    }

    private void OnDeleteSelectionCommandExecute()
    {
        // Deleting a selection always goes through the selection-delete dialog service and never
        // deletes directly.
        ApplicationService.DialogContainerService.SelectionDeleteDialogService.OpenDialog();
    }

    private void OnDeselectAllCommandExecute()
    {
        if (ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase
            documentWindowDrawingViewViewModel)
        {
            // Selection commands act on the drawing view model of the active drawing window. Other
            // window types are ignored.
            documentWindowDrawingViewViewModel.DrawingViewViewModelBase?.DeselectAll();
        }
    }

    private void OnDeselectPartlySelectedModulesCommandExecute()
    {
        // This checks the wider state-data interface, so it also covers document windows that are
        // not drawing views.
        if (ParentViewModel.CurrentActiveDocumentWindow is IDocumentWindowStateDataViewModelBase
            documentWindowStateDataViewModel)
        {
            // Guid.Empty is used unless the window is a drawing view, whose own transaction group
            // id is passed on with the deselection.
            var transactionGroupId = Guid.Empty;
            if (documentWindowStateDataViewModel is IDocumentWindowDrawingViewViewModelBase
                documentWindowDrawingViewViewModel)
            {
                transactionGroupId = documentWindowDrawingViewViewModel.TransactionGroupId;
            }

            var stateData = documentWindowStateDataViewModel.StateData;
            // When the window has no state data, nothing is deselected.
            if (stateData != null)
            {
                DependencyInjectionFactory.GetInstance<IStateSelection>()
                    .DeselectPartlySelectedModules(stateData.Rows, true, transactionGroupId);
            }
        }
    }

    private void OnExitCommandExecute()
    {
        // Exit is delegated to the main window service, which handles shutting down the window.
        DependencyInjectionFactory.GetInstance<IMainWindowService>().Exit();
    }

    /// <summary>
    /// Extending a selection to a column or row only forwards the request to the active drawing
    /// view.
    /// </summary>
    private void OnExtendSelectionToColumnCommandExecute()
    {
        if (ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase
            documentWindowDrawingViewViewModel)
        {
            documentWindowDrawingViewViewModel.DrawingViewViewModelBase?.ExtendSelectionToColumn();
        }
    }

    private void OnExtendSelectionToRowCommandExecute()
    {
        if (ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase
            documentWindowDrawingViewViewModel)
        {
            documentWindowDrawingViewViewModel.DrawingViewViewModelBase?.ExtendSelectionToRow();
        }
    }

    private void OnGoToSelectionCommandExecute()
    {
        if (ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase
            documentWindowDrawingViewViewModel)
        {
            documentWindowDrawingViewViewModel.DrawingViewViewModelBase?.GoToSelection();
        }
    }

    private void OnImportDxfCommandExecute()
    {
        // Configure open file dialog box
        var dxfDialog = new CommonOpenFileDialog();
        // The options require an existing file and path and valid names, and allow a single file
        // only.
        dxfDialog.EnsureFileExists = true;
        dxfDialog.EnsurePathExists = true;
        dxfDialog.EnsureValidNames = true;
        dxfDialog.Multiselect = false;
        // The filter label is localized through the Translation lookup, and the pattern is fixed
        // to *.dxf.
        string dxfFilterName = Translation["MainWindow_CommonSaveFileDialog_DxfFiles"].ToString();
        dxfDialog.Filters.Add(new CommonFileDialogFilter(dxfFilterName, "*.dxf"));
        // The dialog starts in the DXF folder saved in the shared inter-process data.
        dxfDialog.InitialDirectory = InterProcessData.GetLastDirectoryForDxfs();

        // Only Cancel aborts. Any other result goes on to open the import dialog with the chosen
        // FileName.
        if (dxfDialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
        {
            return;
        }

        // The previous override cursor, possibly null, is saved so it can be restored after the
        // wait cursor covers the import dialog's Init and opening.
        Cursor oldCursor = Mouse.OverrideCursor;
        Mouse.OverrideCursor = Cursors.Wait;

        var dialog = DependencyInjectionFactory.GetInstance<IDxfImportDialog>();
        dialog.Init(ParentViewModel.PatternProjectDataViewModel, dxfDialog.FileName);
        // The import dialog is non-modal, so the cursor is restored as soon as it is open, not
        // when it closes.
        dialog.DoNonModal(Application.Current.MainWindow, false);

        Mouse.OverrideCursor = oldCursor;
    }

    private void OnImportImageCommandExecute()
    {
        // Image import runs as an external tool process.
        ProcessStarter.StartImageImportTool();
    }

    private void OnImportShapeCommandExecute()
    {
        // The imported shape is handed to the project's shape collection view model.
        ApplicationService.ShapeService.ImportShape(ParentViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel);
    }

    private void OnInvertSelectionCommandExecute()
    {
        if (ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase
            documentWindowDrawingViewViewModel)
        {
            documentWindowDrawingViewViewModel.DrawingViewViewModelBase?.InvertSelection();
        }
    }

    private void OnOpenBorderPopupButtonCommandExecute()
    {
    }

    private bool OnOpenNewWindowCommandCanExecute(object obj)
    {
        var activeInnerDocumentWindow = ParentViewModel.CurrentActiveDocumentWindow;

        // New Window is offered only for technic, design and KW design views. Any other active
        // window disables it.
        if (activeInnerDocumentWindow is
            (DocumentWindowTechnicViewViewModel or
            DocumentWindowDesignViewViewModel or
            DocumentWindowDesignKwViewViewModel))
        {
            return true;
        }

        return false;
    }

    private void OnOpenNewWindowCommandExecute()
    {
        var activeInnerDocumentWindow = ParentViewModel.CurrentActiveDocumentWindow;

        // Each branch reopens the same pattern and state in a second view with OpenDuplicate set
        // to true. This ensures a new window opens rather than the existing one being activated.
        if (activeInnerDocumentWindow is DocumentWindowDesignViewViewModel documentWindowForDesignPatternViewModel)
        {
            ParentViewModel.ViewManagerService.OpenView(
                new OpenRasterViewSinglePatternDesignViewParameter {
                    StateData = documentWindowForDesignPatternViewModel.StateData,
                    SinglePatternDataViewModel = documentWindowForDesignPatternViewModel.SinglePatternDataViewModel,
                    OpenDuplicate = true
                });
        }
        else if (activeInnerDocumentWindow is DocumentWindowDesignKwViewViewModel
                 documentWindowForKwDesignViewModel)
        {
            // For the KW design view, the design state is taken from DesignStateData rather than
            // StateData.
            ParentViewModel.ViewManagerService.OpenView(new OpenRasterViewSinglePatternDesignViewParameter {
                StateData = documentWindowForKwDesignViewModel.DesignStateData,
                SinglePatternDataViewModel = documentWindowForKwDesignViewModel.SinglePatternDataViewModel,
                OpenDuplicate = true
            });
        }
        else if (activeInnerDocumentWindow is DocumentWindowTechnicViewViewModel
                 documentWindowForTechnicViewViewModel)
        {
            // Technic windows use the technic-view parameter type. Design and KW design windows
            // share the design-view parameter type.
            ParentViewModel.ViewManagerService.OpenView(
                new OpenRasterViewSinglePatternTechnicViewParameter {
                    StateData = documentWindowForTechnicViewViewModel.StateData,
                    SinglePatternDataViewModel = documentWindowForTechnicViewViewModel.SinglePatternDataViewModel,
                    OpenDuplicate = true
                });
        }
    }

    private void OnOptionsCommandExecute()
    {
        var dialog = DependencyInjectionFactory.GetInstance<IOptionsDialog>();
        // The options dialog is initialized with false and the current project's kind, then shown
        // modally over the main window and cleaned up.
        dialog.Init(false, ParentViewModel.PatternProjectDataViewModel.PatternProjectData.ProjectKind);
        dialog.DoModal(Application.Current.MainWindow, false);
        dialog.Cleanup();
    }

    private bool OnPasteCommandCanExecute(object obj)
    {
        // Paste enablement and the paste itself both go through the clipboard-to-global-status
        // service, which is resolved on each call.
        return DependencyInjectionFactory.GetInstance<IClipboardPasteToGlobalStatus>().CanPaste;
    }

    private void OnPasteCommandExecute()
    {
        DependencyInjectionFactory.GetInstance<IClipboardPasteToGlobalStatus>().Paste();
    }

    private bool OnRedoCommandCanExecute(object obj)
    {
        // The button is enabled whenever a redo exists. The click acts only if that redo belongs
        // to the active context, so otherwise it does nothing.
        return DependencyInjectionFactory.GetInstance<ITransactionManager>().CanRedo;
    }

    private void OnRedoCommandExecute()
    {
        if (DependencyInjectionFactory.GetInstance<ITransactionManager>().IsRedoOnActiveContext)
        {
            DependencyInjectionFactory.GetInstance<ITransactionManager>().Redo();
        }
    }

    private bool OnResetDrawingSettingsCommandCanExecute(object obj)
    {
        // Reset is enabled only when an active drawing area exists and its settings differ from
        // the defaults.
        return GlobalStatus.CurrentActiveDrawingNdAreaViewModel != null &&
               GlobalStatus.CurrentActiveDrawingNdAreaViewModel.GetIsNotDefaultSettings();
    }

    private void OnResetDrawingSettingsCommandExecute()
    {
        // The null-conditional makes the reset do nothing when no drawing area is active.
        GlobalStatus.CurrentActiveDrawingNdAreaViewModel?.ResetOptions();
    }

    private void OnSelectAllCommandExecute()
    {
        if (ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase
            documentWindowDrawingViewViewModel)
        {
            // Select all and select partly selected modules both forward to the active drawing
            // view only.
            documentWindowDrawingViewViewModel.DrawingViewViewModelBase?.SelectAll();
        }
    }

    private void OnSelectPartlySelectedModulesCommandExecute()
    {
        if (ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase
            documentWindowDrawingViewViewModel)
        {
            documentWindowDrawingViewViewModel.DrawingViewViewModelBase?.SelectPartlySelectedModules();
        }
    }

    private void OnShowCaAssignmentDialogCommandExecute()
    {
        // The color arrangement assignment dialog runs modally over the main window with the usual
        // Init, show and Cleanup order.
        var dialog = DependencyInjectionFactory.GetInstance<IAssignColorArrangementsDialog>();
        dialog.Init(ParentViewModel.PatternProjectDataViewModel);
        dialog.DoModal(Application.Current.MainWindow, true);
        dialog.Cleanup();
    }

    private void OnShowCreateJacquardDialogCommand_Executed()
    {
        ApplicationService.DialogContainerService.JacquardDialogService.OpenDialog();
    }

    private void OnShowDebugOutputCommandExecute()
    {
        var consoleWindow = new ConsoleWindow();
        if (!consoleWindow.IsVisible)
        {
            consoleWindow.CreateConsole();
            consoleWindow.ProcessCommand += OnConsoleProcessCommand;
        }
    }

    private void OnShowDocumentsHorizontallyCommandExecute()
    {
        // Every document window whose host window is missing or not maximized is first docked back
        // into the primary MDI host if it floats. It is then pulled to the front container and
        // moved into its own new horizontal container. A window hosted in a maximized window is
        // skipped.
        foreach (ActiproSoftware.Windows.Controls.Docking.DocumentWindow documentWindow in ParentViewModel.DockSiteControl.DocumentWindows)
        {
            Window window = Window.GetWindow(documentWindow);

            if (window == null || window.WindowState != WindowState.Maximized)
            {
                if (documentWindow.IsFloating)
                {
                    documentWindow.MoveToPrimaryMdiHostCommand.Execute(null);
                }

                MoveDocumentWindowToFirstContainer(documentWindow);
                documentWindow.MoveToNewHorizontalContainerCommand.Execute(null);
            }
        }
    }

    private void OnShowDocumentsOverlappedCommandExecute()
    {
        // Windows are cascaded at 750 by 480, starting at (200, 200) and stepping by (20, 60). For
        // example, the second window floats at (220, 260) and the third at (240, 320). The step
        // applies only to windows that are actually floated.
        Point floatingPoint = new Point(200, 200);
        foreach (ActiproSoftware.Windows.Controls.Docking.DocumentWindow documentWindow in ParentViewModel.DockSiteControl.DocumentWindows)
        {
            Window window = Window.GetWindow(documentWindow);

            if (window == null || window.WindowState != WindowState.Maximized)
            {
                // Each window is moved to the first container before it is floated at the current
                // cascade point.
                MoveDocumentWindowToFirstContainer(documentWindow);
                documentWindow.Float(floatingPoint, new Size(750, 480));
                floatingPoint = Point.Add(floatingPoint, new Vector(20, 60));
            }
        }
    }

    private void OnShowDocumentsVerticallyCommandExecute()
    {
        // This is the vertical counterpart of the horizontal layout. Each window ends up in a new
        // vertical container.
        foreach (ActiproSoftware.Windows.Controls.Docking.DocumentWindow documentWindow in ParentViewModel.DockSiteControl.DocumentWindows)
        {
            Window window = Window.GetWindow(documentWindow);

            if (window == null || window.WindowState != WindowState.Maximized)
            {
                if (documentWindow.IsFloating)
                {
                    documentWindow.MoveToPrimaryMdiHostCommand.Execute(null);
                }

                MoveDocumentWindowToFirstContainer(documentWindow);
                documentWindow.MoveToNewVerticalContainerCommand.Execute(null);
            }
        }
    }

    private void OnShowInsertSelectionDialogCommandExecute()
    {
        // Inserting a selection is handled entirely by the selection-insert dialog service.
        ApplicationService.DialogContainerService.SelectionInsertDialogService.OpenDialog();
    }
}
