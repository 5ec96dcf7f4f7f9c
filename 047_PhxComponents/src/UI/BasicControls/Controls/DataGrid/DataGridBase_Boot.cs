/*
 * Constructs the grid. It creates the clipboard and cell commands, binds Ctrl hotkeys to them,
 * sets cell-or-row-header selection and disables the built-in clipboard copy in favour of the
 * commands. Unloading clears all columns and parks IsSelectedBindingPath in a field. Reloading
 * restores that path, hooks ColumnsSource again, rebuilds the columns and syncs column sort arrows
 * with the view's sort descriptions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Behavior;
using Phx.Components.UI.BasicControls.Converter;
using Phx.Components.UI.BasicControls.Enums;
using JetBrains.Annotations;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid
{
    public partial class DataGridBase
    {
        #region CommandBinings

        /// <summary>
        /// Raised for every ActualWidth change of a column registered through AddColumn.
        /// </summary>
        public event System.EventHandler<DataGridColumnWidthChangedEventArgs> ColumnWidthChanged;

        #endregion

        #region Private Fields

        /// <summary>
        /// Set by OnUnloaded and consumed by OnLoaded, which then rebuilds what unloading tore
        /// down.
        /// </summary>
        private bool wasUnloaded;
        /// <summary>
        /// Holds IsSelectedBindingPath between unload and load. Clearing the property rebuilds
        /// RowStyle without the IsSelected binding, and restoring it rebuilds the style with the
        /// binding.
        /// </summary>
        private string isSelectedBindingPathBackup;
        /// <summary>
        /// The grid's own ContextMenu, captured the first time PrepareContextMenu runs and restored
        /// when no selection-specific menu applies. It is cleared on unload.
        /// </summary>
        private ContextMenu dataGridContextMenu;
        /// <summary>
        /// Display index and item of the cell where a run of Tab presses started. SelectNextCell
        /// uses them to return to that column in the next row on Enter.
        /// </summary>
        private int firstTabbedDisplayIndex;
        private object firstTabbedItem;

        #endregion

        #region PropertyWrapper

        public ActionRibbonCommand CopyCommand { get; }

        public ActionRibbonCommand CutCommand { get; }

        public ActionRibbonCommand DeleteCellCommand { get; }

        public ActionRibbonCommand ResetCellCommand { get; }

        public ActionRibbonCommand ResetCellIfPossibleCommand { get; }

        public ActionRibbonCommand PasteCommand { get; }

        /// <summary>
        /// The default converter instance comes from the property metadata and is shared by every
        /// grid that does not assign its own.
        /// </summary>
        public DefaultPasteConverter PasteConverter
        {
            get => (DefaultPasteConverter)GetValue(PasteConverterProperty);
            set => SetValue(PasteConverterProperty, value);
        }

        #endregion

        public DataGridBase()
        {
            // Select-all is routed to OnSelectAllExecute, which only acts when multiple selection
            // is possible.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.SelectAll, OnSelectAllExecute));

            // Initialising RibbonCommands and their HotKeyConfiguration
            CutCommand = new ActionRibbonCommand(OnCutCommandExecute, OnCutCommandCanExecute, true)
            {
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Cut, typeof(IHotkeyConfigurationDataGrid))
            };
            CopyCommand = new ActionRibbonCommand(OnCopyCommandExecute, OnCopyCommandCanExecute, true)
            {
                LabelTranslationKey = "CopyTableControlContextMenu",
                KeyTipAccessTextKey = "CopyInputGesture",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Copy, typeof(IHotkeyConfigurationDataGrid))
            };
            PasteCommand = new ActionRibbonCommand(OnPasteCommandExecute, OnPasteCommandCanExecute, true)
            {
                LabelTranslationKey = "PasteTableControlContextMenu",
                KeyTipAccessTextKey = "PasteInputGesture",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Paste, typeof(IHotkeyConfigurationDataGrid))
            };
            DeleteCellCommand = new ActionRibbonCommand(OnDeleteCellCommandExecute, OnDeleteCommandCanExecute, true)
            {
                LabelTranslationKey = "DeleteTableControlContextMenu",
                KeyTipAccessTextKey = "DeleteInputGesture",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Remove, typeof(IHotkeyConfigurationDataGrid))
            };
            ResetCellCommand = new ActionRibbonCommand(OnResetCellCommandExecute, OnResetCellCommandCanExecute, true)
            {
                LabelTranslationKey = "ResetTableControlContextMenu",
            };
            ResetCellIfPossibleCommand = new ActionRibbonCommand(OnDeleteCellCommandExecute, ResetCellIfPossibleCommandCanExecute, true)
            {
                LabelTranslationKey = "ResetTableControlContextMenu",
            };

            // Each key binding pairs the configured hotkey's key with the Ctrl modifier.
            InputBindings.Add(new KeyBinding
            {
                Key = CutCommand.HotKey.Key,
                Modifiers = ModifierKeys.Control,
                Command = CutCommand
            });
            InputBindings.Add(new KeyBinding
            {
                Key = CopyCommand.HotKey.Key,
                Modifiers = ModifierKeys.Control,
                Command = CopyCommand
            });
            InputBindings.Add(new KeyBinding
            {
                Key = PasteCommand.HotKey.Key,
                Modifiers = ModifierKeys.Control,
                Command = PasteCommand
            });

            AllowDrop = false;

            // Users can select single cells or whole rows via the row header.
            SelectionUnit = DataGridSelectionUnit.CellOrRowHeader;

            // Built-in copy is off, so copying goes only through CopyCommand.
            ClipboardCopyMode = DataGridClipboardCopyMode.None;

            Unloaded += OnUnloaded;
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Reset is enabled when any selected cell is editable and has a value to reset to.
        /// </summary>
        private bool OnResetCellCommandCanExecute(object obj)
        {
            return SelectedCells.Any(cell => DataGridHelper.CanEdit(cell) && DataGridHelper.CanResetValue(cell));
        }

        private void OnResetCellCommandExecute()
        {
            ResetContentOfSelectedCells();
        }


        /// <summary>
        /// After an unload, this method clears a multi-selection, restores the parked
        /// IsSelectedBindingPath and re-attaches the ColumnsSource handler exactly once. If the
        /// columns were removed, it rebuilds them from ColumnsSource.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (wasUnloaded)
            {
                if (SelectionMode != DataGridSelectionMode.Single)
                    SelectedItems.Clear();

                IsSelectedBindingPath = isSelectedBindingPathBackup;

                isSelectedBindingPathBackup = null;
                wasUnloaded = false;

                if (ColumnsSource != null)
                {
                    WeakEventManager<ObservableCollection<ColumnPropertyWrapper>, NotifyCollectionChangedEventArgs>.
                        RemoveHandler(ColumnsSource, nameof(INotifyCollectionChanged.CollectionChanged),
                            OnColumnSourceChanged);
                    WeakEventManager<ObservableCollection<ColumnPropertyWrapper>, NotifyCollectionChangedEventArgs>.
                        AddHandler(ColumnsSource, nameof(INotifyCollectionChanged.CollectionChanged),
                            OnColumnSourceChanged);

                    // OnUnloaded cleared Columns, so a reload normally rebuilds them here.
                    if (!Columns.Any())
                        InitialColumns(this, ColumnsSource);
                }
            }

            // To be able to react on early sorting description setting, this is executed on loaded.
            if (ItemsSource is ICollectionView collectionView)
            {
                // Marks columns whose SortMemberPath matches a sort description. Example: a
                // description on "Name", Descending, gives the column sorted by Name a descending
                // arrow.
                foreach (var collectionViewSortDescription in collectionView.SortDescriptions)
                {
                    var column =
                        Columns.FirstOrDefault(c => c.SortMemberPath == collectionViewSortDescription.PropertyName);

                    if (column != null)
                    {
                        column.SortDirection = collectionViewSortDescription.Direction;
                    }
                }
            }
        }

        /// <summary>
        /// Sort descriptions are copied before calling the base method and re-added afterwards, but
        /// only when the new items source is null.
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // Keep the sort descriptions when the items source becomes null.
            SortDescription[] sortDescriptions = null;
            if (newValue == null)
                sortDescriptions = Items.SortDescriptions.ToArray();

            base.OnItemsSourceChanged(oldValue, newValue);

            if (sortDescriptions != null)
            {
                foreach (var sortDescription in sortDescriptions)
                {
                    Items.SortDescriptions.Add(sortDescription);
                }
            }
        }

        /// <summary>
        /// Coerce callback that returns the value unchanged.
        /// </summary>
        private static object OnCoerceItemsSourceProperty(DependencyObject d, object baseValue)
        {
            return baseValue;
        }

        /// <summary>
        /// Clearing IsSelectedBindingPath first rebuilds the row style without the IsSelected
        /// binding while the grid is out of the tree.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            wasUnloaded = true;
            isSelectedBindingPathBackup = IsSelectedBindingPath;
            IsSelectedBindingPath = null;

            // Removes all columns and their handlers; OnLoaded builds them again.
            ClearColumns();

            firstTabbedItem = null;
            dataGridContextMenu = null;
        }
    }
}
