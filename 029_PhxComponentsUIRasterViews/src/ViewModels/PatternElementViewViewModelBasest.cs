using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;

namespace Phx.Components.UI.RasterViews.ViewModels;

/// <summary>
/// Base view model for view that show pattern elements
/// </summary>
public partial class PatternElementViewViewModelBasest : DrawingViewViewModelBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="patternElementStateDataViewModel"> ModelView handling the module data object. </param>
    /// <param name="vmfRasterViewBaseOptionsViewModel"> Module view options. </param>
    public PatternElementViewViewModelBasest(IPatternElementStateViewModel patternElementStateDataViewModel, IVmfRasterViewBaseOptionsViewModel vmfRasterViewBaseOptionsViewModel)
        : base(patternElementStateDataViewModel, vmfRasterViewBaseOptionsViewModel, RasterViewViewModel.SplitViewSides.LeftMaster)
    {
        // Null for template views; later handlers check this to skip project-only actions.
        this.PatternElementLocalViewModel = patternElementStateDataViewModel.PatternElementLocalViewModel;

        // Used by the base class when it records state data changes in a transaction.
        this.transactionIdStateDataModified = TransactionId.PatternElementViewStateDataModified;
    }

    /// <summary>
    /// The local view model for this element
    /// </summary>
    public IPatternElementLocalViewModel PatternElementLocalViewModel
    {
        get;
    }

    /// <summary>
    /// The state data for this element.
    /// </summary>
    public IPatternElementStateData PatternElementStateData
    {
        get
        {
            // Null when the state data is not pattern element state data.
            return this.StateData as IPatternElementStateData;
        }
    }

    /// <summary>
    /// Handle view specific hotkeys.
    /// </summary>
    /// <param name="e">The key event arguments.</param>
    /// <returns>True when the key event has been handled, otherwise false.</returns>
    public override bool HandleHotKey(System.Windows.Input.KeyEventArgs e)
    {
        HotkeyActions hotKeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);
        switch (hotKeyAction)
        {
            case HotkeyActions.OpenModuleForEditing:
                // Only a handled result stops processing; otherwise the key falls through to the
                // base handler.
                if (this.HandleOpenModuleForEditing())
                {
                    return true;
                }
                break;
            default:
                break;
        }

        // Keys not handled here, including an unhandled OpenModuleForEditing, go to the base
        // class.
        return base.HandleHotKey(e);
    }

    protected override void InitStateDependentRasterImageNeedleAreaBar(IRasterImage rasterImage, IStateDataBase stateDataBase)
    {
        // Pattern element views show no column data in the needle area bar.
        rasterImage.VisibleColumnData = []; // [RasterImageColumnDataKind.None] (other version): no column data
    }

    /// <summary>
    /// Show the big module view of the shape under the actioned mouse.
    /// </summary>
    /// <returns>True when executed, otherwise false.</returns>
    protected override bool HandleOpenModuleForEditing()
    {
        // The base handling runs first; its result is kept and returned if any of the checks below
        // ends early.
        bool handled = base.HandleOpenModuleForEditing();

        // Only if this is a project view and not a template view.
        if (this.PatternElementLocalViewModel == null)
        {
            return handled;
        }

        IToolWindowManagerService toolWindowManagerService = DependencyInjectionFactory.GetInstance<IApplicationService>()?.ToolWindowManagerService;
        if (toolWindowManagerService == null)
        {
            return handled;
        }

        // Only pattern element view options carry the flags that decide which tables may open.
        IVmfPatternElementViewOptionsViewModel vmfPatternElementViewOptionsViewModel = this.VmfRasterViewOptionsBaseViewModel as IVmfPatternElementViewOptionsViewModel;
        if (vmfPatternElementViewOptionsViewModel == null)
        {
            return handled;
        }

        // The column is not validated, so the position may lie outside the element; the row is
        // validated.
        Position<int> currentMousePosition = new Position<int>(this.CurrentMousePositionInStateColumnIndex_NotValidated, this.CurrentMousePositionInStateRowIndex_Validated);

        (KeKey16 formDataIndex, FormFlags formFlags, Key16 formBorderColorKey, Key16 formMarkKey, NeedleTransparency needleTransparency) =
            GetFormDataAtPosition(this.StateData, currentMousePosition);

        // The marks table opens only when marks are shown and the position has a mark; an empty
        // key means none.
        if (vmfPatternElementViewOptionsViewModel.ShowRasterformSymbols && formMarkKey.Key != Key16.Empty.Key)
        {
            IToolWindowFormMarksViewModel toolWindowFormMarksViewModel = toolWindowManagerService.GetOrCreateToolWindowFormMarksViewModel(this.PatternElementLocalViewModel);
            toolWindowFormMarksViewModel.Show();
            // Null when no table item matches the key; it is passed to the scroll call as is.
            var found = this.PatternElementLocalViewModel.TableFormMarksViewModel.Items.FirstOrDefault((itm) => itm.Key.Key == formMarkKey.Key);
            toolWindowFormMarksViewModel.ScrollAndSelectedItem(found);
            handled = true;
        }
        // Checked independently of the marks block, so one hotkey press can open both tables.
        if (vmfPatternElementViewOptionsViewModel.ShowRasterformBorderColors && formBorderColorKey.Key != Key16.Empty.Key)
        {
            IToolWindowFormBorderColorViewModel toolWindowFormBorderColorViewModel = toolWindowManagerService.GetOrCreateToolWindowFormBorderColorViewModel(this.PatternElementLocalViewModel);
            toolWindowFormBorderColorViewModel.Show();
            var found = this.PatternElementLocalViewModel.TableFormBorderColorViewModel.Items.FirstOrDefault((itm) => itm.Key.Key == formBorderColorKey.Key);
            toolWindowFormBorderColorViewModel.ScrollAndSelectedItem(found);
            handled = true;
        }

        return handled;
    }

    /// <summary>
    /// Command for opening the 'FormBorderColor' table and selecting the entry at the current position.
    /// </summary>
    private ActionRibbonCommand openFormBorderColorTableCommand;

    /// <summary>
    /// Command for opening the 'FormBorderColor' table and selecting the entry at the current position.
    /// </summary>
    public ActionRibbonCommand OpenFormBorderColorTableCommand
    {
        get
        {
            // Created once and cached.
            if (this.openFormBorderColorTableCommand == null)
            {
                // Lazy creation
                this.openFormBorderColorTableCommand = new(this.OpenFormBorderColorTableCommandExecute)
                {
                    ImageSourceSmallKey = "FormBorderColors16",
                    LabelTranslationKey = "SymbolView_ContextMenu_OpenFormBorderColorTable",
                    HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.OpenModuleForEditing, typeof(IHotkeyConfigurationDrawingView))
                };
            }

            return this.openFormBorderColorTableCommand;
        }
    }

    /// <summary>
    /// Command for opening the 'FormMarks' table and selecting the entry at the current position.
    /// </summary>
    private ActionRibbonCommand openFormMarksTableCommand;

    /// <summary>
    /// Command for opening the 'FormMarks' table and selecting the entry at the current position.
    /// </summary>
    public ActionRibbonCommand OpenFormMarksTableCommand
    {
        get
        {
            // Created once and cached.
            if (this.openFormMarksTableCommand == null)
            {
                // Lazy creation
                this.openFormMarksTableCommand = new(this.OpenFormMarksTableCommandExecute, this.OpenFormMarksTableCommandCanExecute /* , isAction: true - other version: no such command kind here */)
                {
                    ImageSourceSmallKey = "ShapeMarkings16",
                    LabelTranslationKey = "SymbolView_ContextMenu_OpenFormMarksTable",
                    HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.OpenModuleForEditing, typeof(IHotkeyConfigurationDrawingView))
                };
            }

            return this.openFormMarksTableCommand;
        }
    }

    /// <summary>
    /// Command for opening the jacquard configuration dialog from the current selection.
    /// </summary>
    public ActionRibbonCommand OpenJacquardConfigDialogFromSelectionCommand
    {
        get
        {
            // The can-execute lambda ignores its parameter and always passes false.
            return new(this.OnCreateJacquardFromSelectionCommandExecute, (object o) => { return this.OnOpenJacquardConfigDialogCanExecute(false); } /* , isAction: true - other version: no such command kind here */)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_OpenJacquardDialogFromSelection",
                HelpTopic = HelpTopicId.JacquardDialogFromSelection,
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.OpenJacquardConfigDialogFromSelection, typeof(IHotkeyConfigurationMainWindowViewModel))
            };
        }
    }

    /// <summary>
    /// Command for opening the module under the mouse for editing.
    /// </summary>
    public ActionRibbonCommand OpenLocalModuleCommand
    {
        get
        {
            // A new command object is built on every read of the property.
            return new(this.OnOpenLocalModuleExecute, this.OnOpenLocalModuleCanExecute /* , isAction: true - other version: no such command kind here */)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_ModuleEdit",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.OpenModuleForEditing, typeof(IHotkeyConfigurationDrawingView)),
                HelpTopic = HelpTopicId.ModuleEdit
            };
        }
    }

    /// <summary>
    /// Command for showing the module in the knit explorer.
    /// </summary>
    public ActionRibbonCommand ShowModuleInKnitExplorerCommand
    {
        get
        {
            return new(this.OnShowModuleInKnitExplorerExecute, this.OnShowModuleInKnitExplorerCanExecute /* , isAction: true - other version: no such command kind here */)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_ShowKeInKnitExplorer",
                ImageSourceSmallKey = "KnittingElementExplorerIcon"
            };
        }
    }

    /// <summary>
    /// Handle open 'FormBorderColor' table command execution.
    /// </summary>
    private void OpenFormBorderColorTableCommandExecute()
    {
        // The table window is shown even when the position holds no border colour, just without a
        // selection.
        IToolWindowFormBorderColorViewModel toolWindowFormBorderColorViewModel = this.ApplicationService.ToolWindowManagerService.GetOrCreateToolWindowFormBorderColorViewModel(this.PatternElementLocalViewModel);
        toolWindowFormBorderColorViewModel.Show();

        (KeKey16 formDataIndex, FormFlags formFlags, Key16 formBorderColorKey, Key16 formMarkKey, NeedleTransparency needleTransparency) =
            GetFormDataAtPosition(this.StateData, this.CurrentActionedMousePositionInStateRowColumIndex_Validated);
        // With an empty key no item is selected, so the previous selection in the table stays.
        if (formBorderColorKey.Key != Key16.Empty.Key)
        {
            toolWindowFormBorderColorViewModel.ScrollAndSelectedItem(this.PatternElementLocalViewModel.TableFormBorderColorViewModel.Items.FirstOrDefault((itm) => itm.Key.Key == formBorderColorKey.Key));
        }
    }

    /// <summary>
    /// Determines whether the command can be executed.
    /// </summary>
    /// <param name="obj">Object parameter can be ignored, it is needed because of the interface ICommand.</param>
    /// <returns>true if command can be executed, otherwise false.</returns>
    private bool OpenFormMarksTableCommandCanExecute(object obj)
    {
        // Always enabled, even where the position holds no mark.
        return true;
    }

    /// <summary>
    /// Open the "FormMarks" table and select the item at the current mouse position
    /// </summary>
    private void OpenFormMarksTableCommandExecute()
    {
        IToolWindowFormMarksViewModel toolWindowFormMarksViewModel = this.ApplicationService.ToolWindowManagerService.GetOrCreateToolWindowFormMarksViewModel(this.PatternElementLocalViewModel);
        // The table window is shown before the lookup, so it opens even when nothing is selected.
        toolWindowFormMarksViewModel.Show();

        (KeKey16 formDataIndex, FormFlags formFlags, Key16 formBorderColorKey, Key16 formMarkKey, NeedleTransparency needleTransparency) =
            GetFormDataAtPosition(this.StateData, this.CurrentActionedMousePositionInStateRowColumIndex_Validated);
        if (formMarkKey.Key != Key16.Empty.Key)
        {
            toolWindowFormMarksViewModel.ScrollAndSelectedItem(this.PatternElementLocalViewModel.TableFormMarksViewModel.Items.FirstOrDefault((itm) => itm.Key.Key == formMarkKey.Key));
        }
    }
}
