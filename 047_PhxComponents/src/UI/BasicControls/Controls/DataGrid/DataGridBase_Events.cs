/*
 * Handles the grid's input. Typing or F2 starts cell edit, Tab and Enter move between cells while
 * skipping read-only ones, and Delete, Escape and Ctrl shortcuts clear, cancel, copy, paste or
 * cut. Mouse movement highlights the row and header under the pointer, and right-clicks pick a
 * row, cell or column menu and adjust selection. Single-row drag and drop keeps its state in
 * static fields shared by all grids; the DropRow command runs after the drag returns. Flags raised
 * around the grid's own BeginEdit and selection calls keep the overrides from reacting to those
 * changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Phx.Components.UI.BasicControls.Behavior;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Columns;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Controls;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Helpers.DragDrop;
using Phx.Components.UI.BasicControls.Helpers.PopupConfig;
using Phx.Components.UI.BasicControls.Validation;
using DataGridCheckBoxColumn = Phx.Components.UI.BasicControls.Controls.DataGrid.Columns.DataGridCheckBoxColumn;
using DataGridComboBoxColumn = Phx.Components.UI.BasicControls.Controls.DataGrid.Columns.DataGridComboBoxColumn;
using DataGridTemplateColumn = Phx.Components.UI.BasicControls.Controls.DataGrid.Columns.DataGridTemplateColumn;
using DataGridTextColumn = Phx.Components.UI.BasicControls.Controls.DataGrid.Columns.DataGridTextColumn;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid
{
    public partial class DataGridBase
    {
        #region EventHandling

        #region Private Fields

        /// <summary>
        /// True between a left-button press and its release. A drag is only started from mouse
        /// movement while this is set.
        /// </summary>
        private bool isDragging;
        /// <summary>
        /// Raised while the grid calls BeginEdit itself, so the re-entrant OnBeginningEdit skips
        /// its own edit start.
        /// </summary>
        private bool ignoreNextEditChangeEvent;
        /// <summary>
        /// Raised while PrepareContextMenu changes the selection for a right-click, and exposed
        /// through IsOpeningContextMenuAndSelectionChanged.
        /// </summary>
        private bool isOpeningContextMenuAndSelectionChanged;

        /// <summary>
        /// Function keys that never start cell editing when typed. F2 is absent because
        /// StartDefaultCellEdit handles it.
        /// </summary>
        private static readonly List<Key> IgnoredKeys = new List<Key>
        {
            Key.F1, Key.F3, Key.F4, Key.F5, Key.F6, Key.F7, Key.F8, Key.F9, Key.F10, Key.F11, Key.F12
        };

        #endregion

        /// <summary>
        /// Decides whether a requested edit may start. The cell is the single selected cell or,
        /// failing that, found from the editing event's source. Cells flagged IsCellReadOnly cancel
        /// the edit, and so does holding Alt. Otherwise, unless Delete is down, the grid begins the
        /// edit itself and focuses and selects all text of the PART_InputField TextBox. Check box
        /// columns bypass all of this.
        /// </summary>
        protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            DataGridCell dataGridCell = null;

            if (SelectedCells.Count == 1)
                dataGridCell = VisualHelperClass.TryToFindGridCell(this, SelectedCells[0]);

            if (dataGridCell == null && e.EditingEventArgs != null)
                dataGridCell = VisualHelperClass.FindChild<DataGridCell>(e.EditingEventArgs.Source as UIElement) ??
                               VisualHelperClass.FindVisualParent<DataGridCell>(e.EditingEventArgs.Source as UIElement);

            // Check box columns handle their own toggling, so none of the read-only or focus logic
            // applies to them.
            if (dataGridCell != null && !(dataGridCell.Column is DataGridCheckBoxColumn))
            {
                if ((bool)dataGridCell.GetValue(DataGridAttachedProperties.IsCellReadOnlyProperty))
                    e.Cancel = true;
                else
                {
                    if (!ignoreNextEditChangeEvent)
                    {
                        if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                        {
                            e.Cancel = true;
                            return;
                        }

                        if (!Keyboard.IsKeyDown(Key.Delete))
                        {
                            // Raising the flag around BeginEdit makes the nested OnBeginningEdit
                            // call fall straight through to the base method.
                            ignoreNextEditChangeEvent = true;
                            BeginEdit();
                            ignoreNextEditChangeEvent = false;

                            var textBox =
                                VisualHelperClass.FindChild<TextBox>(dataGridCell, "PART_InputField");

                            if (textBox != null)
                            {
                                textBox.Focus();
                                textBox.SelectAll();
                            }
                        }
                    }
                }
            }

            base.OnBeginningEdit(e);
        }

        /// <summary>
        /// When the closing menu came from the grid itself and the grid has lost focus, focus
        /// returns to the grid.
        /// </summary>
        protected override void OnContextMenuClosing(ContextMenuEventArgs e)
        {
            var dataGried = e.OriginalSource as DataGridBase;
            if (dataGried?.IsFocused == false)
                dataGried.Focus();

            base.OnContextMenuClosing(e);
        }

        /// <summary>
        /// PrepareContextMenu installs a selection-specific menu. When it finds none, the grid's
        /// own captured menu is restored.
        /// </summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            var originalSource = e.OriginalSource as DependencyObject;

            if (!PrepareContextMenu(originalSource))
                ContextMenu = dataGridContextMenu;
        }

        /// <summary>
        /// Cancelling a combo box shown as a popup configuration closes the popup through the
        /// selected item's CloseCommand before the edit is cancelled.
        /// </summary>
        protected override void OnExecutedCancelEdit(ExecutedRoutedEventArgs e)
        {
            if (e.OriginalSource is DataGridCell cell)
            {
                var column = cell.Column;
                var columnPropWrapper = GetColumnWrapper(column);

                if (columnPropWrapper != null)
                {
                    var showAsPopupConfig = false;
                    if(column is DataGridComboBoxColumn comboBoxColumn)
                    {
                        showAsPopupConfig = comboBoxColumn.ShowAsPopupConfig;
                    }
                    
                    if (showAsPopupConfig)
                    {
                        if ((cell.Content as ComboBox)?.SelectedItem is PopupConfigRowContainerItem item)
                            item.CloseCommand?.Execute(null);
                    }
                }
            }

            base.OnExecutedCancelEdit(e);
        }

        /// <summary>
        /// Committing a combo-box cell selects the cell. If the bound value is a
        /// PopupConfigRowContainerItem, its ApplyCommand runs before the base commit. The cast
        /// covers both combo templates, so a head-line wrapper must be assignable to
        /// ComboBoxColumnPropertyWrapper.
        /// </summary>
        protected override void OnExecutedCommitEdit(ExecutedRoutedEventArgs e)
        {
            if (e.OriginalSource is DataGridCell cell)
            {
                var column = cell.Column;
                var columnPropWrapper = GetColumnWrapper(column);

                if (columnPropWrapper != null)
                {
                    if (columnPropWrapper.DataGridCellTemplate == DataGridCellTemplate.ComboBoxCellTemplate ||
                        columnPropWrapper.DataGridCellTemplate == DataGridCellTemplate.HeadLineComboBoxCellTemplate)
                    {
                        var comboBoxPropertyWrapper = (ComboBoxColumnPropertyWrapper)columnPropWrapper;
                        cell.IsSelected = true;
                        if (!string.IsNullOrEmpty(comboBoxPropertyWrapper.Binding))
                        {
                            if (ReflectionHelper.GetProperty(cell.DataContext,
                                    comboBoxPropertyWrapper.Binding) is PopupConfigRowContainerItem item)
                                item?.ApplyCommand?.Execute(null);
                        }
                    }
                }
            }

            base.OnExecutedCommitEdit(e);
        }

        /// <summary>
        /// With PreviewDeleteItems set, row deletion is taken over. The callback receives the
        /// selected items and true, and returns the list to delete. A non-empty list goes to
        /// DeleteItemsFunction when set, or is removed item by item through the editable collection
        /// view. An empty list does nothing and leaves the event unhandled. Without the callback,
        /// the platform deletion runs.
        /// </summary>
        protected override void OnExecutedDelete(ExecutedRoutedEventArgs e)
        {
            if (PreviewDeleteItems != null)
            {
                var items = SelectedItems;

                items = PreviewDeleteItems(items, true);

                if (items.Count > 0)
                {
                    if (DeleteItemsFunction != null)
                    {
                        DeleteItemsFunction(items);
                    }
                    else
                    {
                        if (Items is IEditableCollectionView editableItems)
                        {
                            var count = items.Count;
                            // Removal goes by index, up to the count taken before the loop.
                            for (var i = 0; i < count; i++)
                            {
                                var item = items[i];
                                // NewItemPlaceholder can't be deleted
                                if (item != CollectionView.NewItemPlaceholder)
                                {
                                    editableItems.Remove(item);
                                }
                            }
                        }
                    }

                    Focus();
                    e.Handled = true;
                }
            }
            else
            {
                base.OnExecutedDelete(e);
            }
        }

        /// <summary>
        /// Clears the cell selection right after a new row is initialized.
        /// </summary>
        protected override void OnInitializingNewItem(InitializingNewItemEventArgs e)
        {
            base.OnInitializingNewItem(e);

            SelectedCells.Clear();
        }

        /// <summary>
        /// DoIgnoreNextKeyDownEvent swallows exactly one key-down, then resets itself. An example
        /// is the Enter that ChangeCellSelectionByKeyboard already used to jump into the default
        /// row.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (!DoIgnoreNextKeyDownEvent)
            {
                base.OnKeyDown(e);
            }
            else
            {
                DoIgnoreNextKeyDownEvent = false;
            }
        }

        /// <summary>
        /// Row numbers are assigned as rows load, unless RowHeaderContentBindingPath supplies
        /// header content. If both numbering modes are on, the downward number is written last and
        /// wins.
        /// </summary>
        protected override void OnLoadingRow(DataGridRowEventArgs e)
        {
            if (e.Row != null && string.IsNullOrEmpty(RowHeaderContentBindingPath))
            {
                if (ShowRowHeaderNumbers)
                    SetRowHeaderNumber(e.Row);
                if (ShowRowHeaderNumbersDownward)
                    SetRowHeaderNumbersDownward(e.Row);
            }

            base.OnLoadingRow(e);
        }

        /// <summary>
        /// Leaving the grid removes every header and row highlight.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            ClearColumnHeaderMouseOverHighLighting();
            ClearRowMouseOverHighLighting();

            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Clears all highlights, then marks the column header and the row of the cell under the
        /// pointer. The header is found by translating the cell's display index through
        /// DisplayIndexMap. Each move walks all realized rows and header containers.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            ClearColumnHeaderMouseOverHighLighting();
            ClearRowMouseOverHighLighting();

            var currentCell = VisualHelperClass.FindVisualParent<DataGridCell>(e.OriginalSource as UIElement, 10);

            if (currentCell != null)
            {
                ColumnHeaderFromDisplayIndex(currentCell.Column.DisplayIndex)?.SetValue(
                    DataGridAttachedProperties.IsMouseOverHighLightProperty, true);
                DataGridHelper.GetDataGridRow(currentCell)?.SetValue(
                    DataGridAttachedProperties.IsMouseOverHighLightProperty, true);
            }

            base.OnMouseMove(e);
        }

        /// <summary>
        /// Entering edit on a combo box opens its drop-down. If IsDropDownOpen is bound, true is
        /// written to the bound property of the data context so the binding stays intact; otherwise
        /// the property is set directly. In a new-item row, the first TextBox of the editing
        /// element gets focus.
        /// </summary>
        protected override void OnPreparingCellForEdit(DataGridPreparingCellForEditEventArgs e)
        {
            if (e.Column is DataGridComboBoxColumn)
            {
                if (e.EditingElement is ComboBox combo)
                {
                    var isDropDownOpenBinding =
                        BindingOperations.GetBinding(combo, ComboBox.IsDropDownOpenProperty);

                    if (isDropDownOpenBinding != null)
                    {
                        if (!string.IsNullOrEmpty(isDropDownOpenBinding.Path?.Path))
                        {
                            ReflectionHelper.SetValueOnProperty(combo.DataContext, isDropDownOpenBinding.Path.Path, true);
                        }
                    }
                    else
                    {
                        combo.IsDropDownOpen = true;
                    }
                }
            }

            base.OnPreparingCellForEdit(e);

            if (e.Row.IsNewItem)
                (VisualHelperClass.FindChild<TextBox>(e.EditingElement))?.Focus();
        }

        /// <summary>
        /// Keyboard dispatcher. A key handled in the switch may set forceEdit, meaning navigation
        /// consumed it; both the typing-starts-edit logic below and the base handler are then
        /// skipped. Escape cancels edit, Delete clears cells, Tab and Enter move between cells, and
        /// Ctrl+D clears all selection. Up and Down move the row selection. Ctrl+C, Ctrl+P and
        /// Ctrl+X run copy, paste and cut in cell selection.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            var currentCell = VisualHelperClass.FindVisualParent<DataGridCell>(e.OriginalSource as UIElement);
            var forceEdit = false;

            switch (e.Key)
            {
                case Key.Escape:
                    CancelEdit();
                    break;
                case Key.Delete:
                    // DeleteContentOfSelectedCells returns false, so the key still reaches the
                    // base handler after the cells are cleared.
                    forceEdit = DeleteContentOfSelectedCells(e);
                    break;
                case Key.Tab:
                case Key.Enter:
                    forceEdit = ChangeCellSelectionByKeyboard(e, currentCell);
                    break;
                case Key.D:
                    if (Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        UnselectAll();
                        UnselectAllCells();
                    }

                    break;
                case Key.Up:
                case Key.Down:
                    // Up and Down act only when a row is selected. Up stops at the first row,
                    // while Down always increments SelectedIndex. After the row is scrolled into
                    // view, focus moves to the first selected cell.
                    if (SelectedItem != null)
                    {
                        var oldItem = SelectedIndex;
                        if (e.Key == Key.Up)
                        {
                            if (SelectedIndex > 0)
                                SelectedIndex -= 1;
                        }
                        else
                        {
                            SelectedIndex += 1;
                        }

                        if (oldItem != SelectedIndex)
                        {
                            ScrollIntoView(SelectedItem);
                            VisualHelperClass.TryToFindGridCell(this, SelectedCells.First())?.Focus();
                        }

                        e.Handled = true;
                    }

                    break;
                case Key.C:
                    // Acts only in cell selection. With a row selected, the base handler deals
                    // with the key.
                    if (Keyboard.Modifiers == ModifierKeys.Control && SelectedItem == null)
                    {
                        if (CopyCommand.CanExecute())
                            CopyCommand.Execute();

                        e.Handled = true;
                    }

                    break;
                case Key.P:
                    if (Keyboard.Modifiers == ModifierKeys.Control && SelectedItem == null)
                    {
                        if (PasteCommand.CanExecute())
                            PasteCommand.Execute();

                        e.Handled = true;
                    }

                    break;
                case Key.X:
                    if (Keyboard.Modifiers == ModifierKeys.Control && SelectedItem == null)
                    {
                        if (CutCommand.CanExecute())
                            CutCommand.Execute();

                        e.Handled = true;
                    }

                    break;
                case Key.F2:
                    // F2 on a DefaultCell starts its edit. StartDefaultCellEdit returns false, so
                    // the code below still runs.
                    forceEdit = StartDefaultCellEdit(currentCell, e);
                    break;
            }

            // Typing into an editable cell starts edit mode. The cell needs IsCellReadOnly false
            // and a writable column that is not a popup button. The key must be neither a control
            // key nor an ignored function key.
            if (!forceEdit)
            {
                if (currentCell == null)
                    currentCell = e.OriginalSource as DataGridCell;

                if (currentCell != null)
                {
                    // DefaultCell instances return here, before the base handler.
                    if (currentCell.GetType() == typeof(DefaultCell))
                        return;

                    var value = currentCell.GetValue(DataGridAttachedProperties.IsCellReadOnlyProperty);
                    if (value != null && value != DependencyProperty.UnsetValue &&
                        (bool)value == false && currentCell.Column.IsReadOnly == false &&
                        !(currentCell.Column is DataGridPopupButtonColumn) &&
                        !IsControlKey(e.Key) &&
                        !IgnoredKeys.Contains(e.Key))
                    {
                        // Both flags are raised only around BeginEdit, so the edit and selection
                        // notifications it causes skip the grid's own logic.
                        ignoreNextEditChangeEvent = true;
                        DoIgnoreNextCellSelection = true;

                        // Kind of forces the cell to go into edit mode
                        BeginEdit();

                        ignoreNextEditChangeEvent = false;
                        DoIgnoreNextCellSelection = false;

                        if ((currentCell.Column as DataGridColumnBase) is { } column)
                        {
                            // For check box and sub-item columns, Space toggles the IconCheckBox
                            // and commits the whole row at once.
                            if (column is DataGridCheckBoxColumn || column is DataGridShowSubItemsColumn)
                            {
                                // Trigger the new value by pressing space
                                if (e.Key == Key.Space)
                                {
                                    // Get own checkbox and toggle the value
                                    var iconCheckBox = VisualHelperClass.FindVisualChild<IconCheckBox>(currentCell);
                                    iconCheckBox.AutomationButtonBaseClick();

                                    // Commit the row
                                    CommitEdit(DataGridEditingUnit.Row, true);
                                }
                            }
                            else if (column is DataGridTextColumn || column is DataGridNumberControlColumn ||
                                     column is DataGridTemplateColumn)
                            {
                                // For text, number and template columns, any key but Space focuses
                                // the first TextBox in the cell before the event continues to the
                                // base handler.
                                if (e.Key != Key.Space)
                                {
                                    (VisualHelperClass.FindChild<TextBox>(currentCell, string.Empty))?.Focus();
                                }
                            }
                        }
                    }
                }

                base.OnPreviewKeyDown(e);
            }
        }

        /// <summary>
        /// Leaving a TextBox whose ErrorState is not None reloads its text from the source and
        /// cancels the edit. Invalid input is discarded instead of being committed.
        /// </summary>
        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            if (e.OldFocus is TextBox textBox)
            {
                var error = textBox.GetValue(TextBoxBehavior.ErrorStateProperty);
                if (error is ErrorState && (ErrorState)error != ErrorState.None)
                {
                    textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
                    CancelEdit();
                }
            }

            base.OnPreviewLostKeyboardFocus(e);
        }

        /// <summary>
        /// A single right-click on a cell that is being edited opens the prepared context menu
        /// directly and marks the event handled.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            if (e.ClickCount == 1 && e.ChangedButton == MouseButton.Right &&
                e.OriginalSource is DependencyObject originalSource)
            {
                var cell = VisualHelperClass.FindAncestor<DataGridCell>(originalSource);

                if (cell is { IsEditing: true })
                {
                    PrepareContextMenu(originalSource);

                    if (ContextMenu != null)
                    {
                        ContextMenu.IsOpen = true;
                        e.Handled = true;
                    }
                }
            }

            base.OnPreviewMouseDown(e);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            isDragging = true;
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            isDragging = false;
            base.OnPreviewMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Handles only selection changes the grid did not make itself. Tab tracking is dropped
        /// when as many cells were added as removed. cellToSelect is applied when the change
        /// emptied the selection. The default row selection is cleared, and the current edit is
        /// committed if valid.
        /// </summary>
        protected override void OnSelectedCellsChanged(
            SelectedCellsChangedEventArgs e)
        {
            if (!DoIgnoreNextCellSelection)
            {
                // Equal added and removed counts mean the selection moved rather than grew, so the
                // remembered Tab start is dropped.
                if (e.AddedCells.Count == e.RemovedCells.Count)
                {
                    firstTabbedItem = null;
                }

                if (e.RemovedCells.Any() && SelectedCells.Count == 0 && cellToSelect != null)
                {
                    DoIgnoreNextCellSelection = true;
                    cellToSelect.IsSelected = true;
                    DoIgnoreNextCellSelection = false;
                    cellToSelect = null;
                }

                if (ShowDefaultRow)
                    DefaultCell.UnSelectAllCells();

                CommitEditIfValid();
            }

            base.OnSelectedCellsChanged(e);
        }

        /// <summary>
        /// A change that adds one item while SelectedItem is still null is not passed on. With no
        /// items, the base method is never called.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (HasItems)
            {
                if (e.AddedItems.Count == 1 && SelectedItems.Count == 1 && SelectedItem == null)
                    return;

                base.OnSelectionChanged(e);
            }
        }

        #region "Drag & Drop Of Rows"

        /// <summary>
        /// Applies the default style keyed by this type, and overrides the ItemsSource metadata
        /// with a coerce callback that passes the value through.
        /// </summary>
        static DataGridBase()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGridBase),
                new FrameworkPropertyMetadata(typeof(DataGridBase)));

            ItemsControl.ItemsSourceProperty.OverrideMetadata(typeof(DataGridBase),
                new FrameworkPropertyMetadata(null, OnCoerceItemsSourceProperty));
        }

        #region "Private Fields"
        /// <summary>
        /// Drag state is shared by every grid instance, so only one row drag is tracked at a time.
        /// dargTargetItem holds the dragged item, dropTargetItem the item dropped on, oldRow the
        /// highlighted row and selectedRow the row being dragged.
        /// </summary>
        private static IDataGridDragDropItem dropTargetItem;
        private static IDataGridDragDropItem dargTargetItem;
        private static DataGridRow oldRow;
        private DataGridCell cellToSelect;
        private static DataGridRow selectedRow;

        #endregion

        #region Handler

        /// <summary>
        /// Starts a row drag when the left button is held after a press on this grid and exactly
        /// one row is selected; items reporting CanDrag false stay put. DoDragDrop returns only
        /// when the drag ends. If the result is Move and OnDropRow recorded a different target,
        /// DropRow runs with both items and the realized rows are renumbered.
        /// </summary>
        private static void OnDragDropRowMouseMove(object sender, MouseEventArgs e)
        {
            var grid = (DataGridBase)sender;

            if (e.LeftButton != MouseButtonState.Pressed || !grid.isDragging)
                return;

            var row = VisualHelperClass.FindVisualParent<DataGridRow>(e.OriginalSource as FrameworkElement);

            if (row != null && row.IsSelected && grid.SelectedItems.Count == 1)
            {
                var item = row.Item;

                selectedRow = row;

                dargTargetItem = item as IDataGridDragDropItem;

                if (dargTargetItem != null && dargTargetItem.CanDrag == false)
                    return;

                if (DragDrop.DoDragDrop(row, item, DragDropEffects.Move) == DragDropEffects.Move &&
                    dropTargetItem != null && item != (object)dropTargetItem)
                {
                    grid.DropRow.Execute(new DropParameter(item, (object)dropTargetItem));

                    dropTargetItem = null; // reset DropItem for next DragDrop

                    // Renumbering is needed only when one of the numbering modes is on.
                    if (!(grid.ShowRowHeaderNumbers || grid.ShowRowHeaderNumbersDownward))
                        return;

                    foreach (var rowFromSource in grid.GetRows().Where(row => row != null))
                    {
                        if (grid.ShowRowHeaderNumbers)
                            grid.SetRowHeaderNumber(rowFromSource);
                        else if (grid.ShowRowHeaderNumbersDownward)
                            grid.SetRowHeaderNumbersDownward(rowFromSource);
                    }
                }
            }
        }

        /// <summary>
        /// Leaving a row removes the highlight from the last marked row.
        /// </summary>
        private static void OnDragLeaveRow(object sender, DragEventArgs e)
        {
            // reset Background to see if should be dropTargets part or not
            oldRow?.SetValue(DataGridAttachedProperties.IsDragBackgroundProperty, false);
        }

        /// <summary>
        /// Runs on drag enter and drag over. Near the edges it scrolls: within 60 of the top the
        /// view moves up by 15, within 40 of the bottom down by 15; with a height of 300, a pointer
        /// at y 270 scrolls down. It then resolves the target row inside the drop targets of the
        /// grid holding the dragged row, or that grid itself when it has none.
        /// </summary>
        private static void OnDragRow(object sender, DragEventArgs e)
        {
            var grid = sender as FrameworkElement;

            if (grid is not null)
            {
                var scrollViewer = VisualHelperClass.FindChild<ScrollViewer>(grid);

                if (scrollViewer is not null)
                {
                    var yPos = e.GetPosition(grid).Y;

                    if (yPos < 60)
                        scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - 15);
                    else if (yPos > grid.ActualHeight - 40)
                        scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + 15);
                }
            }

            DataGridRow dataGridRow = null;

            if (selectedRow != null)
            {
                var dataGrid = VisualHelperClass.FindVisualParent<DataGridBase>(selectedRow);

                if (dataGrid is not null)
                {
                    if (dataGrid.DropTargets.Any())
                        dataGridRow = GetValidDropTarget(e.OriginalSource as UIElement, dataGrid.DropTargets);
                    else
                        dataGridRow = GetValidDropTarget(e.OriginalSource as UIElement,
                            new List<UIElement> { dataGrid });
                }
            }

            if (dataGridRow == null)
            {
                e.Effects = DragDropEffects.None;

                // reset Background to see if should be dropTargets part or not
                oldRow?.SetValue(DataGridAttachedProperties.IsDragBackgroundProperty, false);
            }
            else
            {
                // reset Background to see if should be dropTargets part or not
                oldRow?.SetValue(DataGridAttachedProperties.IsDragBackgroundProperty, false);

                // Only rows whose item is an IDataGridDragDropItem can be targets. When the
                // dragged item is not one, every such target is accepted; otherwise CanDropItem
                // decides.
                var dataGridDragDropItem = dataGridRow.Item as IDataGridDragDropItem;

                if (dataGridDragDropItem != null &&
                    (dargTargetItem == null || dargTargetItem.CanDropItem(dataGridDragDropItem)))
                {
                    // Down when the target row's index is greater than the dragged row's, Up
                    // otherwise.
                    dataGridRow.SetValue(DataGridAttachedProperties.DraggingDirectionProperty,
                        dataGridRow.GetIndex() > selectedRow.GetIndex() ? ExpandDirection.Down : ExpandDirection.Up);

                    // Set IsDragbackground of new row
                    dataGridRow.SetValue(DataGridAttachedProperties.IsDragBackgroundProperty, true);

                    oldRow = dataGridRow;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
            }

            e.Handled = true;
        }

        #endregion

        /// <summary>
        /// Forwards a pick to the HandlePickAction of the column under the mouse. A normal cell
        /// passes its row item and finds the wrapper through DataGridHelper without a grid
        /// reference. A DefaultCell passes the owning grid's DefaultItem and looks the wrapper up
        /// in that grid. Returns true only when an action ran.
        /// </summary>
        public static bool HandlePick(PickUpType pickUpType)
        {
            var uiElement = Mouse.DirectlyOver as FrameworkElement;

            if (uiElement != null)
            {
                var dataGridCell = VisualHelperClass.FindParentControl<DataGridCell>(uiElement);

                if (dataGridCell != null)
                {
                    DataGridColumn dataGridColumn = null;
                    var isDefaultGridCell = false;
                    DataGridBase gridBase = null;

                    if (dataGridCell is DefaultCell cell)
                    {
                        if (cell.Column != null)
                        {
                            dataGridColumn = cell.Column;
                            gridBase = cell.DataGridOwner;
                            isDefaultGridCell = true;
                        }
                    }
                    else
                    {
                        dataGridColumn = dataGridCell.Column;
                    }

                    if (dataGridColumn != null && !isDefaultGridCell)
                    {
                        var column = DataGridHelper.GetColumnPropertyWrapper(dataGridColumn);

                        if (column?.CellProperties.HandlePickAction != null)
                        {
                            var cellInfo = new DataGridCellInfo(dataGridCell);
                            column.CellProperties.HandlePickAction(pickUpType, cellInfo.Item);
                            return true;
                        }
                    }
                    else if (dataGridColumn != null && isDefaultGridCell)
                    {
                        var column = gridBase.GetColumnWrapper(dataGridColumn);

                        if (column?.CellProperties.HandlePickAction != null)
                        {
                            column.CellProperties.HandlePickAction(pickUpType, gridBase.DefaultItem);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Records the item of the row dropped on and reports Move. The DropRow command itself runs
        /// in OnDragDropRowMouseMove once DoDragDrop returns.
        /// </summary>
        private static void OnDropRow(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;

            DataGridRow dataGridRow = null;

            if (selectedRow != null)
            {
                var dataGrid = VisualHelperClass.FindVisualParent<DataGridBase>(selectedRow);

                if (dataGrid!=null && dataGrid.DropTargets.Any())
                    dataGridRow = GetValidDropTarget(e.OriginalSource as UIElement, dataGrid.DropTargets);
                else
                    dataGridRow = GetValidDropTarget(e.OriginalSource as UIElement,
                        new List<UIElement> { dataGrid });
            }

            if (dataGridRow != null)
            {
                dropTargetItem = dataGridRow.Item as IDataGridDragDropItem;
                e.Effects = DragDropEffects.Move;
            }

            oldRow?.SetValue(DataGridAttachedProperties.IsDragBackgroundProperty, false);
        }

        /// <summary>
        /// Chooses the menu for a right-click and adjusts the selection. An unselected cell becomes
        /// the only selected cell in cell selection, or selects its row in full-row selection; a
        /// clicked row is selected; a header targets its column. The matching menu is installed
        /// with a DataContext. Returns true when a row, cell or column target was chosen. A cell
        /// without column or cell menu reports false, so the caller restores the grid's own menu.
        /// </summary>
        private bool PrepareContextMenu(DependencyObject originalSource)
        {
            // The grid's own menu is captured once, before this method first replaces ContextMenu.
            if (dataGridContextMenu == null)
                dataGridContextMenu = ContextMenu;

            var dataGridRowIsRequested = false;
            var dataGridCellIsRequested = false;
            var dataGridColumnIsRequested = false;
            // A SelectedIndex other than -1 is read as a row being selected.
            var selectionIsNotEmpty = SelectedIndex != -1;

            var currentItem = originalSource as FrameworkElement;
            var currentCell = VisualHelperClass.FindVisualParent<DataGridCell>(currentItem);
            DataGridRow currentRow = null;
            DataGridColumnHeader currentColumnHeader = null;

            if (currentCell == null)
                currentRow = VisualHelperClass.FindVisualParent<DataGridRow>(currentItem);

            if (currentCell == null && currentRow == null)
                currentColumnHeader = VisualHelperClass.FindVisualParent<DataGridColumnHeader>(currentItem);

            if (currentCell != null)
            {
                if (!currentCell.IsSelected)
                {
                    isOpeningContextMenuAndSelectionChanged = true;

                    if (SelectionUnit != DataGridSelectionUnit.FullRow)
                    {
                        SelectedCells.Clear();

                        if (!(currentCell is DefaultCell))
                        {
                            var cellInfo = new DataGridCellInfo(currentCell);
                            SelectedCells.Add(cellInfo);
                        }

                        dataGridCellIsRequested = true;
                    }
                    else
                    {
                        // In full-row selection, clicking an unselected cell selects its whole
                        // row.
                        currentRow = VisualHelperClass.FindVisualParent<DataGridRow>(currentCell);

                        if (currentRow != null)
                            SelectedIndex = currentRow.GetIndex();

                        dataGridRowIsRequested = true;
                    }
                }
                else if (selectionIsNotEmpty)
                {
                    dataGridRowIsRequested = true;
                }
                else
                {
                    dataGridCellIsRequested = true;
                }
            }
            else if (currentRow != null)
            {
                isOpeningContextMenuAndSelectionChanged = true;

                if (!currentRow.IsSelected)
                {
                    if (SelectionUnit != DataGridSelectionUnit.FullRow)
                        SelectedCells.Clear();

                    SelectedIndex = currentRow.GetIndex();
                }

                dataGridRowIsRequested = true;
            }
            else if (currentColumnHeader != null)
            {
                dataGridColumnIsRequested = true;
            }

            // An explicit SelectionContextMenuDataContext wins over the per-target fallbacks
            // below.
            var dataContext = GetValue(SelectionContextMenuDataContextProperty);

            if (dataGridRowIsRequested)
            {
                if (RowSelectionContextMenu != null)
                {
                    if (dataContext == null)
                        dataContext = SelectedItems;
                    OpenContextMenu(RowSelectionContextMenu, dataContext);
                }
            }
            else if (dataGridCellIsRequested)
            {
                //First check if the Cell has own ContextMenu
                if (currentCell.Column is DataGridColumnBase { ContextMenu: { } } dataGridColumnBase)
                    OpenContextMenu(dataGridColumnBase.ContextMenu, currentCell.DataContext);
                else if (CellSelectionContextMenu != null)
                {
                    if (dataContext == null)
                        dataContext = SelectedCells;
                    OpenContextMenu(CellSelectionContextMenu, dataContext);
                }
                else
                {
                    dataGridCellIsRequested = false;
                }
            }
            else if (dataGridColumnIsRequested)
            {
                if (ColumnSelectionContextMenu != null)
                {
                    if (dataContext == null)
                        dataContext = currentColumnHeader.Column;

                    // With the default of -1 every header qualifies. At or below the threshold,
                    // the grid shows no menu at all.
                    if (currentColumnHeader.DisplayIndex > ColumnIndexSelectionContextMenuOpen)
                        OpenContextMenu(ColumnSelectionContextMenu, dataContext);
                    else
                        ContextMenu = null;
                }
            }
            else
            {
                ContextMenu = dataGridContextMenu;
            }

            // The flag is visible only while the selection changes above run.
            isOpeningContextMenuAndSelectionChanged = false;

            return dataGridCellIsRequested || dataGridColumnIsRequested || dataGridRowIsRequested;
        }

        #endregion

        #region Dependency Property Callback

        /// <summary>
        /// Callback Method for DropRow Dependency Property
        /// Adds or removes drag'n drop notification event based on Implementation
        /// </summary>
        /// <param name="eventArgs"></param>
        /// <param name="dependencyObject"></param>
        private static void OnDropRowChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs eventArgs)
        {
            // Setting DropRow turns AllowDrop on and attaches the drag and drop handlers. Clearing
            // it detaches them but leaves AllowDrop on.
            if (dependencyObject is DataGridBase dataGrid)
            {
                dataGrid.AllowDrop = true;

                if (dataGrid.DropRow != null)
                {
                    dataGrid.MouseMove += OnDragDropRowMouseMove;
                    dataGrid.DragEnter += OnDragRow;
                    dataGrid.DragLeave += OnDragLeaveRow;
                    dataGrid.DragOver += OnDragRow;
                    dataGrid.Drop += OnDropRow;
                }
                else
                {
                    dataGrid.MouseMove -= OnDragDropRowMouseMove;
                    dataGrid.DragEnter -= OnDragRow;
                    dataGrid.DragLeave -= OnDragLeaveRow;
                    dataGrid.DragOver -= OnDragRow;
                    dataGrid.Drop -= OnDropRow;
                }
            }
        }

        /// <summary>
        /// Callback Method for IsDynamicRowHeight Dependency Property
        /// Sets the RowHeight to NaN (auto) when enabled
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnDynamicRowHeightChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only turning the property on has an effect (auto row height); turning it off keeps
            // the current height.
            var dataGridBase = d as DataGridBase;

            if (dataGridBase != null)
                if ((bool)e.NewValue)
                    dataGridBase.RowHeight = double.NaN; // Using Auto
        }

        /// <summary>
        /// Callback Method for RowHeaderContentBindingPath Dependency Property
        /// Replace the RowHeaderStyle based on new RowHeaderContentBindingPath
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnRowHeaderContentBindingPathChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Rebuilds RowHeaderStyle from the DataGridRowHeaderBaseStyle resource. With a path
            // set, the header content is bound to it and IsRowHeaderContentBindingPathSet is
            // raised. A missing resource leaves the style unchanged.
            var dataGridBase = d as DataGridBase;

            if (dataGridBase != null)
            {
                var rowHeaderStyle = GetResource<Style>(DataGridRowHeaderBaseStyle);

                if (rowHeaderStyle != null)
                {
                    var style = new Style(typeof(DataGridRowHeader), rowHeaderStyle);

                    if (dataGridBase.RowHeaderContentBindingPath != null)
                    {
                        style.Setters.Add(new Setter(DataGridAttachedProperties.IsRowHeaderContentBindingPathSetProperty,
                            true));

                        style.Setters.Add(new Setter(ContentControl.ContentProperty,
                            new Binding(dataGridBase.RowHeaderContentBindingPath)));
                    }

                    dataGridBase.RowHeaderStyle = style;
                }
            }
        }

        /// <summary>
        /// Callback Method for RowStyle Dependency Properties
        /// Replace the Rowstyle based on changed DependencyProperty
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnRowStyleDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Rebuilds the whole RowStyle from DataGridRowBaseStyle whenever one of the tooltip,
            // subline, is-selected or highlight paths changes. A binding setter is added for each
            // path that is set. The previous RowStyle is replaced, not extended; a missing
            // resource leaves it unchanged.
            var dataGridBase = d as DataGridBase;

            if (dataGridBase != null)
            {
                var rowStyle = GetResource<Style>(DataGridRowBaseStyle);

                if (rowStyle != null)
                {
                    var style = new Style(typeof(DataGridRow), rowStyle);

                    if (dataGridBase.RowToolTipBindingPath != null)
                        style.Setters.Add(new Setter(ToolTipProperty,
                            new Binding(dataGridBase.RowToolTipBindingPath)));

                    if (dataGridBase.SubLineBindingPath != null)
                        style.Setters.Add(new Setter(DataGridAttachedProperties.ShowRowAsSublineProperty,
                            new Binding(dataGridBase.SubLineBindingPath)));

                    if (dataGridBase.IsSelectedBindingPath != null)
                        style.Setters.Add(new Setter(Selector.IsSelectedProperty,
                            new Binding(dataGridBase.IsSelectedBindingPath)));

                    if (dataGridBase.HighlightMouseOverBindingPath != null)
                        style.Setters.Add(new Setter(DataGridAttachedProperties.IsHighlightRowProperty,
                            new Binding(dataGridBase.HighlightMouseOverBindingPath)));

                    dataGridBase.RowStyle = style;
                }
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Changes the selection of cells
        /// </summary>
        /// <param name="e"></param>
        /// <param name="cell"></param>
        /// <returns>A flag, if editing should be forced by releasing the key</returns>
        private bool ChangeCellSelectionByKeyboard(KeyEventArgs e, DataGridCell cell)
        {
            // Handles Tab and Enter. Shift+Enter on the first row, while the default row is shown,
            // moves to the default-row cell of the same column and swallows the following
            // key-down. Otherwise the current edit is committed if valid, unless the key came from
            // a combo box item, and SelectNextCell moves on. Always returns true, so
            // OnPreviewKeyDown skips its own edit start and base call.
            var isShiftPressed = (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;

            if (ShowDefaultRow)
            {
                if (isShiftPressed)
                {
                    var row = GetRowByIndex(0);

                    // Fixing wrong selected column
                    var lastSelectedCell = SelectedCells.FirstOrDefault();

                    // With no selected cell, the default cell info has a null item, which matches
                    // no row.
                    if (row != null && row.Item.Equals(lastSelectedCell.Item))
                    {
                        if (e.Key == Key.Enter)
                        {
                            DefaultCell.SelectColumnCell(this, lastSelectedCell.Column);
                            DoIgnoreNextKeyDownEvent = true;

                            return true;
                        }
                    }
                }
            }

            //if focused cell isn't clicked but is new currentcell (i.e. was focused with keyboard)
            //ComboBox commit needs to be done when changing cell with keyboard
            if (!(e.OriginalSource is ComboBoxItem))
            {
                if (e.Key is Key.Enter)
                {
                    CommitEditIfValid();
                }
                else
                {
                    CommitEditIfValid();
                }
            }

            // Moves the selection after the commit above, so the next cell starts from committed
            // data.
            SelectNextCell(cell, e);

            return true;
        }

        /// <summary>
        /// Removes the highlight from every realized header container.
        /// </summary>
        private void ClearColumnHeaderMouseOverHighLighting()
        {
            if (ColumnHeadersPresenter == null)
                return;

            for (var i = 0; i < ColumnHeadersPresenter.Items.Count; i++)
            {
                var columnHeader = ColumnHeadersPresenter.ItemContainerGenerator.ContainerFromIndex(i);

                columnHeader?.SetValue(DataGridAttachedProperties.IsMouseOverHighLightProperty, false);
            }
        }

        private void ClearRowMouseOverHighLighting()
        {
            foreach (var dataGridRow in GetRows().Where(dataGridRow => dataGridRow != null))
            {
                dataGridRow.SetValue(DataGridAttachedProperties.IsMouseOverHighLightProperty, false);
            }
        }

        private DataGridColumnHeader ColumnHeaderFromDisplayIndex(int displayIndex)
        {
            var index = ColumnIndexFromDisplayIndex(displayIndex);
            return ColumnHeadersPresenter?.ItemContainerGenerator?.ContainerFromIndex(index) as DataGridColumnHeader;
        }

        /// <summary>
        /// DisplayIndexMap translates a display position into the column's position in Columns. An
        /// out-of-range display index gives -1.
        /// </summary>
        private int ColumnIndexFromDisplayIndex(int displayIndex)
        {
            if (displayIndex >= 0 && displayIndex < DisplayIndexMap.Count)
                return DisplayIndexMap[displayIndex];
            return -1;
        }

        /// <summary>
        /// Commmits changes to Grid Data
        /// </summary>
        /// <returns>True if successful</returns>
        private bool CommitEditIfValid()
        {
            // Commits the whole row when the current cell's editor reports no error, and cancels
            // the edit otherwise. Returns the commit result, or false after a cancel.
            var result = false;

            if (!IsInputValid())
            {
                CancelEdit();
            }
            else
            {
                result = CommitEdit(DataGridEditingUnit.Row, true);
            }

            return result;
        }

        /// <summary>
        /// Writes DataGridHelper's reset value through the binding path for each visible, editable
        /// selected cell. Does nothing when rows are selected, or when called for a key event not
        /// raised by a cell. Always returns false.
        /// </summary>
        private bool ResetContentOfSelectedCells(KeyEventArgs e = null)
        {
            if (e != null && !(e.OriginalSource is DataGridCell))
                return false;

            if (SelectedItems.Count > 0)
                return false;

            foreach (var cellInfo in SelectedCells)
            {
                var columnPropertyWrapper = GetColumnWrapper(cellInfo.Column);

                var isEditable = DataGridHelper.CanEdit(cellInfo);

                if (cellInfo.Column.Visibility == Visibility.Visible)
                {
                    if (isEditable)
                    {
                        var bindingPath = columnPropertyWrapper.Binding;

                        if (!string.IsNullOrEmpty(columnPropertyWrapper.Binding) &&
                            ReflectionHelper.GetPropertyInfo(cellInfo.Item, bindingPath,
                                out _) != null)
                        {
                            var value = DataGridHelper.GetResetValue(cellInfo);
                            ReflectionHelper.SetValueOnProperty(cellInfo.Item, bindingPath, value);
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Clears each visible selected cell that is editable and may be null. A Nullable&lt;T&gt;
        /// property is set to null, a property currently holding a string becomes empty, and any
        /// other type is left unchanged. Example: an int? 5 becomes null, "abc" becomes "", an int
        /// 5 stays 5, and a string property holding null stays null, since null is not a string.
        /// Always returns false.
        /// </summary>
        private bool DeleteContentOfSelectedCells(KeyEventArgs e = null)
        {
            if (e != null && !(e.OriginalSource is DataGridCell))
                return false;

            if (SelectedItems.Count > 0)
                return false;

            foreach (var cellInfo in SelectedCells)
            {
                var columnPropertyWrapper = GetColumnWrapper(cellInfo.Column);

                var isEditable = DataGridHelper.CanEdit(cellInfo);
                var canBeNull = DataGridHelper.CanBeNull(cellInfo);

                if (cellInfo.Column.Visibility == Visibility.Visible)
                {
                    if (isEditable && canBeNull)
                    {
                        // Get the column binding String
                        var bindingPath = columnPropertyWrapper.Binding;

                        // get the cell value
                        // if the value is not used in the table, but need for deleting use the DeleteCommandPropertyBinding
                        if (!string.IsNullOrEmpty(columnPropertyWrapper.DeleteCommandPropertyBinding))
                            bindingPath = columnPropertyWrapper.DeleteCommandPropertyBinding;

                        // The guard checks Binding even when DeleteCommandPropertyBinding supplies
                        // the path, so a column without a display binding is never cleared.
                        if (!string.IsNullOrEmpty(columnPropertyWrapper.Binding))
                        {
                            // get the Property information for the Item of the Row
                            var propertyInfo = ReflectionHelper.GetPropertyInfo(cellInfo.Item, bindingPath, out var fieldObject);

                            if (propertyInfo != null)
                            {
                                // check the type of the value, if the value Type is a Nullable Type, set the value by the default value of the Nullable Type
                                if (propertyInfo.PropertyType.IsGenericType &&
                                    typeof(Nullable<>) == propertyInfo.PropertyType.GetGenericTypeDefinition())
                                {
                                    ReflectionHelper.SetValueOnProperty(cellInfo.Item, bindingPath, default);
                                }
                                else
                                {
                                    if (propertyInfo.GetValue(fieldObject) is string)
                                    {
                                        ReflectionHelper.SetValueOnProperty(cellInfo.Item, bindingPath, string.Empty);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if user input is valid
        /// </summary>
        /// <returns>True if user input meets validation rules</returns>
        private bool IsInputValid()
        {
            // result collects an error flag, and the method returns its inverse. The current
            // cell's TextBox is checked first, and its ComboBox only when there is no TextBox.
            // Either the TextBoxBehavior error or the platform validation error counts. No
            // realized cell, or no input control, counts as valid.
            var result = false;

            var currentCellInfo = CurrentCell;
            var currentCell = VisualHelperClass.TryToFindGridCell(this, currentCellInfo);

            if (currentCell != null)
            {
                var textBox = VisualHelperClass.FindVisualChild<TextBox>(currentCell);
                bool textBoxHasError;
                bool displayHasError;

                if (textBox != null)
                {
                    textBoxHasError = (bool)textBox.GetValue(TextBoxBehavior.HasErrorProperty);
                    displayHasError = (bool)textBox.GetValue(System.Windows.Controls.Validation.HasErrorProperty);
                    result = textBoxHasError || displayHasError;
                }
                else
                {
                    var box = VisualHelperClass.FindVisualChild<ComboBox>(currentCell);

                    if (box != null)
                    {
                        textBoxHasError = (bool)box.GetValue(TextBoxBehavior.HasErrorProperty);
                        displayHasError = (bool)box.GetValue(System.Windows.Controls.Validation.HasErrorProperty);
                        result = textBoxHasError || displayHasError;
                    }
                }
            }

            return !result;
        }

        /// <summary>
        /// Prepares a menu to open at the mouse position over this grid and installs it as the
        /// grid's ContextMenu. PlacementTarget is cleared first, so the following assignment is a
        /// real value change even when it already pointed at this grid.
        /// </summary>
        private void OpenContextMenu(ContextMenu contextMenu, object dataContext)
        {
            contextMenu.DataContext = dataContext;
            contextMenu.Placement = PlacementMode.Mouse;
            contextMenu.PlacementTarget = null;
            contextMenu.PlacementTarget = this;
            ContextMenu = contextMenu;
        }

        /// <summary>
        /// Moves the selection after Tab or Enter through keyboard focus traversal: Tab goes to the
        /// next element and Enter goes down, with Shift reversing either. When traversal leaves the
        /// row, wrapping is computed by hand. Past the last visible column of the last row, the
        /// default row or the first row's first visible column follows. Shift-Tab from the first
        /// cell of the first row goes to the default row or to the last row's last visible column.
        /// </summary>
        private void SelectNextCell(DataGridCell cell, KeyEventArgs e)
        {
            if (cell == null || SelectionUnit == DataGridSelectionUnit.FullRow)
                return;

            var selectedCell = cell;
            var currentCell = selectedCell as DefaultCell;
            var isShiftPressed = (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            var isTabKey = e.Key == Key.Tab;
            TraversalRequest request;

            if (isTabKey)
            {
                request = new TraversalRequest(isShiftPressed ? FocusNavigationDirection.Previous : FocusNavigationDirection.Next);

                // Only the first Tab of a run is recorded, and never from inside the default row.
                if (firstTabbedItem == null && currentCell == null)
                {
                    firstTabbedDisplayIndex = selectedCell.Column.DisplayIndex;
                    firstTabbedItem = selectedCell.DataContext;
                }
            }
            else
            {
                request = new TraversalRequest(isShiftPressed ? FocusNavigationDirection.Up : FocusNavigationDirection.Down);
            }

            // set focus to next element (one column left or right)
            bool isFocusMoved = Keyboard.FocusedElement is UIElement element && element.MoveFocus(request);

            // If focus could not move, the key is left unhandled.
            if (!isFocusMoved)
                return;
            
            // set focus twice if prev action was shift+tab (left)
            if (isShiftPressed && object.Equals(Keyboard.FocusedElement, selectedCell))
                selectedCell.MoveFocus(request);

            // Inside the default row, DefaultCell does the moving itself.
            if (currentCell != null)
            {
                DefaultCell.SelectNextCell(isShiftPressed);

                e.Handled = true;
                return;
            }

            var nextCell = Keyboard.FocusedElement as DataGridCell;

            // if cell == null we may have reached the edge of a row, and need to jump to next/prev row
            if (nextCell == null)
            {
                var jumpingToLastRow = false;
                var nextCellInfo = new DataGridCellInfo(selectedCell.DataContext, selectedCell.Column);
                // Index of the current row. For the placeholder row, the last index of Items is
                // used.
                var lastRowIndex = Items.IndexOf(nextCellInfo.Item);

                // if next cell is empty row then last actually rows index is next cell
                if (IsNewItemPlaceholder(nextCellInfo.Item))
                    lastRowIndex = Items.Count - 1;

                // Wrapping applies only at the last visible column of the last row, or with Shift
                // at the first visible column of the first row.
                if (nextCellInfo.Column.DisplayIndex == GetLastVisibleColumn().DisplayIndex)
                {
                    if (lastRowIndex == (Items.Count - 1))
                    {
                        if (ShowDefaultRow)
                        {
                            if (isShiftPressed)
                            {
                                DefaultCell.SelectLastCell(this);
                            }
                            else
                            {
                                DefaultCell.SelectFirstCell(this);
                            }
                        }
                        else
                        {
                            var nextRow = Items[0];
                            nextCellInfo = new DataGridCellInfo(nextRow, GetFirstVisibleColumn());
                            jumpingToLastRow = true;
                        }
                    }
                }
                else if (isShiftPressed)
                {
                    if (nextCellInfo.Column.DisplayIndex == GetFirstVisibleColumn().DisplayIndex)
                    {
                        if (lastRowIndex == 0)
                        {
                            if (ShowDefaultRow)
                            {
                                DefaultCell.SelectLastCell(this);
                            }
                            else
                            {
                                var nextRow = Items[Items.Count - 1];
                                nextCellInfo = new DataGridCellInfo(nextRow, GetLastVisibleColumn());
                                jumpingToLastRow = true;
                            }
                        }
                    }
                }

                // When wrapping starts and ends in the placeholder row, the target is read
                // straight from that row's cells panel: the last cell with Shift, the first
                // otherwise. In all other cases the cell is looked up, and scrolled into view if
                // it is not realized.
                if (jumpingToLastRow)
                {
                    if (IsNewItemPlaceholder(nextCellInfo.Item) &&
                        IsNewItemPlaceholder(selectedCell.DataContext))
                    {
                        var dataGridCellsPanel =
                            DataGridHelper.GetDataGridCellsPanel(
                                DataGridHelper.GetDataGridCellsPresenter(
                                    DataGridHelper.GetDataGridRow(selectedCell)));

                        nextCell = isShiftPressed
                            ? VisualHelperClass.FindChildren<DataGridCell>(dataGridCellsPanel).Last()
                            : VisualHelperClass.FindChild<DataGridCell>(dataGridCellsPanel);
                    }
                    else
                    {
                        nextCell = VisualHelperClass.TryToFindGridCell(this, nextCellInfo);

                        if (nextCell == null)
                        {
                            ScrollIntoView(nextCellInfo.Item);
                            nextCell = VisualHelperClass.TryToFindGridCell(this, nextCellInfo);
                        }
                    }
                }
            }

            // select next cell, skipping read only cells
            if (nextCell != null)
            {
                // Tab skips read-only cells. Starting at the target, the loop steps through
                // visible columns and wraps between rows, including from the last row to the first
                // and back, until a cell with IsCellReadOnly false is found. It runs at most 101
                // times, because tries counts from 0 through maxTries. If every cell tried is
                // read-only, the last cell looked up is selected.
                if (isTabKey)
                {
                    var nextCellInfo = new DataGridCellInfo(nextCell);
                    var canNextCellSelected = true;
                    var maxTries = 100;
                    var tries = 0;

                    do
                    {
                        nextCell = VisualHelperClass.TryToFindGridCell(this, nextCellInfo);

                        if (nextCell == null)
                        {
                            ScrollIntoView(nextCellInfo.Item);
                            nextCell = VisualHelperClass.TryToFindGridCell(this, nextCellInfo);
                        }

                        // The first cell that is not read-only ends the search.
                        if (nextCell != null &&
                            !(bool)nextCell.GetValue(DataGridAttachedProperties.IsCellReadOnlyProperty))
                            canNextCellSelected = false;

                        if (!canNextCellSelected)
                            break;

                        if (isShiftPressed)
                        {
                            if (nextCellInfo.Column.DisplayIndex == GetFirstVisibleColumn().DisplayIndex)
                            {
                                var currentRowIndex = Items.IndexOf(nextCellInfo.Item);

                                if (currentRowIndex > 0)
                                {
                                    var nextRow = Items[currentRowIndex - 1];
                                    nextCellInfo = new DataGridCellInfo(nextRow, GetLastVisibleColumn());
                                }
                                else
                                {
                                    var nextRow = Items[Items.Count - 1];
                                    nextCellInfo = new DataGridCellInfo(nextRow, GetLastVisibleColumn());
                                }
                            }
                            else
                            {
                                nextCellInfo =
                                    new DataGridCellInfo(nextCellInfo.Item,
                                        GetPreviousVisibleColumn(nextCellInfo.Column.DisplayIndex));
                            }
                        }
                        else
                        {
                            if (nextCellInfo.Column.DisplayIndex == GetLastVisibleColumn().DisplayIndex)
                            {
                                var currentRowIndex = Items.IndexOf(nextCellInfo.Item);

                                if (currentRowIndex < (Items.Count - 1))
                                {
                                    var nextRow = Items[currentRowIndex + 1];
                                    nextCellInfo = new DataGridCellInfo(nextRow, GetFirstVisibleColumn());
                                }
                                else
                                {
                                    var nextRow = Items[0];
                                    nextCellInfo = new DataGridCellInfo(nextRow, GetFirstVisibleColumn());
                                }
                            }
                            else
                            {
                                var nextColumn =
                                    GetNextVisibleColumn(nextCellInfo.Column.DisplayIndex);

                                if (nextColumn != null)
                                {
                                    nextCellInfo = new DataGridCellInfo(nextCellInfo.Item, nextColumn);
                                }
                            }
                        }

                        tries++;
                    } while (tries <= maxTries);
                }

                // The selection is cleared while DoIgnoreNextCellSelection is raised, so
                // OnSelectedCellsChanged neither commits nor drops the Tab start for it.
                DoIgnoreNextCellSelection = true;
                SelectedCells.Clear();
                DoIgnoreNextCellSelection = false;
                
                // Overwrite tabbed cell with first selected cell when tab was done without read only cells or error occurred.
                if (!isTabKey && firstTabbedItem != null)
                {
                    // Enter after a Tab run returns to the column where tabbing started, but only
                    // if the new row directly follows the starting row. Example: tabbing began in
                    // row 3, column 1, and Enter lands in row 4, so row 4, column 1 is selected;
                    // landing further away keeps the traversal target. The remembered start is
                    // cleared either way.
                    var firstCellColumn = Columns
                        .FirstOrDefault(col => col.DisplayIndex == firstTabbedDisplayIndex);

                    if (firstCellColumn != null)
                    {
                        var firstTabbedCell = new DataGridCellInfo(nextCell.DataContext, firstCellColumn);

                        // In the placeholder row, the cell is addressed through
                        // CollectionView.NewItemPlaceholder.
                        if (IsNewItemPlaceholder(nextCell.DataContext))
                            firstTabbedCell =
                                new DataGridCellInfo(CollectionView.NewItemPlaceholder, firstCellColumn);
                        
                        var firstTabbedUiCell = VisualHelperClass.TryToFindGridCell(this, firstTabbedCell);
                        
                        if (firstTabbedUiCell == null)
                        {
                            ScrollIntoView(firstTabbedCell.Item);
                            firstTabbedUiCell = VisualHelperClass.TryToFindGridCell(this, firstTabbedCell);
                        }
                        
                        if (firstTabbedUiCell != null)
                        {
                            var firstSelectedCell = new DataGridCellInfo(firstTabbedItem, firstCellColumn);
                            var firstSelectedUiCell = VisualHelperClass.TryToFindGridCell(this, firstSelectedCell);

                            if (firstSelectedUiCell != null)
                            {
                                var firstSelectedRow = DataGridHelper.GetDataGridRow(firstSelectedUiCell);
                                var firstTabbedRow = DataGridHelper.GetDataGridRow(firstTabbedUiCell);

                                if ((firstSelectedRow.GetIndex() + 1) == firstTabbedRow.GetIndex())
                                {
                                    nextCell = firstTabbedUiCell;
                                    nextCell.Focus();
                                }
                            }
                        }
                    }

                    firstTabbedItem = null;
                }

                nextCell.IsSelected = true;
                nextCell.Focus();
            }

            e.Handled = true;
        }

        /// <summary>
        /// Returns the nearest visible column before displayIndex. Max throws when none exists, and
        /// callers only ask when not at the first visible column.
        /// </summary>
        private DataGridColumn GetPreviousVisibleColumn(int displayIndex)
        {
            var sourceCols =
                Columns.Where(itm => itm.Visibility == Visibility.Visible && itm.DisplayIndex < displayIndex);
            var column = sourceCols.Max(itm => itm.DisplayIndex);

            return Columns.First(itm => itm.DisplayIndex == column);
        }

        /// <summary>
        /// Returns the nearest visible column after displayIndex. Min throws when none exists, and
        /// callers only ask when not at the last visible column.
        /// </summary>
        private DataGridColumn GetNextVisibleColumn(int displayIndex)
        {
            var sourceCols =
                Columns.Where(itm => itm.Visibility == Visibility.Visible && itm.DisplayIndex > displayIndex);
            var column = sourceCols.Min(itm => itm.DisplayIndex);
            return Columns.First(itm => itm.DisplayIndex == column);
        }

        /// <summary>
        /// Requires at least one visible column. The column is found again by its display index.
        /// </summary>
        private DataGridColumn GetFirstVisibleColumn()
        {
            var sourceCols = Columns.Where(itm => itm.Visibility == Visibility.Visible);
            var column = sourceCols.Min(itm => itm.DisplayIndex);
            return Columns.First(itm => itm.DisplayIndex == column);
        }

        /// <summary>
        /// Requires at least one visible column. The column is found again by its display index.
        /// </summary>
        private DataGridColumn GetLastVisibleColumn()
        {
            var sourceCols = Columns.Where(itm => itm.Visibility == Visibility.Visible);
            var column = sourceCols.Max(itm => itm.DisplayIndex);
            return Columns.First(itm => itm.DisplayIndex == column);
        }

        /// <summary>
        /// The header shows the zero-based row index plus RowHeaderStartNumber; for example, index
        /// 0 with start number 1 shows 1.
        /// </summary>
        private void SetRowHeaderNumber(DataGridRow row)
        {
            row.Header = row.GetIndex() + RowHeaderStartNumber;
        }

        /// <summary>
        /// Counts down from Items.Count, so with 5 items row 0 shows 5 and row 4 shows 1.
        /// Items.Count includes the new-item placeholder when one is present.
        /// </summary>
        private void SetRowHeaderNumbersDownward(DataGridRow row)
        {
            row.Header = Items.Count - row.GetIndex();
        }

        /// <summary>
        /// Do a BeginEdit on a DefaultCell
        /// </summary>
        /// <param name="cell">DataGridCell</param>
        /// <param name="e">KeyEvent</param>
        /// <returns>A flag, if editing should be forced by releasing the key</returns>
        private bool StartDefaultCellEdit(DataGridCell cell, KeyEventArgs e)
        {
            // F2 on a DefaultCell starts its edit and marks the key handled. The method always
            // returns false, so OnPreviewKeyDown's edit-start logic still runs afterwards.
            var currentCell = cell as DefaultCell;

            if (currentCell != null && e.Key == Key.F2)
            {
                e.Handled = true;
                currentCell.BeginEdit();
            }

            return false;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Selecting all only applies when multiple selection is possible, and the grid is focused
        /// first.
        /// </summary>
        private void OnSelectAllExecute(object sender, ExecutedRoutedEventArgs executedRoutedEventArgs)
        {
            if (CanSelectMultipleItems)
            {
                Focus();
                SelectAll();
            }
        }

        #endregion

        #region Nested Event Args

        /// <summary>
        /// Payload of ColumnWidthChanged: the column whose ActualWidth changed. It is null when the
        /// sender was not a DataGridColumn.
        /// </summary>
        public class DataGridColumnWidthChangedEventArgs : EventArgs
        {
            public DataGridColumn DataGridColumn { get; }

            public DataGridColumnWidthChangedEventArgs(DataGridColumn column)
            {
                DataGridColumn = column;
            }
        }

        #endregion

        #endregion
    }
}
