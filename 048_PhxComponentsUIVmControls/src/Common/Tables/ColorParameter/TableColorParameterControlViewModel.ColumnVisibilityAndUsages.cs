/*
 * Keeps the color parameter table's column visibility and per-row usage labels in step with the
 * rest of the pattern project. UpdateColorParameterItems is the refresh path, and the color table
 * change handler calls it. It runs an update service on the current pattern's order data, then
 * rebuilds the multi-system color usages and then the plating color usages. Each rebuild marks the
 * matching rows and then calls UpdateColumnVisibility, which shows or hides columns from those row
 * flags, the default item and the clamp configuration. Selections made in another table are
 * mirrored into this one, with two transaction flags keeping the two directions from triggering
 * each other.
 */
using Phx.Base;
using Phx.Components.Business;
using Phx.Components.Checks;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.Commands;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingSettingRef;
using Phx.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter
{
    /// <summary>
    /// Beinhaltet ViewModellogik zum Bearbeiten einer Tabelle mit TableItemColorParameterWrapperViewModel.
    /// </summary>
    public partial class TableColorParameterControlViewModel : TableBaseControlViewModel<ITableRefColorParameter, ITableItemRefColorParameter, ITableItemColorParameterViewModel, TableItemColorParameterWrapperViewModel>
    {
        #region Public Methods

        /// <summary>
        /// Does nothing while ColumnsSource is empty. Once columns exist, every column
        /// identification looked up below must be present, because First throws
        /// InvalidOperationException when no column matches.
        /// </summary>
        protected override void UpdateColumnVisibility()
        {
            if (ColumnsSource.Any())
            {
                // Metadata
                ColumnsSource.First(itm => (ColorParameterColumns) itm.ColumnIdentification == ColorParameterColumns.PlatingColorUsage).ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsPlatingColorUsage);
                ColumnsSource.First(itm => (ColorParameterColumns) itm.ColumnIdentification == ColorParameterColumns.MultiSystemColorUsage).ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsMultiSystemColorUsage);

                // OffsetsInRapportW
                var columnsInRapportW = ColumnsSource.First(itm => (ColorParameterColumns) itm.ColumnIdentification == ColorParameterColumns.KnitInRepetitionWidth);
                var setColumnVisibilityInRapportW = InternalItems.Any(itm => itm.CanDefineKnitInRepetitionWidth) || DefaultColorParameterItemViewModel.CanDefineKnitInRepetitionWidth;
                // The value is only written when the column is hidden or should be shown, so this
                // method can switch the column on but never off. Example: the column is visible
                // and neither any row nor the default item can define the value, so the condition
                // is false and the column stays visible.
                if (!columnsInRapportW.ColumnProperties.IsVisible || setColumnVisibilityInRapportW)
                {
                    columnsInRapportW.ColumnProperties.IsVisible = setColumnVisibilityInRapportW;
                }

                // OffsetsInMoveRow
                var columnsInMoveRow = ColumnsSource.First(itm => (ColorParameterColumns) itm.ColumnIdentification == ColorParameterColumns.KnitInMoveRowOffset);
                // Same one-way rule as the repetition width column: visible if any row or the
                // default item allows the offset, and an already visible column is left as it is.
                var setColumnVisibilityInMoveRow = InternalItems.Any(itm => itm.CanDefineKnitInMoveRowOffset) || DefaultColorParameterItemViewModel.CanDefineKnitInMoveRowOffset;
                if (!columnsInMoveRow.ColumnProperties.IsVisible || setColumnVisibilityInMoveRow)
                {
                    columnsInMoveRow.ColumnProperties.IsVisible = setColumnVisibilityInMoveRow;
                }

                // OffsetsInInKnotColumn
                var columnsInInKnotRow = ColumnsSource.First(itm => (ColorParameterColumns) itm.ColumnIdentification == ColorParameterColumns.KnitInKnotColumnOffset);
                // The knot column offset columns check the color field begin and end flags, not
                // flags named after the column.
                var setColumnVisibilityInKnotColumn = InternalItems.Any(itm => itm.CanDefineColorFieldBeginKnotColumnOffset) || DefaultColorParameterItemViewModel.CanDefineColorFieldBeginKnotColumnOffset;
                if (!columnsInInKnotRow.ColumnProperties.IsVisible || setColumnVisibilityInKnotColumn)
                {
                    columnsInInKnotRow.ColumnProperties.IsVisible = setColumnVisibilityInKnotColumn;
                }

                // OffsetsOutRapportW
                var columnsOutRapportW = ColumnsSource.First(itm => (ColorParameterColumns) itm.ColumnIdentification == ColorParameterColumns.KnitOutRepetitionWidth);
                var setColumnVisibilityOutRapportW = InternalItems.Any(itm => itm.CanDefineKnitOutRepetitionWidth) || DefaultColorParameterItemViewModel.CanDefineKnitOutRepetitionWidth;
                if (!columnsOutRapportW.ColumnProperties.IsVisible || setColumnVisibilityOutRapportW)
                {
                    columnsOutRapportW.ColumnProperties.IsVisible = setColumnVisibilityOutRapportW;
                }

                // OffsetsOutMoveRow
                var columnsOutMoveRow = ColumnsSource.First(itm => (ColorParameterColumns) itm.ColumnIdentification == ColorParameterColumns.KnitOutMoveRowOffset);
                var setColumnVisibilityOutMoveRow = InternalItems.Any(itm => itm.CanDefineKnitOutMoveRowOffset) || DefaultColorParameterItemViewModel.CanDefineKnitOutMoveRowOffset;
                if (!columnsOutMoveRow.ColumnProperties.IsVisible || setColumnVisibilityOutMoveRow)
                {
                    columnsOutMoveRow.ColumnProperties.IsVisible = setColumnVisibilityOutMoveRow;
                }

                // OffsetsOutKnotColumn
                var columnsOutKnotRow = ColumnsSource.First(itm => (ColorParameterColumns) itm.ColumnIdentification == ColorParameterColumns.KnitOutKnotColumnOffset);
                var setColumnVisibilityOutKnotColumn = InternalItems.Any(itm => itm.CanDefineColorFieldEndKnotColumnOffset) || DefaultColorParameterItemViewModel.CanDefineColorFieldEndKnotColumnOffset;
                if (!columnsOutKnotRow.ColumnProperties.IsVisible || setColumnVisibilityOutKnotColumn)
                {
                    columnsOutKnotRow.ColumnProperties.IsVisible = setColumnVisibilityOutKnotColumn;
                }

                // Description
                var columnsDescription = ColumnsSource.First(itm => (ColorParameterColumns) itm.ColumnIdentification == ColorParameterColumns.Description);
                // Unlike the offset columns, the default item is not consulted here. The column is
                // turned on as soon as any row has a non-empty description, and it is never turned
                // off by this method.
                var setColumnVisibilityDescription = InternalItems.Any(itm => !string.IsNullOrEmpty(itm.ItemViewModel.Description));
                if (!columnsDescription.ColumnProperties.IsVisible || setColumnVisibilityDescription)
                {
                    columnsDescription.ColumnProperties.IsVisible = setColumnVisibilityDescription;
                }

                // Clamp
                var columnsClampKind = ColumnsSource.First(itm => (ColorParameterColumns) itm.ColumnIdentification == ColorParameterColumns.ClampKind);
                // The clamp columns only get hidden here, never shown. The null-conditional guards
                // only PatternCollectionViewModel; if it is null, the comparison with true is
                // false and the column keeps its state.
                if (columnsClampKind.ColumnProperties.IsVisible && PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel.MachineClampViewModel.UsedConfig.CollectionClamp == true)
                {
                    columnsClampKind.ColumnProperties.IsVisible = false;
                }

                var columnsClampOpen = ColumnsSource.First(itm => (ColorParameterColumns) itm.ColumnIdentification == ColorParameterColumns.ClampOpen);
                if (columnsClampOpen.ColumnProperties.IsVisible && PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel.MachineClampViewModel.UsedConfig.CollectionClamp == true)
                {
                    columnsClampOpen.ColumnProperties.IsVisible = false;
                }

                var columnsClampRowKind = ColumnsSource.First(itm => (ColorParameterColumns) itm.ColumnIdentification == ColorParameterColumns.ClampRowKind);
                if (columnsClampRowKind.ColumnProperties.IsVisible && PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel.MachineClampViewModel.UsedConfig.CollectionClamp == true)
                {
                    columnsClampRowKind.ColumnProperties.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Diese Methode wird aufgerufen wenn Ihre Filmabhängigkeit zu den MultiSystemColors einmalig aufgelöst oder geändert ist, bzw. bei Aufruf von UpdateColorParameterItems.
        /// UpdateColumnVisibility muss direkt nach der UpdateMethode aufgerufen werden, da diese Methode zEbis abhängige Eigenschaften setzt (MultiSystemColorUsage).
        /// </summary>
        private void UpdateMultiSystemColorUsages()
        {
            // Clears every row's usage state first, so rows that are no longer referenced lose
            // their marker before the markers are rebuilt from scratch.
            InternalItems.ForEach(itm => itm.IsMultiSystemColorUsage = false);
            InternalItems.ForEach(itm => itm.MultiSystemColorUsage = null);
            InternalItems.ForEach(itm => itm.MultiSystemColorItemUsages.Clear());

            // Only multi-system colors whose color item is referenced are taken. Add would throw
            // if the same item occurred twice in Items.
            var previousStringsToKeysMultiSystemColor = new Dictionary<ITableItemMultiSystemColorViewModel, IEnumerable<Key16>>();
            foreach (var filmItemMultiSystemColor in PatternProjectDataViewModel.TableMultiSystemColorViewModel.Items.Where(itm => itm.TableItemColorViewModel.IsReferenced))
            {
                previousStringsToKeysMultiSystemColor.Add(filmItemMultiSystemColor, filmItemMultiSystemColor.ColorKeys);
            }

            foreach (var filmItemMultiSystemColor in previousStringsToKeysMultiSystemColor)
            {
                foreach (var key in filmItemMultiSystemColor.Value)
                {
                    // Rows are matched by key equality, and only the first matching row is marked.
                    // Keys without a matching row are skipped silently.
                    var matchingMultiSystemColorItemViewModel = InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Key.Equals(key));
                    if (matchingMultiSystemColorItemViewModel != null)
                    {
                        matchingMultiSystemColorItemViewModel.IsMultiSystemColorUsage = true;
                        // The Contains check lists each multi-system color only once per row, even
                        // when that color contains the row's key several times. Example: color
                        // "Multi A" with keys [k1, k1] gives the row for k1 the text "MultiA "
                        // once.
                        if (!matchingMultiSystemColorItemViewModel.MultiSystemColorItemUsages.Contains(filmItemMultiSystemColor.Key))
                        {
                            matchingMultiSystemColorItemViewModel.MultiSystemColorItemUsages.Add(filmItemMultiSystemColor.Key);
                            // Spaces are removed so each name becomes one token in the
                            // space-separated list. Appending to the null set during the reset
                            // yields just the name.
                            matchingMultiSystemColorItemViewModel.MultiSystemColorUsage += $"{filmItemMultiSystemColor.Key.MultiSystemColorName.Replace(" ", string.Empty)} ";
                        }
                    }
                }
            }

            // Removes the trailing separator, for example "MultiA MultiB " becomes "MultiA
            // MultiB". It is restricted to marked rows because unmarked rows hold null, and
            // TrimEnd on null would throw.
            InternalItems.Where(itm => itm.IsMultiSystemColorUsage).ForEach(itm => itm.MultiSystemColorUsage = itm.MultiSystemColorUsage.TrimEnd(' '));
            // Must follow the rebuild so the MultiSystemColorUsage column matches the new flags.
            UpdateColumnVisibility();
        }

        /// <summary>
        /// Diese Methode wird aufgerufen wenn Ihre Filmabhängigkeit zu den PlatingColors einmalig aufgelöst oder geändert ist, bzw. bei Aufruf von UpdateColorParameterItems.
        /// UpdateColumnVisibility muss direkt nach der UpdateMethode aufgerufen werden, da diese Methode zEbis abhängige Eigenschaften setzt (PlatingColorUsage).
        /// </summary>
        private void UpdatePlatingColorUsages()
        {
            InternalItems.ForEach(itm => itm.IsPlatingColorUsage = false);
            InternalItems.ForEach(itm => itm.PlatingColorUsage = null);
            InternalItems.ForEach(itm => itm.PlatingColorItemUsages.Clear());

            var previousStringsToKeysPlatingColor = new Dictionary<ITableItemPlatingColorViewModel, IEnumerable<Key16>>();
            // Mirrors the multi-system pass but reads the plating color table and the plating
            // name.
            foreach (var filmItemPlatingColor in PatternProjectDataViewModel.TablePlatingColorViewModel.Items.Where(itm => itm.TableItemColorViewModel.IsReferenced))
            {
                previousStringsToKeysPlatingColor.Add(filmItemPlatingColor, filmItemPlatingColor.ColorKeys);
            }

            foreach (var filmItemPlatingColor in previousStringsToKeysPlatingColor)
            {
                foreach (var key in filmItemPlatingColor.Value)
                {
                    var matchingPlatingColorItemViewModel = InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Key.Equals(key));
                    if (matchingPlatingColorItemViewModel != null)
                    {
                        matchingPlatingColorItemViewModel.IsPlatingColorUsage = true;
                        // There is no Contains check here, so a plating color that lists the same
                        // key twice is added to the row's list twice and its name appears twice in
                        // PlatingColorUsage.
                        matchingPlatingColorItemViewModel.PlatingColorItemUsages.Add(filmItemPlatingColor.Key);
                        matchingPlatingColorItemViewModel.PlatingColorUsage += $"{filmItemPlatingColor.Key.PlatingColorName.Replace(" ", string.Empty)} ";
                    }
                }
            }

            // As in the multi-system pass, only marked rows are trimmed, because the others still
            // hold null.
            InternalItems.Where(itm => itm.IsPlatingColorUsage).ForEach(itm => itm.PlatingColorUsage = itm.PlatingColorUsage.TrimEnd(' '));
            // Refreshes the columns so the PlatingColorUsage column reflects the rebuilt flags.
            UpdateColumnVisibility();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Applies a selection made outside this table. It is skipped while
        /// toGlobalStatusTransactionActive is set, and fromGlobalStatusTransactionActive stays set
        /// while the external selection is being applied here.
        /// </summary>
        private void OnSelectedColorParameterChanged(object sender, EventArgs<IEnumerable<ITableItemColorParameterViewModel>> e)
        {
            // Verhindert Rekursion.
            if (!toGlobalStatusTransactionActive)
            {
                fromGlobalStatusTransactionActive = true;

                // Deselektiert alle Items der eigenen Tabelle.
                InternalItems.ForEach(itm => itm.UnSelect());
                // Rows are matched by comparing their ItemViewModel with the items in the event
                // argument. The list is materialized so the selection and the scroll below use the
                // same rows.
                var items = InternalItems.Where(item => e.Argument.Contains((item.ItemViewModel))).ToList();

                // Setzt alle Items selektiert die durch die Selektion im externen ViewModel bestimmt sind.
                items.ForEach(item => item.SetIsSelected());
                // When rows were selected, the flag is reset through the current grid's dispatcher
                // after scrolling to the first one. When no row matched, the flag is cleared at
                // once.
                var firstSelectedVwItem = items.FirstOrDefault();

                // Interessiert uns nur falls es überhaupt Elemente gibt.
                if (firstSelectedVwItem != null)
                {
                    // Scrollt ans erste selektierte Element der eigenen Tabelle.
                    ScrollToItem(firstSelectedVwItem);

                    // Längeres Feedback in verschiedenen Tabellen notwenig, Rekursion ausbügeln
                    CurrentDataGrid?.Dispatcher.Invoke(() => fromGlobalStatusTransactionActive = false);
                }
                else
                    fromGlobalStatusTransactionActive = false;
            }
        }

        /// <summary>
        /// Any color table change triggers the full refresh, whatever the event arguments hold.
        /// </summary>
        private void OnTableColorViewModelChanged(object sender, EventArgs<ITableItemColorViewModel, bool> e)
        {
            UpdateColorParameterItems();
        }

        /// <summary>
        /// Aktualisiert alle Classic/LyraColorParameterViewModels mit den aktuellen Haupt-Rapportgrößen für die Berechnungen in Classic/LyraColorParameterViewModel (TableRapportConnectionViewModel etc.), ohne auf Nummer Sicher zu 
        /// gehen und unnütze proppertychanged events / Update aufzurufen.
        /// </summary>
        private void UpdateColorParameterItems()
        {
            // The service is resolved from the dependency injection factory on every refresh.
            var updateColorParameterTable = DependencyInjectionFactory.GetInstance<IUpdateColorParameterTable>();
            // Without a current single pattern the table update is skipped, but the usage labels
            // below are still rebuilt.
            if (PatternProjectDataViewModel.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel != null)
            {
                updateColorParameterTable.Update(PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel.OrderDataViewModel.OrderData);
            }

            // Each of these two calls ends with UpdateColumnVisibility, so column visibility is
            // recalculated twice per refresh, the second time after the plating usages exist.
            UpdateMultiSystemColorUsages();
            UpdatePlatingColorUsages();
        }

        #endregion Private Methods

        /// <summary>
        /// Starts the knit-in and knit-out recalculation on the recolor service.
        /// </summary>
        public void StartKnitInOutCalculation()
        {
            // Does nothing when the recolor service or its AllRegionsRecolor is null.
            UpdateRecolorSlimStateService?.AllRegionsRecolor?.UpdateKnitInAndOut();
        }
    }
}
