/*
 * Builds and maintains the shape element table of the DXF import tool, with one row view model per
 * Eyeshot block, grid column definitions, and commands to remove, rename and reposition blocks.
 * The row collection is wired back to the model: adding a row adds its block and block reference,
 * removing a row removes its block, and both then invalidate the model. Grid selection is mirrored
 * into the block references' Selected flags and into both the tool's and the model's selection
 * lists. A lone root block is handled through its entities. Removal snapshots each row's entities
 * before removing the row and hands them to the import view model's event. The view must call
 * SetInitialDataGrid before the grid-based commands and F2 handling run, because they read
 * DataGridControl.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using JetBrains.Annotations;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Resources;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.DxfImport.Tables.ShapeElement
{
    [UsedImplicitly]
    [PublicAPI]
    public class TableShapeElementViewModel : ViewModelBase
    {
        #region fields

        /// <summary>
        /// Set by the view through SetInitialDataGrid. The rename, position, remove and F2 paths
        /// all read the grid through this field.
        /// </summary>
        private TableDataGridBase dataGridControl;

        #endregion

        #region constructors and destructors

        public TableShapeElementViewModel([NotNull] DxfImportToolViewModel dxfImportToolViewModel)
        {
            DxfImportToolViewModel = dxfImportToolViewModel;
            // Rows are built from the model's block collection, and OnCollectionChanged later
            // edits the same collection.
            ShapeElements = DxfImportToolViewModel.DxfModel.Blocks;

            // The root block is listed only when it is the only block, and other blocks are
            // numbered from 1 in order. Blocks [root, A, B] give A=1 and B=2, and a model with
            // just the root gives root=1.
            int pos = 1;
            foreach (var element in ShapeElements)
            {
                if (element.Name != DxfImportToolViewModel.DxfModel.Blocks.RootBlockName)
                {
                    ShapeElementItemCollection.Add(new TableShapeElementItemViewModel(element, this, pos));
                    pos++;
                }
                else if (element.Name == DxfImportToolViewModel.DxfModel.Blocks.RootBlockName && ShapeElements.Count == 1)
                {
                    ShapeElementItemCollection.Add(new TableShapeElementItemViewModel(element, this, pos));
                }
            }

            // The handler is attached after the initial fill, so building the rows does not add
            // their blocks to the model a second time.
            ShapeElementItemCollection.CollectionChanged += OnCollectionChanged;
            ColumnsSource = new ObservableCollection<ColumnPropertyWrapper>();

            // Removal is disabled while the model has one block left, and the hotkeys come from
            // the data grid hotkey configuration.
            RemoveShapeElementCommand = new ActionRibbonCommand(OnRemoveShapeElementCommandExecute, OnRemoveShapeElementCommandCanExecute)
                {
                    HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.TableRemoveElement, typeof(IHotkeyConfigurationDataGrid))
                };
            RenameShapeElementCommand = new ActionRibbonCommand(OnRenameShapeElementCommandExecute)
                {
                    HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.TableRenameElement, typeof(IHotkeyConfigurationDataGrid))
                };
            PositionShapeElementCommand = new ActionRibbonCommand(OnPositionShapeElementCommandExecute);

            CreateColumns();
        }

        #endregion

        /// <summary>
        /// Identifies the columns; rename and F2 use the Name member to find the editable column.
        /// </summary>
        internal enum ShapeElementColumns
        {
            Key,
            Visible,
            Name,
            Import
        }

        #region properties

        public DxfImportToolViewModel DxfImportToolViewModel { get; set; }

        public global::devDept.Eyeshot.BlockKeyedCollection ShapeElements { get; }

        [NotNull]
        public ObservableCollection<TableShapeElementItemViewModel> ShapeElementItemCollection { get; } = new ObservableCollection<TableShapeElementItemViewModel>();

        [NotNull]
        public ReadOnlyCollection<TableShapeElementItemViewModel> VisibleShapeElements => new ReadOnlyCollection<TableShapeElementItemViewModel>(ShapeElementItemCollection.Where(m => m.Visible)
                                                                                                                                                            .ToList());

        [NotNull]
        public ObservableCollection<TableShapeElementItemViewModel> SelectedShapeElements { get; } = new ObservableCollection<TableShapeElementItemViewModel>();

        [CanBeNull]
        public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; }

        [CanBeNull]
        public TableDataGridBase DataGridControl
        {
            get => dataGridControl;
            set
            {
                // Only stores the grid; no change notification is raised.
                if (Equals(DataGridControl, value))
                {
                    return;
                }

                dataGridControl = value;
            }
        }

        [NotNull]
        public ActionRibbonCommand RemoveShapeElementCommand { get; }

        [NotNull]
        public ActionRibbonCommand RenameShapeElementCommand { get; }

        [NotNull]
        public ActionRibbonCommand PositionShapeElementCommand { get; }

        [NotNull]
        public Func<IList, bool> DeleteItemFunction => arg =>
                                                       {
                                                           if (!RemoveShapeElementCommand.CanExecute())
                                                           {
                                                               return false;
                                                           }

                                                           RemoveItems(arg.OfType<TableShapeElementItemViewModel>()
                                                                          .ToList());

                                                           return true;
                                                       };

        #endregion

        #region Methods

        /// <summary>
        /// An added row marks its block reference as selected, while a lone root block row, which
        /// has no reference, is tracked without a flag. Items of other types and non-root rows
        /// without a reference are ignored.
        /// </summary>
        public void SelectionChanged(SelectionChangedEventArgs e)
        {

            if (e.AddedItems.Count > 0)
            {
                foreach (var addedItem in e.AddedItems)
                {
                    var item = addedItem as TableShapeElementItemViewModel;

                    if (item != null)
                    {
                        if (item.ShapeElementBlockReference != null)
                        {
                            item.ShapeElementBlockReference.Selected = true;
                            SelectedShapeElements.Add(item);
                        }
                        else if (item.ShapeElement.Name == DxfImportToolViewModel.DxfModel.Blocks.RootBlockName && ShapeElements.Count == 1)
                        {
                            SelectedShapeElements.Add(item);
                        }
                    }
                }

                DxfImportToolViewModel.UpdateView();
            }

            if (e.RemovedItems.Count > 0)
            {
                foreach (var removedItem in e.RemovedItems)
                {
                    var item = removedItem as TableShapeElementItemViewModel;

                    if (item != null)
                    {
                        if (item.ShapeElementBlockReference != null)
                        {
                            item.ShapeElementBlockReference.Selected = false;
                            SelectedShapeElements.Remove(item);
                        }
                        else if (item.ShapeElement.Name == DxfImportToolViewModel.DxfModel.Blocks.RootBlockName && ShapeElements.Count == 1)
                        {
                            // For the lone root block, deselecting clears the Selected flag of
                            // each root entity.
                            foreach (var element in DxfImportToolViewModel.DxfModel.RootBlock.Entities)
                            {
                                element.Selected = false;
                                DxfImportToolViewModel.SelectedItems.Add(element);
                                DxfImportToolViewModel.DxfModel.SelectedItems.Add(element);
                            }

                            SelectedShapeElements.Remove(item);

                        }
                    }
                }

                DxfImportToolViewModel.UpdateView();
            }

            // Both selection lists are rebuilt from scratch after the view updates: normal rows
            // contribute their block references, and a lone root block contributes every root
            // entity, flagged as selected again.
            DxfImportToolViewModel.SelectedItems.Clear();
            DxfImportToolViewModel.DxfModel.SelectedItems.Clear();

            foreach (TableShapeElementItemViewModel shapeItem in SelectedShapeElements)
            {
                if (shapeItem.ShapeElementBlockReference != null)
                {
                    DxfImportToolViewModel.SelectedItems.Add(shapeItem.ShapeElementBlockReference);
                    DxfImportToolViewModel.DxfModel.SelectedItems.Add(shapeItem.ShapeElementBlockReference);
                }
                else if (shapeItem.ShapeElement.Name == DxfImportToolViewModel.DxfModel.Blocks.RootBlockName && ShapeElements.Count == 1)
                {
                    foreach (var element in DxfImportToolViewModel.DxfModel.RootBlock.Entities)
                    {
                        element.Selected = true;
                        DxfImportToolViewModel.SelectedItems.Add(element);
                        DxfImportToolViewModel.DxfModel.SelectedItems.Add(element);
                    }
                }
            }
        }

        public void SetInitialDataGrid(TableDataGridBase tableDataGridBase)
        {
            DataGridControl = tableDataGridBase;
        }

        public override void Cleanup()
        {
            ShapeElementItemCollection.ForEach(itm => itm.Cleanup());

            base.Cleanup();
        }

        public override void OnLanguageChanged()
        {
            // The grid is notified separately so it can refresh its translated texts.
            OnPropertyChanged(() => Translation);

            DataGridControl?.TranslationChanged();
            base.OnLanguageChanged();
        }

        public void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 starts editing the Name cell of the selected row, like the rename command, but
            // looks the column up in the grid's own ColumnsSource.
            if (e.Key == Key.F2)
            {
                ColumnPropertyWrapper nameColumn = DataGridControl.ColumnsSource.FirstOrDefault(w => w.ColumnIdentification.Equals(ShapeElementColumns.Name));
                int colIndex = DataGridControl.ColumnsSource.IndexOf(nameColumn);

                // The column's position in the column source is taken as its index in the grid's
                // Columns.
                if (DataGridControl.Columns.Count > colIndex)
                {
                    DataGridColumn column = DataGridControl.Columns[colIndex];

                    object selectedItem = DataGridControl.SelectedItem;

                    if (selectedItem != null)
                    {
                        DataGridControl.CurrentCell = new DataGridCellInfo(selectedItem, column);
                        DataGridControl.BeginEdit();
                    }
                }
            }
        }

        #endregion

        private void CreateColumns()
        {
            // dummyItem serves only as the typed target in the lambdas passed to Property.NameOf,
            // which provide the binding paths.
            TableShapeElementItemViewModel dummyItem = null;

            // Every column enables its cells through the row's Editable property.
            ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(ShapeElementColumns.Visible)
                {
                    Binding = Property.NameOf(() => dummyItem.Visible),
                    CellProperties = { IsEnabledBindingPath = Property.NameOf(() => dummyItem.Editable) },
                    ColumnProperties = { HeaderIconResource = "Eye16_Checked" }
                });


            ColumnsSource.Add(new TextColumnPropertyWrapper(ShapeElementColumns.Name)
                {
                    Binding = Property.NameOf(() => dummyItem.Name),
                    CellProperties = { IsEnabledBindingPath = Property.NameOf(() => dummyItem.Editable) },
                    ColumnProperties = { TranslationKey = "Tables_ShapeElements_Column_Description" }
                });
            // The Import column appears only when the import view model is not standalone.
            if (!DxfImportToolViewModel.ImportViewModel.IsStandalone)
            {
                ColumnsSource.Add(new CustomTemplateColumnPropertyWrapper(ShapeElementColumns.Import)
                    {
                        CustomDataTemplate = DataGridCellDataTemplateResource.TableItemShapeElementImportDataTemplate,
                        CellProperties = { IsEnabledBindingPath = Property.NameOf(() => dummyItem.Editable) }
                    });
            }
        }

        private List<global::devDept.Eyeshot.Entities.Entity> GetEntitiesOfShapeElement([NotNull]TableShapeElementItemViewModel shapeElement)
        {
            // ToList takes a snapshot, so the returned list stays fixed when the block's entities
            // change.
            return shapeElement.ShapeElement.Entities.ToList();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // A new row adds its block to the block collection and its block reference to the
                // model entities.
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (TableShapeElementItemViewModel item in e.NewItems)
                        {
                            ShapeElements.Add(item.ShapeElement);
                            DxfImportToolViewModel.DxfModel.Entities.Add(item.ShapeElementBlockReference);
                        }
                    }

                    DxfImportToolViewModel.DxfModel.Invalidate();

                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Blocks leave the model only while more than one block exists. RemoveItems
                    // removes rows one at a time, so this count is rechecked for each row, and the
                    // model is invalidated and marked modified in either case.
                    if (RemoveShapeElementCommand.CanExecute())
                    {
                        if (e.OldItems != null)
                        {
                            foreach (TableShapeElementItemViewModel item in e.OldItems)
                            {
                                ShapeElements.Remove(item.ShapeElement);
                            }
                        }
                    }

                    DxfImportToolViewModel.DxfModel.Invalidate();
                    DxfImportToolViewModel.SetModified();

                    break;
                // Replace, move and reset leave the model unchanged.
                case NotifyCollectionChangedAction.Replace:
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                case NotifyCollectionChangedAction.Reset:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void OnRemoveShapeElementCommandExecute()
        {
            List<TableShapeElementItemViewModel> selectedItems = DataGridControl.SelectedItems.OfType<TableShapeElementItemViewModel>()
                                                                                .ToList();
            RemoveItems(selectedItems);
        }

        /// <summary>
        /// With one block in the model nothing can be removed, whether that block is a lone root
        /// block or the last remaining block.
        /// </summary>
        private bool OnRemoveShapeElementCommandCanExecute(object obj)
        {
            if (ShapeElements.Count == 1)
            {
                return false;
            }

            return true;
        }

        private void OnRenameShapeElementCommandExecute()
        {
            // Uses this view model's own ColumnsSource rather than the grid's.
            ColumnPropertyWrapper nameColumn = ColumnsSource.FirstOrDefault(w => w.ColumnIdentification.Equals(ShapeElementColumns.Name));
            int colIndex = ColumnsSource.IndexOf(nameColumn);

            if (DataGridControl.Columns.Count > colIndex)
            {
                DataGridColumn column = DataGridControl.Columns[colIndex];
                object selectedItem = DataGridControl.SelectedItem;

                if (selectedItem != null)
                {
                    DataGridControl.CurrentCell = new DataGridCellInfo(selectedItem, column);
                    DataGridControl.BeginEdit();
                }
            }
        }

        private void OnPositionShapeElementCommandExecute()
        {
            // Only the first selected shape element row is moved.
            var selectedItem = DataGridControl.SelectedItems.OfType<TableShapeElementItemViewModel>()
                                              .ToList()
                                              .FirstOrDefault();

            if (selectedItem is not null)
            {
                if (selectedItem.ShapeElementBlockReference != null)
                {
                    // Translating by the vector from the bounding-box minimum to the origin puts
                    // that corner at (0, 0); a BoxMin of (10, 5, 0) gives a shift of (-10, -5, 0).
                    var startPosition = selectedItem.ShapeElementBlockReference.BoxMin;
                    var endPosition = new global::devDept.Geometry.Point3D(0, 0);

                    var vec = new global::devDept.Geometry.Vector3D(startPosition, endPosition);

                    selectedItem.ShapeElementBlockReference.Translate(vec);
                }

                // Entities are regenerated, the model invalidated and the view updated even when
                // the row has no block reference.
                DxfImportToolViewModel.DxfModel.Entities.Regen();
                DxfImportToolViewModel.DxfModel.Invalidate();
                DxfImportToolViewModel.UpdateView();
            }
        }

        private void RemoveItems(IReadOnlyList<TableShapeElementItemViewModel> selectedItems)
        {
            // Maps each removed row to a one-entry list holding its block and a snapshot of that
            // block's entities.
            var dictAddToShapeElements = new Dictionary<TableShapeElementItemViewModel, List<(global::devDept.Eyeshot.Block shapeElement, List<global::devDept.Eyeshot.Entities.Entity> entities)>>();

            foreach (TableShapeElementItemViewModel shapeElement in selectedItems)
            {
                var addToShapeElementTuples = new List<(global::devDept.Eyeshot.Block, List<global::devDept.Eyeshot.Entities.Entity>)>();

                List<global::devDept.Eyeshot.Entities.Entity> entities = GetEntitiesOfShapeElement(shapeElement);
                addToShapeElementTuples.Add((shapeElement.ShapeElement, entities));
                // Passing the same row twice would make Dictionary.Add throw.
                dictAddToShapeElements.Add(shapeElement, addToShapeElementTuples);

                // Removing the row fires OnCollectionChanged, which may take the block out of the
                // model before the event below is raised.
                ShapeElementItemCollection.Remove(shapeElement);
            }

            // The import view model receives all removed rows with their blocks and entities at
            // once, after every row has been removed.
            DxfImportToolViewModel.ImportViewModel.FireRemoveShapeElementTableItemEvent(dictAddToShapeElements);
        }
    }
}
