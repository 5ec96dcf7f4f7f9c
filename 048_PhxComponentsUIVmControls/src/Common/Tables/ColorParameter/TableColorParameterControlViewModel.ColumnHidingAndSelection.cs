/*
 * Controls which columns of the colour-parameter grid are visible and mirrors the grid's selection
 * into a global yarn-carrier selection service. The "show only used" command reads each row's
 * bound property by reflection to decide which columns hold data, then calls HideDisabledColumns,
 * which overrides seven columns using row capability flags and description text. Change handlers
 * for the multi-system and plating colour tables recount usage only when a colour key changes.
 * SetSelectionInGlobalStatus gathers the selected rows, resolves their yarn areas and carriers,
 * and pushes them to the service. Two transaction flags stop selection changes from bouncing back
 * and forth.
 */
using Phx.Components.Business;
using Phx.Components.Business.Record;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Ids.DesignColor;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Commands;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Document;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Helpers;
using Phx.Components.UI.BasicControls.Controls.DataGrid.User;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.PropertyWrapper;
using Phx.Components.UI.Common;
using Phx.Components.UI.VmControls.Base;
using Phx.Components.UI.VmControls.Common;
using Phx.Components.UI.VmControls.Common.Tables;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.Tables.ColorGroup;
using Phx.Components.UI.VmControls.Common.Tables.MultiSystemColor;
using Phx.Components.UI.VmControls.Common.Tables.PlatingColor;
using Phx.Components.UI.VmControls.VmControlGenerics.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.DesignColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;
using Phx.Exceptions;
using Phx.Extensions;
using Phx.WpfHelpers.Commands;
using Phx.WpfHelpers.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;

namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter
{
    public partial class TableColorParameterControlViewModel :
        TableBaseControlViewModel<ITableRefColorParameter, ITableItemRefColorParameter,
            ITableItemColorParameterViewModel, TableItemColorParameterWrapperViewModel>
    {
        #region Command implementation

        /// <summary>
        /// Command for showing all columns of this dataGrid
        /// </summary>
        private void OnShowAllColumnsCommandExecute()
        {
            // Both usage columns are left out here. Their visibility
            // is decided elsewhere, so "show all" must not switch them on.
            ColumnsSource
                .Where(o => true /* (ColorParameterColumns)o.ColumnIdentification != ColorParameterColumns.IsSelectedIndicator (other version: no such column here) */
                            && (ColorParameterColumns)o.ColumnIdentification != ColorParameterColumns.PlatingColorUsage
                            && (ColorParameterColumns)o.ColumnIdentification != ColorParameterColumns.MultiSystemColorUsage)
                .ForEach(itm => itm.ColumnProperties.IsVisible = true);
        }

        /// <summary>
        /// Command for showing used columns of this datagrid
        /// </summary>
        private void OnShowOnlyUsedColumnsCommandExecute()
        {
            // Each column is judged on its own, so a column is visible after this loop exactly
            // when at least one non-default row has a value in it.
            foreach (var column in ColumnsSource)
            {
                // The Brush and IsShownSubItems columns are left untouched and keep whatever
                // visibility they had before the command ran.
                if ((ColorParameterColumns)column.ColumnIdentification == ColorParameterColumns.Brush ||
                    (ColorParameterColumns)column.ColumnIdentification == ColorParameterColumns.IsShownSubItems)
                    continue;

                // The column's binding path doubles as the property name to read from each row
                // wrapper.
                var columnName = column.Binding;
                // Starts as empty, so a column is hidden when the table has no rows or only the
                // default row.
                var isEmpty = true;

                foreach (var itm in InternalItems.Cast<TableItemColorParameterWrapperViewModel>())
                {
                    // The default row is skipped, so a value that exists only in the default row
                    // does not keep a column visible.
                    if (itm.IsDefault)
                        continue;

                    // Reads the property named by the column binding from the wrapper row, so the
                    // result's type depends on the column.
                    var result = ReflectionHelper.GetProperty(itm, columnName);
                    // Wrapper values are always non-null objects, so emptiness is read from their
                    // own flag instead. The continue statements move on to the next row and skip
                    // the null check below.
                    switch (result)
                    {
                        case IKnittingActionIdentifierWithInheritanceViewModel t:
                            if (t.IsNull)
                                continue;
                            isEmpty = false;
                            continue;
                        case ComboBoxHelperItemViewModel c:
                            if (c.IsEmpty)
                                continue;
                            isEmpty = false;
                            continue;
                    }

                    // Any other value counts as used as long as it is not null, so a boxed 0,
                    // false or an empty string keeps the column visible.
                    if (result != null)
                        isEmpty = false;
                }

                // A single used cell is enough to show the column.
                column.ColumnProperties.IsVisible = !isEmpty;
            }

            // This runs after the reflection pass, so for the seven columns it handles its result
            // replaces whatever that pass decided.
            HideDisabledColumns();
        }

        /// <summary>
        /// Sets the visibility of the knit-in and knit-out offset columns and of the Description
        /// column. A column is shown when any row can define its value. First throws if one of
        /// these columns is missing from ColumnsSource.
        /// </summary>
        private void HideDisabledColumns()
        {
            //Hide IsFollowedBy columns
            var isFollowedByRepetitionWidthColumn = ColumnsSource.First(itm =>
                (ColorParameterColumns)itm.ColumnIdentification == ColorParameterColumns.KnitInRepetitionWidth);
            // The default item's capability also counts, so the column stays visible when only the
            // default item can define this value.
            var isFollowedByRepetitionWidthColumnIsUsed = InternalItems.Any(itm => itm.CanDefineKnitInRepetitionWidth) ||
                DefaultColorParameterItemViewModel.CanDefineKnitInRepetitionWidth;
            isFollowedByRepetitionWidthColumn.ColumnProperties.IsVisible = isFollowedByRepetitionWidthColumnIsUsed;

            var isFollowedByMoveColumnOffsetColumn = ColumnsSource.First(itm =>
                (ColorParameterColumns)itm.ColumnIdentification == ColorParameterColumns.KnitInMoveRowOffset);
            // Same rule for the knit-in move row offset column.
            var isFollowedByMoveColumnOffsetColumnIsUsed = InternalItems.Any(itm => itm.CanDefineKnitInMoveRowOffset) ||
                DefaultColorParameterItemViewModel.CanDefineKnitInMoveRowOffset;
            isFollowedByMoveColumnOffsetColumn.ColumnProperties.IsVisible = isFollowedByMoveColumnOffsetColumnIsUsed;

            var isFollowedByColumnOffsetColumn = ColumnsSource.First(itm =>
                (ColorParameterColumns)itm.ColumnIdentification == ColorParameterColumns.KnitInKnotColumnOffset);
            // Same rule for the knit-in knot column offset, which reads the colour-field begin
            // flag.
            var isFollowedByColumnOffsetColumnIsUsed =
                InternalItems.Any(itm => itm.CanDefineColorFieldBeginKnotColumnOffset) ||
                DefaultColorParameterItemViewModel.CanDefineColorFieldBeginKnotColumnOffset;
            isFollowedByColumnOffsetColumn.ColumnProperties.IsVisible = isFollowedByColumnOffsetColumnIsUsed;

            //Hide FollowedBy columns
            var willBeFollowedByRepetitionWidthColumn = ColumnsSource.First(itm =>
                (ColorParameterColumns)itm.ColumnIdentification == ColorParameterColumns.KnitOutRepetitionWidth);
            // The knit-out columns follow the same pattern with their own out flags.
            var willBeFollowedByRepetitionWidthColumnIsUsed = InternalItems.Any(itm => itm.CanDefineKnitOutRepetitionWidth) ||
                DefaultColorParameterItemViewModel.CanDefineKnitOutRepetitionWidth;
            willBeFollowedByRepetitionWidthColumn.ColumnProperties.IsVisible = willBeFollowedByRepetitionWidthColumnIsUsed;

            var willBeFollowedByMoveColumnOffsetColumn = ColumnsSource.First(itm =>
                (ColorParameterColumns)itm.ColumnIdentification == ColorParameterColumns.KnitOutMoveRowOffset);
            var willBeFollowedByMoveColumnOffsetColumnIsUsed = InternalItems.Any(itm => itm.CanDefineKnitOutMoveRowOffset) ||
                DefaultColorParameterItemViewModel.CanDefineKnitOutMoveRowOffset;
            willBeFollowedByMoveColumnOffsetColumn.ColumnProperties.IsVisible = willBeFollowedByMoveColumnOffsetColumnIsUsed;

            var willBeFollowedByColumnOffsetColumn = ColumnsSource.First(itm =>
                (ColorParameterColumns)itm.ColumnIdentification == ColorParameterColumns.KnitOutKnotColumnOffset);
            // The knit-out knot column offset reads the colour-field end flag.
            var willBeFollowedByColumnOffsetColumnIsUsed =
                InternalItems.Any(itm => itm.CanDefineColorFieldEndKnotColumnOffset) ||
                DefaultColorParameterItemViewModel.CanDefineColorFieldEndKnotColumnOffset;
            willBeFollowedByColumnOffsetColumn.ColumnProperties.IsVisible = willBeFollowedByColumnOffsetColumnIsUsed;

            //Hide Description column
            var descriptionColumn = ColumnsSource.First(itm =>
                (ColorParameterColumns)itm.ColumnIdentification == ColorParameterColumns.Description);
            // Unlike the other six columns, this is decided by content rather than a capability
            // flag. Whitespace-only text counts as used, and the default item is not checked
            // separately.
            var descriptionColumnIsUsed = InternalItems.Any(itm => !string.IsNullOrEmpty(itm.ItemViewModel.Description));
            descriptionColumn.ColumnProperties.IsVisible = descriptionColumnIsUsed;
        }

        #endregion

        /// <summary>
        /// Internal entry point so other code can request a visibility refresh without calling
        /// UpdateColumnVisibility directly.
        /// </summary>
        internal void TriggerColumnVisibility()
        {
            UpdateColumnVisibility();
        }

        /// <summary>
        /// Raised when a row of the multi-system colour table changes. The second event argument
        /// names the changed property.
        /// </summary>
        private void OnTableMultiSystemColorViewModelChanged(object sender,
            EventArgs<ITableItemMultiSystemColorViewModel, TableItemRefMultiSystemColorProperties> e)
        {
            var updateProperty = e.SecondArgument;

            // Only changes to the row's colours affect the multi-system usage figures. Other
            // property changes are ignored so they do not trigger a recount.
            switch (updateProperty)
            {
                // case TableItemRefMultiSystemColorProperties.ColorQualityCode: (other version)
                // case TableItemRefMultiSystemColorProperties.ColorQualityCodeViewModel: (other version)
                // case TableItemRefMultiSystemColorProperties.ColorViewModel: (other version: here the row's colours are its colour keys)
                case TableItemRefMultiSystemColorProperties.Color1Key:
                case TableItemRefMultiSystemColorProperties.Color2Key:
                case TableItemRefMultiSystemColorProperties.Color3Key:
                case TableItemRefMultiSystemColorProperties.Color4Key:
                case TableItemRefMultiSystemColorProperties.Color5Key:
                case TableItemRefMultiSystemColorProperties.Color6Key:
                // case TableItemRefMultiSystemColorProperties.MachineGroup: (other version)
                    UpdateMultiSystemColorUsages();
                    // Changes to any other property fall through the switch and do nothing.
                    break;
            }
        }

        /// <summary>
        /// Raised when a row of the plating colour table changes. Plating rows have eight colour
        /// keys instead of six.
        /// </summary>
        private void OnTablePlatingColorViewModelChanged(object sender,
            EventArgs<ITableItemPlatingColorViewModel, TableItemRefPlatingColorProperties> e)
        {
            var updateProperty = e.SecondArgument;

            // Same filter as for multi-system colours: only the plating colour keys trigger a
            // recount of plating usage.
            switch (updateProperty)
            {
                // case TableItemRefPlatingColorProperties.ColorQualityCode: (other version)
                // case TableItemRefPlatingColorProperties.ColorQualityCodeViewModel: (other version)
                // case TableItemRefPlatingColorProperties.ColorViewModel: (other version: here the row's colours are its colour keys)
                case TableItemRefPlatingColorProperties.Color1Key:
                case TableItemRefPlatingColorProperties.Color2Key:
                case TableItemRefPlatingColorProperties.Color3Key:
                case TableItemRefPlatingColorProperties.Color4Key:
                case TableItemRefPlatingColorProperties.Color5Key:
                case TableItemRefPlatingColorProperties.Color6Key:
                case TableItemRefPlatingColorProperties.Color7Key:
                case TableItemRefPlatingColorProperties.Color8Key:
                // case TableItemRefPlatingColorProperties.MachineGroup: (other version)
                    UpdatePlatingColorUsages();
                    // A single change to any of the eight keys triggers one full recount.
                    break;
            }
        }

        #region Data selection in global status

        /// <summary>
        /// Publishes the grid's current selection to the yarn-carrier selection service and marks
        /// rows as selected without firing updates. It returns early whenever a push would be
        /// pointless or would feed back into itself.
        /// </summary>
        private void SetSelectionInGlobalStatus()
        {
            // The selection is being applied from the global status right now, so pushing it back
            // would start a loop.
            if (fromGlobalStatusTransactionActive)
                return;

            // A push from this method is already in progress. Service callbacks during the push
            // end here.
            if (toGlobalStatusTransactionActive)
                return;

            // An unloaded grid's selection is no longer meaningful, so it is not published.
            if (CurrentDataGrid?.WasUnloaded ?? false)
                return;

            // There is no current pattern or recolour state to resolve yarn areas against.
            if (PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel?.OrderDataViewModel.RecolorSlimState ==
                null)
            {
                return;
            }

            // The business container comes from this service, so nothing can be resolved without
            // it.
            if (UpdateRecolorSlimStateService == null)
                return;

            // Fully selected rows come first. Rows that only have some cells selected are added
            // after them.
            var selected = SelectedDataGridItems.OfType<TableItemColorParameterWrapperViewModel>()
                .ToList();

            // Grouping by item collapses several selected cells in one row into that single row.
            var selectedBecauseOfCell = SelectedDataGridCells.GroupBy(cell => cell.Item)
                .Select(group => group.Key)
                .OfType<TableItemColorParameterWrapperViewModel>();

            selected.AddRange(selectedBecauseOfCell);

            // A row can appear both as selected and through its cells. Grouping by view model
            // removes the duplicates and keeps first-seen order.
            var colorParameterViewModels = selected.Select(row => row.ItemViewModel)
                .GroupBy(a => a)
                .Select(a => a.Key)
                .ToList();

            // Set before the service calls below so that callbacks they raise stop at the guard
            // above.
            toGlobalStatusTransactionActive = true;

            if (colorParameterViewModels.Any())
            {
                // The colour-parameter keys are used to look up both the yarn areas and the yarn
                // carriers in the current single pattern.
                var colorParameterKeys = colorParameterViewModels
                    .Select(itm => itm.Key)
                    .ToList();

                var businessContainer = UpdateRecolorSlimStateService.YcViewBusiness;
                var yarnAreas = businessContainer.GetYarnAreasForColorParameterColors(
                    colorParameterKeys,
                    PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel.SinglePattern);

                var yarnCarrier = businessContainer.GetYcOrMagazinKeysForDesignColors(colorParameterKeys,
                    PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel.SinglePattern);

                // Only carrier rows whose key was returned for the selected colours are kept. The
                // sequence stays lazy until the service enumerates it.
                var yarnCarrierViewModels = PatternProjectDataViewModel.PatternCollectionViewModel
                    .CurrentSinglePatternDataViewModel.OrderDataViewModel.RecolorSlimStateViewModel?.TableYcViewModel.Items
                    .Where(itm => yarnCarrier.Contains(itm.Key));

                // All three selections are replaced together, so the service never mixes old and
                // new entries.
                GlobalStatus.YarnCarrierSelectionService.SelectedColorParameterViewModels
                    .SetSelectedItems(colorParameterViewModels);
                GlobalStatus.YarnCarrierSelectionService.SelectedYarnAreas.SetSelectedItems(yarnAreas);
                GlobalStatus.YarnCarrierSelectionService.SelectedYarnCarrierViewModels
                    .SetSelectedItems(yarnCarrierViewModels);

                // Row flags are set with the WithoutUpdate variants, so this does not raise new
                // selection changes that would call this method again.
                foreach (var colorParameterWrapperViewModel in InternalItems)
                {
                    // Compares by reference against the deduplicated list. A match marks the row
                    // selected, and every other row is unselected.
                    if (colorParameterViewModels.FirstOrDefault(itm => itm == colorParameterWrapperViewModel.ItemViewModel) !=
                        null)
                    {
                        colorParameterWrapperViewModel?.SetIsSelectedWithoutUpdate();
                        continue;
                    }

                    colorParameterWrapperViewModel.UnSelectWithoutUpdate();
                }
            }
            else
            {
                // When nothing is selected, all three service selections are cleared with empty
                // sequences instead of being left unchanged.
                GlobalStatus.YarnCarrierSelectionService.SelectedColorParameterViewModels
                    .SetSelectedItems(Enumerable.Empty<ITableItemColorParameterViewModel>());
                GlobalStatus.YarnCarrierSelectionService.SelectedYarnAreas.SetSelectedItems(Enumerable.Empty<uint>());
                GlobalStatus.YarnCarrierSelectionService.SelectedYarnCarrierViewModels
                    .SetSelectedItems(Enumerable.Empty<ITableItemYcViewModel>());
            }

            // Cleared only after every push and row update is done, so later grid selection
            // changes are published again.
            toGlobalStatusTransactionActive = false;
        }

        #endregion
    }
}
