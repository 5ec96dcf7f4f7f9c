/*
 * Command and event handlers for the plating colour table grid. Commands driven by the selected
 * cells first reduce the selection to distinct underlying plating items. Weft yarn assignment and
 * YPI clearing then act only when exactly one item is selected. Clearing commands reset the colour
 * keys, YPI keys, weft yarn flags and presser foot type inside a TransactionUnit, so each batch is
 * one transaction. Removing rows deletes both the plating item and its linked colour table item,
 * and a Remove notification from the bound collection runs through the same check and delete path.
 * A machine change switches Interlock and Jacquard projects between YPI and weft yarn support.
 */
using System.Windows.Controls;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common.ColorSelection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;
using Phx.Components.ViewModelFactory.StaticRepositories.WeftYarnFlags;
using Application = System.Windows.Application;

namespace Phx.Components.UI.VmControls.Common.Tables.PlatingColor;

public partial class TablePlatingColorControlViewModel
{
    #region OnAssignWeftYarn

    /// <summary>
    /// Item1 carries the weft yarn flags to assign and Item2 the slot number, 1 to 8; a null tuple
    /// does nothing at all, not even closing the drop-downs.
    /// </summary>
    private void OnAssignWeftYarnCommandExecute(Tuple<IWeftYarnFlagsItemViewModel, int> obj)
    {
        if (obj != null)
        {
            // Several cells of one row, or several wrapper rows sharing one ItemViewModel,
            // collapse to a single entry: grouping by row and then by ItemViewModel gives distinct
            // items, so three cells over two wrappers of the same item yield a count of 1.
            List<ITableItemPlatingColorViewModel> listCell = SelectedDataGridCells
                .GroupBy(cell => cell.Item)
                .Select(group => group.Key)
                .OfType<TableItemPlatingColorWrapperViewModel>()
                .ToList()
                .GroupBy(row => row.ItemViewModel)
                .Select(_cell => _cell.Key)
                .ToList();
            // With zero or several distinct items, nothing is assigned and the slot drop-downs
            // stay as they are, but the colour selection drop-down below is still closed.
            if (listCell.Count == 1)
            {
                ITableItemPlatingColorViewModel przGroup = listCell[0];
                // A slot number outside 1 to 8 matches no case, so no flag is written but the slot
                // drop-downs are still closed.
                switch (obj.Item2)
                {
                    case 1:
                        przGroup.WeftYarnFlags1 = obj.Item1.Value;
                        // A non-empty flag clears the YPI key of the same slot, so a slot never
                        // keeps both after this command; assigning Empty leaves the YPI key
                        // untouched.
                        if (obj.Item1.Value != WeftYarnFlags.Empty) przGroup.Ypi1Key = Key16.Empty;
                        break;
                    case 2:
                        przGroup.WeftYarnFlags2 = obj.Item1.Value;
                        if (obj.Item1.Value != WeftYarnFlags.Empty) przGroup.Ypi2Key = Key16.Empty;
                        break;
                    case 3:
                        przGroup.WeftYarnFlags3 = obj.Item1.Value;
                        if (obj.Item1.Value != WeftYarnFlags.Empty) przGroup.Ypi3Key = Key16.Empty;
                        break;
                    case 4:
                        przGroup.WeftYarnFlags4 = obj.Item1.Value;
                        if (obj.Item1.Value != WeftYarnFlags.Empty) przGroup.Ypi4Key = Key16.Empty;
                        break;
                    case 5:
                        przGroup.WeftYarnFlags5 = obj.Item1.Value;
                        if (obj.Item1.Value != WeftYarnFlags.Empty) przGroup.Ypi5Key = Key16.Empty;
                        break;
                    case 6:
                        przGroup.WeftYarnFlags6 = obj.Item1.Value;
                        if (obj.Item1.Value != WeftYarnFlags.Empty) przGroup.Ypi6Key = Key16.Empty;
                        break;
                    case 7:
                        przGroup.WeftYarnFlags7 = obj.Item1.Value;
                        if (obj.Item1.Value != WeftYarnFlags.Empty) przGroup.Ypi7Key = Key16.Empty;
                        break;
                    case 8:
                        przGroup.WeftYarnFlags8 = obj.Item1.Value;
                        if (obj.Item1.Value != WeftYarnFlags.Empty) przGroup.Ypi8Key = Key16.Empty;
                        break;
                }

                // Every slot drop-down is closed, not only the one for Item2; this needs
                // currentColorSelectionItem to have been set before the command runs.
                currentColorSelectionItem.IsSlot1DropDownOpen = false;
                currentColorSelectionItem.IsSlot2DropDownOpen = false;
                currentColorSelectionItem.IsSlot3DropDownOpen = false;
                currentColorSelectionItem.IsSlot4DropDownOpen = false;
                currentColorSelectionItem.IsSlot5DropDownOpen = false;
                currentColorSelectionItem.IsSlot6DropDownOpen = false;
                currentColorSelectionItem.IsSlot7DropDownOpen = false;
                currentColorSelectionItem.IsSlot8DropDownOpen = false;
            }

            // This runs for any non-null tuple, whether or not the selection resolved to exactly
            // one item.
            ColorSelectionViewModel.IsDropDownOpen = false;
        }
    }


    #endregion

    #region OnChangeColor

    /// <summary>
    /// A dialog resolved from the dependency injection container opens modally over the main window
    /// with the current colour preselected; the colour is written back only when the dialog exits
    /// with Ok, so cancelling leaves it unchanged.
    /// </summary>
    private static void OnChangeColorCommandExecute(IChangeableColor changeableColor)
    {
        IColorSelectionDialog dlg = DependencyInjectionFactory.GetInstance<IColorSelectionDialog>();

        dlg.SelectedColor = changeableColor.Color;

        dlg.DoModal(Application.Current.MainWindow, true);

        if (dlg.ExitState == DialogExitState.Ok)
        {
            changeableColor.Color = dlg.SelectedColor;
        }
    }

    #endregion

    #region OnDeleteYpiAllocation

    /// <summary>
    /// obj is the slot number, 1 to 8. Only that slot's YPI key is cleared; its colour and weft
    /// yarn flags stay. The same rule of exactly one distinct item applies, and other slot numbers
    /// do nothing.
    /// </summary>
    private void OnDeleteYpiAllocationCommandExecute(int obj)
    {
        List<ITableItemPlatingColorViewModel> listCell = SelectedDataGridCells
            .GroupBy(cell => cell.Item)
            .Select(group => group.Key)
            .OfType<TableItemPlatingColorWrapperViewModel>()
            .ToList()
            .GroupBy(row => row.ItemViewModel)
            .Select(_cell => _cell.Key)
            .ToList();
        if (listCell.Count == 1)
        {
            ITableItemPlatingColorViewModel przGroup = listCell[0];
            switch (obj)
            {
                case 1:
                    przGroup.Ypi1Key = Key16.Empty;
                    break;
                case 2:
                    przGroup.Ypi2Key = Key16.Empty;
                    break;
                case 3:
                    przGroup.Ypi3Key = Key16.Empty;
                    break;
                case 4:
                    przGroup.Ypi4Key = Key16.Empty;
                    break;
                case 5:
                    przGroup.Ypi5Key = Key16.Empty;
                    break;
                case 6:
                    przGroup.Ypi6Key = Key16.Empty;
                    break;
                case 7:
                    przGroup.Ypi7Key = Key16.Empty;
                    break;
                case 8:
                    przGroup.Ypi8Key = Key16.Empty;
                    break;
            }
        }
    }

    #endregion

    #region OnItemsCollectionChanged

    /// <summary>
    /// Only Remove actions are handled, and add, replace, move and reset are ignored. Removed rows
    /// go through the same check and execute pair as the remove command, so taking a row out of the
    /// bound collection deletes its underlying items too.
    /// </summary>
    private void OnItemsCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
        {
            if (OnRemoveItemCommandCanExecute(e.OldItems))
            {
                OnRemoveItemCommandExecute(e.OldItems);
            }
        }
    }

    #endregion

    #region OnMachineChanged

    /// <summary>
    /// Only Interlock and Jacquard projects react, and other kinds keep their current flags.
    /// Afterwards SupportYpi and SupportWeftYarn are always opposites: an Autarc yarn carrier type
    /// enables YPI and disables weft yarn. Column visibility is then refreshed before the weft yarn
    /// collection is rebuilt.
    /// </summary>
    private void OnMachineChanged(object? sender, EventArgs e)
    {
        if (PatternProjectDataViewModel.ProjectKind is Data.PatternData.PatternProject.PatternProjectKind.Interlock or Data.PatternData.PatternProject.PatternProjectKind.Jacquard)
        {
            SupportYpi = PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineSupportedYcViewModel.IsYcTypeAutarc;
            SupportWeftYarn = !SupportYpi;

            UpdateColumnVisibility();
            InitWeftYarnCollection();
        }
    }
    #endregion

    #region OnRemoveContentAllUnusedItemsCommand

    /// <summary>
    /// Enabled while at least one row's colour item is not referenced.
    /// </summary>
    private bool OnRemoveContentAllUnusedItemsCommandCanExecute(object o)
    {
        return InternalItems.Any(itm => !itm.ItemViewModel.TableItemColorViewModel.IsReferenced);
    }

    /// <summary>
    /// Unreferenced rows are emptied rather than deleted: every colour, YPI and weft yarn slot plus
    /// the presser foot type is reset, all in one TransactionRemoveTableContent transaction.
    /// </summary>
    private void OnRemoveContentAllUnusedItemsCommandExecute()
    {
        using (new TransactionUnit(TransactionId.TransactionRemoveTableContent, true))
        {
            foreach (TableItemPlatingColorWrapperViewModel wrapper in InternalItems.Where(itm => !itm.ItemViewModel.TableItemColorViewModel.IsReferenced))
            {
                wrapper.ItemViewModel.Color1Key = Key16.Empty;
                wrapper.ItemViewModel.Color2Key = Key16.Empty;
                wrapper.ItemViewModel.Color3Key = Key16.Empty;
                wrapper.ItemViewModel.Color4Key = Key16.Empty;
                wrapper.ItemViewModel.Color5Key = Key16.Empty;
                wrapper.ItemViewModel.Color6Key = Key16.Empty;
                wrapper.ItemViewModel.Color7Key = Key16.Empty;
                wrapper.ItemViewModel.Color8Key = Key16.Empty;

                wrapper.ItemViewModel.Ypi1Key = Key16.Empty;
                wrapper.ItemViewModel.Ypi2Key = Key16.Empty;
                wrapper.ItemViewModel.Ypi3Key = Key16.Empty;
                wrapper.ItemViewModel.Ypi4Key = Key16.Empty;
                wrapper.ItemViewModel.Ypi5Key = Key16.Empty;
                wrapper.ItemViewModel.Ypi6Key = Key16.Empty;
                wrapper.ItemViewModel.Ypi7Key = Key16.Empty;
                wrapper.ItemViewModel.Ypi8Key = Key16.Empty;

                wrapper.ItemViewModel.PresserFootType = null;

                wrapper.ItemViewModel.WeftYarnFlags1 = WeftYarnFlags.Empty;
                wrapper.ItemViewModel.WeftYarnFlags2 = WeftYarnFlags.Empty;
                wrapper.ItemViewModel.WeftYarnFlags3 = WeftYarnFlags.Empty;
                wrapper.ItemViewModel.WeftYarnFlags4 = WeftYarnFlags.Empty;
                wrapper.ItemViewModel.WeftYarnFlags5 = WeftYarnFlags.Empty;
                wrapper.ItemViewModel.WeftYarnFlags6 = WeftYarnFlags.Empty;
                wrapper.ItemViewModel.WeftYarnFlags7 = WeftYarnFlags.Empty;
                wrapper.ItemViewModel.WeftYarnFlags8 = WeftYarnFlags.Empty;
            }
        }
    }

    #endregion

    #region OnRemoveContentCommand

    /// <summary>
    /// Entries in parameter that are not plating colour wrappers are ignored, and the wrappers are
    /// copied into a list before the transaction opens. Each wrapper's row is emptied the same way
    /// as the unused-items command, and rows are kept rather than removed.
    /// </summary>
    private static void OnRemoveContentCommandExecute(System.Collections.IEnumerable parameter)
    {
        var tmp = parameter.OfType<TableItemPlatingColorWrapperViewModel>().ToList();

        using (new TransactionUnit(TransactionId.TransactionRemoveTableContent, true))
        {
            foreach (TableItemPlatingColorWrapperViewModel wrapper in tmp)
            {
                wrapper.ItemViewModel.Color1Key = Key16.Empty;
                wrapper.ItemViewModel.Color2Key = Key16.Empty;
                wrapper.ItemViewModel.Color3Key = Key16.Empty;
                wrapper.ItemViewModel.Color4Key = Key16.Empty;
                wrapper.ItemViewModel.Color5Key = Key16.Empty;
                wrapper.ItemViewModel.Color6Key = Key16.Empty;
                wrapper.ItemViewModel.Color7Key = Key16.Empty;
                wrapper.ItemViewModel.Color8Key = Key16.Empty;

                wrapper.ItemViewModel.Ypi1Key = Key16.Empty;
                wrapper.ItemViewModel.Ypi2Key = Key16.Empty;
                wrapper.ItemViewModel.Ypi3Key = Key16.Empty;
                wrapper.ItemViewModel.Ypi4Key = Key16.Empty;
                wrapper.ItemViewModel.Ypi5Key = Key16.Empty;
                wrapper.ItemViewModel.Ypi6Key = Key16.Empty;
                wrapper.ItemViewModel.Ypi7Key = Key16.Empty;
                wrapper.ItemViewModel.Ypi8Key = Key16.Empty;

                wrapper.ItemViewModel.PresserFootType = null;

                wrapper.ItemViewModel.WeftYarnFlags1 = WeftYarnFlags.Empty;
                wrapper.ItemViewModel.WeftYarnFlags2 = WeftYarnFlags.Empty;
                wrapper.ItemViewModel.WeftYarnFlags3 = WeftYarnFlags.Empty;
                wrapper.ItemViewModel.WeftYarnFlags4 = WeftYarnFlags.Empty;
                wrapper.ItemViewModel.WeftYarnFlags5 = WeftYarnFlags.Empty;
                wrapper.ItemViewModel.WeftYarnFlags6 = WeftYarnFlags.Empty;
                wrapper.ItemViewModel.WeftYarnFlags7 = WeftYarnFlags.Empty;
                wrapper.ItemViewModel.WeftYarnFlags8 = WeftYarnFlags.Empty;
            }
        }
    }

    #endregion

    #region OnRemoveCellContentCommand

    /// <summary>
    /// Clears content per cell rather than per row. Each selected cell's column is mapped to its
    /// colour slot, and only that slot's colour key, YPI key and weft yarn flags are reset.
    /// PresserFootType is a single value per item, so it is cleared whenever any colour cell of the
    /// row is hit. Cells without a column wrapper, non-wrapper items and columns other than Color1
    /// to Color8 are skipped.
    /// </summary>
    private void OnRemoveCellContentCommandExecute()
    {
        IList<DataGridCellInfo> cells = SelectedDataGridCells;

        using (new TransactionUnit(TransactionId.TransactionRemoveTableContent, true))
        {
            foreach (DataGridCellInfo cell in cells)
            {
                ColumnPropertyWrapper columnPropertyWrapper = DataGridHelper.GetColumnPropertyWrapper(cell.Column, null);

                if (columnPropertyWrapper != null)
                {
                    if (cell.Item is TableItemPlatingColorWrapperViewModel wrapper)
                    {
                        // Casting through object unboxes ColumnIdentification, so its runtime type
                        // must be PlatingColorColumns or the cast throws.
                        switch ((PlatingColorColumns)(object)columnPropertyWrapper.ColumnIdentification)
                        {
                            case PlatingColorColumns.Color1:
                                wrapper.ItemViewModel.Color1Key = Key16.Empty;
                                wrapper.ItemViewModel.Ypi1Key = Key16.Empty;
                                wrapper.ItemViewModel.WeftYarnFlags1 = WeftYarnFlags.Empty;
                                wrapper.ItemViewModel.PresserFootType = null;
                                break;
                            case PlatingColorColumns.Color2:
                                wrapper.ItemViewModel.Color2Key = Key16.Empty;
                                wrapper.ItemViewModel.Ypi2Key = Key16.Empty;
                                wrapper.ItemViewModel.WeftYarnFlags2 = WeftYarnFlags.Empty;
                                wrapper.ItemViewModel.PresserFootType = null;
                                break;
                            case PlatingColorColumns.Color3:
                                wrapper.ItemViewModel.Color3Key = Key16.Empty;
                                wrapper.ItemViewModel.Ypi3Key = Key16.Empty;
                                wrapper.ItemViewModel.WeftYarnFlags3 = WeftYarnFlags.Empty;
                                wrapper.ItemViewModel.PresserFootType = null;
                                break;
                            case PlatingColorColumns.Color4:
                                wrapper.ItemViewModel.Color4Key = Key16.Empty;
                                wrapper.ItemViewModel.Ypi4Key = Key16.Empty;
                                wrapper.ItemViewModel.WeftYarnFlags4 = WeftYarnFlags.Empty;
                                wrapper.ItemViewModel.PresserFootType = null;
                                break;
                            case PlatingColorColumns.Color5:
                                wrapper.ItemViewModel.Color5Key = Key16.Empty;
                                wrapper.ItemViewModel.Ypi5Key = Key16.Empty;
                                wrapper.ItemViewModel.WeftYarnFlags5 = WeftYarnFlags.Empty;
                                wrapper.ItemViewModel.PresserFootType = null;
                                break;
                            case PlatingColorColumns.Color6:
                                wrapper.ItemViewModel.Color6Key = Key16.Empty;
                                wrapper.ItemViewModel.Ypi6Key = Key16.Empty;
                                wrapper.ItemViewModel.WeftYarnFlags6 = WeftYarnFlags.Empty;
                                wrapper.ItemViewModel.PresserFootType = null;
                                break;
                            case PlatingColorColumns.Color7:
                                wrapper.ItemViewModel.Color7Key = Key16.Empty;
                                wrapper.ItemViewModel.Ypi7Key = Key16.Empty;
                                wrapper.ItemViewModel.WeftYarnFlags7 = WeftYarnFlags.Empty;
                                wrapper.ItemViewModel.PresserFootType = null;
                                break;
                            case PlatingColorColumns.Color8:
                                wrapper.ItemViewModel.Color8Key = Key16.Empty;
                                wrapper.ItemViewModel.Ypi8Key = Key16.Empty;
                                wrapper.ItemViewModel.WeftYarnFlags8 = WeftYarnFlags.Empty;
                                wrapper.ItemViewModel.PresserFootType = null;
                                break;
                        }
                    }
                }
            }
        }
    }

    #endregion

    #region OnRemoveItemCommand

    /// <summary>
    /// Enabled when any wrapper in parameter can be removed; non-wrapper entries are ignored and an
    /// empty parameter gives false.
    /// </summary>
    private bool OnRemoveItemCommandCanExecute(System.Collections.IEnumerable parameter)
    {
        return parameter.OfType<TableItemPlatingColorWrapperViewModel>().Any(wrp => TablePlatingColorViewModel.CanRemoveItem(wrp.ItemViewModel));
    }

    /// <summary>
    /// Each item is checked again one by one, so rows that cannot be removed are skipped while the
    /// others in the same batch are still removed, all under one TransactionRemovePlatingColor
    /// transaction.
    /// </summary>
    private void OnRemoveItemCommandExecute(System.Collections.IEnumerable parameter)
    {
        var tmp = parameter.OfType<TableItemPlatingColorWrapperViewModel>().ToList();

        using (new TransactionUnit(TransactionId.TransactionRemovePlatingColor, true))
        {
            foreach (TableItemPlatingColorWrapperViewModel wrapper in tmp)
            {
                if (TablePlatingColorViewModel.CanRemoveItem(wrapper.ItemViewModel))
                {
                    // Read before RemoveItem so the linked colour item is still in hand for the
                    // second removal from the project's colour table.
                    var tableItemColorViewModel = wrapper.ItemViewModel.TableItemColorViewModel;
                    TablePlatingColorViewModel.RemoveItem(wrapper.ItemViewModel);
                    if (tableItemColorViewModel != null)
                    {
                        PatternProjectDataViewModel.TableColorViewModel.RemoveItem(tableItemColorViewModel);
                    }
                }
            }
        }
    }
    #endregion
}
