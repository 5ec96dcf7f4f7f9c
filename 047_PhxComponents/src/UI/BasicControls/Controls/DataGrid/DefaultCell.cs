/*
 * Keeps a static registry of every loaded cell of this type and uses it to drive selection and
 * edit mode across cells, apart from the DataGrid's own cell selection. Setting Column stores the
 * DataGridColumnBase, applies its CellStyle and asks it for display content; BeginEdit and EndEdit
 * ask the same column to regenerate the content in edit or display form. Keyboard and mouse
 * overrides turn typing, clicks, Tab and arrow keys into calls to BeginEdit, EndEdit and the
 * static Select helpers, which end edits and clear other selections through SetSelected before
 * focusing the new cell. Cells join the registry on Loaded and leave it on Unloaded, so only cells
 * currently loaded can be selected this way.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Columns;
using Phx.Components.UI.BasicControls.Converter;
using Phx.Components.UI.BasicControls.Helpers;
using Key = System.Windows.Input.Key;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid
{
    /// <summary>
    /// A custom DataGridCell which is used to generate the correct content.
    /// The referenced DataGridColumn has to be from DataGridColumnBase because of get the necessary controls.
    /// Bindings can also be used.
    /// </summary>
    public class DefaultCell : DataGridCell 
    {

        #region Private Fields

        /// <summary>
        /// Registry shared by all instances and all grids: a cell is added in OnLoaded and removed
        /// in OnUnloaded, and every static selection helper searches this list, filtering by
        /// DataGridOwner where needed.
        /// </summary>
        private static readonly List<DefaultCell> AllCells = new List<DefaultCell>();

        /// <summary>
        /// Typed copy of Column, set only when the assigned column derives from DataGridColumnBase;
        /// BeginEdit and EndEdit call GenerateItem on it, so a Column of that type must have been
        /// assigned first.
        /// </summary>
        private DataGridColumnBase column;

        #endregion

        #region Constructor

        static DefaultCell()
        {
            // Makes the theme style keyed by DefaultCell apply instead of the base DataGridCell
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DefaultCell), new FrameworkPropertyMetadata(typeof(DefaultCell)));
        }

        public DefaultCell()
        {
            // Marks the cell itself with the attached flag, whose default is false, so
            // GetIsDefaultCellChild returns true for every DefaultCell.
            SetValue(IsDefaultCellChildProperty, true);
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Defines the DataGridColumn as source for getting the correct content.
        /// </summary>
        public DataGridColumn Column
        {
            get => (DataGridColumn)GetValue(ColumnProperty);
            set => SetValue(ColumnProperty, value);
        }

        public DataGridBase DataGridOwner
        {
            get => (DataGridBase)GetValue(DataGridOwnerProperty);
            set => SetValue(DataGridOwnerProperty, value);
        }

        #endregion

        #region Public Methods

        public void BeginEdit()
        {
            // Clears the edit flag on every registered cell that is editing, so at most one
            // registered cell holds it once this cell sets its own; EndEdit is not called for
            // them, so their content is left as it is.
            foreach (var cell in AllCells.Where(cell => cell.IsEditing))
            {
                cell.IsEditing = false;
            }

            IsEditing = true;

            //regenerate the content
            Content = column.GenerateItem(this, IsEditing);

            // A combo box opens its drop-down at once, and closing it ends the edit through
            // OnComboBoxDropDownClosed.
            if (Column is Columns.DataGridComboBoxColumn)
            {
                var cmb = Content as ComboBox;
                if (cmb != null)
                {
                    cmb.IsDropDownOpen = true;
                    cmb.DropDownClosed += OnComboBoxDropDownClosed;
                }
            }
            else if (Column is DataGridNumberControlColumn)
            {
                var numberControl = Content as NumberControl;
                var bindingExpression = numberControl?.GetBindingExpression(NumberControl.ValueProperty);
                if (bindingExpression != null)
                {
                    var oldBinding = bindingExpression.ParentBinding;

                    // Replaces the generated binding with one on the same path that pushes each
                    // value change to the source immediately and converts through
                    // NumberControlConverter; only the path is taken from the old binding.
                    var binding = new Binding
                    {
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                        Path = new PropertyPath(oldBinding.Path.Path),
                        Converter = new NumberControlConverter()
                    };

                    numberControl.SetBinding(NumberControl.ValueProperty, binding);
                }
            }
        }

        public void EndEdit()
        {
            IsEditing = false;

            if (Column is DataGridNumberControlColumn)
            {
                var numberControl = Content as NumberControl;

                // When the control reports an invalid value, its binding is asked to push the
                // current value to the source before the control is replaced below.
                if (numberControl?.ErrorState == Phx.Components.UI.BasicControls.Validation.ErrorState.ValueInvalid)
                {
                    var bindingExpression = numberControl.GetBindingExpression(NumberControl.ValueProperty);
                    bindingExpression?.UpdateSource();
                }
            }

            // Regenerates the content in display form, which drops the edit control, so any source
            // update has to happen before this line.
            Content = column.GenerateItem(this, IsEditing);
        }

        public static bool GetIsDefaultCellChild(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDefaultCellChildProperty);
        }

        public static void SelectColumnCell(DataGridBase dataGridOwner, DataGridColumn dataGridColumn)
        {
            // Among visible cells of the given grid that have a column, selects the first bound to
            // dataGridColumn; First throws InvalidOperationException when no such cell is
            // registered.
            AllCells.Where(itm => itm.DataGridOwner.Equals(dataGridOwner) && itm.Column != null && itm.Visibility == Visibility.Visible).ToList().First(itm => Equals(itm.Column, dataGridColumn)).SetSelected();
        }

        public static void SelectFirstCell(DataGridBase dataGridOwner)
        {
            var defaultCells = AllCells.Where(itm => itm.DataGridOwner.Equals(dataGridOwner) && itm.Column != null && itm.Visibility == Visibility.Visible).ToList();
            // Min throws InvalidOperationException on an empty list, so the grid needs at least
            // one loaded, visible cell with a column. Example: display indices 2, 0, 1 give
            // minimum 0, and the cell in column 0 is selected.
            var minDisplayIndex = defaultCells.Min(itm => itm.column.DisplayIndex);
            defaultCells.First(itm => itm.column.DisplayIndex == minDisplayIndex).SetSelected();
        }

        public static void SelectLastCell(DataGridBase dataGridOwner)
        {
            var defaultCells = AllCells.Where(itm => itm.DataGridOwner.Equals(dataGridOwner) && itm.Column != null && itm.Visibility == Visibility.Visible).ToList();
            // Same as SelectFirstCell but with the highest DisplayIndex; indices 2, 0, 1 select
            // the cell in column 2, and an empty list throws from Max.
            var maxDisplayIndex = defaultCells.Max(itm => itm.column.DisplayIndex);
            defaultCells.First(itm => itm.column.DisplayIndex == maxDisplayIndex).SetSelected();
        }

        public static void SelectNextCell(bool previous = false)
        {
            // Starts from the selected cell, or the editing cell when none is selected; nothing
            // happens when neither exists.
            var currentCell = GetSelectedCell();
            if (currentCell != null)
            {
                // Either Shift key or the previous argument moves backwards.
                if (Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftShift) || previous)
                {
                    // Considers every registered cell with a column and a style, across all rows
                    // and grids, ordered by DisplayIndex; cells whose column had no CellStyle have
                    // no Style and are skipped. Example: current index 1 with cells at 0, 1, 2
                    // picks 0 backwards and 2 forwards; from the lowest or highest index nothing
                    // is selected.
                    var previousDefaultCell = AllCells.Where(cell => cell.Column != null && cell.Column.DisplayIndex < currentCell.Column.DisplayIndex && cell.Style != null).OrderBy(cell => cell.Column.DisplayIndex).LastOrDefault();
                    previousDefaultCell?.SetSelected();
                }
                else
                {
                    var nextDefaultCell = AllCells.Where(cell => cell.Column != null && cell.Column.DisplayIndex > currentCell.Column.DisplayIndex && cell.Style != null).OrderBy(cell => cell.Column.DisplayIndex).FirstOrDefault();
                    nextDefaultCell?.SetSelected();
                }
            }
        }

        public static void SetIsDefaultCellChild(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDefaultCellChildProperty, value);
        }

        public static void UnSelectAllCells()
        {
            // Clears selection on every registered cell and ends any edit, which regenerates the
            // display content of that cell.
            foreach (var defaultCell in AllCells)
            {
                defaultCell.IsSelected = false;
                if (defaultCell.IsEditing)
                {
                    defaultCell.EndEdit();
                }
            }
        }

        #endregion

        #region Overrides
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            // A disabled cell can receive focus without becoming selected.
            if (IsEnabled)
            {
                SetSelected();
            }
          
            base.OnGotFocus(e);
        }
         

        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Typing any non-control key other than F2 on a selected cell that is not editing
            // starts editing.
            if (!DataGridBase.IsControlKey(e.Key) && e.Key != Key.F2 && IsSelected && !IsEditing)
            {
                BeginEdit();

                if (Column is DataGridNumberControlColumn)
                {
                    var numberControl = Content as NumberControl;
                    numberControl?.ApplyTemplate();
                    // FocusTextBlock is queued at ApplicationIdle priority, so Invoke returns only
                    // after higher-priority queued work, such as layout of the new content, has
                    // run.
                    numberControl?.Dispatcher.Invoke((System.Action)(() =>
                                                                     {
                                                                         numberControl?.FocusTextBlock();
                                                                     }),
                                                     System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                }
            }

            // The switch runs after the edit check, so a key that just started editing is handled
            // here too; the base handler runs afterwards even for handled keys.
            switch (e.Key)
            {
                case Key.Tab:
                    //content loose focus when a combobox is set, therefore we end edit manually
                    EndEdit();
                    // Moves to the same column in the first row, or the last row when Shift is
                    // held.
                    SelectNextDataGridCell(e);
                    e.Handled = true;
                    break;
                case Key.Right:
                    //content loose focus when a combobox is set, therefore we end edit manually
                    EndEdit();
                    // Right ends editing first, so it moves to the next cell even while editing.
                    SelectNextCell();
                    e.Handled = true;
                    break;
                case Key.Escape:
                     //content loose focus when a combobox is set, therefore we end edit manually
                    EndEdit();
                    e.Handled = true;
                    break;
                case Key.Left:
                    {
                        // Left moves to the previous cell by DisplayIndex only when not editing,
                        // leaving the key to the edit control otherwise.
                        if (!IsEditing)
                        {
                            SelectNextCell(true);
                            e.Handled = true;
                        }
                        break;
                    }
                case Key.Up:
                    {
                        // Same as Left: Up moves to the previous column, not to another row.
                        if (!IsEditing)
                        {
                            SelectNextCell(true);
                            e.Handled = true;
                        }
                        break;
                    } 
                case Key.Delete:
                    {
                        DeleteContent();
                        e.Handled = true;
                        break;
                    } 
                case Key.Down:
                {
                    // Down jumps to the first row of the same column, or the last row with Shift,
                    // and only when not editing.
                    if (!IsEditing)
                    {
                        EndEdit();
                        SelectNextDataGridCell(e);
                        e.Handled = true;
                    }
                    break;
                }
                    

            }


            base.OnPreviewKeyDown(e);

        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The first click only selects the cell; a click on an already selected cell starts
            // editing.
            if (!IsSelected)
            {
                SetSelected();
            }
            else
            {
                var isEditable = IsEnabled;
                var combobox = Content as ComboBox;

                // With combo box content, the combo box's enabled state decides instead of the
                // cell's.
                if (combobox != null)
                {
                    isEditable = combobox.IsEnabled;
                }

                //if the cell is selected but not Editing we can start editing it
                if (!IsEditing && isEditable )
                {
                    BeginEdit();
                    e.Handled = true;
                }
            }

            base.OnPreviewMouseLeftButtonDown(e);
        }

        #endregion

        #region Private Methods
        private void DeleteContent()
        {  
        }

        private static DefaultCell GetSelectedCell()
        {
            // Prefers a selected cell and falls back to an editing one; returns null when neither
            // exists.
            var cell = AllCells.FirstOrDefault(cell => cell.IsSelected);
            if (cell == null)
            {
                cell = AllCells.FirstOrDefault(itm => itm.IsEditing);
            }
            return cell;
        }

        #endregion

        #region Event handling

        private static void OnColumnPropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DefaultCell defaultCell)
            {
                // Only DataGridColumnBase values update the cell; any other value leaves the typed
                // field, style and content as they were.
                if (e.NewValue is DataGridColumnBase column)
                {
                    defaultCell.column = column;
                    defaultCell.Style = column.CellStyle;

                    // Builds the display form at once, so the cell shows data before any edit.
                    defaultCell.Content = column.GenerateItem(defaultCell, false);
                }
            }
        }

        private void OnComboBoxDropDownClosed(object sender, System.EventArgs eventArgs)
        {
            // Subscribed in BeginEdit for combo box content; closing the drop-down leaves edit
            // mode and restores display content.
            EndEdit();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            AllCells.Add(this);

            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            AllCells.Remove(this);

            Unloaded -= OnUnloaded;
        }

        private void SelectNextDataGridCell(System.Windows.Input.KeyEventArgs e)
        {
            // Shift in the event's modifiers chooses the last row instead of the first.
            var isSkipRequested = (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;

            var dataGridRow = DataGridOwner.GetRowByIndex(0);
            if (isSkipRequested)
            {
                dataGridRow = DataGridOwner.GetRowByIndex(DataGridOwner.Items.Count - 1);
            }

            if (dataGridRow != null)
            {
                // Locates the DataGrid cell for that row's item in this cell's column.
                var info = new DataGridCellInfo(dataGridRow.Item, Column);
                var cell = VisualHelperClass.TryToFindGridCell(DataGridOwner, info);
                if (cell != null)
                {
                    // Both flags are set only around selecting and focusing the grid cell and
                    // reset right after, so DataGridOwner sees them set only during that change.
                    DataGridOwner.DoIgnoreNextKeyDownEvent = true;
                    DataGridOwner.DoIgnoreNextCellSelection = true;
                  
                    cell.IsSelected = true;
                    cell.Focus();

                    DataGridOwner.DoIgnoreNextCellSelection = false;
                    DataGridOwner.DoIgnoreNextKeyDownEvent = false;
                    // Afterwards no registered cell stays selected or editing, leaving the grid's
                    // own cell selection in place.
                    UnSelectAllCells();
                }
            }
        }

        private void SetSelected()
        {
            // Ends every edit and clears every selection in the registry, so this is the only
            // selected registered cell afterwards.
            foreach (var defaultCell in AllCells)
            {
                if (defaultCell.IsEditing)
                {
                    defaultCell.EndEdit();
                }

                defaultCell.IsSelected = false;
            }
            
            // Also clears the grid's own cell selection so it does not show alongside this one.
            DataGridOwner.UnselectAllCells();
            DataGridOwner.SelectedCells.Clear();

            IsSelected = true;
            Focus();
        }

        #endregion

        #region DependencyProperties

        /// <summary>
        /// Changing Column runs OnColumnPropertyChange, which fills the typed field, style and
        /// content.
        /// </summary>
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.Register(nameof(Column), typeof(DataGridColumn), typeof(DefaultCell), new PropertyMetadata(null, OnColumnPropertyChange));

        public static readonly DependencyProperty DataGridOwnerProperty = DependencyProperty.Register(nameof(DataGridOwner), typeof(DataGridBase), typeof(DefaultCell));

        /// <summary>
        /// Attached bool, false by default, read and written through GetIsDefaultCellChild and
        /// SetIsDefaultCellChild.
        /// </summary>
        public static readonly DependencyProperty IsDefaultCellChildProperty = DependencyProperty.RegisterAttached("IsDefaultCellChild", typeof(bool), typeof(DefaultCell), new PropertyMetadata(false));

        #endregion
    }
}
