/*
 * Turns a collection of column descriptions into the grid's columns, and implements cell copy,
 * cut, paste, delete and reset through reflection on the row items. Setting ColumnsSource clears
 * the grid, sorts the wrappers by Index and hands each to AddColumn. AddColumn builds the typed
 * column, applies header and cell styles, records the pair in columnHash and hooks width,
 * visibility and property-change handlers, which ClearColumns and RemoveColumn must undo.
 * columnHash is the shared lookup every command and handler uses to get from a column back to its
 * wrapper. Paste tiles a JSON clipboard block over the visible selection, converting and
 * validating each value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.Behavior;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Columns;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Converter;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Translation;
using BooleanInvertConverter = Phx.Components.UI.UserControls.HueSlider.Converters.BoolToInvertedBoolConverter;
using DataGridCheckBoxColumn = Phx.Components.UI.BasicControls.Controls.DataGrid.Columns.DataGridCheckBoxColumn;
using DataGridComboBoxColumn = Phx.Components.UI.BasicControls.Controls.DataGrid.Columns.DataGridComboBoxColumn;
using DataGridTemplateColumn = Phx.Components.UI.BasicControls.Controls.DataGrid.Columns.DataGridTemplateColumn;
using DataGridTextColumn = Phx.Components.UI.BasicControls.Controls.DataGrid.Columns.DataGridTextColumn;


namespace Phx.Components.UI.BasicControls.Controls.DataGrid
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "PossiblyImpureMethodCallOnReadonlyVariable")]
    [DebuggerDisplay("{DebuggerDisplay}")]
    public partial class DataGridBase : System.Windows.Controls.DataGrid
    {
        #region Private fields

        /// <summary>
        /// Resource keys resolved by GetResource against the application resources. A key that is
        /// not found gives a null style, which is assigned as it is.
        /// </summary>
        private const string DataGridRowBaseStyle = "DataGridRowBaseStyle";
        private const string DataGridRowHeaderBaseStyle = "DataGridRowHeaderBaseStyle";
        private const string DefaultTextBoxDataGridStyle = "DefaultTextBoxDataGridStyle";
        private const string DataGridTextBlockStyle = "DataGridTextBlockStyle";
        private const string DataGridDefaultTextBlockStyle = "DataGridDefaultTextBlockStyle";
        private const string DataGridNumberControlStyle = "DataGridNumberControlStyle";
        private const string DataGridTextBlockComboBoxStyle = "DataGridTextBlockComboBoxStyle";
        private const string DataGridComboBoxWithVirtualizationStyle = "DataGridComboBoxWithVirtualizationStyle";
        private const string DataGridComboBoxBaseStyle = "DataGridComboBoxBaseStyle";
        private const string HeadLineDataGridComboBoxBaseStyle = "HeadLineDataGridComboBoxBaseStyle";
        private const string DataGridButtonStyle = "DataGridButtonStyle";
        private const string DataGridPopupButtonStyle = "DataGridPopupButtonStyle";
        private const string DataGridRatingControlStyle = "DataGridRatingControlStyle";
        private const string DataGridDefaultColumnTemplate = "DataGridDefaultColumnTemplate";
        /// <summary>
        /// Name of the custom clipboard format. TryGetClipboardContent expects the data stored
        /// under it to be a JSON string of DataGridClipboardInfo entries, each carrying a column
        /// name, an X/Y position and a value.
        /// </summary>
        private const string ClipboardFormat = "DataGridClipboardInfoCollection";

        #endregion

        #region Id order

        #region DependencyProperties

        /// <summary>
        /// PrepareContextMenu opens this menu for a right-clicked cell in cell selection when the
        /// cell's column has no ContextMenu of its own. When SelectionContextMenuDataContext is
        /// null, the menu's DataContext becomes SelectedCells.
        /// </summary>
        public static readonly DependencyProperty CellSelectionContextMenuProperty =
            DependencyProperty.Register("CellSelectionContextMenu", typeof(ContextMenu), typeof(DataGridBase),
                new PropertyMetadata(null));

        /// <summary>
        /// Threshold for the column header menu: it opens only for headers whose DisplayIndex is
        /// greater than this value. The default -1 allows every header. A value of 1 suppresses the
        /// menu on display indexes 0 and 1, and the grid's ContextMenu is set to null there
        /// instead.
        /// </summary>
        public static readonly DependencyProperty ColumnIndexSelectionContextMenuOpenProperty =
            DependencyProperty.Register("ColumnIndexSelectionContextMenuOpen", typeof(int), typeof(DataGridBase),
                new PropertyMetadata(-1));

        /// <summary>
        /// Menu opened for a right-clicked column header. Its DataContext defaults to the header's
        /// column when SelectionContextMenuDataContext is null.
        /// </summary>
        public static readonly DependencyProperty ColumnSelectionContextMenuProperty =
            DependencyProperty.Register("ColumnSelectionContextMenu", typeof(ContextMenu), typeof(DataGridBase),
                new PropertyMetadata(null));

        /// <summary>
        /// Source of all column descriptions. OnColumnsSourceChanged rebuilds the columns on every
        /// assignment. The grid keeps listening to the collection, so Add, Remove and Reset
        /// notifications are mirrored into Columns.
        /// </summary>
        public static readonly DependencyProperty ColumnsSourceProperty = DependencyProperty.Register("ColumnsSource",
            typeof(ObservableCollection<ColumnPropertyWrapper>), typeof(DataGridBase),
            new UIPropertyMetadata(null, OnColumnsSourceChanged));

        /// <summary>
        /// Item handed to a column's HandlePickAction when a pick lands on a DefaultCell, which has
        /// no row item of its own (see HandlePick).
        /// </summary>
        public static readonly DependencyProperty DefaultItemProperty = DependencyProperty.Register("DefaultItem",
            typeof(object), typeof(DataGridBase), new PropertyMetadata(null));

        /// <summary>
        /// Path on each row item that is bound to the row's IsHighlightRow attached property. Any
        /// change rebuilds the whole RowStyle through OnRowStyleDependencyPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty HighlightMouseOverBindingPathProperty =
            DependencyProperty.Register("HighlightMouseOverBindingPath", typeof(string), typeof(DataGridBase),
                new PropertyMetadata(null, OnRowStyleDependencyPropertyChanged));

        #endregion

        #region Properties

        public ContextMenu CellSelectionContextMenu
        {
            get => (ContextMenu)GetValue(CellSelectionContextMenuProperty);
            set => SetValue(CellSelectionContextMenuProperty, value);
        }

        public int ColumnIndexSelectionContextMenuOpen
        {
            get => (int)GetValue(ColumnIndexSelectionContextMenuOpenProperty);
            set => SetValue(ColumnIndexSelectionContextMenuOpenProperty, value);
        }

        public ContextMenu ColumnSelectionContextMenu
        {
            get => (ContextMenu)GetValue(ColumnSelectionContextMenuProperty);
            set => SetValue(ColumnSelectionContextMenuProperty, value);
        }

        public ObservableCollection<ColumnPropertyWrapper> ColumnsSource
        {
            get => (ObservableCollection<ColumnPropertyWrapper>)GetValue(ColumnsSourceProperty);
            set => SetValue(ColumnsSourceProperty, value);
        }

        public object DefaultItem
        {
            get => GetValue(DefaultItemProperty);
            set => SetValue(DefaultItemProperty, value);
        }

        /// <summary>
        /// Its value is copied into each header style when the column is created, so a later change
        /// only reaches headers built afterwards.
        /// </summary>
        public bool ShowOnlyColumns
        {
            get => (bool)GetValue(ShowOnlyColumnsProperty);
            set => SetValue(ShowOnlyColumnsProperty, value);
        }

        public string HighlightMouseOverBindingPath
        {
            get => (string)GetValue(HighlightMouseOverBindingPathProperty);
            set => SetValue(HighlightMouseOverBindingPathProperty, value);
        }

        #endregion

        /// <summary>
        /// Copy is allowed for a cell unless its item is the new-item placeholder row or the
        /// column's CanCopyContent is off. The column must be one created by this grid, so that
        /// GetColumnWrapper finds its wrapper.
        /// </summary>
        private bool CanExecuteCopyCommand(DataGridColumn column, object item)
        {
            var columnWrapper = GetColumnWrapper(column);

            var canExecuteCommand = item != CollectionView.NewItemPlaceholder;

            if (!columnWrapper.ColumnProperties.CanCopyContent)
                canExecuteCommand = false;

            return canExecuteCommand;
        }

        /// <summary>
        /// A paste into one cell requires a real row item, CanPasteContent on the column and
        /// CanUserEdit on its cells. If the column has an IsEnabledBindingPath, the property at
        /// that path is read from the item by reflection, and a bool result becomes the answer. Any
        /// other result leaves the answer true: a property returning false blocks the paste, while
        /// one returning null allows it.
        /// </summary>
        private bool CanExecutePasteCommand(DataGridColumn column, object item)
        {
            var columnWrapper = GetColumnWrapper(column);

            var canExecuteCommand = item != CollectionView.NewItemPlaceholder;

            if (!columnWrapper.ColumnProperties.CanPasteContent)
                canExecuteCommand = false;

            if (!columnWrapper.CellProperties.CanUserEdit)
                canExecuteCommand = false;

            if (!canExecuteCommand)
                return false;

            var propertyPath = columnWrapper.CellProperties.IsEnabledBindingPath;

            if (string.IsNullOrEmpty(propertyPath))
                return true;

            var isAllowed = ReflectionHelper.GetProperty(item, propertyPath);

            if (isAllowed is bool value)
                canExecuteCommand = value;

            return canExecuteCommand;
        }

        /// <summary>
        /// True as soon as one selected cell accepts paste; cells that refuse are skipped one by
        /// one later in PasteContent. Copy, by contrast, requires every selected cell to allow it.
        /// </summary>
        private bool CanPasteContent() =>
            SelectedCells.Select(
                    cellInfo => CanExecutePasteCommand(cellInfo.Column, cellInfo.Item))
                .Any(valid => valid);

        #region Copy and paste

        /// <summary>
        /// With a row selected (SelectedItem set), only the grid-wide CanExecuteRowCopyPaste flag
        /// decides. In cell selection, every selected cell must pass CanExecuteCopyCommand. An
        /// empty selection disables copy.
        /// </summary>
        private bool OnCopyCommandCanExecute(object obj)
        {
            if (SelectedItem != null)
                return CanExecuteRowCopyPaste;

            if (SelectedCells.Any())
                return SelectedCells.Select(cellInfo => CanExecuteCopyCommand(cellInfo.Column, cellInfo.Item))
                    .All(valid => valid);

            return false;
        }

        private void OnCopyCommandExecute()
        {
            CopySelectedCellsToClipboardIfPossible();
        }

        /// <summary>
        /// Cut availability depends only on the CanExecuteCellCopyPaste flag, not on the selected
        /// cells. The per-cell checks happen later, when the content is cleared.
        /// </summary>
        private bool OnCutCommandCanExecute(object obj)
        {
            return CanExecuteCellCopyPaste;
        }

        /// <summary>
        /// Cells are cleared only after the copy reports success, so a failed clipboard write
        /// leaves the data untouched.
        /// </summary>
        private void OnCutCommandExecute()
        {
            if (CopySelectedCellsToClipboardIfPossible())
                DeleteContentOfSelectedCells();
        }

        private void OnDeleteCellCommandExecute()
        {
            DeleteContentOfSelectedCells();
        }

        /// <summary>
        /// Enabled when at least one selected cell is editable and may become empty.
        /// DeleteContentOfSelectedCells checks every cell again and skips the others.
        /// </summary>
        private bool OnDeleteCommandCanExecute(object obj)
        {
            return SelectedCells.Any(cell => DataGridHelper.CanEdit(cell) && DataGridHelper.CanBeNull(cell));
        }

        /// <summary>
        /// True when DataGridHelper reports for any selected cell that it can be reset.
        /// </summary>
        private bool ResetCellIfPossibleCommandCanExecute(object obj)
        {
            return SelectedCells.Any(cell => DataGridHelper.CanReset(cell));
        }

        /// <summary>
        /// Reads and deserializes the clipboard on every query. An empty or foreign clipboard
        /// disables paste, and so does a selection without any cell that accepts pasting.
        /// </summary>
        private bool OnPasteCommandCanExecute(object obj)
        {
            return TryGetClipboardContent().Count > 0 && CanPasteContent();
        }

        /// <summary>
        /// Tiles the clipboard block over the selection. Selected visible cells are grouped per
        /// column. Each group takes the clipboard entries whose PosX equals a running column index,
        /// and within a group each cell takes the entry whose PosY equals a running row index. Both
        /// indexes wrap to 0 when they run past the clipboard's extent. Example: a 2-column by
        /// 1-row clipboard pasted onto 3 columns by 2 rows gives the column groups PosX 0, 1, 0,
        /// and in each group both cells take PosY 0.
        /// </summary>
        private void OnPasteCommandExecute()
        {
            var clipboardContent = TryGetClipboardContent();
            // Hidden columns receive nothing, even when their cells are part of the selection.
            var visibleCells = SelectedCells.Where(itm => itm.Column.Visibility == Visibility.Visible).ToList();
            // GroupBy keeps the order in which columns first occur in SelectedCells. Clipboard
            // columns are therefore matched in selection order, not by DisplayIndex.
            var cellsByColumn = visibleCells.GroupBy(info => info.Column).ToList();

            // All property writes of this paste happen inside one transaction unit, which ends
            // when the using block is left.
            using (new WeakTransactionUnit(TransactionId.Table_Paste, default(Guid)))
            {
                var columnIndex = 0;

                foreach (var columnCells in cellsByColumn)
                {
                    var index = columnIndex;
                    var columnContent = clipboardContent.Where(info => info.PosX == index).ToList();
                    var rowIndex = 0;

                    foreach (var cellInfo in columnCells)
                    {
                        // FirstOrDefault yields null when no entry has this PosY, and PasteContent
                        // then returns without writing.
                        PasteContent(columnContent.FirstOrDefault(info => info.PosY == rowIndex), cellInfo);

                        rowIndex++;

                        // repeat the clipboard rows when more cells are selected
                        if (rowIndex >= columnContent.Count)
                            rowIndex = 0;
                    }

                    columnIndex++;

                    // repeat the clipboard columns when more columns are selected
                    if (clipboardContent.All(info => info.PosX != columnIndex))
                        columnIndex = 0;
                }
            }

            // The pasted visible cells are selected again while DoIgnoreNextCellSelection is
            // raised. OnSelectedCellsChanged therefore neither commits nor resets tab tracking for
            // these programmatic changes. Cells without a realized container are skipped.
            DoIgnoreNextCellSelection = true;

            foreach (var gridCell in visibleCells.Select(cellInfo => VisualHelperClass.TryToFindGridCell(this, cellInfo))
                         .Where(foundCell => foundCell != null))
            {
                gridCell.IsSelected = true;
            }

            DoIgnoreNextCellSelection = false;
        }

        /// <summary>
        /// Writes one clipboard value into one cell after a chain of guards; any guard that fails
        /// silently skips the cell. The value goes through the column's copy/paste binding path, is
        /// converted to the property's type by PasteConverter, and is validated. It is written only
        /// when the conversion succeeded and validation passed.
        /// </summary>
        private void PasteContent(DataGridClipboardInfo possibleValue, DataGridCellInfo cellInfo)
        {
            if (possibleValue == null)
                return;

            if (!DataGridHelper.CanEdit(cellInfo))
                return;

            var columnWrapper = GetColumnWrapper(cellInfo.Column);
            var bindingPath = GetBindingPropertyNameFromColumn(columnWrapper);

            if (string.IsNullOrEmpty(bindingPath))
                return;

            // By default a value only lands in the column it was copied from. The entry's
            // ColumnName must match this column's ColumnIdentification text, unless the column
            // allows pasting from any column.
            if (possibleValue.ColumnName != columnWrapper.ColumnIdentification.ToString() &&
                !columnWrapper.ColumnProperties.CanUserPasteContentOnAllColumns)
                return;

            if (PasteConverter == null)
                return;

            // Resolves the property at the end of the binding path on the row item. A path that
            // does not resolve ends the paste for this cell.
            var propertyInfo = ReflectionHelper.GetPropertyInfo(cellInfo.Item, bindingPath, out _);

            if (propertyInfo == null)
                return;

            // isConverted has three states. Null returns without writing, false skips the write,
            // and true writes when validation passes.
            var value = PasteConverter.Convert(possibleValue.Value, propertyInfo.PropertyType, null,
                CultureInfo.CurrentCulture, out var isConverted);
            // A validator defined on the column for this item takes precedence. The number-column
            // fallback below is only built when no such validator exists.
            var validator = DataGridHelper.GetValidation(columnWrapper, cellInfo.Item);

            // number columns without own validation are checked with the limits of the column
            if (validator == null && columnWrapper.DataGridCellTemplate == DataGridCellTemplate.NumberCellTemplate)
            {
                // The cast holds because AddColumn builds number-cell columns only from
                // NumberColumnPropertyWrapper. A throwaway TextBox carries the column's limits as
                // TextBoxBehavior attached properties, so that TextBoxBehavior.Validation can
                // produce a validator from the same limits an editing number cell uses.
                var numberWrapper = (NumberColumnPropertyWrapper)columnWrapper;
                var textBox = new TextBox();

                // Precedence differs between limits. For maximum and minimum, the bound path is
                // applied after the fixed value and wins. For step size and decimal places, the
                // fixed value is applied last and wins. Example: MaxValue 10 with a
                // MaxValueBindingPath yielding 20 gives a maximum of 20, while StepSize 0.5 with a
                // StepSizeBindingPath yielding 1 gives a step of 0.5.
                if (numberWrapper.MaxValue.HasValue)
                    textBox.SetValue(TextBoxBehavior.MaximumProperty, numberWrapper.MaxValue);

                if (numberWrapper.MinValue.HasValue)
                    textBox.SetValue(TextBoxBehavior.MinimumProperty, numberWrapper.MinValue);

                if (!string.IsNullOrEmpty(numberWrapper.MaxValueBindingPath))
                    textBox.SetValue(TextBoxBehavior.MaximumProperty,
                        ReflectionHelper.GetProperty(cellInfo.Item, numberWrapper.MaxValueBindingPath));

                if (!string.IsNullOrEmpty(numberWrapper.MinValueBindingPath))
                    textBox.SetValue(TextBoxBehavior.MinimumProperty,
                        ReflectionHelper.GetProperty(cellInfo.Item, numberWrapper.MinValueBindingPath));

                if (!string.IsNullOrEmpty(numberWrapper.StepSizeBindingPath))
                    textBox.SetValue(TextBoxBehavior.StepSizeProperty,
                        ReflectionHelper.GetProperty(cellInfo.Item, numberWrapper.StepSizeBindingPath));

                if (numberWrapper.StepSize.HasValue)
                    textBox.SetValue(TextBoxBehavior.StepSizeProperty, numberWrapper.StepSize);

                if (!string.IsNullOrEmpty(numberWrapper.DecimalPlacesBindingPath))
                    textBox.SetValue(TextBoxBehavior.DecimalPlacesProperty,
                        ReflectionHelper.GetProperty(cellInfo.Item, numberWrapper.DecimalPlacesBindingPath));

                if (numberWrapper.DecimalPlaces.HasValue)
                    textBox.SetValue(TextBoxBehavior.DecimalPlacesProperty, numberWrapper.DecimalPlaces);

                // Builds the validator from the limits collected on the TextBox.
                validator = TextBoxBehavior.Validation(textBox);
            }

            // A null result is validated as an empty string but is still written as null.
            var validationText = value == null ? string.Empty : value.ToString();

            // The converted value is validated through its text, just as if it had been typed into
            // the cell.
            var hasError = false;

            if (validator != null)
                hasError = !TextBoxBehavior.IsInputValid(validator, validationText);

            // When the converter gives no verdict, nothing is written, even if validation passed.
            if (!isConverted.HasValue)
                return;

            if (!hasError && isConverted.Value)
                ReflectionHelper.SetValueOnProperty(cellInfo.Item, bindingPath, value);
        }

        /// <summary>
        /// Returns an empty collection when the custom format is absent, when its data is empty, or
        /// when reading or deserializing throws. The exception is swallowed, and the empty
        /// collection created up front is returned.
        /// </summary>
        private Collection<DataGridClipboardInfo> TryGetClipboardContent()
        {
            var content = new Collection<DataGridClipboardInfo>();

            if (Clipboard.ContainsData(ClipboardFormat))
            {
                try
                {
                    var json = Clipboard.GetData(ClipboardFormat).ToString();

                    if (!string.IsNullOrEmpty(json))
                        content = JsonConvert.DeserializeObject<Collection<DataGridClipboardInfo>>(json);
                }
                catch
                {
                    // the clipboard content is not usable for pasting
                }
            }

            return content;
        }

        #endregion

        #region Helper methods for column handling

        /// <summary>
        /// Collects the wrappers of the given columns by scanning every columnHash entry and
        /// testing whether its column is in the given set. The result is lazy and follows the
        /// dictionary's enumeration order.
        /// </summary>
        private IEnumerable<ColumnPropertyWrapper> GetColumnWrapper(IEnumerable<DataGridColumn> columns)
        {
            return columnHash.Where(pair => columns.Contains(pair.Key)).Select(wrapper => wrapper.Value);
        }

        private string GetBindingPropertyNameFromColumn(DataGridColumn column)
        {
            return GetBindingPropertyNameFromColumn(GetColumnWrapper(column));
        }

        /// <summary>
        /// CopyPasteBindingPath, when set, redirects copy and paste to another property of the
        /// item; otherwise the column's display binding path is used. Example: Binding "Name" with
        /// CopyPasteBindingPath "Code" makes paste write to Code.
        /// </summary>
        private string GetBindingPropertyNameFromColumn(ColumnPropertyWrapper columnPropertyWrapper)
        {
            if (string.IsNullOrEmpty(columnPropertyWrapper.ColumnProperties.CopyPasteBindingPath))
                return columnPropertyWrapper.Binding;

            return columnPropertyWrapper.ColumnProperties.CopyPasteBindingPath;
        }

        /// <summary>
        /// Searches columnHash linearly using Equals rather than a keyed lookup. When the column is
        /// not registered, the default pair is returned, whose Value is null.
        /// </summary>
        public ColumnPropertyWrapper GetColumnWrapper(DataGridColumn column)
        {
            return columnHash.FirstOrDefault(pair => pair.Key.Equals(column)).Value;
        }

        #endregion

        #region Column creation

        /// <summary>
        /// After the platform updates DisplayIndex, for example when the user drags a header, the
        /// new position is stored in the wrapper's Index. The description then matches the
        /// on-screen order, and InitialColumns reproduces that order on the next rebuild.
        /// </summary>
        protected override void OnColumnDisplayIndexChanged(DataGridColumnEventArgs e)
        {
            base.OnColumnDisplayIndexChanged(e);

            DataGridHelper.GetColumnPropertyWrapper(e.Column, this).ColumnProperties.Index = e.Column.DisplayIndex;
        }

        /// <summary>
        /// Binds to DataContext.&lt;path&gt; of the nearest ancestor DataGridBase, so a cell
        /// element reads a property of the grid's data context instead of its row item. For
        /// example, the path "Units" becomes "DataContext.Units".
        /// </summary>
        private static Binding BindingInViewModel(string bindingPath)
        {
            return new Binding("DataContext." + bindingPath)
            {
                RelativeSource = new RelativeSource
                {
                    Mode = RelativeSourceMode.FindAncestor,
                    AncestorType = typeof(DataGridBase)
                }
            };
        }

        /// <summary>
        /// The row-level ItemsSourceBindingPath is applied first, and ItemsSourceBindingPathInVM
        /// replaces it when also set. With neither set, the result is null.
        /// </summary>
        private static Binding GetItemsSourceBinding(ComboBoxColumnPropertyWrapper column)
        {
            Binding binding = null;

            if (!string.IsNullOrEmpty(column.ItemsSourceBindingPath))
                binding = new Binding(column.ItemsSourceBindingPath);

            if (!string.IsNullOrEmpty(column.ItemsSourceBindingPathInVM))
                binding = BindingInViewModel(column.ItemsSourceBindingPathInVM ?? string.Empty);

            return binding;
        }

        [CanBeNull]
        private static T GetResource<T>(string resource) where T : class
        {
            // TryFindResource returns null for an unknown key, and the cast passes the null
            // through. A resource of another type makes the cast throw InvalidCastException.
            // Application.Current must exist.
            return (T)Application.Current.TryFindResource(resource);
        }

        /// <summary>
        /// Adds the wrappers in ascending Index order and renumbers them 0, 1, 2 on the way, so
        /// gaps and duplicates disappear. OrderBy is stable: indexes 5, 2, 2 keep the two 2s in
        /// collection order and renumber them 0 and 1, and the former 5 becomes 2. ToList fixes the
        /// order before Index is rewritten inside the loop.
        /// </summary>
        private static void InitialColumns(DataGridBase grid, IEnumerable<ColumnPropertyWrapper> columnList)
        {
            var index = 0;

            foreach (var column in columnList.OrderBy(column => column.ColumnProperties.Index).ToList())
            {
                column.ColumnProperties.Index = index;
                grid.AddColumn(column);
                index++;
            }
        }

        /// <summary>
        /// Undoes everything AddColumn hooked up for every registered column, then empties
        /// columnHash and Columns. The ColumnProperties objects survive a rebuild from the same
        /// source. Without these removals, a later AddColumn would attach the same handlers to them
        /// a second time.
        /// </summary>
        private void ClearColumns()
        {
            foreach (var pair in columnHash)
            {
                var column = pair.Key;
                var columnWrapper = pair.Value;

                DependencyPropertyDescriptor.FromProperty(DataGridColumn.ActualWidthProperty, typeof(DataGridColumn))
                    .RemoveValueChanged(column, OnColumnWidthPropertyChanged);
                DependencyPropertyDescriptor.FromProperty(DataGridColumn.VisibilityProperty, typeof(DataGridColumn))
                    .RemoveValueChanged(column, OnColumnVisibilityPropertyChanged);
                WeakEventManager<ColumnProperties, PropertyChangedEventArgs>.RemoveHandler(
                    columnWrapper.ColumnProperties, nameof(INotifyPropertyChanged.PropertyChanged),
                    SyncColumnBehaviorPropertiesToColumn);
                WeakEventManager<ColumnProperties, PropertyChangedEventArgs>.RemoveHandler(
                    columnWrapper.ColumnProperties, nameof(INotifyPropertyChanged.PropertyChanged),
                    SyncColumnCommonPropertiesToColumn);
            }

            // Uses the current ColumnsSource. When called from OnColumnsSourceChanged, that is
            // already the new collection, which is why OnColumnsSourceChanged unhooks the old
            // collection separately.
            WeakEventManager<ObservableCollection<ColumnPropertyWrapper>, NotifyCollectionChangedEventArgs>
                .RemoveHandler(ColumnsSource, nameof(INotifyCollectionChanged.CollectionChanged),
                    OnColumnSourceChanged);

            columnHash.Clear();
            Columns.Clear();
        }

        /// <summary>
        /// Runs on every ColumnsSource assignment. It clears all existing columns and stops on
        /// null; otherwise it moves the collection-changed handler from the old collection to the
        /// new one and builds the initial columns.
        /// </summary>
        private static void OnColumnsSourceChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs eventArgs)
        {
            var grid = (DataGridBase)dependencyObject;

            // Automatic generation is switched off, so the platform does not add columns for item
            // properties next to the ones built from the wrappers.
            grid.AutoGenerateColumns = false;
            grid.ClearColumns();

            // Assigning null leaves the grid without columns.
            if (eventArgs.NewValue == null || eventArgs.NewValue == DependencyProperty.UnsetValue)
                return;

            var newColumns = eventArgs.NewValue as ObservableCollection<ColumnPropertyWrapper>;

            if (eventArgs.OldValue is ObservableCollection<ColumnPropertyWrapper> oldColumns)
                WeakEventManager<ObservableCollection<ColumnPropertyWrapper>, NotifyCollectionChangedEventArgs>
                    .RemoveHandler(oldColumns, nameof(INotifyCollectionChanged.CollectionChanged),
                        grid.OnColumnSourceChanged);

            if (newColumns != null)
            {
                // Removing before adding keeps exactly one registration, even when the handler was
                // already attached to this collection, for example by OnLoaded.
                WeakEventManager<ObservableCollection<ColumnPropertyWrapper>, NotifyCollectionChangedEventArgs>
                    .RemoveHandler(newColumns, nameof(INotifyCollectionChanged.CollectionChanged),
                        grid.OnColumnSourceChanged);
                WeakEventManager<ObservableCollection<ColumnPropertyWrapper>, NotifyCollectionChangedEventArgs>
                    .AddHandler(newColumns, nameof(INotifyCollectionChanged.CollectionChanged),
                        grid.OnColumnSourceChanged);

                InitialColumns(grid, newColumns);
            }
        }

        /// <summary>
        /// Fills the wrapper's localized name, tooltip and header name from their translation keys.
        /// With ResourceString.ShowResource on, the keys themselves are shown; otherwise each key
        /// is looked up in TranslationManager. An empty key keeps the current localized value, so
        /// texts set directly on the wrapper survive. The keys stay untouched, so turning
        /// ShowResource off and refreshing again restores translated texts.
        /// </summary>
        private static void RefreshColumnTranslation(ColumnPropertyWrapper column)
        {
            var properties = column.ColumnProperties;

            // show the translation keys instead of the translated texts
            if (ResourceString.ShowResource)
            {
                properties.LocalizedName = !string.IsNullOrEmpty(properties.TranslationKey)
                    ? properties.TranslationKey
                    : properties.LocalizedName;
                properties.LocalizedToolTip = !string.IsNullOrEmpty(properties.TranslationToolTipKey)
                    ? properties.TranslationToolTipKey
                    : properties.LocalizedToolTip;
                properties.LocalizedHeaderName = !string.IsNullOrEmpty(properties.TranslationHeaderNameKey)
                    ? properties.TranslationHeaderNameKey
                    : properties.LocalizedHeaderName;
                return;
            }

            properties.LocalizedName = !string.IsNullOrEmpty(properties.TranslationKey)
                ? TranslationManager.Translation[properties.TranslationKey].ToString()
                : properties.LocalizedName;
            properties.LocalizedToolTip = !string.IsNullOrEmpty(properties.TranslationToolTipKey)
                ? TranslationManager.Translation[properties.TranslationToolTipKey].ToString()
                : properties.LocalizedToolTip;

            // In the translated branch, the header name is only touched when its key is not null;
            // an empty key still keeps the current value.
            if (properties.TranslationHeaderNameKey != null)
                properties.LocalizedHeaderName = !string.IsNullOrEmpty(properties.TranslationHeaderNameKey)
                    ? TranslationManager.Translation[properties.TranslationHeaderNameKey].ToString()
                    : properties.LocalizedHeaderName;
        }

        /// <summary>
        /// Only Center and Right change the alignment. Left returns without adding a setter, while
        /// Stretch falls through to an explicit Left setter on TextBlock.TextAlignment.
        /// </summary>
        private static void SetAlignment(ref Style cellStyle, HorizontalAlignment horizontalAlignment)
        {
            if (horizontalAlignment == HorizontalAlignment.Left)
                return;

            var textAlignment = TextAlignment.Left;

            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Center:
                    textAlignment = TextAlignment.Center;
                    break;
                case HorizontalAlignment.Right:
                    textAlignment = TextAlignment.Right;
                    break;
            }

            cellStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, textAlignment));
        }

        /// <summary>
        /// Copies a number column description onto the editing column. A ValidationBindingPath
        /// returns early. Minimum, maximum, nullability, Validation, decimal places and step size
        /// are then left unset, and the bound validation alone applies. CanBeNullBinding takes
        /// precedence over the plain CanBeNull flag.
        /// </summary>
        private static void SetNumberColumnProperties(ref DataGridNumberControlColumn numberColumn,
            NumberColumnPropertyWrapper column)
        {
            numberColumn.StringFormat = column.StringFormat;

            if (!string.IsNullOrEmpty(column.DefaultValueBindingPath))
            {
                // The default-value binding updates its source on every property change.
                // OnlyUseDefaultValueInEditMode is copied only together with a default path.
                numberColumn.DefaultValueBinding = new Binding(column.DefaultValueBindingPath)
                {
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
                numberColumn.OnlyUseDefaultValueInEditMode = column.OnlyUseDefaultValueInEditMode;
            }

            if (!string.IsNullOrEmpty(column.ValidationErrorTextBindingPath))
                numberColumn.ValidationErrorTextBinding = new Binding(column.ValidationErrorTextBindingPath);

            // a validation binding replaces all other limits
            if (!string.IsNullOrEmpty(column.ValidationBindingPath))
            {
                numberColumn.ValidationBinding = new Binding(column.ValidationBindingPath);
                return;
            }

            if (!string.IsNullOrEmpty(column.MaxValueBindingPath))
                numberColumn.MaximumBinding = new Binding(column.MaxValueBindingPath);

            if (!string.IsNullOrEmpty(column.MinValueBindingPath))
                numberColumn.MinimumBinding = new Binding(column.MinValueBindingPath);

            // Fixed limits are converted to double for the editing column. The bound limits above
            // are set as separate bindings.
            if (column.MinValue.HasValue)
                numberColumn.Minimum = (double)column.MinValue.Value;

            if (column.MaxValue.HasValue)
                numberColumn.Maximum = (double)column.MaxValue.Value;

            if (column.CanBeNullBinding != null)
                numberColumn.CanBeNullBinding = column.CanBeNullBinding;
            else
                numberColumn.CanBeNull = column.CanBeNull;

            if (column.Validation != null)
                numberColumn.Validation = column.Validation;

            if (column.DecimalPlaces.HasValue)
                numberColumn.DecimalPlaces = column.DecimalPlaces.Value;

            if (!string.IsNullOrEmpty(column.DecimalPlacesBindingPath))
                numberColumn.DecimalPlacesBinding = new Binding(column.DecimalPlacesBindingPath);

            if (!string.IsNullOrEmpty(column.StepSizeBindingPath))
                numberColumn.StepSizeBinding = new Binding(column.StepSizeBindingPath);

            if (column.StepSize.HasValue)
                numberColumn.StepSize = (double)column.StepSize.Value;
        }

        private static void SetRatingColumnProperties(ref DataGridRatingControlColumn numberColumn,
            RatingColumnPropertyWrapper column)
        {
            numberColumn.StringFormat = column.StringFormat;
        }

        /// <summary>
        /// Applies the settings shared by all column types and then registers the column. A null
        /// column returns before registration, so its wrapper never enters columnHash. Width,
        /// minimum and maximum width, sorting, resizing, header text and both styles come from the
        /// wrapper. Visibility starts as Visible or Collapsed according to IsVisible.
        /// </summary>
        private void AddAndSetMetaDataToColumn(ColumnPropertyWrapper column, DataGridColumnBase dataGridColumn,
            Binding columnBinding)
        {
            var visibility = Visibility.Visible;

            if (!column.ColumnProperties.IsVisible)
                visibility = Visibility.Collapsed;

            if (dataGridColumn == null)
                return;

            var headerStyle = GetColumnHeaderProperties(column);
            var cellStyle = GetCellStyle(column);

            if (column.ColumnProperties.ContextMenu != null)
                dataGridColumn.ContextMenu = column.ColumnProperties.ContextMenu;

            // Per-row cell visibility comes from a bool path; the converter maps false to
            // Collapsed.
            if (!string.IsNullOrEmpty(column.CellProperties.IsVisibleBindingPath))
                dataGridColumn.IsVisibleBinding = new Binding(column.CellProperties.IsVisibleBindingPath)
                {
                    Converter = new BooleanToVisibilityConverter()
                };

            // A ready-made IsDefaultBinding object wins over IsDefaultBindingPath.
            if (column.CellProperties.IsDefaultBinding != null)
                dataGridColumn.IsDefaultBinding = column.CellProperties.IsDefaultBinding;
            else if (!string.IsNullOrEmpty(column.CellProperties.IsDefaultBindingPath))
                dataGridColumn.IsDefaultBinding = new Binding(column.CellProperties.IsDefaultBindingPath);

            dataGridColumn.CellStyle = cellStyle;
            dataGridColumn.HeaderStyle = headerStyle;
            dataGridColumn.Visibility = visibility;
            dataGridColumn.Header = column.ColumnProperties.LocalizedName;
            dataGridColumn.CanUserSort = column.ColumnProperties.CanUserSort;
            dataGridColumn.CanUserResize = column.ColumnProperties.CanUserResize;
            dataGridColumn.Width = column.ColumnProperties.Width;
            dataGridColumn.MinWidth = column.ColumnProperties.MinWidth;
            dataGridColumn.MaxWidth = column.ColumnProperties.MaxWidth;

            // Sorting uses the explicit SortMemberPath when one is given, else the display
            // binding's path. For example, Binding "Price" sorts by Price. A binding without a
            // path leaves SortMemberPath unset.
            if (string.IsNullOrEmpty(column.ColumnProperties.SortMemberPath))
            {
                if (columnBinding.Path != null)
                    dataGridColumn.SortMemberPath = columnBinding.Path.Path;
            }
            else
            {
                dataGridColumn.SortMemberPath = column.ColumnProperties.SortMemberPath;
            }

            AddColumn(dataGridColumn, column);
        }

        /// <summary>
        /// Builds one typed column for a wrapper. The translation refresh comes first, so
        /// LocalizedName is ready when AddAndSetMetaDataToColumn uses it as the header. Each case
        /// casts the wrapper to the subtype belonging to its template, so a mismatch throws
        /// InvalidCastException. An unknown template adds nothing and leaves the wrapper
        /// unregistered.
        /// </summary>
        private void AddColumn(ColumnPropertyWrapper column)
        {
            RefreshColumnTranslation(column);

            var binding = new Binding(column.Binding);

            // Non-editable columns bind one-way, so the cell never writes back to the item.
            if (!column.CellProperties.CanUserEdit)
                binding.Mode = BindingMode.OneWay;

            switch (column.DataGridCellTemplate)
            {
                case DataGridCellTemplate.TextCellTemplate:
                {
                    var textWrapper = (TextColumnPropertyWrapper)column;
                    var textColumn = new DataGridTextColumn { Binding = binding };

                    // A wrapper-specific TextBlockStyle replaces the default display style.
                    // Editing always uses the default TextBox style.
                    textColumn.ElementStyle = GetResource<Style>(!string.IsNullOrEmpty(textWrapper.TextBlockStyle)
                        ? textWrapper.TextBlockStyle
                        : DataGridTextBlockStyle);
                    textColumn.EditingElementStyle = GetResource<Style>(DefaultTextBoxDataGridStyle);
                    textColumn.Validation = textWrapper.Validation;

                    if (!string.IsNullOrEmpty(textWrapper.ValidationBindingPath))
                        textColumn.ValidationBinding = new Binding(textWrapper.ValidationBindingPath);

                    if (!string.IsNullOrEmpty(textWrapper.ValidationErrorTextBindingPath))
                        textColumn.ValidationErrorTextBinding = new Binding(textWrapper.ValidationErrorTextBindingPath);

                    if (!string.IsNullOrEmpty(textWrapper.StringFormat))
                        textColumn.StringFormat = textWrapper.StringFormat;

                    AddAndSetMetaDataToColumn(textWrapper, textColumn, binding);
                    return;
                }
                case DataGridCellTemplate.NumberCellTemplate:
                {
                    var numberWrapper = (NumberColumnPropertyWrapper)column;
                    // The MinWidth of 28 given here is overwritten with ColumnProperties.MinWidth
                    // by AddAndSetMetaDataToColumn.
                    var numberColumn = new DataGridNumberControlColumn { MinWidth = 28d, Binding = binding };

                    if (!string.IsNullOrEmpty(numberWrapper.ElementStyleResourceKey))
                        numberColumn.ElementStyle = GetResource<Style>(numberWrapper.ElementStyleResourceKey);
                    else
                        numberColumn.ElementStyle = GetResource<Style>(DataGridDefaultTextBlockStyle);

                    numberColumn.EditingElementStyle = GetResource<Style>(DataGridNumberControlStyle);

                    SetNumberColumnProperties(ref numberColumn, numberWrapper);
                    AddAndSetMetaDataToColumn(column, numberColumn, binding);
                    return;
                }
                case DataGridCellTemplate.CheckBoxCellTemplate:
                {
                    var checkBoxWrapper = (CheckBoxColumnPropertyWrapper)column;
                    var checkBoxColumn = new DataGridCheckBoxColumn();

                    // Updating the source on every property change writes a toggled check box to
                    // the item immediately, instead of waiting for the edit to end.
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    checkBoxColumn.Binding = binding;

                    if (checkBoxWrapper.IconResource != null)
                        checkBoxColumn.IconResource = checkBoxWrapper.IconResource;

                    // A ready binding object wins over a path. A path binding uses the wrapper's
                    // fallback value when the path cannot be resolved.
                    if (checkBoxWrapper.CellProperties.IsEnabledBinding != null)
                        checkBoxColumn.IsEnabledBinding = checkBoxWrapper.CellProperties.IsEnabledBinding;
                    else if (checkBoxWrapper.CellProperties.IsEnabledBindingPath != null)
                        checkBoxColumn.IsEnabledBinding = new Binding(checkBoxWrapper.CellProperties.IsEnabledBindingPath)
                        {
                            FallbackValue = checkBoxWrapper.CellProperties.IsEnabledBindingPathFallBackValue
                        };

                    // A non-editable column overrides both: the binding's source is the constant
                    // false, so the check box stays disabled.
                    if (!checkBoxWrapper.CellProperties.CanUserEdit)
                        checkBoxColumn.IsEnabledBinding = new Binding { Source = false };

                    AddAndSetMetaDataToColumn(checkBoxWrapper, checkBoxColumn, binding);
                    return;
                }
                case DataGridCellTemplate.ComboBoxCellTemplate:
                {
                    var comboBoxWrapper = (ComboBoxColumnPropertyWrapper)column;
                    var comboBoxColumn = new DataGridComboBoxColumn { SelectedItemBinding = binding };

                    // The enabled state becomes a read-only state. A path binding is inverted
                    // through BooleanInvertConverter, so an item property returning true makes the
                    // combo box editable.
                    if (comboBoxWrapper.CellProperties.IsEnabledBinding != null)
                        comboBoxColumn.IsReadOnlyBinding = comboBoxWrapper.CellProperties.IsEnabledBinding;
                    else if (comboBoxWrapper.CellProperties.IsEnabledBindingPath != null)
                        comboBoxColumn.IsReadOnlyBinding = new Binding(comboBoxWrapper.CellProperties.IsEnabledBindingPath)
                        {
                            FallbackValue = comboBoxWrapper.CellProperties.IsEnabledBindingPathFallBackValue,
                            Converter = new BooleanInvertConverter()
                        };

                    // With SelectedValuePath set, the item property holds the chosen entry's value
                    // at that path instead of the entry itself. The selected-item binding is
                    // cleared, and a new binding on the same path takes its place.
                    if (!string.IsNullOrEmpty(comboBoxWrapper.SelectedValuePath))
                    {
                        comboBoxColumn.SelectedValuePath = comboBoxWrapper.SelectedValuePath;
                        comboBoxColumn.SelectedItemBinding = null;
                        comboBoxColumn.SelectedValueBinding = new Binding(binding.Path.Path);
                    }

                    if (comboBoxWrapper.ComboBoxItemTemplateSelector != null)
                        comboBoxColumn.ItemTemplateSelector = comboBoxWrapper.ComboBoxItemTemplateSelector;

                    if (comboBoxWrapper.ComboBoxItemContainerStyleSelectorRef != null)
                        comboBoxColumn.ItemContainerStyleSelector = comboBoxWrapper.ComboBoxItemContainerStyleSelectorRef;

                    if (comboBoxWrapper.ComboBoxIsDropDownOpenBindingPath != null)
                        comboBoxColumn.IsDropDownOpenBinding = new Binding(comboBoxWrapper.ComboBoxIsDropDownOpenBindingPath);

                    // ItemsSourceBinding is null when neither items-source path is set.
                    comboBoxColumn.ItemsSourceBinding = GetItemsSourceBinding(comboBoxWrapper);
                    comboBoxColumn.ShowAsPopupConfig = comboBoxWrapper.ShowComboBoxAsPopupConfig;
                    comboBoxColumn.ShowAsMultiLine = comboBoxWrapper.ShowComboBoxAsMultiline;
                    comboBoxColumn.ElementStyle = GetResource<Style>(DataGridTextBlockComboBoxStyle);
                    // IsVirtualizing chooses between the virtualizing and the base editing style.
                    comboBoxColumn.EditingElementStyle = comboBoxWrapper.IsVirtualizing
                        ? GetResource<Style>(DataGridComboBoxWithVirtualizationStyle)
                        : GetResource<Style>(DataGridComboBoxBaseStyle);
                    comboBoxColumn.IsSynchronizedWithCurrentItem = comboBoxWrapper.IsSynchronizedWithCurrentItem;

                    AddAndSetMetaDataToColumn(comboBoxWrapper, comboBoxColumn, binding);
                    return;
                }
                case DataGridCellTemplate.HeadLineComboBoxCellTemplate:
                {
                    var headLineWrapper = (HeadLineComboBoxColumnPropertyWrapper)column;
                    var headLineColumn = new DataGridHeadLineComboBoxColumn { SelectedItemBinding = binding };

                    if (headLineWrapper.CellProperties.IsEnabledBinding != null)
                        headLineColumn.IsReadOnlyBinding = headLineWrapper.CellProperties.IsEnabledBinding;
                    else if (headLineWrapper.CellProperties.IsEnabledBindingPath != null)
                        headLineColumn.IsReadOnlyBinding = new Binding(headLineWrapper.CellProperties.IsEnabledBindingPath)
                        {
                            FallbackValue = headLineWrapper.CellProperties.IsEnabledBindingPathFallBackValue,
                            Converter = new BooleanInvertConverter()
                        };

                    // Unlike the plain combo box, the head-line column reuses the original binding
                    // object, including its mode, as the selected-value binding.
                    if (!string.IsNullOrEmpty(headLineWrapper.SelectedValuePath))
                    {
                        headLineColumn.SelectedValuePath = headLineWrapper.SelectedValuePath;
                        headLineColumn.SelectedItemBinding = null;
                        headLineColumn.SelectedValueBinding = binding;
                    }

                    // Without a HeadLineBinding, the head-line item is bound through
                    // BindingInViewModel with an empty path.
                    headLineColumn.HeadLineItemBinding = !string.IsNullOrEmpty(headLineWrapper.HeadLineBinding)
                        ? new Binding(headLineWrapper.HeadLineBinding)
                        : BindingInViewModel(string.Empty);

                    if (headLineWrapper.ComboBoxItemTemplateSelector != null)
                        headLineColumn.ItemTemplateSelector = headLineWrapper.ComboBoxItemTemplateSelector;

                    if (headLineWrapper.ComboBoxItemContainerStyleSelectorRef != null)
                        headLineColumn.ItemContainerStyleSelector = headLineWrapper.ComboBoxItemContainerStyleSelectorRef;

                    if (headLineWrapper.HeadLineComboBoxTemplate != null)
                        headLineColumn.HeadLineTemplate = headLineWrapper.HeadLineComboBoxTemplate;

                    if (headLineWrapper.ComboBoxIsDropDownOpenBindingPath != null)
                        headLineColumn.IsDropDownOpenBinding = new Binding(headLineWrapper.ComboBoxIsDropDownOpenBindingPath);

                    headLineColumn.ItemsSourceBinding = GetItemsSourceBinding(headLineWrapper);
                    headLineColumn.ShowAsPopupConfig = headLineWrapper.ShowComboBoxAsPopupConfig;
                    headLineColumn.ShowAsMultiLine = headLineWrapper.ShowComboBoxAsMultiline;
                    headLineColumn.ElementStyle = GetResource<Style>(DataGridTextBlockComboBoxStyle);
                    headLineColumn.EditingElementStyle = GetResource<Style>(HeadLineDataGridComboBoxBaseStyle);
                    headLineColumn.IsSynchronizedWithCurrentItem = headLineWrapper.IsSynchronizedWithCurrentItem;

                    AddAndSetMetaDataToColumn(headLineWrapper, headLineColumn, binding);
                    return;
                }
                case DataGridCellTemplate.ButtonTemplate:
                {
                    var buttonWrapper = (ButtonColumnPropertyWrapper)column;
                    var buttonColumn = new DataGridButtonColumn { Binding = binding };

                    // The button's read-only state comes from the enabled path inverted, as for
                    // combo boxes.
                    if (buttonWrapper.CellProperties.IsEnabledBinding != null)
                        buttonColumn.IsReadOnlyBinding = buttonWrapper.CellProperties.IsEnabledBinding;
                    else if (buttonWrapper.CellProperties.IsEnabledBindingPath != null)
                        buttonColumn.IsReadOnlyBinding = new Binding(buttonWrapper.CellProperties.IsEnabledBindingPath)
                        {
                            FallbackValue = buttonWrapper.CellProperties.IsEnabledBindingPathFallBackValue,
                            Converter = new BooleanInvertConverter()
                        };

                    if (buttonWrapper.ButtonTemplate != null)
                        buttonColumn.ContentTemplate = buttonWrapper.ButtonTemplate;

                    // The command and its parameter are both bound to paths on the row item.
                    buttonColumn.CommandBinding = new Binding(buttonWrapper.CommandPath);
                    buttonColumn.CommandParameterBinding = new Binding(buttonWrapper.CommandParameterPath);
                    buttonColumn.ElementStyle = GetResource<Style>(DataGridButtonStyle);

                    AddAndSetMetaDataToColumn(buttonWrapper, buttonColumn, binding);
                    return;
                }
                case DataGridCellTemplate.PopupButtonTemplate:
                {
                    var popupWrapper = (PopupButtonColumnPropertyWrapper)column;
                    // The popup button shows the cell value as its content.
                    var popupColumn = new DataGridPopupButtonColumn { ContentBinding = binding };

                    if (popupWrapper.CellProperties.IsEnabledBinding != null)
                        popupColumn.IsReadOnlyBinding = popupWrapper.CellProperties.IsEnabledBinding;
                    else if (popupWrapper.CellProperties.IsEnabledBindingPath != null)
                        popupColumn.IsReadOnlyBinding = new Binding(popupWrapper.CellProperties.IsEnabledBindingPath)
                        {
                            FallbackValue = popupWrapper.CellProperties.IsEnabledBindingPathFallBackValue,
                            Converter = new BooleanInvertConverter()
                        };

                    popupColumn.IsCloseButtonVisible = popupWrapper.IsCloseButtonVisible;

                    if (popupWrapper.DataTemplate != null)
                        popupColumn.ContentTemplate = popupWrapper.DataTemplate;

                    if (popupWrapper.ItemTemplateSelector != null)
                        popupColumn.ContentTemplateSelector = popupWrapper.ItemTemplateSelector;

                    if (popupWrapper.PopupTemplate != null)
                        popupColumn.PopupTemplate = popupWrapper.PopupTemplate;

                    // The drop-down state is bound two-way, so opening or closing the popup is
                    // written back to the item.
                    if (!string.IsNullOrEmpty(popupWrapper.IsDropDownOpenBindingPath))
                        popupColumn.IsDropDownOpenBinding = new Binding(popupWrapper.IsDropDownOpenBindingPath)
                        {
                            Mode = BindingMode.TwoWay
                        };

                    popupColumn.PopupContentBinding = new Binding(popupWrapper.PopupContentBindingPath);
                    popupColumn.ElementStyle = GetResource<Style>(DataGridPopupButtonStyle);
                    popupColumn.EditingElementStyle = GetResource<Style>(DataGridPopupButtonStyle);

                    AddAndSetMetaDataToColumn(popupWrapper, popupColumn, binding);
                    return;
                }
                case DataGridCellTemplate.IconTemplate:
                {
                    var iconWrapper = (IconColumnPropertyWrapper)column;
                    var iconColumn = new DataGridIconColumn
                    {
                        Binding = binding,
                        BorderBrush = iconWrapper.BorderBrush,
                        BorderThickness = iconWrapper.BorderThickness
                    };

                    AddAndSetMetaDataToColumn(column, iconColumn, binding);
                    return;
                }
                case DataGridCellTemplate.ImageTemplate:
                {
                    var imageWrapper = (ImageColumnPropertyWrapper)column;
                    var imageColumn = new DataGridImageColumn();

                    // Images are always bound one-way, whatever CanUserEdit says.
                    binding.Mode = BindingMode.OneWay;
                    imageColumn.Binding = binding;

                    if (!string.IsNullOrEmpty(imageWrapper.OverlayImageBindingPath))
                        imageColumn.OverlayBinding = new Binding(imageWrapper.OverlayImageBindingPath)
                        {
                            Mode = BindingMode.OneWay
                        };

                    AddAndSetMetaDataToColumn(imageWrapper, imageColumn, binding);
                    return;
                }
                case DataGridCellTemplate.CustomTemplate:
                {
                    var customWrapper = (CustomTemplateColumnPropertyWrapper)column;
                    // The cell templates come entirely from the wrapper. The value binding is only
                    // passed on to provide the sort path.
                    var templateColumn = new DataGridTemplateColumn();

                    if (customWrapper.CustomDataTemplate != null)
                        templateColumn.CellTemplate = customWrapper.CustomDataTemplate;

                    if (customWrapper.CustomEditDataTemplate != null)
                        templateColumn.CellEditingTemplate = customWrapper.CustomEditDataTemplate;

                    AddAndSetMetaDataToColumn(customWrapper, templateColumn, binding);
                    return;
                }
                case DataGridCellTemplate.ShowSubItemsTemplate:
                {
                    var subItemsWrapper = (ShowSubItemsColumnPropertyWrapper)column;
                    var subItemsColumn = new DataGridShowSubItemsColumn();

                    // Like check boxes, sub-item toggles write on every property change.
                    // GetCellStyle also marks these cells read-only.
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    subItemsColumn.Binding = binding;

                    if (!string.IsNullOrEmpty(subItemsWrapper.IsMainItemBindingPath))
                        subItemsColumn.IsMainItemBinding = new Binding(subItemsWrapper.IsMainItemBindingPath)
                        {
                            Mode = BindingMode.OneWay
                        };

                    if (subItemsWrapper.HasShowAbleSubItemsBinding != null)
                        subItemsColumn.HasShowAbleSubItemsBinding = subItemsWrapper.HasShowAbleSubItemsBinding;

                    if (subItemsWrapper.IsShownSubItemsBinding != null)
                        subItemsColumn.IsShownSubItemsBinding = subItemsWrapper.IsShownSubItemsBinding;

                    AddAndSetMetaDataToColumn(subItemsWrapper, subItemsColumn, binding);
                    return;
                }
                case DataGridCellTemplate.RatingCellTemplate:
                {
                    var ratingWrapper = (RatingColumnPropertyWrapper)column;
                    // CanUserEdit is switched off on the wrapper itself, before the styles are
                    // built. GetCellStyle therefore marks every rating cell read-only, and
                    // CanExecutePasteCommand refuses the column.
                    ratingWrapper.CellProperties.CanUserEdit = false;

                    // The MinWidth of 28 is again replaced by ColumnProperties.MinWidth in
                    // AddAndSetMetaDataToColumn.
                    var ratingColumn = new DataGridRatingControlColumn { MinWidth = 28d };

                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    ratingColumn.Binding = binding;

                    if (!string.IsNullOrEmpty(ratingWrapper.ElementStyleResourceKey))
                        ratingColumn.ElementStyle = GetResource<Style>(ratingWrapper.ElementStyleResourceKey);
                    else
                        ratingColumn.ElementStyle = GetResource<Style>(DataGridRatingControlStyle);

                    ratingColumn.EditingElementStyle = GetResource<Style>(DataGridRatingControlStyle);

                    // Only the string format is copied for rating columns.
                    SetRatingColumnProperties(ref ratingColumn, ratingWrapper);
                    AddAndSetMetaDataToColumn(column, ratingColumn, binding);
                    return;
                }
                default:
                    return;
            }
        }

        /// <summary>
        /// Registers the column in columnHash before adding it to Columns, so handlers reacting to
        /// the addition can already look up the wrapper. A column already in columnHash makes
        /// Dictionary.Add throw. Width and visibility changes are observed through property
        /// descriptors, and wrapper changes through weak PropertyChanged subscriptions. Index
        /// synchronization is attached only if IsDisplayIndexSynchronized is set when the column is
        /// added.
        /// </summary>
        private void AddColumn(DataGridColumnBase column, ColumnPropertyWrapper columnWrapper)
        {
            columnHash.Add(column, columnWrapper);
            Columns.Add(column);

            DependencyPropertyDescriptor.FromProperty(DataGridColumn.ActualWidthProperty, typeof(DataGridColumn))
                .AddValueChanged(column, OnColumnWidthPropertyChanged);
            DependencyPropertyDescriptor.FromProperty(DataGridColumn.VisibilityProperty, typeof(DataGridColumn))
                .AddValueChanged(column, OnColumnVisibilityPropertyChanged);
            WeakEventManager<ColumnProperties, PropertyChangedEventArgs>.AddHandler(columnWrapper.ColumnProperties,
                nameof(INotifyPropertyChanged.PropertyChanged), SyncColumnBehaviorPropertiesToColumn);

            if (columnWrapper.ColumnProperties.IsDisplayIndexSynchronized)
                WeakEventManager<ColumnProperties, PropertyChangedEventArgs>.AddHandler(columnWrapper.ColumnProperties,
                    nameof(INotifyPropertyChanged.PropertyChanged), SyncColumnCommonPropertiesToColumn);
        }

        /// <summary>
        /// Pushes a wrapper's IsVisible into the matching column. The column is found by comparing
        /// each column's ColumnProperties reference with the sender. Visibility is written only
        /// when it differs, so this handler and OnColumnVisibilityPropertyChanged, which syncs in
        /// the other direction, do not keep setting each other's value. Hiding uses Collapsed.
        /// </summary>
        private void SyncColumnBehaviorPropertiesToColumn(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is ColumnProperties propertyWrapper))
                return;

            // Only changes that Property.ChangedValidation accepts for the IsVisible name go
            // further.
            if (!Property.ChangedValidation(e.PropertyName, Property.NameOf(() => propertyWrapper.IsVisible)))
                return;

            var column = Columns.FirstOrDefault(itm =>
                DataGridHelper.GetColumnPropertyWrapper(itm, this).ColumnProperties == propertyWrapper);

            if (column == null)
                return;

            if (column.Visibility != Visibility.Visible && propertyWrapper.IsVisible)
            {
                column.Visibility = propertyWrapper.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                return;
            }

            if (column.Visibility == Visibility.Visible && !propertyWrapper.IsVisible)
                column.Visibility = propertyWrapper.IsVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Moves the column to the wrapper's new Index. This handler is attached only when
        /// IsDisplayIndexSynchronized was set.
        /// </summary>
        private void SyncColumnCommonPropertiesToColumn(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is ColumnProperties commonProperties))
                return;

            if (!Property.ChangedValidation(e.PropertyName, Property.NameOf(() => commonProperties.Index)))
                return;

            var column = Columns.FirstOrDefault(itm =>
                DataGridHelper.GetColumnPropertyWrapper(itm, this).ColumnProperties == commonProperties);

            if (column != null)
                column.DisplayIndex = commonProperties.Index;
        }

        /// <summary>
        /// Derives a per-column cell style from the grid's CellStyle. Read-only state goes into the
        /// IsCellReadOnly attached property. OnBeginningEdit, OnPreviewKeyDown and SelectNextCell
        /// read that property to block editing and to skip cells when tabbing. Alignment, tooltip,
        /// tooltip template and drop permission are added only when the wrapper defines them.
        /// </summary>
        private Style GetCellStyle(ColumnPropertyWrapper column)
        {
            var cellStyle = new Style(typeof(DataGridCell), CellStyle);

            SetAlignment(ref cellStyle, column.CellProperties.HorizontalAlignment);

            if (!column.CellProperties.CanUserEdit)
                cellStyle.Setters.Add(new Setter(DataGridAttachedProperties.IsCellReadOnlyProperty, true));

            if (column.CellProperties.IsEnabledBinding != null)
            {
                cellStyle.Setters.Add(new Setter(DataGridAttachedProperties.IsCellReadOnlyProperty,
                    column.CellProperties.IsEnabledBinding));
            }
            else if (column.CellProperties.IsEnabledBindingPath != null)
            {
                // The enabled path is inverted into read-only, and so is its fallback. A fallback
                // of true (enabled) gives read-only false when the path cannot be resolved.
                var isReadOnlyBinding = new Binding(column.CellProperties.IsEnabledBindingPath)
                {
                    Converter = new BooleanInvertConverter(),
                    FallbackValue = !column.CellProperties.IsEnabledBindingPathFallBackValue
                };

                cellStyle.Setters.Add(new Setter(DataGridAttachedProperties.IsCellReadOnlyProperty, isReadOnlyBinding));
            }

            if (column.DataGridCellTemplate == DataGridCellTemplate.ShowSubItemsTemplate)
                cellStyle.Setters.Add(new Setter(DataGridAttachedProperties.IsCellReadOnlyProperty, true));

            // The tooltip content is bound to a path on the row item.
            if (!string.IsNullOrEmpty(column.CellProperties.ToolTipBindingPath))
                cellStyle.Setters.Add(new Setter(ToolTipProperty,
                    new Binding(column.CellProperties.ToolTipBindingPath)));

            // A tooltip template is stored in the cell's ContentTemplate attached property.
            if (column.CellProperties.ToolTipDataTemplate != null)
            {
                cellStyle.Setters.Add(new Setter(DataGridAttachedProperties.ContentTemplateProperty,
                    column.CellProperties.ToolTipDataTemplate));

                if (string.IsNullOrEmpty(column.CellProperties.ToolTipBindingPath))
                    cellStyle.Setters.Add(new Setter(ToolTipProperty,
                        new Binding(column.CellProperties.ToolTipBindingPath)));
            }

            if (column.CellProperties.ToolTipTemplateSelector != null)
            {
                cellStyle.Setters.Add(new Setter(DataGridAttachedProperties.ContentTemplateSelectorProperty,
                    column.CellProperties.ToolTipTemplateSelector));

                if (string.IsNullOrEmpty(column.CellProperties.ToolTipBindingPath))
                    cellStyle.Setters.Add(new Setter(ToolTipProperty,
                        new Binding(column.CellProperties.ToolTipBindingPath)));
            }

            // Drop permission is set per cell from the wrapper's IsDropAllowed.
            if (column is KnittingElementColumnPropertyWrapper knittingElementColumn)
                cellStyle.Setters.Add(new Setter(AllowDropProperty, knittingElementColumn.IsDropAllowed));

            return cellStyle;
        }

        /// <summary>
        /// Derives a header style from the grid's ColumnHeaderStyle, and returns null when none is
        /// set. In that case no per-column header setting (tooltip, colours, icons, header name) is
        /// applied at all. Grid flags such as ShowDefaultRow are copied as values at the time the
        /// column is built.
        /// </summary>
        private Style GetColumnHeaderProperties(ColumnPropertyWrapper column)
        {
            Style headerStyle = null;
            var baseStyle = ColumnHeaderStyle;

            if (baseStyle != null)
            {
                headerStyle = new Style(baseStyle.TargetType, baseStyle);

                headerStyle.Setters.Add(new Setter(DataGridAttachedProperties.ShowColumnGroupNamesProperty,
                    ShowColumnGroupNames));
                headerStyle.Setters.Add(new Setter(DataGridAttachedProperties.ShowDefaultRowProperty, ShowDefaultRow));
                headerStyle.Setters.Add(new Setter(DataGridAttachedProperties.ShowOnlyColumnsProperty, ShowOnlyColumns));

                // With a default row, the header uses the control template stored under
                // DataGridDefaultColumnTemplate.
                if (ShowDefaultRow)
                    headerStyle.Setters.Add(new Setter(TemplateProperty,
                        GetResource<ControlTemplate>(DataGridDefaultColumnTemplate)));

                if (!string.IsNullOrEmpty(column.ColumnProperties.LocalizedToolTip))
                    headerStyle.Setters.Add(new Setter(ToolTipProperty, column.ColumnProperties.LocalizedToolTip));

                if (column.ColumnProperties.Background != null)
                    headerStyle.Setters.Add(new Setter(BackgroundProperty, column.ColumnProperties.Background));

                if (column.ColumnProperties.Foreground != null)
                    headerStyle.Setters.Add(new Setter(ForegroundProperty, column.ColumnProperties.Foreground));

                if (column.ColumnProperties.HeaderIconResource != null)
                {
                    headerStyle.Setters.Add(new Setter(DataGridAttachedProperties.HeaderIconResourceProperty,
                        column.ColumnProperties.HeaderIconResource));
                    // The icon size components are converted to double for the width and height
                    // attached properties.
                    headerStyle.Setters.Add(new Setter(DataGridAttachedProperties.HeaderIconWidthProperty,
                        (double)column.ColumnProperties.HeaderIconSize.Width));
                    headerStyle.Setters.Add(new Setter(DataGridAttachedProperties.HeaderIconHeightProperty,
                        (double)column.ColumnProperties.HeaderIconSize.Height));
                }

                if (column.ColumnProperties.HeaderAdditionalIconResource != null)
                    headerStyle.Setters.Add(new Setter(DataGridAttachedProperties.HeaderAdditionalIconResourceProperty,
                        column.ColumnProperties.HeaderAdditionalIconResource));

                if (column.ColumnProperties.ShowPencilIcon)
                    headerStyle.Setters.Add(new Setter(DataGridAttachedProperties.ShowPencilIconProperty, true));

                if (column.ColumnProperties.IgnoreThemeForHeaderIcons)
                    headerStyle.Setters.Add(new Setter(DataGridAttachedProperties.IgnoreThemeForHeaderIconsProperty, true));

                // The header name comes, in order of precedence, from a binding to
                // NameHeaderBindingPath on BindingObject, then from LocalizedHeaderName, then from
                // the raw TranslationHeaderNameKey. Example: a key and LocalizedHeaderName "Group
                // A" without a binding object give "Group A". Any column with a header name
                // switches ShowColumnGroupNames on for the whole grid.
                if (!string.IsNullOrEmpty(column.ColumnProperties.TranslationHeaderNameKey) ||
                    !string.IsNullOrEmpty(column.ColumnProperties.LocalizedHeaderName) ||
                    !string.IsNullOrEmpty(column.ColumnProperties.NameHeaderBindingPath))
                {
                    var headerNameSetter = new Setter(DataGridAttachedProperties.ColumnHeaderHeaderNameProperty,
                        column.ColumnProperties.TranslationHeaderNameKey);

                    if (column.BindingObject != null && !string.IsNullOrEmpty(column.ColumnProperties.NameHeaderBindingPath))
                        headerNameSetter.Value = new Binding
                        {
                            Source = column.BindingObject,
                            Path = new PropertyPath(column.ColumnProperties.NameHeaderBindingPath)
                        };
                    else if (!string.IsNullOrEmpty(column.ColumnProperties.LocalizedHeaderName))
                        headerNameSetter.Value = column.ColumnProperties.LocalizedHeaderName;

                    headerStyle.Setters.Add(headerNameSetter);
                    ShowColumnGroupNames = true;
                }

                if (column.ColumnProperties.CanDefineByDefaultRow)
                    headerStyle.Setters.Add(new Setter(DataGridAttachedProperties.CanDefineByDefaultProperty, true));
            }

            return headerStyle;
        }

        /// <summary>
        /// Mirrors ColumnsSource changes. Add builds and appends new columns, and Remove
        /// unregisters them. Reset removes every registered column and rebuilds from the
        /// collection, renumbering Index. Replace and Move notifications fall through without
        /// effect.
        /// </summary>
        private void OnColumnSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                        foreach (var column in e.NewItems.Cast<ColumnPropertyWrapper>())
                            AddColumn(column);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                        foreach (var column in e.OldItems.Cast<ColumnPropertyWrapper>())
                            RemoveColumn(column);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // ToList takes a snapshot of the wrappers, because RemoveColumn removes
                    // entries from columnHash during the loop.
                    foreach (var column in columnHash.Values.ToList())
                        RemoveColumn(column);
                    InitialColumns(this, ColumnsSource);
                    break;
            }
        }

        /// <summary>
        /// Syncs the column's visibility back into the wrapper. Both Hidden and Collapsed count as
        /// not visible.
        /// </summary>
        private void OnColumnVisibilityPropertyChanged(object sender, EventArgs e)
        {
            var column = sender as DataGridColumn;
            var columnWrapper = column != null ? DataGridHelper.GetColumnPropertyWrapper(column, this) : null;

            if (columnWrapper != null)
                columnWrapper.ColumnProperties.IsVisible = column.Visibility == Visibility.Visible;
        }

        /// <summary>
        /// Forwards every ActualWidth change of a registered column to ColumnWidthChanged
        /// subscribers, passing the column as payload.
        /// </summary>
        private void OnColumnWidthPropertyChanged(object sender, EventArgs e)
        {
            ColumnWidthChanged?.Invoke(this, new DataGridColumnWidthChangedEventArgs(sender as DataGridColumn));
        }

        /// <summary>
        /// Finds the column by wrapper reference and undoes AddColumn's hooks before removing it.
        /// An unknown wrapper is ignored.
        /// </summary>
        private void RemoveColumn(ColumnPropertyWrapper columnPropertyWrapper)
        {
            var column = columnHash.FirstOrDefault(itm => itm.Value == columnPropertyWrapper).Key;

            if (column == null)
                return;

            WeakEventManager<ColumnProperties, PropertyChangedEventArgs>.RemoveHandler(
                columnPropertyWrapper.ColumnProperties, nameof(INotifyPropertyChanged.PropertyChanged),
                SyncColumnBehaviorPropertiesToColumn);
            WeakEventManager<ColumnProperties, PropertyChangedEventArgs>.RemoveHandler(
                columnPropertyWrapper.ColumnProperties, nameof(INotifyPropertyChanged.PropertyChanged),
                SyncColumnCommonPropertiesToColumn);
            DependencyPropertyDescriptor.FromProperty(DataGridColumn.ActualWidthProperty, typeof(DataGridColumn))
                .RemoveValueChanged(column, OnColumnWidthPropertyChanged);
            DependencyPropertyDescriptor.FromProperty(DataGridColumn.VisibilityProperty, typeof(DataGridColumn))
                .RemoveValueChanged(column, OnColumnVisibilityPropertyChanged);

            columnHash.Remove(column);
            Columns.Remove(column);
        }

        /// <summary>
        /// Recomputes the localized texts of every wrapper without touching the columns themselves.
        /// </summary>
        private void RefreshTranslations()
        {
            if (ColumnsSource == null)
                return;

            foreach (var column in ColumnsSource)
                RefreshColumnTranslation(column);
        }

        /// <summary>
        /// Pushes refreshed texts onto existing columns. A new header style based on the current
        /// one is created for each column. It is assigned only when a header name or tooltip was
        /// added, in which case each language switch adds one more BasedOn level. A column that is
        /// not a DataGridColumnBase makes this method throw InvalidOperationException.
        /// </summary>
        private void SetColumnHeaderNamesToColumns()
        {
            foreach (var column in Columns)
            {
                columnHash.TryGetValue(column as DataGridColumnBase ?? throw new InvalidOperationException(),
                    out var columnWrapper);

                if (columnWrapper == null)
                    continue;

                var styleChanged = false;
                var headerStyle = new Style(typeof(DataGridColumnHeader), column.HeaderStyle);

                if (!string.IsNullOrEmpty(columnWrapper.ColumnProperties.LocalizedHeaderName))
                {
                    headerStyle.Setters.Add(new Setter(DataGridAttachedProperties.ColumnHeaderHeaderNameProperty,
                        columnWrapper.ColumnProperties.LocalizedHeaderName));
                    styleChanged = true;
                }

                if (!string.IsNullOrEmpty(columnWrapper.ColumnProperties.LocalizedName))
                    column.Header = columnWrapper.ColumnProperties.LocalizedName;

                if (!string.IsNullOrEmpty(columnWrapper.ColumnProperties.LocalizedToolTip))
                {
                    headerStyle.Setters.Add(new Setter(ToolTipProperty, columnWrapper.ColumnProperties.LocalizedToolTip));
                    styleChanged = true;
                }

                if (styleChanged)
                    column.HeaderStyle = headerStyle;
            }
        }

        #endregion

        #endregion

        #region Public methods

        /// <summary>
        /// Switches the translation on all Columns and Columnheaders
        /// </summary>
        public void TranslationChanged()
        {
            // The wrapper texts must be updated before they are copied onto the columns.
            RefreshTranslations();
            SetColumnHeaderNamesToColumns();
        }

        /// <summary>
        /// Gets the row with the given index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public DataGridRow GetRowByIndex(int index)
        {
            // Only rows with a generated container are searched. With row virtualization, an index
            // scrolled out of view therefore returns null.
            return GetRows().FirstOrDefault(row => row != null && row.GetIndex() == index);
        }

        /// <summary>
        ///     Get the row for an item
        /// </summary>
        /// <param name="item">The item to get the row for</param>
        /// <returns>The row that displays the item</returns>
        public DataGridRow GetRowByItem(object item)
        {
            // Returns null when the item has no generated row, for example because it is scrolled
            // out of view in a virtualized grid.
            return ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
        }

        /// <summary>
        ///     Gets a collection of all rows
        /// </summary>
        /// <returns>Rows</returns>
        public IEnumerable<DataGridRow> GetRows()
        {
            // Yields the realized rows in ItemsSource order, skipping items that have no
            // container. When ItemsSource is null, it yields a single null, which is why callers
            // filter out null rows.
            var items = ItemsSource;

            if (items != null)
            {
                foreach (var dataGridRow in items.Cast<object>()
                             .Select(item => ItemContainerGenerator.ContainerFromItem(item)).OfType<DataGridRow>())
                {
                    yield return dataGridRow;
                }
            }
            else
            {
                yield return null;
            }
        }

        /// <summary>
        /// True for navigation, editing and modifier keys, or for any key while Ctrl is the only
        /// modifier held. Example: Ctrl+A is a control key but Ctrl+Shift+A is not, because the
        /// modifiers are compared for equality. OnPreviewKeyDown uses this check to keep such keys
        /// from starting cell edit.
        /// </summary>
        public static bool IsControlKey(Key key)
        {
            if (key == Key.Enter || key == Key.Tab || key == Key.Left || key == Key.Right || key == Key.Up ||
                key == Key.Down || key == Key.Escape || key == Key.LeftShift || key == Key.RightShift ||
                key == Key.LeftAlt || key == Key.RightAlt || key == Key.LeftCtrl || key == Key.RightCtrl ||
                key == Key.System || key == Key.CapsLock || key == Key.LWin || key == Key.RWin || key == Key.Delete ||
                key == Key.Clear || key == Key.Apps || key == Key.PageUp || key == Key.PageDown || key == Key.End ||
                key == Key.Home || Keyboard.Modifiers == ModifierKeys.Control)
                return true;

            return false;
        }

        /// <summary>
        /// Recognizes both new-item placeholder objects: the one DataGridHelper returns and
        /// CollectionView.NewItemPlaceholder.
        /// </summary>
        public bool IsNewItemPlaceholder(object referenceObject)
        {
            return referenceObject == DataGridHelper.GetDataGridNewItemsPlaceholder() ||
                   referenceObject == CollectionView.NewItemPlaceholder;
        }

        #endregion

        #region Drag & Drop helper

        /// <summary>
        /// Returns the row under targetElement when that element lies inside any of the drop
        /// targets, otherwise null. Every matching target maps to the same row ancestor of
        /// targetElement, and rows without an item are rejected.
        /// </summary>
        private static DataGridRow GetValidDropTarget(UIElement targetElement, IEnumerable<UIElement> dropTargets)
        {
            return dropTargets.Where(itm => itm.IsAncestorOf(targetElement))
                .Select(dropTarget => VisualHelperClass.FindVisualParent<DataGridRow>(targetElement))
                .FirstOrDefault(row => row?.Item != null);
        }

        #endregion
    }
}
