#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Diagnostics;
using Phx.Components.Diagnostics.Tracing;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.SmartImage;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.Common.DispatchWorkItems;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.Resources.ControlData.ControlDataGroupSelector;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.ViewModelFactory.Materials;
using static Phx.Components.ViewModelFactory.ViewModel;
using Dalranix.Cps.Resources;
using Phx.Components.ViewModelFactory;

#endregion

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu;

/// <summary>
///   Manages the context menu commands for the control data area of pattern editor views
/// </summary>
public partial class CdAreaContextMenuManager : ICleanup
{
    /// <summary>
    ///   The collapse all control columns command.
    /// </summary>
    private ActionRibbonCommand collapseAllControlColumnsCommand;

    /// <summary>
    ///   The collapse control column group command.
    /// </summary>
    private ActionRibbonCommand collapseControlColumnGroupCommand;

    /// <summary>
    ///   The collapse this control column command.
    /// </summary>
    private ActionRibbonCommand collapseThisControlColumnCommand;

    /// <summary>
    ///   The controlDataGroupSelector
    /// </summary>
    private ControlDataGroupSelectorController controlDataGroupSelector;

    /// <summary>
    ///   The duplicate row command.
    /// </summary>
    private ActionRibbonCommand duplicateRowCommand;

    /// <summary>
    ///   The duplicate row selection command.
    /// </summary>
    private ActionRibbonCommand duplicateRowSelectionCommand;

    /// <summary>
    ///   The expand all control columns command.
    /// </summary>
    private ActionRibbonCommand expandAllControlColumnsCommand;

    /// <summary>
    ///   The expand column with used data command.
    /// </summary>
    private ActionRibbonCommand expandUsedControlDataColumnsCommand;

    /// <summary>
    ///   The insert empty row above command.
    /// </summary>
    private ActionRibbonCommand insertEmptyRowAboveCommand;

    /// <summary>
    ///   The load control column user layout command.
    /// </summary>
    private ActionRibbonCommand loadControlColumnUserLayoutCommand;

    /// <summary>
    ///   The lock this control column command.
    /// </summary>
    private ActionRibbonCommand lockThisControlColumnCommand;

    /// <summary>
    ///   The opencontrol column selector command.
    /// </summary>
    private ActionRibbonCommand openControlColumnSelectorCommand;

    /// <summary>
    ///   The remove design row command.
    /// </summary>
    private ActionRibbonCommand removeDesignRowFlagCommand;

    /// <summary>
    ///   The reset control column user layout command.
    /// </summary>
    private ActionRibbonCommand resetControlColumnUserLayoutCommand;

    /// <summary>
    ///   The save control column user layout command.
    /// </summary>
    private ActionRibbonCommand saveControlColumnUserLayoutCommand;

    /// <summary>
    ///   The set design row command.
    /// </summary>
    private ActionRibbonCommand setAsDesignRowCommand;

    private bool hasCarriageSpeedTableItemsFavoriteChangedAfterLastMenuBuild;
    private bool hasColorArrangementsCollectionChangedAfterLastMenuBuild;
    private bool hasCycleTableItemsFavoriteChangedAfterLastMenuBuild;
    private bool hasHoldDownTableItemsFavoriteChangedAfterLastMenuBuild;
    private bool hasModuleArrangementsCollectionChangedAfterLastMenuBuild;
    private bool hasPresserFootCorrectionTableItemsFavoriteChangedAfterLastMenuBuild;
    private bool hasRackingCorrectionTableItemsFavoriteChangedAfterLastMenuBuild;
    private bool hasReclaimingTableItemsFavoriteChangedAfterLastMenuBuild;
    private bool hasStitchLengthSecondTableItemsFavoriteChangedAfterLastMenuBuild;
    private bool hasStitchLengthTableItemsFavoriteChangedAfterLastMenuBuild;
    private bool hasTakeDownAuxiliaryTableItemsFavoriteChangedAfterLastMenuBuild;
    private bool hasTakeDownMainTableItemsFavoriteChangedAfterLastMenuBuild;
    private bool hasYciTableItemsFavoriteChangedAfterLastMenuBuild;
    private bool hasYdiTableItemsFavoriteChangedAfterLastMenuBuild;
    private bool hasYpiTableItemsFavoriteChangedAfterLastMenuBuild;

    /// <summary>
    ///   The table item under cursor
    /// </summary>
    private ViewModelFactory.Base.Table.TableItem.ITableItemRefBaseViewModel tableItemVmUnderCursor;


    #region DataViewControl

    /// <summary>
    ///   Creates the cd header items commands.
    /// </summary>
    internal IEnumerable<ActionRibbonCommand> CreateCdHeaderItemsCommands()
    {
        yield return ExpandUsedControlDataColumnsCommand;
        yield return ExpandAllControlColumnsCommand;
        yield return CollapseAllControlColumnsCommand;
        // A null entry marks a separator between groups of menu entries.
        yield return null;
        yield return LockThisControlColumnCommand;
        yield return CollapseThisControlColumnCommand;
        yield return CollapseControlColumnGroupCommand;
        yield return null;
        yield return SaveControlColumnUserLayoutCommand;
        yield return LoadControlColumnUserLayoutCommand;
        yield return ResetControlColumnUserLayoutCommand;
    }

    /// <summary>
    ///   Creates the context menu row number.
    /// </summary>
    internal IEnumerable<ActionRibbonCommand> CreateContextMenuRowNumber()
    {
        yield return DuplicateRowCommand;
        yield return DuplicateRowSelectionCommand;
        yield return null;
        yield return InsertEmptyRowAboveCommand;
        yield return InsertEmptyRowBelowCommand;
        yield return null;
        yield return DeleteRowCommand;
        yield return DeleteSelectedRowsCommand;
        // The grouping and racking conversion entries appear only in this view type. The other
        // views show just the row editing entries.
        if (DrawingViewViewModelBase is CaMaKeViewViewModel)
        {
            yield return null;
            yield return GroupRowsCommand;
            yield return UngroupRowsCommand;
            yield return null;
            yield return UpdateToAbsoluteValuesCommand;
            yield return UpdateToRelativeValuesCommand;
        }
    }

    /// <summary>
    ///   Creates the context menu row number visual.
    /// </summary>
    internal IEnumerable<ActionRibbonCommand> CreateContextMenuRowNumberVisual()
    {
        yield return SetAsDesignRowCommand;
        yield return RemoveDesignRowFlagCommand;
    }

    #endregion DataViewControl

    /// <summary>
    ///   Gets the duplicate row command.
    /// </summary>
    public ActionRibbonCommand DuplicateRowCommand
    {
        get
        {
            // The command is created once and cached in its field, so every menu build reuses the
            // same instance.
            return duplicateRowCommand ??= new ActionRibbonCommand(DuplicateRowCommandExecute)
            {
                LabelTranslationKey = "SymbolView_MenuItem_CdRowNumberDuplicateRow",
            };
        }
    }

    /// <summary>
    ///   Gets the duplicate row selection command.
    /// </summary>
    public ActionRibbonCommand DuplicateRowSelectionCommand
    {
        get
        {
            return duplicateRowSelectionCommand ??= new ActionRibbonCommand(DuplicateRowSelectionCommandExecute, DuplicateRowSelectionCommandCanExecute, true)
            {
                LabelTranslationKey = "SymbolView_MenuItem_CdRowNumberDuplicateSelection",
            };
        }
    }

    /// <summary>
    ///   Gets the insert empty row above command.
    /// </summary>
    public ActionRibbonCommand InsertEmptyRowAboveCommand
    {
        get
        {
            return insertEmptyRowAboveCommand ??= new ActionRibbonCommand(InsertEmptyRowAboveCommandExecute)
            {
                LabelTranslationKey = "SymbolView_MenuItem_CdRowNumberInsertEmptyRowAbove",
            };
        }
    }

    /// <summary>
    ///   Gets the insert empty row below command.
    /// </summary>
    public ActionRibbonCommand InsertEmptyRowBelowCommand
    {
        get
        {
            // This property builds a new command on every read, unlike the cached commands above.
            // Any state set on a returned command is therefore not kept.
            return new ActionRibbonCommand(InsertEmptyRowBelowCommandExecute)
            {
                LabelTranslationKey = "SymbolView_MenuItem_CdRowNumberInsertEmptyRowBelow",
            };
        }
    }

    /// <summary>
    ///   Gets the delete row command.
    /// </summary>
    public ActionRibbonCommand DeleteRowCommand
    {
        get
        {
            return new ActionRibbonCommand(RowRemoveCommandExecute, RowRemoveCommandCanExecute, true)
            {
                LabelTranslationKey = "RasterView_MenuItem_RowNumberVisualRemoveRow",
                ImageSourceSmallKey = "Delete16",
            };
        }
    }

    /// <summary>
    ///   Gets the delete selected rows command.
    /// </summary>
    public ActionRibbonCommand DeleteSelectedRowsCommand
    {
        get
        {
            return new ActionRibbonCommand(SelectedRowsRemoveCommandExecute, SelectedRowsRemoveCommandCanExecute, true)
            {
                LabelTranslationKey = "RasterView_MenuItem_RowNumberVisualRemoveRowSelection",
                ImageSourceSmallKey = "Delete16",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DrawingArea_RemoveSelectedRows, typeof(IHotkeyConfigurationDrawingView)),
            };
        }
    }

    /// <summary>
    ///   Gets the command for grouping rows.
    /// </summary>
    public ActionRibbonCommand GroupRowsCommand
    {
        get
        {
            return new ActionRibbonCommand(GroupRowsCommandExecute, GroupRowsCommandCanExecute, true)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_GroupRowsText",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.KnittingNotation_GroupRows, typeof(IHotkeyConfigurationDrawingView)),
            };
        }
    }

    /// <summary>
    ///   Gets the command for ungrouping rows.
    /// </summary>
    public ActionRibbonCommand UngroupRowsCommand
    {
        get
        {
            return new ActionRibbonCommand(UngroupRowsCommandExecute, UngroupRowsCommandCanExecute, true)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_UngroupRowsText",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.KnittingNotation_UngroupRows, typeof(IHotkeyConfigurationDrawingView)),
            };
        }
    }

    /// <summary>
    ///   Gets the command for update to absolute racking rear values.
    /// </summary>
    public ActionRibbonCommand UpdateToAbsoluteValuesCommand
    {
        get
        {
            return new ActionRibbonCommand(UpdateToAbsoluteValuesCommandExecute, UpdateToAbsoluteValuesCommandCanExecute, true)
            {
                LabelTranslationKey = "Views_ContextMenu_CalculateAbsoluteRackingValuesOnSelection",
            };
        }
    }

    /// <summary>
    ///   Gets the command for update to relative racking rear values.
    /// </summary>
    public ActionRibbonCommand UpdateToRelativeValuesCommand
    {
        get
        {
            return new ActionRibbonCommand(UpdateToRelativeValuesCommandExecute, UpdateToRelativeValuesCommandCanExecute, true)
            {
                LabelTranslationKey = "Views_ContextMenu_CalculateRelativeRackingValuesOnSelection",
            };
        }
    }

    /// <summary>
    ///   Determines whether this instance [can duplicate row selection] the specified o.
    /// </summary>
    /// <param name="o">The o.</param>
    /// <returns>
    ///   <c>true</c> if this instance [can duplicate row selection] the specified o; otherwise, <c>false</c>.
    /// </returns>
    private bool DuplicateRowSelectionCommandCanExecute(object o)
    {
        // Duplicating the selection is offered only when state data exists and at least one row is
        // selected.
        return DrawingViewViewModelBase?.StateData != null && DrawingViewViewModelBase.StateData.Rows.Any(d => d.IsRowSelected);
    }

    /// <summary>
    ///   Determines whether this instance can group rows.
    /// </summary>
    /// <param name="o">The o.</param>
    /// <returns>
    ///   <c>true</c> if this instance can group rows; otherwise, <c>false</c>.
    /// </returns>
    private bool GroupRowsCommandCanExecute(object o)
    {
        if (DrawingViewViewModelBase?.StateData == null)
        {
            return false;
        }

        // Yarn, symbol-root and Lycra states do not allow grouping. Every other state kind falls
        // through to the selection check.
        switch(DrawingViewViewModelBase.StateData.StateKind)
        {
            // case StateKind.Yarns: (other version)
            // case StateKind.SymbolRoot: (other version)
            // case StateKind.Lycra: (other version)
                // return false;
        }

        return DrawingViewViewModelBase.StateData.Rows.Any(d => d.IsRowSelected);
    }

    /// <summary>
    ///   Determines whether this instance can ungroup rows.
    /// </summary>
    /// <param name="o">The o.</param>
    /// <returns>
    ///   <c>true</c> if this instance can ungroup rows; otherwise, <c>false</c>.
    /// </returns>
    private bool UngroupRowsCommandCanExecute(object o)
    {
        if (DrawingViewViewModelBase?.StateData == null)
        {
            return false;
        }

        switch(DrawingViewViewModelBase.StateData.StateKind)
        {
            // case StateKind.Yarns: (other version)
            // case StateKind.SymbolRoot: (other version)
            // case StateKind.Lycra: (other version)
                // return false;
        }

        return DrawingViewViewModelBase.StateData.Rows.Any(d => d.IsRowSelected);
    }

    /// <summary>
    ///   Determines whether this instance can update to absolute racking rear values.
    /// </summary>
    /// <param name="o">The o.</param>
    /// <returns>
    ///   <c>true</c> if this instance can update to absolute racking rear values; otherwise, <c>false</c>.
    /// </returns>
    private bool UpdateToAbsoluteValuesCommandCanExecute(object o)
    {
        if (DrawingViewViewModelBase?.StateData == null)
        {
            return false;
        }

        switch(DrawingViewViewModelBase.StateData.StateKind)
        {
            // case StateKind.Yarns: (other version)
            // case StateKind.SymbolRoot: (other version)
            // case StateKind.Lycra: (other version)
                // return false;
        }

        // Returns true as soon as any row is selected. The direction of the search does not affect
        // the result.
        for(int i = DrawingViewViewModelBase.StateData.Rows.Count - 1; i >= 0; i--)
        {
            if (DrawingViewViewModelBase.StateData.Rows[i].IsRowSelected)
            {
                // absolute or relative information are only able to be updated, if at least one row is selected
                return true;
            }
        }

        return false;
    }

    /// <summary>
    ///   Determines whether this instance can update to relative racking rear values.
    /// </summary>
    /// <param name="o">The o.</param>
    /// <returns>
    ///   <c>true</c> if this instance can update to relative racking rear values; otherwise, <c>false</c>.
    /// </returns>
    private bool UpdateToRelativeValuesCommandCanExecute(object o)
    {
        if (DrawingViewViewModelBase?.StateData == null)
        {
            return false;
        }

        switch(DrawingViewViewModelBase.StateData.StateKind)
        {
            // case StateKind.Yarns: (other version)
            // case StateKind.SymbolRoot: (other version)
            // case StateKind.Lycra: (other version)
                // return false;
        }

        for(int i = DrawingViewViewModelBase.StateData.Rows.Count - 1; i >= 0; i--)
        {
            if (DrawingViewViewModelBase.StateData.Rows[i].IsRowSelected)
            {
                // absolute or relative information are only able to be updated, if at least one row is selected
                return true;
            }
        }

        return false;
    }

    /// <summary>
    ///   Duplicates the row selection command execute.
    /// </summary>
    private void DuplicateRowSelectionCommandExecute()
    {
        StateDataBusinessHelper.DuplicateRowSelectionCommandExecute(DrawingViewViewModelBase);
    }

    /// <summary>
    ///   Groups rows.
    /// </summary>
    private void GroupRowsCommandExecute()
    {
        StateDataBusinessHelper.RearrangeVisualRows(DrawingViewViewModelBase, true);
    }

    /// <summary>
    ///   Ungroups rows.
    /// </summary>
    private void UngroupRowsCommandExecute()
    {
        StateDataBusinessHelper.RearrangeVisualRows(DrawingViewViewModelBase, false);
    }

    /// <summary>
    ///   Updates all racking rear values to absolute values within the current visible selection.
    /// </summary>
    private void UpdateToAbsoluteValuesCommandExecute()
    {
        TransactionUnit toAbsolute = null;
        sbyte rackingAbsoluteValue = 0;
        // Rows are walked top to bottom because each relative value depends on the running
        // absolute value of the rows before it.
        for(int i = 0, l = DrawingViewViewModelBase.StateData.Rows.Count; i < l; i++)
        {
            // Design rows are skipped and do not reset the running racking value.
            if (DrawingViewViewModelBase.StateData.Rows[i].IsDesignRow)
            {
                // this should be never the case
                continue;
            }

            // verify if row content is relevant and if content is empty and if racking max values are not explicit set or invalid...
            IControlDataRackingRearValue rackingData = DrawingViewViewModelBase.StateData.Rows[i].GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
            if (rackingData.IsUnknown || rackingData.IsTransparent || false /* other version: rackingData.RackingMaxInstruction is RackingMax.Initial or RackingMax.Uninitial (no such values here) */ || !rackingData.Value.HasValue)
            {
                // An unusable or empty racking entry breaks the chain, so the next relative row
                // counts from 0 again.
                rackingAbsoluteValue = 0;
                continue;
            }

            // view model already represents an absolute value
            if (rackingData.RackingRelationInstruction is RackingRelation.Absolute)
            {
                // An absolute row sets the base that later relative rows are added to.
                rackingAbsoluteValue = rackingData.Value.Value;
                continue;
            }

            // view model represents relative value
            if (rackingData.RackingRelationInstruction is RackingRelation.Relative)
            {
                if (DrawingViewViewModelBase.StateData.Rows[i].IsRowSelected)
                {
                    // visible row IS selected, than update from relative to absolute
                    toAbsolute ??= new TransactionUnit(TransactionId.UiInput___Convert_RackingViewModel_To_Absolute, true, DrawingViewViewModelBase.TransactionGroupId);
                    IControlDataRackingRearValueRw rwData = rackingData.GetWriteable();
                    // Adds this row's relative step to the running absolute value of the row
                    // above, then clamps the sum to ±36. For example, a running value of 30 and a
                    // step of +10 give 40, which is stored as 36. The cast wraps before the clamp
                    // can act only if the sum leaves the sbyte range.
                    sbyte newValue = (sbyte)(rackingAbsoluteValue + rackingData.Value.Value);
                    // Clamp to the range -36..36, keeping the sign. For example, -40 becomes -36
                    // and 12 stays 12.
                    rackingAbsoluteValue = Math.Abs(newValue) > 36 ? (sbyte)(newValue > 0 ? 36 : -36) : newValue;
                    rwData.SetValue(rackingAbsoluteValue);
                    rwData.SetRackingRelationInstruction(RackingRelation.Absolute);
                    // The running value is read back from the written data rather than taken from
                    // the local result. This way the next row builds on what was actually stored.
                    rackingAbsoluteValue = rwData.Value.Value;
                    DrawingViewViewModelBase.StateData.Rows[i].Set(ControlDataKind.RackingRearValue, rwData);
                }
                else
                {
                    // An unselected relative row is not converted, but its step still feeds the
                    // running absolute value. This keeps later selected rows correct. This sum is
                    // not clamped.
                    rackingAbsoluteValue += rackingData.Value.Value;
                }
            }
        }

        // Closed only if at least one row was converted. A null unit means no transaction was ever
        // opened.
        toAbsolute?.Close();
    }

    /// <summary>
    ///   Updates all racking rear values to relative values within the current visible selection.
    /// </summary>
    private void UpdateToRelativeValuesCommandExecute()
    {
        TransactionUnit toRelative = null;
        sbyte rackingAbsoluteValue = 0;
        for(int i = 0, l = DrawingViewViewModelBase.StateData.Rows.Count; i < l; i++)
        {
            if (DrawingViewViewModelBase.StateData.Rows[i].IsDesignRow)
            {
                // this should be never the case
                continue;
            }

            // verify if row content is relevant and if content is empty and if racking max values are not explicit set or invalid...
            IControlDataRackingRearValue rackingData = DrawingViewViewModelBase.StateData.Rows[i].GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
            if (rackingData.IsUnknown || rackingData.IsTransparent || false /* other version: rackingData.RackingMaxInstruction is RackingMax.Initial or RackingMax.Uninitial (no such values here) */ || !rackingData.Value.HasValue)
            {
                // An empty or invalid entry restarts the chain at 0, the same way as the absolute
                // conversion does.
                rackingAbsoluteValue = 0;
                continue;
            }

            // view model represents absolute value
            if (rackingData.RackingRelationInstruction is RackingRelation.Absolute)
            {
                if (DrawingViewViewModelBase.StateData.Rows[i].IsRowSelected)
                {
                    // visible row IS selected, than update from absolute to relative
                    toRelative ??= new TransactionUnit(TransactionId.UiInput___Convert_RackingViewModel_To_Relative, true, DrawingViewViewModelBase.TransactionGroupId);
                    // The relative step is this row's absolute value minus the previous row's
                    // absolute value. For example, a previous value of 10 and a current value of
                    // 14 give +4. The difference is then clamped to ±36.
                    sbyte rackingValue = (sbyte)(rackingData.Value.Value - rackingAbsoluteValue);
                    rackingValue = (sbyte)(Math.Abs(rackingValue) > 36 ? rackingValue > 0 ? 36 : -36 : rackingValue);
                    // The original absolute value, not the clamped step, becomes the base for the
                    // next row. Each later step is therefore measured from the true position.
                    rackingAbsoluteValue = rackingData.Value.Value;
                    IControlDataRackingRearValueRw rwData = rackingData.GetWriteable();
                    rwData.SetValue(rackingValue);
                    rwData.SetRackingRelationInstruction(RackingRelation.Relative);
                    DrawingViewViewModelBase.StateData.Rows[i].Set(ControlDataKind.RackingRearValue, rwData);
                }
                else
                {
                    // An unselected absolute row stays as it is, but it still resets the base for
                    // the rows that follow.
                    rackingAbsoluteValue = rackingData.Value.Value;
                }

                continue;
            }

            // view model represents relative value
            if (rackingData.RackingRelationInstruction is RackingRelation.Relative)
            {
                // Relative rows that are not converted still move the running absolute position
                // forward.
                rackingAbsoluteValue += rackingData.Value.Value;
            }
        }

        // The transaction is closed only if some row was actually changed.
        toRelative?.Close();
    }

    /// <summary>
    ///   Duplicates the row command execute.
    /// </summary>
    private void DuplicateRowCommandExecute()
    {
        StateDataBusinessHelper.DuplicateRow(DrawingViewViewModelBase);
    }

    /// <summary>
    ///   Inserts the empty row above command execute.
    /// </summary>
    private void InsertEmptyRowAboveCommandExecute()
    {
        StateDataBusinessHelper.InsertEmptyRowAbove(DrawingViewViewModelBase);
    }

    /// <summary>
    ///   Inserts the empty row below command execute.
    /// </summary>
    private void InsertEmptyRowBelowCommandExecute()
    {
        StateDataBusinessHelper.InsertEmptyRowBelow(DrawingViewViewModelBase);
    }

    /// <summary>
    ///   Removes a row
    /// </summary>
    private void RowRemoveCommandExecute()
    {
        //// Remove a single row

        Position<int> position = DrawingViewViewModelBase.CurrentActionedMousePositionInStateRowColumIndex_Validated;
        // The mouse row must lie inside the state. If it does not, nothing is deleted and nothing
        // is recorded for undo.
        if (position.Y < 0 || position.Y >= DrawingViewViewModelBase.StateData.NrOfRows)
        {
            return;
        }

        int rowIndex = position.Y;
        IRowData row = DrawingViewViewModelBase.StateData.GetRowByIndex(rowIndex);
        if (row == null)
        {
            return;
        }

        IRasterImageEchoBusinessNdArea echoBusiness = DependencyInjectionFactory.GetInstance<IRasterImageEchoBusinessNdArea>();
        IDrawing2DeleteRows drawing = ViewModel.Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaDeleteRowsViewModel.Drawing;
        // Graspers are cleared first so that points left from an earlier drawing action are not
        // taken into the delete range.
        drawing.ResetAllGraspers();
        IStateFilter filter = DrawingViewViewModelBase.RasterImage?.Filter;
        if (filter != null)
        {
            drawing.SetCurrentActiveStateOrFilter(filter);
            // With a filter active, the grasp position is the row's index among the filtered rows,
            // not its index in the state. If the row is not in the filter, this index is -1.
            int rowIndexInFilter = filter.GetFilteredRows().ToArray().IndexOf(row);
            Position<int> graspStart = new(0, rowIndexInFilter);
            // The same point is added twice so that the grasp starts and ends on one row, which
            // deletes exactly that row.
            drawing.AddGrasper(ref graspStart);
            drawing.AddGrasper(ref graspStart);
        }
        else
        {
            // The active state is set to null before the state data is assigned. This makes the
            // drawing take the unfiltered state even if it was already active.
            drawing.SetCurrentActiveStateOrFilter((IStateDataBase)null);
            drawing.SetCurrentActiveStateOrFilter(DrawingViewViewModelBase.StateData);
            Position<int> graspStart = new(0, row.RowIndex);
            drawing.AddGrasper(ref graspStart);
            drawing.AddGrasper(ref graspStart);
        }

        echoBusiness.Drawing = drawing;
        // The echo is disposed when this block ends. A null echo means there is nothing to apply,
        // and the row stays.
        using (IRasterImageEchoProxy echo = echoBusiness.CalculateEchoForRasterImage(InsertExtensionMode.EchoExtensionIsAllowed, GlobalStatus.DrawingAttributeInsertMode, DrawingViewViewModelBase.RasterImage.HorizontalStateOffset))
        {
            if (echo != null)
            {
                HitPointApplyResult result;
                bool isWithSelection = DependencyInjectionFactory.GetInstance<IGlobalStatus>().IsDrawingWithSelectionModeActive;
                if (DrawingViewViewModelBase is ModuleViewViewModel drawingViewModel)
                {
                    // Module views apply the change inside the knitting element and pass on
                    // whether control data is determined from the design row.
                    using(new TransactionUnit(TransactionId.OtherViewCell_To_Static, true))
                    {
                        result = DependencyInjectionFactory.GetInstance<IHitPointApply>().ApplyInKnittingElement(echo, InsertExtensionMode.EchoExtensionIsAllowed, drawingViewModel.IsDetermineControlDataToDesignRow, DrawingViewViewModelBase.RasterImage.HorizontalStateOffset, false, isWithSelection);
                    }
                }
                else
                {
                    using(new TransactionUnit(TransactionId.OtherViewCell_To_Static, true))
                    {
                        result = DependencyInjectionFactory.GetInstance<IHitPointApply>().Apply(echo, InsertExtensionMode.EchoExtensionIsAllowed, DrawingViewViewModelBase.RasterImage.HorizontalStateOffset, false, null, isWithSelection);
                    }
                }

                // Any result other than Fine is shown to the user. The transaction has already
                // ended by this point.
                if (result != HitPointApplyResult.Sucessfull)
                {
                    DrawingViewViewModelBase.SetErrorMessage(result);
                }
            }
        }

        // Graspers are cleared again so that the shared drawing object does not carry this row
        // into the next action.
        drawing.ResetAllGraspers();
    }

    /// <summary>
    ///   Determines whether this instance [can remove row command execute] the specified o.
    /// </summary>
    /// <param name="o">The o.</param>
    /// <returns>
    ///   <c>true</c> if this instance [can remove row command execute] the specified o; otherwise, <c>false</c>.
    /// </returns>
    private bool RowRemoveCommandCanExecute(object o)
    {
        // Deleting a single row is not allowed in yarn, symbol-root or Lycra states. In all other
        // states it is always offered, and the mouse position is checked later in the execute
        // method.
        if (DrawingViewViewModelBase?.StateData == null)
        {
            return false;
        }

        switch(DrawingViewViewModelBase.StateData.StateKind)
        {
            // case StateKind.Yarns: (other version)
            // case StateKind.SymbolRoot: (other version)
            // case StateKind.Lycra: (other version)
                // return false;
        }

        return true;
    }

    /// <summary>
    ///   Removes the selected rows
    /// </summary>
    private void SelectedRowsRemoveCommandExecute()
    {
        IStateFilter filter = DrawingViewViewModelBase.RasterImage?.Filter;
        IReadOnlyList<IRowData> rows = filter?.GetFilteredRows();
        rows ??= DrawingViewViewModelBase.StateData.Rows.ToArray();
        // Nothing is done when no visible row is selected. With a filter, only the rows inside the
        // filter are counted.
        if (!rows.Where(d => d.IsRowSelected).ToArray().Any())
        {
            return;
        }

        IReadOnlyList<IRowData> allRows = DrawingViewViewModelBase.StateData.Rows;
        if (filter != null)
        {
            // With a filter active, only the visible filtered rows are removed. The method returns
            // here so the unfiltered removal below does not run as well.
            DependencyInjectionFactory.GetInstance<IStateSelection>().RemoveSelectedContent(filter, true, DrawingViewViewModelBase.TransactionGroupId, false, false, RemoveSelectionRangeKind.VisibleRows, false);
            return;
        }

        // Without a filter, the selection is removed across all rows of the state.
        DependencyInjectionFactory.GetInstance<IStateSelection>().RemoveSelectedContent(allRows, true, DrawingViewViewModelBase.TransactionGroupId, false, false, false, RemoveSelectionRangeKind.VisibleRows, false);
    }
}
