/*
 * Edits a working copy of one shape line's multi-step narrowing items in a data grid, then writes
 * it back to the shape line. The constructor copies each item into a wrapper, groups and orders
 * the rows by step and position through a live-sorted collection view, builds the columns, and
 * wires up the context menu commands. Those commands add, remove, copy and paste rows: copy and
 * paste pass serialized items through the clipboard under a private format, and add and remove
 * renumber the items in a step. Changes reach the shape line only when Apply replaces its
 * calculation list with copies of the rows. InitPositionsOfAllSteps instead replaces the rows with
 * a freshly calculated set.
 */
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.Base.Table.TableItem.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingElementInfo;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Technique.YarnAndYarnCarrier.MachineYarn;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeNarrowingLook;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthNarrowing;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.VmControls.Shape.MultiStepNarrowingDistance
{
    public class MultiStepNarrowingDistanceViewModel : ViewModelBase, IHotkeyConfigurationTableControlBase, IMultiStepDistanceBaseViewModel
    {
        #region Properties
        public IShapeOverlapWidthNarrowingViewModel ShapeOverlapWidthNarrowingViewModel { get; } = Factory.GetShapeOverlapWidthNarrowingViewModel();
        public IShapeNarrowingLookViewModel ShapeNarrowingLookViewModel { get; } = Factory.GetShapeNarrowingLookViewModel();
        /// <summary>
        /// Starts as an empty list, so it is not null before any selection; each selection change
        /// replaces it with the grid's own SelectedCells.
        /// </summary>
        [NotNull]
        public IList<DataGridCellInfo> SelectedDataGridCells { get; private set; } = Enumerable.Empty<DataGridCellInfo>().ToList();
        /// <summary>
        /// List of the items selected in the control.
        /// </summary>
        [NotNull]
        public IList SelectedDataGridItems { get; private set; } = Enumerable.Empty<object>().ToList();
        #endregion

        #region menu paste and copy

        /// <summary>
        /// Paste overwrites the value columns of the selected rows with items read from the
        /// clipboard; copy writes the selected rows there.
        /// </summary>
        public ActionRibbonCommand<IList> PasteItemCommand { get; }
        public ActionRibbonCommand<IList> CopyItemCommand { get; }

        /// <summary>
        /// Clipboard format name shared by copy, paste and CanPaste, so only data written by this
        /// table's copy enables paste.
        /// </summary>
        internal static string CopyPasteFormatString => "Table_MultiStepNarrowing";

        #endregion menu paste and copy

        #region menu item context before and context after

        /// <summary>
        /// Both add commands insert one new row next to the single selected row, inside the same
        /// step.
        /// </summary>
        public ActionRibbonCommand<IEnumerable> AddItemAfterContextCommand { get; }

        public ActionRibbonCommand<IEnumerable> AddItemBeforeContextCommand { get; }

        #endregion menu item context before and context after
        /// <summary>
        /// Every row wraps a new item created by the shape line's multi-step narrowing data and
        /// filled with CopyTo. Edits in the table therefore stay off the shape line until Apply
        /// copies them back.
        /// </summary>
        public MultiStepNarrowingDistanceViewModel(ITableItemShapeLineViewModel tableItemShapeLineViewModel)
        {
            MultiStepNarrowingItems = new ObservableCollection<MultiStepNarrowingDistanceItemWrapperViewModel>();

            TableItemShapeLineViewModel = tableItemShapeLineViewModel;

            // Search for relevant module narrowing info
            IKnittingActionViewModelBase actionViewModel = TableItemShapeLineViewModel.MultiStepNarrowingViewModel.FillingKnittingActionViewModel
                                                            ?? TableItemShapeLineViewModel.MultiStepNarrowingViewModel.DefaultFillingKnittingActionViewModel;
            // Narrowing info exists only when the filling action (or the default one when none is
            // set) is a module. Otherwise ModuleNarrowingInfoViewModel stays null and the combo
            // box columns have no items source.
            if (actionViewModel is IModuleViewModelBase moduleViewModel)
            {
                // Takes the first regionized module whose region kind matches the module's active
                // region kind; with no match the info is null.
                IRegionizedModuleViewModel? regionizedModuleViewModel = moduleViewModel.RegionizedModuleViewModels.FirstOrDefault(itm => itm.RegionKind == moduleViewModel.ActiveRegionKind);
                ModuleNarrowingInfoViewModel = regionizedModuleViewModel?.ModuleNarrowingInfoViewModel;
            }

            // Initializing Multistep narrowing item
            foreach (IMultiStepNarrowingItemRefViewModel multistepnarrowingItemViewModel in TableItemShapeLineViewModel.MultiStepNarrowingViewModel.MultiStepNarrowingItemCollection)
            {
                IMultiStepNarrowingItemRef newMultiStepNarrowingItem = TableItemShapeLineViewModel.MultiStepNarrowingViewModel.DataItem.CreateMultiStepNarrowingItem();
                multistepnarrowingItemViewModel.DataItem.CopyTo(newMultiStepNarrowingItem);

                MultiStepNarrowingDistanceItemWrapperViewModel multiStepNarrowingWrapperViewModel = new(this, newMultiStepNarrowingItem);

                MultiStepNarrowingItems.Add(multiStepNarrowingWrapperViewModel);
            }

            // Init grid view
            CollectionView = new ListCollectionView(MultiStepNarrowingItems);

            // Make sure that you can modify order on fly
            if (CollectionView.CanChangeLiveSorting)
            {
                // The null variable only lets Property.NameOf take property names from a typed
                // expression; the expression is not evaluated, so the null is never dereferenced.
                MultiStepNarrowingDistanceItemWrapperViewModel? dummyItem = null;

                // Rows are ordered by StepIndex, then by Index within a step. For example, (step
                // 1, index 2) comes after (step 1, index 0) and before (step 2, index 0). When the
                // view cannot live-sort, no sort is added and rows keep collection order.
                CollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.StepIndex), ListSortDirection.Ascending));
                CollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.Index), ListSortDirection.Ascending));

                // Live sorting re-sorts a row as soon as its StepIndex or Index changes, so
                // renumbering by add and remove moves rows without rebuilding the view.
                CollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.StepIndex));
                CollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.Index));

                CollectionView.IsLiveSorting = true;
            }

            // Builds ColumnsSource: one distance column and two combo box columns.
            CreateColumns();

            // Table commands.
            SelectionChangedCommand = new ActionCommand<TableDataGridBase?>(OnSelectionChangedCommandExecute);
            // Remove, add before and add after receive the grid's selected items as their
            // parameter.
            RemoveMultiStepNarrowingCommand = new ActionRibbonCommand<IEnumerable?>(OnRemoveItemCommandExecute, OnRemoveItemCommandCanExecute)
            {
                LabelTranslationKey = "MultiStepNarrowingTable_ContextMenu_RemoveItem"
            };
            InitPositionsOfAllStepsCommand = new ActionRibbonCommand(OnInitPositionsOfAllStepsExecute)
            {
                LabelTranslationKey = "MultiStepNarrowingTable_ContextMenu_InitPositionsOfAllSteps"
            };
            AddItemBeforeContextCommand = new ActionRibbonCommand<IEnumerable?>(OnAddItemBeforeContextCommandExecute, OnAddItemBeforeOrAfterCommandCanExecute)
            {
                LabelTranslationKey = "MultiStepNarrowingTable_ContextMenu_AddItemBefore"
            };
            AddItemAfterContextCommand = new ActionRibbonCommand<IEnumerable?>(OnAddItemAfterContextCommandExecute, OnAddItemBeforeOrAfterCommandCanExecute)
            {
                LabelTranslationKey = "MultiStepNarrowingTable_ContextMenu_AddItemAfter"
            };
            CopyItemCommand = new ActionRibbonCommand<IList>(OnCopyItemCommandExecute, OnCopyItemCommandCanExecute)
            {
                LabelTranslationKey = "CopyTableControlContextMenu"
            };
            // CanPaste ignores its parameter and only checks the clipboard for this table's
            // format.
            PasteItemCommand = new ActionRibbonCommand<IList>(OnPasteItemCommandExecute, CanPaste)
            {
                LabelTranslationKey = "PasteTableControlContextMenu"
            };
        }

        #region Context Menu Methods

        /// <summary>
        /// True only for a non-null list that holds at least one row wrapper; other object types in
        /// the selection are ignored.
        /// </summary>
        private static bool OnCopyItemCommandCanExecute(IList? parameter)
        {
            if (parameter != null)
            {
                if (parameter.OfType<MultiStepNarrowingDistanceItemWrapperViewModel>().ToList().Count == 0)
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        private bool CanPaste(object? parameter)
        {
            return Clipboard.ContainsData(CopyPasteFormatString);
        }

        /// <summary>
        /// Get list of step narrowings from Clipboards
        /// </summary>
        private void GetItemsFromClipboard(out List<IMultiStepNarrowingItemRef> itemsFromClipboard)
        {
            // The out list is always created, so callers get an empty list rather than null when
            // the clipboard has no matching data.
            itemsFromClipboard = new List<IMultiStepNarrowingItemRef>();

            if (!Clipboard.ContainsData(CopyPasteFormatString))
            {
                return;
            }

            IMultiStepNarrowingRefViewModel multiStepNarrowingParent = TableItemShapeLineViewModel.MultiStepNarrowingViewModel;

            // The data is read back as the byte array that the copy command stores.
            byte[] htmlbytes = (byte[])Clipboard.GetData(CopyPasteFormatString);
            using (MemoryStream memoryStream = new(htmlbytes))
            {
                YDocument clipboardContentDocument = YDocument.Load(memoryStream);

                // A document without a root yields no items.
                if (clipboardContentDocument.Root == null)
                {
                    return;
                }

                // Convert clipboard xmlElement with MultistepNarrowing elements with local schema definition to IDataContract Type.
                foreach (YElement multistepNarrowingElement in clipboardContentDocument.Root.Elements())
                {
                    // Each child element of the root becomes one new item, created by the shape
                    // line's multi-step narrowing and loaded from that element.
                    IMultiStepNarrowingItemRef multiStepNarrowingItemRef = multiStepNarrowingParent.CreateMultiStepNarrowingItem();

                    multiStepNarrowingItemRef.Load(multistepNarrowingElement);

                    itemsFromClipboard.Add(multiStepNarrowingItemRef);
                }
            }
        }

        private void OnPasteItemCommandExecute(IList? parameter)
        {
            List<MultiStepNarrowingDistanceItemWrapperViewModel> wrapperItemsFromClipboard = new();
            List<IMultiStepNarrowingItemRef> multiStepItems;

            GetItemsFromClipboard(out multiStepItems);

            List<MultiStepNarrowingDistanceItemWrapperViewModel> selectedItems = parameter.OfType<MultiStepNarrowingDistanceItemWrapperViewModel>().ToList();

            // Paste needs both a selection and at least one clipboard item; otherwise nothing
            // changes.
            if (selectedItems.Count == 0 || multiStepItems.Count == 0)
            {
                return;
            }

            wrapperItemsFromClipboard.AddRange(selectedItems);

            // The counter walks the clipboard items cyclically over the selected rows. With 2
            // clipboard items and 5 selected rows, rows get items 0, 1, 0, 1, 0.
            int counter = 0;
            // The edits of every row are grouped in one transaction unit that ends with this using
            // block.
            using (new TransactionUnit(TransactionId.EditMultiStepNarrowingItems))
            {
                foreach (MultiStepNarrowingDistanceItemWrapperViewModel row in wrapperItemsFromClipboard)
                {
                    IMultiStepNarrowingItemRef? stepNarrowingSingleCell = multiStepItems[counter];

                    if (row != null)
                    {
                        // Only distance, narrowing look and overlap width are taken over; each row
                        // keeps its own step and position.
                        row.Distance = stepNarrowingSingleCell.Distance;
                        row.ShapeNarrowingLook = stepNarrowingSingleCell.ShapeNarrowingLook;
                        row.ShapeOverlapWidthNarrowing = stepNarrowingSingleCell.ShapeOverlapWidthNarrowing;
                    }

                    // To paste rows in single column.
                    counter = counter + 1 < multiStepItems.Count ? counter + 1 : 0;
                }
            }
        }

        /// <summary>
        /// Serializes each selected row's data item as a "MultiStepNarrowing" element under a
        /// "TableItems" element and stores the saved document as bytes under CopyPasteFormatString.
        /// </summary>
        private void OnCopyItemCommandExecute(IList? parameter)
        {
            List<MultiStepNarrowingDistanceItemWrapperViewModel> itemsToCopy = new();
            List<MultiStepNarrowingDistanceItemWrapperViewModel> selectedItems = parameter.OfType<MultiStepNarrowingDistanceItemWrapperViewModel>().ToList();

            if (!selectedItems.Any())
            {
                return;
            }

            itemsToCopy.AddRange(selectedItems);

            using (MemoryStream mmStream = new())
            {
                YDocument clipboardDocument = new();
                // The storage schema is loaded at its latest version before any item is saved with
                // it.
                IStorageSchema storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                storageSchema.LoadLatestSchema();
                YElement copiedTableItems = new YElement("TableItems");
                clipboardDocument.Root.Add(copiedTableItems);
                foreach (MultiStepNarrowingDistanceItemWrapperViewModel item in itemsToCopy)
                {
                    YElement itemElement = item.DataItem.Save(storageSchema, new YElement("MultiStepNarrowing"));
                    copiedTableItems.Add(itemElement);
                }

                clipboardDocument.Save(mmStream);
                // ToArray copies only the written bytes, so the clipboard holds just the document.
                byte[] clipBoardBytes = mmStream.ToArray();
                // The clipboard is cleared before the data is set. If SetData throws, the
                // exception is swallowed and the clipboard stays empty, which also turns CanPaste
                // false.
                Clipboard.Clear();
                try
                {
                    Clipboard.SetData(CopyPasteFormatString, clipBoardBytes);
                }
                catch
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Removal must leave at least one row in the step. The step is taken from the first
        /// selected row.
        /// </summary>
        private bool OnRemoveItemCommandCanExecute(IEnumerable? parameter)
        {
            if (parameter is not IList list)
            {
                return false;
            }

            List<MultiStepNarrowingDistanceItemWrapperViewModel> multiStepItems = list.OfType<MultiStepNarrowingDistanceItemWrapperViewModel>().ToList();

            // For example, with 3 rows in step 1, selecting 2 of them allows removal (3 > 2), but
            // selecting all 3 does not.
            return multiStepItems.Count > 0 && MultiStepNarrowingItems.Count(itm => itm.StepIndex == multiStepItems.First().StepIndex) > multiStepItems.Count;
        }

        private void OnRemoveItemCommandExecute(IEnumerable? parameter)
        {
            List<MultiStepNarrowingDistanceItemWrapperViewModel> selectedItems = parameter.OfType<MultiStepNarrowingDistanceItemWrapperViewModel>().ToList();

            foreach (MultiStepNarrowingDistanceItemWrapperViewModel currentItem in selectedItems)
            {
                // After each removal, the remaining rows of that step are renumbered 0..n-1,
                // keeping their order. For example, indexes 0, 1, 2 with 1 removed become 0, 1.
                MultiStepNarrowingItems.Remove(currentItem);

                // Sort items in the same steps. Reset Index.
                List<MultiStepNarrowingDistanceItemWrapperViewModel> items = MultiStepNarrowingItems.Where(itm => itm.StepIndex == currentItem.StepIndex).OrderBy(itm => itm.Index).ToList();
                for (int i = 0; i < items.Count; i++)
                {
                    items[i].Index = (ushort)i;
                }
            }
        }

        /// <summary>
        /// Before and after differ only in the flag passed to the shared insert method.
        /// </summary>
        private void OnAddItemBeforeContextCommandExecute(IEnumerable? list)
        {
            AddItemBeforeOrAfterItem(list, false);
        }

        private void OnAddItemAfterContextCommandExecute(IEnumerable? list)
        {
            AddItemBeforeOrAfterItem(list, true);
        }

        /// <summary>
        /// The can-execute check allows exactly one selected row, so the loop inserts one item. The
        /// new wrapper is appended to the collection, and live sorting puts it in place by step and
        /// index.
        /// </summary>
        private void AddItemBeforeOrAfterItem(IEnumerable? list, bool isAfter)
        {
            List<MultiStepNarrowingDistanceItemWrapperViewModel> selectedItems = list.OfType<MultiStepNarrowingDistanceItemWrapperViewModel>().ToList();

            foreach (MultiStepNarrowingDistanceItemWrapperViewModel currentItem in selectedItems)
            {
                // The new item is created by the shape line's multi-step narrowing data, as in the
                // constructor.
                IMultiStepNarrowingItemRef item = TableItemShapeLineViewModel.MultiStepNarrowingViewModel.DataItem.CreateMultiStepNarrowingItem();

                List<MultiStepNarrowingDistanceItemWrapperViewModel> steps = MultiStepNarrowingItems.Where(itm => itm.StepIndex == currentItem.StepIndex).ToList();

                // The new item takes the selected row's step, so it joins the same group whose
                // indexes are shifted below.
                item.SteppingRowIndex = currentItem.StepIndex;

                MultiStepNarrowingDistanceItemWrapperViewModel newItemViewModel;
                if (!isAfter)
                {
                    // Add new item before current.
                    // Increase Index foreach current and then put current to current position.
                    ushort currentIndex = currentItem.Index;
                    // For example, inserting before index 1 in a step with 0, 1, 2 shifts the rows
                    // to 0, 2, 3, and the new item takes 1.
                    List<MultiStepNarrowingDistanceItemWrapperViewModel> itemsToChange = steps.Where(itm => itm.Index >= currentItem.Index).OrderBy(itm => itm.Index).ToList();
                    // Rows are shifted from the highest index down, so each row moves into a value
                    // just vacated and no two rows share an index during the loop.
                    for (int i = itemsToChange.Count; i > 0; i--)
                    {
                        itemsToChange[i - 1].Index++;
                    }

                    item.Index = currentIndex;
                }
                else
                {
                    // Add new item after current.
                    // Increase Index of all items after current and then put current after current.

                    ushort currentIndex = currentItem.Index;

                    // Only rows after the selected one move up. For example, inserting after index
                    // 1 in 0, 1, 2 turns 2 into 3, and the new item takes 2.
                    foreach (MultiStepNarrowingDistanceItemWrapperViewModel itemToChange in steps.Where(itm => itm.Index > currentItem.Index).OrderBy(itm => itm.Index))
                    {
                        itemToChange.Index++;
                    }

                    item.Index = currentIndex;
                    item.Index++;
                }

                newItemViewModel = new MultiStepNarrowingDistanceItemWrapperViewModel(this, item);

                MultiStepNarrowingItems.Add(newItemViewModel);
            }
        }

        /// <summary>
        /// Exactly one row wrapper must be selected; a null list is not handled here.
        /// </summary>
        private static bool OnAddItemBeforeOrAfterCommandCanExecute(IEnumerable? list)
        {
            return list.OfType<MultiStepNarrowingDistanceItemWrapperViewModel>().Count() == 1;
        }

        #endregion

        #region Table commands (that's not SMS)

        /// <summary>
        /// Copy and paste are taken from the grid on each selection change, so they stay null until
        /// the first selection.
        /// </summary>
        public ActionRibbonCommand? CopyCommand { get; set; }

        public ActionRibbonCommand? PasteCommand { get; set; }

        public ActionRibbonCommand InitPositionsOfAllStepsCommand { get; }

        public ActionRibbonCommand<IEnumerable?> RemoveMultiStepNarrowingCommand { get; }

        public ActionCommand<TableDataGridBase?> SelectionChangedCommand { get; }

        /// <summary>
        /// A null grid is ignored, so the previous selection and commands stay in place.
        /// </summary>
        private void OnSelectionChangedCommandExecute(TableDataGridBase? tableDataGridBase)
        {
            if (tableDataGridBase == null)
            {
                return;
            }

            SelectedDataGridCells = tableDataGridBase.SelectedCells;
            SelectedDataGridItems = tableDataGridBase.SelectedItems;

            CopyCommand = tableDataGridBase.CopyCommand;
            PasteCommand = tableDataGridBase.PasteCommand;
            // CurrentDataGrid ignores null, so the last grid stays current for hotkey handling.
            CurrentDataGrid = tableDataGridBase;

            SelectionChanged();
        }

        private static void SelectionChanged()
        {
        }

        private void OnInitPositionsOfAllStepsExecute()
        {
            // The calculation result is read back from the shape line's
            // MultiStepNarrowingForCalculation and copied into new wrapper rows.
            IShapeToForm shapeToForm = DependencyInjectionFactory.GetInstance<IShapeToForm>();
            ISingleShapeData singleShape = TableItemShapeLineViewModel.SingleShapeDataViewModel.SingleShape;

            // Rows are replaced only when the calculation reports success. On failure the current
            // rows stay unchanged.
            if (shapeToForm.CalculateMultiStepsOfNarrowingAndWideningInFormForDialogData(singleShape, false, TableItemShapeLineViewModel))
            {
                IMultiStepNarrowingRef multiStepNarrowingItems = TableItemShapeLineViewModel.DataItem.MultiStepNarrowingForCalculation;

                // Clear and re-add go through the observable collection, so the live-sorted view
                // follows the new rows.
                MultiStepNarrowingItems.Clear();

                foreach (IMultiStepNarrowingItemRef multistepnarrowingItemViewModel in multiStepNarrowingItems.MultiStepNarrowingItems)
                {
                    IMultiStepNarrowingItemRef newMultiStepNarrowingItem = TableItemShapeLineViewModel.MultiStepNarrowingViewModel.DataItem.CreateMultiStepNarrowingItem();
                    multistepnarrowingItemViewModel.CopyTo(newMultiStepNarrowingItem);

                    MultiStepNarrowingDistanceItemWrapperViewModel multiStepNarrowingWrapper = new MultiStepNarrowingDistanceItemWrapperViewModel(this, newMultiStepNarrowingItem);

                    MultiStepNarrowingItems.Add(multiStepNarrowingWrapper);
                }
            }

            // StepCount is raised on both outcomes, because it is derived from the rows.
            OnPropertyChanged(() => StepCount);
        }
        #endregion

        #region custom properties

        /// <summary>
        /// Negates the line's X stepping in stitches; for example, 3 gives -3.
        /// </summary>
        public int Narrowing => TableItemShapeLineViewModel.LineSteppingXInStitches * -1;

        /// <summary>
        /// This is the highest StepIndex, not the number of distinct steps. For example, step
        /// indexes 1, 1, 2 give 2; an empty table gives 0.
        /// </summary>
        public int StepCount => MultiStepNarrowingItems.Any() ? MultiStepNarrowingItems.Max(itm => itm.StepIndex) : 0;

        /// <summary>
        /// A main line shows the main-line label. A line with a main line shows the translated step
        /// label followed by Index in a width of two. Any other line gets an empty header.
        /// </summary>
        public string RowHeader
        {
            get
            {
                string header = string.Empty;

                if (TableItemShapeLineViewModel.IsMainLine)
                {
                    header = Translation["MultiStepNarrowingDistanceViewModel_RowHeader_Mainline"].ToString();
                }
                else if (TableItemShapeLineViewModel.GetMainLine() != null)
                {
                    header = $"{Translation["MultiStepNarrowingDistanceViewModel_RowHeader_Step"]} {Index,2}";
                }

                return header;
            }
        }

        internal int Index
        {
            get
            {
                // Only a subline with a resolvable main line gets a non-zero value. For example,
                // main line SortIndex 4 and subline SortIndex 6 give 2.
                if (TableItemShapeLineViewModel.IsSubLine)
                {
                    if (TableItemShapeLineViewModel.GetMainLine() is ITableItemShapeLineViewModel mainLine)
                    {
                        // We are in subline - so SortIndex of parent must be smaller than our ourselves. Calculating the difference will give us the apropriate step index
                        return TableItemShapeLineViewModel.SortIndex - mainLine.SortIndex;
                    }
                }

                return 0;
            }
        }

        #endregion custom properties
        public ListCollectionView CollectionView { get; }

        public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; private set; }

        /// <summary>
        /// Null when the action is not a module or no regionized module matches the active region;
        /// the combo box columns read their items from it.
        /// </summary>
        public IModuleNarrowingInfoViewModel? ModuleNarrowingInfoViewModel { get; }

        /// <summary>
        /// The editable working rows. They are shown through CollectionView and written back by
        /// Apply.
        /// </summary>
        public ObservableCollection<MultiStepNarrowingDistanceItemWrapperViewModel> MultiStepNarrowingItems { get; }
        #region current data grid
        private DataGridBase? currentDataGrid;
        /// <summary>
        /// The setter ignores null, so once a grid has been set it stays set.
        /// </summary>
        public DataGridBase? CurrentDataGrid
        {
            get => currentDataGrid;
            set
            {
                if (value != null)
                {
                    currentDataGrid = value;
                }
            }
        }
        #endregion current data grid
        public ITableItemShapeLineViewModel TableItemShapeLineViewModel { get; }

        #region hotkeys
        /// <summary>
        /// Hotkeys are handled here only when a grid is known and holds keyboard focus; every other
        /// case goes to the base handler.
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            // Handle hotkey on accages the hotkey actions of the selected type
            HotkeyActions action = HotkeyConfiguration.GetHotKeyAction(this, e);

            // if the currentDataGrid is NULL we can do nothing so handle it from the underlying control
            if (currentDataGrid == null)
            {
                return base.HandleHotKey(e);
            }
            // if the currentDataGrid is not with the keyboardfocus we can do nothing so handle it from the underlying control
            if (!currentDataGrid.IsKeyboardFocusWithin)
            {
                return base.HandleHotKey(e);
            }
            switch (action)
            {
                // element type row operations
                case HotkeyActions.elementTypeRowCopy:
                    // Copy and paste consume the key whenever rows are selected, even when the
                    // command cannot execute. With no selection they fall through to the base
                    // handler.
                    if (currentDataGrid.SelectedItems.Count > 0)
                    {
                        if (CopyItemCommand.CanExecute(currentDataGrid.SelectedItems))
                        {
                            CopyItemCommand.Execute(currentDataGrid.SelectedItems);
                        }
                        return true;
                    }
                    break;
                case HotkeyActions.elementTypeRowPaste:
                    if (currentDataGrid.SelectedItems.Count > 0)
                    {
                        if (PasteItemCommand.CanExecute(currentDataGrid.SelectedItems))
                        {
                            PasteItemCommand.Execute(currentDataGrid.SelectedItems);
                        }
                        return true;
                    }
                    break;
                // Delete always consumes the key once the grid has focus, whether or not the
                // removal is allowed.
                case HotkeyActions.elementTypeRowDelete:
                    if (RemoveMultiStepNarrowingCommand.CanExecute(currentDataGrid.SelectedItems))
                    {
                        RemoveMultiStepNarrowingCommand.Execute(currentDataGrid.SelectedItems);
                    }
                    return true;
            }

            return base.HandleHotKey(e);
        }
        #endregion hotkeys

        /// <summary>
        /// The table rows become the shape line's calculation list, and the shape line then applies
        /// that list. Items added to the list are copies, so the rows stay independent afterwards.
        /// </summary>
        public void Apply()
        {
            // Get multistep narrowing item with calculated values.
            IMultiStepNarrowingRef multiStepToCalculatedList = TableItemShapeLineViewModel.DataItem.MultiStepNarrowingForCalculation;

            // Cleanup old values.
            List<IMultiStepNarrowingItemRef> calculatedItemsToDelete = multiStepToCalculatedList.MultiStepNarrowingItems.ToList();
            // The list is snapshotted with ToList before deleting, so deletions do not change the
            // sequence being iterated.
            foreach (IMultiStepNarrowingItemRef item in calculatedItemsToDelete)
            {
                multiStepToCalculatedList.DeleteMultiStepNarrowingItem(item, true);
            }

            // Rows are added in collection order, not in the sorted view order.
            foreach (MultiStepNarrowingDistanceItemWrapperViewModel item in MultiStepNarrowingItems)
            {
                IMultiStepNarrowingItemRef copyItem = multiStepToCalculatedList.CreateMultiStepNarrowingItem();
                item.DataItem.CopyTo(copyItem);
                multiStepToCalculatedList.AddMultiStepNarrowingItem(copyItem, true);
            }

            // Only the final apply call runs inside the transaction unit; the clearing and
            // refilling above run before it starts.
            using (new TransactionUnit(TransactionId.ApplyMultiStepNarrowingFromCalculation))
            {
                TableItemShapeLineViewModel.DataItem.ApplyMultiStepNarrowingFromCalculation();
            }
        }

        /// <summary>
        /// Public entry to the same recalculation the context menu command runs.
        /// </summary>
        public void InitPositionsOfAllSteps()
        {
            OnInitPositionsOfAllStepsExecute();
        }

        /// <summary>
        /// The distance column takes whole numbers within the configured minimum and maximum and
        /// allows an empty value. Each combo box column binds its cell to the row's selected-item
        /// property and takes its choices from ModuleNarrowingInfoViewModel. Its
        /// CopyPasteBindingPath points at the underlying value property instead.
        /// </summary>
        private void CreateColumns()
        {
            // As in the constructor, the null item only supplies property names and is never read.
            MultiStepNarrowingDistanceItemWrapperViewModel? dummyItem = null;

            ColumnsSource = new()
            {
                new NumberColumnPropertyWrapper(DataGridCellTemplate.NumberCellTemplate)
                {
                    Binding = Property.NameOf(() => dummyItem.Distance),
                    DecimalPlaces = 0,
                    CanBeNull = true,
                    MaxValue = ValueRanges.Table_ShapeLine_MultiStepNarrowing_Distance_MaxValue,
                    MinValue = ValueRanges.Table_ShapeLine_MultiStepNarrowing_Distance_MinValue,
                    StepSize = 1,
                    CellProperties =
                    {
                        CanUserEdit = true,
                        HorizontalAlignment = HorizontalAlignment.Center
                    },
                    ColumnProperties =
                    {
                        CanUserSort = false,
                        TranslationKey = "NarrowRibWidthLineEditTooltip",
                        TranslationToolTipKey = "NarrowDistanceLineEditTooltip",
                    }
                },

                new ComboBoxColumnPropertyWrapper(DataGridCellTemplate.ComboBoxCellTemplate)
                {
                    Binding = Property.NameOf(() => dummyItem.ShapeNarrowingLookSelectedItem),
                    ComboBoxItemTemplateSelector = ComboBoxSelectorResource.DataGridShapeOverlapWidthNarrowingTemplateSelector,
                    ItemsSourceBindingPathInVM = Property.NameOf(() => ModuleNarrowingInfoViewModel.PossibleShapeNarrowingLookItemViewModels),
                    CellProperties =
                    {
                        CanUserEdit = true
                    },
                    ColumnProperties =
                    {
                        CanUserSort = false,
                        TranslationKey = "NarrowLookWidthLineEditLabel",
                        TranslationToolTipKey = "NarrowLookWidthLineEditTooltip",
                        CopyPasteBindingPath = Property.NameOf<ShapeNarrowingLook> (() => dummyItem.ShapeNarrowingLook)
                    }
                },

                new ComboBoxColumnPropertyWrapper(DataGridCellTemplate.ComboBoxCellTemplate)
                {
                    Binding = Property.NameOf(() => dummyItem.ShapeOverlapWidthNarrowingSelectedItem),
                    ComboBoxItemTemplateSelector = ComboBoxSelectorResource.ShapeNarrowingLookTemplateSelector,
                    ItemsSourceBindingPathInVM = Property.NameOf(() => ModuleNarrowingInfoViewModel.PossibleShapeOverlapWidthNarrowingItemViewModels),
                    CellProperties =
                    {
                        CanUserEdit = true
                    },
                    ColumnProperties =
                    {
                        CanUserSort = false,
                        TranslationKey = "NarrowCoverWidthLineEditLabel",
                        TranslationToolTipKey = "NarrowCoverWidthLineEditTooltip",
                        CopyPasteBindingPath = Property.NameOf<ShapeOverlapWidthNarrowing> (() => dummyItem.ShapeOverlapWidthNarrowing)
                    }
                }
            };
        }
    }
}
