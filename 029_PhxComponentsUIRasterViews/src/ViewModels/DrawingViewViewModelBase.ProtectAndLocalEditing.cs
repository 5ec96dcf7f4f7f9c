/*
 * Supplies lazily built ribbon commands for selection, protection, comments, tooltips and
 * hit-point info, plus helpers that open a module or color arrangement in its own editing view.
 * Each command property builds its ActionRibbonCommand on first read, stores it in a field and
 * returns that same instance afterwards. The comment commands map the actioned mouse position to
 * state position ids, add a text or image comment there and make comments visible. The module
 * helpers take the knitting element key under the actioned position and find its region host in
 * the project's module collection. They check the hidden-CPS access right, then open the module
 * view with a region filter and an offset mapped into the module's own rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Comments;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.KnittingElements.Commands;
using Phx.Components.Data.PatternData.KnittingElements.Commands.ColorArrangement;
using Phx.Components.Data.PatternData.KnittingElements.Commands.Protection;
using Phx.Components.Data.PatternData.KnittingElements.Commands.Region;
using Phx.Components.Data.PatternData.KnittingElements.Commands.StateData;
using Phx.Components.Data.PatternData.KnittingElements.Commands.StateData.PendingFormState;
using Phx.Components.Data.PatternData.KnittingElements.Commands.TextComment;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Dispatching;
using Phx.Components.UI.VmControls.Common.MouseOverStateData;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Models.Settings.Settings;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.KnittingElement.StateScript;
using Phx.Components.UI.RasterViews.ViewModels.Shapes;
using Phx.Components.UI.RasterViews.ViewModels.Shapes.BordersDrawings;
using Phx.Components.UI.VmControls.Common.MousePositions;
using Phx.Components.UI.VmControls.RasterViews.ActionCommands;
using Phx.Components.UI.VmControls.RasterViews.Shapes;
using Phx.Translation;

namespace Phx.Components.UI.RasterViews.ViewModels;

public abstract partial class DrawingViewViewModelBase : RasterViewViewModel, IMouseOverStateDataDataSource
{
    #region Command Handler

    #region DeselectPartlySelectedModulesCommand

    /// <summary>
    /// Built on first read; it can execute only while IsStateDataSelected is true, and the command
    /// parameter is ignored.
    /// </summary>
    public ActionRibbonCommand DeselectPartlySelectedModulesCommand
    {
        get
        {
            if (deselectPartlySelectedModulesCommand == null)
            {
                // The field is assigned before the initializer runs, so the initializer runs once
                // and every later read returns this instance.
                deselectPartlySelectedModulesCommand = new ActionRibbonCommand(DeselectPartlySelectedModules, _ => IsStateDataSelected);

                ActionRibbonCommandInitializer.InitDeselectPartlySelectedModulesCommand(deselectPartlySelectedModulesCommand);
            }

            return deselectPartlySelectedModulesCommand;
        }
    }

    #endregion

    #region ExtendSelectionToRowCommand

    public ActionRibbonCommand ExtendSelectionToRowCommand
    {
        get
        {
            if (extendSelectionToRowCommand == null)
            {
                // Shares the selection-based can-execute rule with the other selection commands.
                extendSelectionToRowCommand = new ActionRibbonCommand(ExtendSelectionToRow, _ => IsStateDataSelected);

                ActionRibbonCommandInitializer.InitExtendSelectionToRowCommand(extendSelectionToRowCommand);
            }

            return extendSelectionToRowCommand;
        }
    }
    #endregion

    #region ExtendSelectionToColumnCommand

    public ActionRibbonCommand ExtendSelectionToColumnCommand
    {
        get
        {
            if (extendSelectionToColumnCommand == null)
            {
                // Shares the selection-based can-execute rule with the other selection commands.
                extendSelectionToColumnCommand = new ActionRibbonCommand(ExtendSelectionToColumn, _ => IsStateDataSelected);

                ActionRibbonCommandInitializer.InitExtendSelectionToColumnCommand(extendSelectionToColumnCommand);
            }

            return extendSelectionToColumnCommand;
        }
    }
    #endregion

    #region ProtectSelectionCommand

    public ActionRibbonCommand ProtectSelectionCommand
    {
        get
        {
            if (protectSelectionCommand == null)
            {
                // CanProtectSelection is evaluated again each time the command's executability is
                // queried.
                protectSelectionCommand = new ActionRibbonCommand(ProtectSelection, o => CanProtectSelection());

                // Reading the property here returns the field just assigned, so this does not
                // re-enter the creation branch.
                ActionRibbonCommandInitializer.InitProtectSelectionCommand(ProtectSelectionCommand);
            }

            return protectSelectionCommand;
        }
    }
    #endregion

    #region ProtectRemoveSelectionCommand

    public ActionRibbonCommand ProtectRemoveSelectionCommand
    {
        get
        {
            if (protectRemoveSelectionCommand == null)
            {
                // Enabled by CanRemoveProtectionAtSelection; the command parameter is not used.
                protectRemoveSelectionCommand = new ActionRibbonCommand(RemoveProtectionAtSelection, _ => CanRemoveProtectionAtSelection());

                ActionRibbonCommandInitializer.InitProtectRemoveSelectionCommand(protectRemoveSelectionCommand);
            }

            return protectRemoveSelectionCommand;
        }
    }

    #endregion

    #region ProtectRemovePatternCommand

    public ActionRibbonCommand ProtectRemovePatternCommand
    {
        get
        {
            if (protectRemovePatternCommand == null)
            {
                // Enabled by CanRemoveProtectionAtPattern, which is checked separately from the
                // selection-based removal.
                protectRemovePatternCommand = new ActionRibbonCommand(RemoveProtectionAtPattern, _ => CanRemoveProtectionAtPattern());

                ActionRibbonCommandInitializer.InitProtectRemovePatternCommand(protectRemovePatternCommand);
            }

            return protectRemovePatternCommand;
        }
    }

    #endregion

    #region AddCommentText

    public ActionRibbonCommand AddCommentText
    {
        get
        {
            if (addCommentText == null)
            {
                // The text and image comment commands share OnAddCommentCanExecute; only this one
                // sets a small image key.
                addCommentText = new ActionRibbonCommand(OnAddCommentTextCommandExecute, OnAddCommentCanExecute)
                {
                    LabelTranslationKey = "SymbolView_ContextMenu_AddCommentText",
                    ImageSourceSmallKey = "ShowComments16"
                };
            }

            return addCommentText;
        }
    }

    private void OnAddCommentTextCommandExecute()
    {
        // Converts the validated row/column index of the actioned mouse position into state
        // position ids; X and Y of the result become the comment's coordinates.
        var localPosition = StateDataBaseViewModel.State.GetPositionIdsAtIndex(CurrentActionedMousePositionInStateRowColumIndex_Validated.X, CurrentActionedMousePositionInStateRowColumIndex_Validated.Y);

        // The comment text is prefilled with the current login name followed by ": ", so the user
        // types after their own name.
        StateDataBaseViewModel.CreateAndAddTextComment(Environment.UserName + ": ", localPosition.X, localPosition.Y);

        // Comments are made visible so the newly added comment shows at once.
        StateDataBaseViewModel.IsCommentsVisible = true;
    }
    #endregion

    #region AddCommentImage

    public ActionRibbonCommand AddCommentImage
    {
        get
        {
            if (addCommentImage == null)
            {
                addCommentImage = new ActionRibbonCommand(OnAddCommentImageCommandExecute, OnAddCommentCanExecute)
                {
                    LabelTranslationKey = "SymbolView_ContextMenu_AddCommentImage"
                };
            }

            return addCommentImage;
        }
    }

    private void OnAddCommentImageCommandExecute()
    {
        // Only one existing file at a valid path can be picked.
        var dialog = new CommonOpenFileDialog
        {
            EnsureFileExists = true,
            EnsurePathExists = true,
            EnsureValidNames = true,
            Multiselect = false
        };

        // The filter label comes from translation; the extension list is the same one checked
        // after the dialog closes.
        dialog.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation["SingleShapeTypeViewModel_Pictures"].ToString(), ".bmp, .png, .jpg"));

        // Default and initial directory both come from the last directory recorded in
        // InterProcessData.
        dialog.DefaultDirectory = InterProcessData.GetLastDirectory();
        dialog.InitialDirectory  = InterProcessData.GetLastDirectory();

        // Only Cancel aborts; any other result goes on to use dialog.FileName.
        if (dialog.ShowDialog(System.Windows.Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
        {
            return;
        }

        // Lowercased so that an upper-case ".PNG" still matches the lowercase list.
        var ext = Path.GetExtension(dialog.FileName.ToLower());

        // A file without an extension, or one whose extension is not found in the list string, is
        // dropped without a message.
        if (string.IsNullOrEmpty(ext) || !".bmp, .png, .jpg".Contains(ext))
        {
            return;
        }

        // The picked file is loaded through a file URI into a BitmapImage, which becomes the
        // comment content.
        var image = new BitmapImage(new Uri(dialog.FileName));

        // The position is read after the dialog closes and uses the same validated actioned index
        // as the text comment.
        var localPosition = StateDataBaseViewModel.State.GetPositionIdsAtIndex(CurrentActionedMousePositionInStateRowColumIndex_Validated.X, CurrentActionedMousePositionInStateRowColumIndex_Validated.Y);

        StateDataBaseViewModel.CreateAndAddImageComment(image, localPosition.X, localPosition.Y);

        StateDataBaseViewModel.IsCommentsVisible = true;
    }

    #endregion

    #region ShowTooltipControlDataCommand

    public ActionRibbonCommand ShowTooltipControlDataCommand
    {
        get
        {
            if (showTooltipControlDataCommand == null)
            {
                // The hotkey is looked up in the drawing-view hotkey configuration.
                showTooltipControlDataCommand = new ActionRibbonCommand(OnShowTooltipControlDataExecute, OnShowTooltipControlDataCanExecute)
                {
                    LabelTranslationKey = "SymbolView_ContextMenu_NeedleAreaShowCdTooltip",
                    HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.NeedleArea_ShowCdTooltip, typeof(IHotkeyConfigurationDrawingView))
                };
            }

            return showTooltipControlDataCommand;
        }
    }

    #endregion

    #region ShowTooltipNeedleDataCommand

    public ActionRibbonCommand ShowTooltipNeedleDataCommand
    {
        get
        {
            if (showTooltipNeedleDataCommand == null)
            {
                showTooltipNeedleDataCommand = new ActionRibbonCommand(OnShowTooltipNeedleDataExecute, OnShowTooltipNeedleDataCanExecute)
                {
                    LabelTranslationKey = "SymbolView_ContextMenu_NeedleAreaShowNdTooltip",
                    HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.NeedleArea_ShowCdTooltip, typeof(IHotkeyConfigurationDrawingView))
                };
            }

            return showTooltipNeedleDataCommand;
        }
    }
    #endregion

    #region ShowHitPointsBoundingRectInfoCommand

    public ActionRibbonCommand ShowHitPointsBoundingRectInfoCommand
    {
        get
        {
            if (showHitPointsBoundingRectInfoCommand is null)
            {
                // Each execution flips IsHitPointsBoundingRectInfoVisible, so two executions
                // restore the previous state.
                showHitPointsBoundingRectInfoCommand = new ActionRibbonCommand(() => IsHitPointsBoundingRectInfoVisible = !IsHitPointsBoundingRectInfoVisible,
                                                                      OnShowHitPointsBoundingRectInfoCommandCanExecute)
                {
                    LabelTranslationKey = "RasterView_ShowHitPointBoundingRectDrawingInfoCommand",
                };
            }

            return showHitPointsBoundingRectInfoCommand;
        }
    }

    #endregion
    #endregion
    #region Methods
    /// <summary>
    /// Decides whether the module behind a knitting element key may be opened locally. It scans the
    /// region hosts for the first module whose key equals the key without flags. The result starts
    /// as "key is non-zero" and is cleared for hidden-CPS modules when the OemModifier right is
    /// missing. If no host matches, only the non-zero test decides.
    /// </summary>
    protected bool CanOpenLocalModuleForEditing(KeKey16 keKey)
    {

        var moduleRegionKind = keKey.ModuleRegionKind;

        IModuleData moduleData = null;

        foreach (var regionizedModuleHost in PatternProjectData.ModuleCollection.ModuleRegionHosts)
        {
            // Keys are compared without their flags, so flagged and unflagged variants of the same
            // module match the same host.
            if (keKey.UnFlaggedKey.Key != regionizedModuleHost.Module.Key.Key)
            {
                continue;
            }

            regionizedModuleHost.GetRegionizedModule(moduleRegionKind);

            moduleData = regionizedModuleHost.Module;

            break;
        }

        // This test uses the flagged key value, while the host lookup above uses the unflagged
        // one.
        var canOpen = keKey.Key != 0U;

        if (moduleData is not null)
        {
            // Hidden-CPS modules may only be opened by users granted the OemModifier right.
            if (moduleData.MetaData.IsHiddenCps && !AccessSecurity.IsRightGranted(SecurityRights.OemModifier))
            {
                canOpen = false;
            }

            if (false /* other version: moduleData.ModuleType == ModuleTypes.TemplateModule (no such module type here) */)
            {
                canOpen = false;
            }
        }

        return canOpen;
    }

    protected bool OnOpenJacquardConfigDialogCanExecute(bool onlyOnSelection)
    {
        if (onlyOnSelection && StateData != null &&
            false /* other version: StateData.StateKind is StateKind.Standard or StateKind.PendingForm (no such state kinds here) */)
        {
            return StateData.IsSelected;
        }

        return true;
    }

    protected void OnCreateJacquardFromSelectionCommandExecute()
    {
        if (false /* other version: StateData.StateKind is StateKind.Standard or StateKind.PendingForm (no such state kinds here) */)
        {
            ApplicationService.DialogContainerService.JacquardDialogService.OpenDialog();
        }
    }

    /// <summary>
    /// Takes the key at the actioned position of the state or pending form state and applies the
    /// same checks used when opening.
    /// </summary>
    protected bool OnOpenLocalModuleCanExecute(object obj)
    {
        var keKey = GetKnittingElementNeedleDataFromCurrentActionedPositionOfStateOrPendingFormState().Item1;

        return CanOpenLocalModuleForEditing(keKey);
    }

    protected void OnOpenLocalModuleExecute()
    {
        // The tuple yields the key and its X/Y offsets; OpenLocalModuleForEditing takes offsetY
        // before offsetX, hence the swapped argument order below.
        var (keKey, offsetX, offsetY) = GetKnittingElementNeedleDataFromCurrentActionedPositionOfStateOrPendingFormState();

        OpenLocalModuleForEditing(keKey, offsetY, offsetX);
    }

    /// <summary>
    /// True when the key is non-empty and has a region host and one of three tests holds. Either
    /// the repository provider knows the module id, or a start module reports IsMinimizedStart, or
    /// the repository collection view model has an item for the id. A start module returns its flag
    /// without reaching the last test.
    /// </summary>
    protected bool OnShowModuleInKnitExplorerCanExecute(object obj)
    {
        var keKey = GetKnittingElementNeedleDataFromCurrentActionedPositionOfStateOrPendingFormState().Item1;

        if (keKey.Key != KeKey16.Empty.Key)
        {
            // PatternProjectData may be null here; then the host is null and the method returns
            // false.
            var moduleRegionHost = PatternProjectData?.ModuleCollection.GetModuleRegionHost(keKey.UnFlaggedKey);

            if (moduleRegionHost is not null)
            {
                if (DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(moduleRegionHost.Module.Id) is not null)
                {
                    return true;
                }

                if (moduleRegionHost.Module is IStartModuleData startModule)
                {
                    return startModule.IsMinimizedStart;
                }

                return PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(moduleRegionHost.Module.Id) is not null;
            }
        }

        return false;
    }

    /// <summary>
    /// Selects the module under the actioned position in the knit explorer, starting the explorer
    /// for the project kind. Start elements get special handling because a minimized start may have
    /// no matching explorer item of its own.
    /// </summary>
    protected void OnShowModuleInKnitExplorerExecute()
    {
        var keKey = GetKnittingElementNeedleDataFromCurrentActionedPositionOfStateOrPendingFormState().Item1;

        if (keKey.Key != KeKey16.Empty.Key)
        {
            var vmItem = PatternProjectDataViewModel.ModuleCollectionViewModel.GetModuleLocalViewModel(keKey);

            if (vmItem is not null)
            {
                // This case occurs if the minimized start module is dragged in
					
                if (vmItem.ModuleType == ModuleTypes.StartElement)
                {
                    // if a minimized start is dragged in, there is a "StartRegionizedModule", but no item in the KE-Explorer
                    // to open the corresponding start module.

                    if (vmItem.ModuleRegionHost?.Module is IStartModuleData vmLocalStart &&
                        DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(vmLocalStart.MinimizedStartOriginalId)
                            is { } vmGlobalMinStart)
                    {
                        // The explorer is started for the project kind, then the global minimized
                        // start's item is selected instead of the local module.
                        ProcessStarter.OpenKeExplorer(PatternProjectDataViewModel.PatternProjectData.ProjectKind.ToString());
                        InterProcessData?.SetSelectionInKnitExplorer(vmGlobalMinStart.ItemId);

                        return;
                    }

                    // if a minimized start is dragged in, the don't have an item in the ke-explorer repository
                    // to open a (exact) start module

                    if (PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(vmItem.Id) is null)
                    {
                        ProcessStarter.OpenKeExplorer(PatternProjectDataViewModel.PatternProjectData.ProjectKind.ToString());
                        return;
                    }
                }

                // The global status is set from the local view model before the explorer is
                // started and the item selected.
                SetGlobalStatus(vmItem);
                ProcessStarter.OpenKeExplorer(PatternProjectDataViewModel.PatternProjectData.ProjectKind.ToString());

                InterProcessData?.SetSelectionInKnitExplorer(vmItem.Id);
            }
        }
    }

    /// <summary>
    /// Opens the module behind the key in its own view and returns false when it cannot. That
    /// happens for a zero unflagged key, a module whose properties dialog is already open (after a
    /// message box), a key with no region host, or a hidden-CPS module without the OemModifier
    /// right. The offsets arrive in state coordinates and are mapped to the module's row index
    /// before opening.
    /// </summary>
    protected bool OpenLocalModuleForEditing(KeKey16 keKey, ushort? offsetY = null, ushort? offsetX = null)
    {
        if (keKey.UnFlaggedKey.Key == 0U)
        {
            return false;
        }

        var regionizedModuleHost = PatternProjectData.ModuleCollection.GetModuleRegionHost(keKey.UnFlaggedKey);

        // This check runs before the null test below; with a null host the pattern simply fails
        // and control falls through.
        if (regionizedModuleHost?.Module is { } module && ApplicationService.DialogContainerService.KnittingElementPropertiesDialogService.IsDialogOpen(out _, module))
        {
            // The message lists the module name on its own line after a dash.
            var msg = TranslationManager.Translation["MessageBox_Description_OpenModule"] + "\n- " + module.MetaData.Name;

            var caption = TranslationManager.Translation["MessageBox_Caption_OpenModule"].ToString();

            PhxMessageBox.Show(msg, caption);

            return false;
        }


        if (regionizedModuleHost is null)
        {
            return false;
        }

        // The regionized module for the key's region kind supplies the rows used to map the
        // offset; it is accessed with ?. because it may be null.
        var regionizedModule = regionizedModuleHost.GetRegionizedModule(keKey.ModuleRegionKind);

        var module2 = regionizedModuleHost.Module;

        if (module2.MetaData.IsHiddenCps && !AccessSecurity.IsRightGranted(SecurityRights.OemModifier))
        {
            return false;
        }

        if (false /* other version: module2.ModuleType == ModuleTypes.TemplateModule (no such module type here) */)
        {
            return false;
        }

        // Row-based offset mapping starts enabled only for non-form modules.
        var setOffsetByRow = !module2.IsFormModule;

        // (other version: the source state kind serves only the Standard/PendingForm test below, no such state kinds here)
        // var onlySelectedPatternStates = StateKind.Standard;
        //
        // if (StateData is IPatternElementStateData psd)
        // {
        //     onlySelectedPatternStates = psd.PatternElement.MetaData.SourceStateKind;
        // }

        if (false /* other version: StateData.StateKind == StateKind.Standard ||
            (StateData.StateKind == StateKind.PendingForm && onlySelectedPatternStates == StateKind.Standard) (no such state kinds here) */)
        {
        }
        else
        {
            setOffsetByRow = false;
        }

        // Row range mark keys are gathered only for start element modules and only switch on the
        // row range mark filter when any exist.
        var displayRowRangeMarksKeys = new List<Key16>();

        if (module2.ModuleType == ModuleTypes.StartElement)
        {
            IStartData startData = null;

            // Start data comes from expanded, technic or design state data; the expanded and
            // technic cases also turn row-based offset mapping off.
            if (StateData is IExpandedStateData ipwsd)
            {
                startData = ipwsd.SinglePattern.StartData;

                setOffsetByRow = false;
            }

            if (StateData is ITechnicStateData itsd)
            {
                startData = itsd.SinglePattern.StartData;

                setOffsetByRow = false;
            }

            if (StateData is IDesignStateData idsd)
            {
                startData = idsd.SinglePattern.StartData;
            }

            if (startData != null)
            {
                var startElementKeyOrId = startData.StartElementKeyOrId;

                // Marks are used only when the pattern's start element is the very module being
                // opened and it has mark keys.
                if (startElementKeyOrId.Key.Key == keKey.UnFlaggedKey.Key && startData.StartRowRangeMarkKeys != null)
                {
                    displayRowRangeMarksKeys.AddRange(startData.StartRowRangeMarkKeys);
                }
            }
        }

        var regionizedModuleKind = keKey.ModuleRegionKind;

        // True only for start element modules; it hides design rows in the filter and enables the
        // technical-row step below.
        var moduleFilterOptions = module2.ModuleType is /* other version: ModuleTypes.StitchPatternLocal or (no such module type here) */ ModuleTypes.StartElement;

        // The opened view is limited to the key's region kind; technical rows are always shown.
        var patternFilterOptions = new KnittingElementFilterOptions
        {
            IsFilterActive = true,
            IsRegionFilterActive = true,
            IsRowRangeMarkFilterActive = displayRowRangeMarksKeys.Count > 0,
            ShowDesignRows = !moduleFilterOptions,
            ShowTechnicRows = true,
            KnittingElementRegionKinds = [regionizedModuleKind],
            RowRangeMarks = displayRowRangeMarksKeys
        };

        // adjust position only if source is a pattern state

        if (offsetY.HasValue)
        {
            var localOffsetY = offsetY.Value;

            if (setOffsetByRow)
            {
                // Visual row numbers are one-based, so offset 4 matches the row whose
                // VisualRowNumber is 5.
                var designRow = regionizedModule?.StateData.Rows.FirstOrDefault(d => d.VisualRowNumber == localOffsetY + 1);

                if (designRow is null)
                {
                    // Without a match in the regionized module, the module's own rows are searched
                    // by the same visual row number.
                    designRow = module2.StateData.Rows.FirstOrDefault(d => d.VisualRowNumber == localOffsetY + 1);
                }
                else
                {
                    // A row found in the regionized module is mapped to the module's row with the
                    // same RowId.
                    designRow = module2.StateData.Rows.First(d => d.RowId == designRow.RowId);
                }

                if (designRow != null)
                {
                    var rowIndexOfDesignRow = designRow.RowIndex;

                    if (rowIndexOfDesignRow >= 0)
                    {
                        // set y offset to the same row of the local module as in the global states row
                        offsetY = (ushort)rowIndexOfDesignRow;
                    }

                    // For start modules the offset moves to the first non-design row after the
                    // design row; with the design row at index 3 and technical rows at 2, 5 and 6,
                    // the offset becomes 5.
                    if (moduleFilterOptions)
                    {
                        // next technical row if exists
                        var technicRowIndex = module2.StateData.Rows
                            .Where(d => !d.IsDesignRow)
                            .ToArray()
                            .FirstOrDefault(d => d.RowIndex > rowIndexOfDesignRow)?.RowIndex ?? -1;

                        if (technicRowIndex >= 0)
                        {
                            offsetY = (ushort)technicRowIndex;
                        }
                    }
                }
            }
            else
            {
                // Without row-based mapping, the offset is taken as a row index in the regionized
                // module and converted through RowId to the module's row index.
                var rrow = regionizedModule?.StateData.GetRowByIndex(localOffsetY);

                if (rrow is not null)
                {
                    offsetY = (ushort)module2.StateData.Rows.First(d => d.RowId == rrow.RowId).RowIndex;
                }
            }
        }

        // An initial position is passed only when both offsets are present; otherwise the view
        // opens without an offset.
        Position<ushort>? initialPosition = null;

        if (offsetX.HasValue && offsetY.HasValue)
        {
            initialPosition = new Position<ushort>(offsetX.Value, offsetY.Value);
        }

        // The view opens with the current zoom, the filter built above and the mapped offset,
        // addressed by the module's unflagged key.
        ApplicationService.ModuleService.OpenViewForModule(PatternProjectData, module2.Key.UnFlaggedKey, zoomValue: ZoomValue,
                                                                  filter: patternFilterOptions, /* useStateScriptLineType: true - other version: no state script line type here */
                                                                  offset: initialPosition);

        return true;
    }

    /// <summary>
    /// Opens a color arrangement in its own view and returns false for a zero key, an unknown
    /// arrangement, or a hidden-CPS arrangement without the OemModifier right. An optional color
    /// key and a shape span index (default -1) are passed through to the view.
    /// </summary>
    protected bool OpenLocalColorArrangementForEditing(Key16 keKey, ushort? offsetY = null, ushort? offsetX = null, Key16? colorKey = null, int insideShapeSpanIndex = -1)
    {
        if (keKey.Key == 0U)
        {
            return false;
        }

        var ca = PatternProjectData.ColorArrangementCollection.GetColorArrangement(keKey);

        if (ca is null)
        {
            return false;
        }

        if (ca.MetaData.IsHiddenCps && !AccessSecurity.IsRightGranted(SecurityRights.OemModifier))
        {
            return false;
        }

        Position<ushort>? initialPosition = null;

        // As with modules, an initial position is built only when both X and Y offsets are given.
        if (offsetX.HasValue && offsetY.HasValue)
        {
            initialPosition = new Position<ushort>(offsetX.Value, offsetY.Value);
        }

        ApplicationService.ColorArrangementService.OpenViewForColorArrangementElement(PatternProjectData, keKey,
                                                                                      offset: initialPosition, colorKey: colorKey,
                                                                                      insideShapeSpanIndex: insideShapeSpanIndex);
        return true;
    }

    #endregion
}
