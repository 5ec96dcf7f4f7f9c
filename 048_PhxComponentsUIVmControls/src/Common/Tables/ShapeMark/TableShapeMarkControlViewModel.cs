/*
 * Shows the marks of one shape line as rows of a WPF data grid and sends the grid's edits back to
 * the shape-mark business logic. Marks from the parent line's collection are wrapped one-to-one in
 * TableItemShapeMarkWrapperViewModel rows in ShapeMarkItems, which CollectionView exposes to the
 * grid. Add, remove, copy and paste run through ribbon commands; each change runs inside a
 * TransactionUnit, triggers a position recalculation and then publishes a
 * ShapeEditorChangeInfoMessage. Column definitions are built once, and the unit columns are
 * switched between cm and inch by the grading input unit. The constructor and SetParentShapeLine
 * fill the rows before they subscribe to row changes, so the initial fill is not handled as user
 * edits.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.Tables.ShapeMark
{
    #region Using Directives

    using Data;
    using Data.PatternData;
    using Data.PatternData.Shape;
    using Data.PatternData.Tables;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using Business;
    using Infrastructure;
    using Infrastructure.SecurityEntities;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using Base;
    using UI.BasicControls.ActionCommands;
    using UI.BasicControls.Controls.DataGrid;
    using UI.BasicControls.Controls.DataGrid.ColumnDefinition;
    using UI.BasicControls.Extensions;
    using UI.BasicControls.Helpers;
    using UI.VmControls.Resources;
    using VmControls.Shape;
    using ViewModelFactory.Base.Table;
    using ViewModelFactory.PatternProject.RepositoryCollection;
    using ViewModelFactory.PatternProject.ShapeCollection;
    using ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
    using ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
    using ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
    using ViewModelFactory.StaticRepositories.ShapeMarkAlignment;
    using ViewModelFactory.StaticRepositories.ShapeMarkLinePos;
    using Extensions;
    using System.Xml.Linq;

    #endregion

    /// <summary>
    /// ViewModel for ShapeMark table data grid control
    /// Holds all logic to show ShapeMark properties inside a table control
    /// </summary>
    public sealed class TableShapeMarkControlViewModel : TableBaseControlViewModel
    {
        #region Constants

        /// <summary>
        /// Cm offset columns show one decimal and step by 0.1. The inch columns below show two
        /// decimals and step by 0.01. These four constants are only used by the unit columns that
        /// CreateColumns builds when IsGks is set.
        /// </summary>
        private const int DecimalPlacesCm = 1;
        private const int DecimalPlacesInch = 2;
        private const double StepSizeCm = 0.1;
        private const double StepSizeInch = 0.01;

        #endregion

        #region Fields

        /// <summary>
        /// Backing field for SingleShapeDataViewModel; the property setter moves the ItemChanged
        /// subscription whenever this field is replaced.
        /// </summary>
        private ISingleShapeDataViewModel singleShapeDataViewModel;

        #endregion

        #region Commands

        /// <summary>
        /// Command for AddMark button of table
        /// </summary>
        public ActionRibbonCommand AddMarkCommand { get; private set; }

        /// <summary>
        /// Command for CopyItem button of table
        /// </summary>
        public ActionRibbonCommand CopyItemTableCommand { get; private set; }

        /// <summary>
        /// Command for PasteItem button of table
        /// </summary>
        public ActionRibbonCommand PasteItemTableCommand { get; private set; }

        /// <summary>
        /// Command for RemoveMark button of table
        /// </summary>
        public ActionRibbonCommand<IList> RemoveMarkCommand { get; private set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Rebuilds mark items from the bytes that OnCopyItemTableExecuted put on the clipboard
        /// under CopyPasteFormatString. Each child of the document root becomes one item, in
        /// document order, so paste receives them sorted by key as they were written. The result is
        /// an empty list when the format is missing or the document has no root, and callers treat
        /// that as "nothing to paste".
        /// </summary>
        private IList<ITableItemRefShapeMark> GetItemsFromClipboard()
        {
            var resultItems = new List<ITableItemRefShapeMark>();
            if (System.Windows.Clipboard.ContainsData(CopyPasteFormatString))
            {
                // The clipboard data is cast straight to byte[], so it must be the byte array that
                // OnCopyItemTableExecuted wrote under this format.
                var data = System.Windows.Clipboard.GetData(CopyPasteFormatString);
                using (var stream = new MemoryStream((byte[])data))
                {
                    var doc = YDocument.Load(stream);
                    var root = doc.Root;
                    if (root != null)
                    {
                        foreach (var element in root.Elements())
                        {
                            // Each item is created through the current shape's mark table so it
                            // has that table's item type; Load then fills it from the saved
                            // element.
                            var item = SingleShapeDataViewModel.SingleShape.TableShapeMark.CreateItem();
                            item.Load(element);
                            resultItems.Add(item);
                        }
                        return resultItems;
                    }

                }
            }
            return resultItems;
        }

        /// <summary>
        /// Builds the four table commands with their label translation keys. Add is enabled only
        /// while a parent line is set, Copy only while a mark is selected, Paste only while the
        /// clipboard holds this table's format, and Remove only when the given list holds wrapper
        /// rows.
        /// </summary>
        private void InitCommands()
        {
            CopyItemTableCommand = new ActionRibbonCommand(OnCopyItemTableExecuted, o => OnCopyItemTableCanExecute(), true)
            {
                LabelTranslationKey = "CopyTableControlContextMenu"
            };
            PasteItemTableCommand = new ActionRibbonCommand(OnPasteItemTableExecuted, OnPasteItemTableCanExecute, true)
            {
                LabelTranslationKey = "PasteTableControlContextMenu"
            };
            AddMarkCommand = new ActionRibbonCommand(OnAddMarkCommandExecuted, o => TableItemShapeLineViewModel != null, true)
            {
                LabelTranslationKey = "AddMark_MarkTableContextMenu"
            };
            RemoveMarkCommand = new ActionRibbonCommand<IList>(OnRemoveMarkCommandExecuted, OnRemoveMarkCommandCanExecute, true)
            {
                LabelTranslationKey = "RemoveMark_MarkTableContextMenu"
            };
        }

        private bool OnRemoveMarkCommandCanExecute(IList list)
        {
            // Entries of the selection list that are not wrapper rows are ignored, so a selection
            // without any mark rows disables Remove.
            return list.OfType<TableItemShapeMarkWrapperViewModel>().Any();
        }

        /// <summary>
        /// Insert a new ShapeMark item
        /// </summary>
        private void InsertShapeMark()
        {
            // Creation, line-dependent addition and position recalculation of the new mark all
            // happen inside one transaction. Both branches of the IsGks choice pass the same
            // transaction id.
            using (new TransactionUnit(this.IsGks ? (TransactionId)TransactionId.Table_ShapeMark_ItemAdd : (TransactionId)TransactionId.Table_ShapeMark_ItemAdd))
            {
                var newItem = TableItemShapeLineViewModel.CreateTableItemShapeMark();
                var addedBaseViewModel = TableItemShapeLineViewModel.AddLineDependentTableItemShapeMark(newItem);
                StartBusinessCalculation(addedBaseViewModel);
            }
            // The change message is published after the using block has closed the transaction, so
            // listeners are notified once per inserted mark.
            EventAggregator.Publish(new ShapeEditorChangeInfoMessage(SingleShapeDataViewModel.SingleShape), false, "InsertShapeMark");
        }

        #region Command Handler CommonItemOperations

        private void OnAddMarkCommandExecuted()
        {
            // Inserts exactly one mark per command execution, independent of the current
            // selection.
            InsertShapeMark();
        }

        /// <summary>
        /// Command handler for CopyItemsCommand: Checks if command can be executed
        /// </summary>
        private bool OnCopyItemTableCanExecute()
        {
            // Copy is enabled by the current mark alone, but execution copies every selected
            // wrapper row, not only SelectedShapeMark.
            return SelectedShapeMark != null;
        }

        /// <summary>
        /// Command handler for CopyItemsCommand: Copies selected shape mark items to the clipboard.
        /// </summary>
        private void OnCopyItemTableExecuted()
        {
            // Only wrapper rows are copied; when none are selected, the clipboard is left
            // untouched.
            var itemsToCopy = SelectedDataGridItems.OfType<TableItemShapeMarkWrapperViewModel>().ToList();
            if (!itemsToCopy.Any())
            {
                return;
            }

            using (var stream = new MemoryStream())
            {
                var doc = new YDocument();
                // The storage schema is loaded before any item is saved, because each item's Save
                // call receives it.
                var storage = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                storage.LoadLatestSchema();
                // The layout written here is one "TableItems" element with one
                // "TableDataBaseItemVM" child per item; GetItemsFromClipboard reads every child of
                // the root, so both methods depend on this layout.
                var rootNode = new YElement("TableItems");
                doc.Root.Add(rootNode);

                //keep order as displayed in table
                itemsToCopy.Sort(CompareItems);
                foreach (var item in itemsToCopy)
                {
                    // Sorting by CompareItems puts the copied items in key order; for example,
                    // rows selected with keys 7, 3 and 5 are written as 3, 5, 7.
                    rootNode.Add(item.ItemViewModel.DataItem.Save(storage, new YElement("TableDataBaseItemVM")));
                }
                doc.Save(stream);
                // ToArray copies only the written bytes, so the clipboard holds just the document.
                var byteArray = stream.ToArray();
                System.Windows.Clipboard.Clear();
                try
                {
                    // Clipboard access can fail when another process holds the clipboard; the
                    // empty catch turns such a failure into a copy that does nothing.
                    System.Windows.Clipboard.SetData(CopyPasteFormatString, byteArray);
                }
                catch
                {
                    //clipboard exception shall not reach user
                }
            }
        }

        /// <summary>
        /// Command handler for PasteItemsCommand: Checks if command can be executed.
        /// </summary>
        private bool OnPasteItemTableCanExecute(object obj)
        {
            // Only the clipboard format is checked here; an empty selection is handled later in
            // OnPasteItemTableExecuted.
            return System.Windows.Clipboard.ContainsData(CopyPasteFormatString);
        }

        /// <summary>
        /// Command handler for PasteItemsCommand: Copies data from the clipboard to the selected items (tableItems).
        /// </summary>
        private void OnPasteItemTableExecuted()
        {
            // Paste overwrites existing rows and never creates new ones, so it needs at least one
            // selected row as a target.
            var selectedItems = SelectedDataGridItems;
            if (selectedItems.Count == 0)
            {
                return;
            }
            var copiedItems = GetItemsFromClipboard();
            if (copiedItems.Count == 0)
            {
                return;
            }
            var dgItems = new List<TableItemShapeMarkWrapperViewModel>();
            dgItems.AddRange(selectedItems.OfType<TableItemShapeMarkWrapperViewModel>());
            // j cycles through the copied items. With copied items A and B and five selected rows,
            // the rows receive A, B, A, B, A. With one copied item, every selected row receives
            // it.
            int j = 0;

            // All overwrites share one Table_ShapeMark_ItemChanged transaction, and the change
            // message is published once after that transaction.
            using (new TransactionUnit((TransactionId)TransactionId.Table_ShapeMark_ItemChanged))
            {
                foreach (var tableItemShapeMarkWrapperViewModel in dgItems)
                {
                    // The copied data replaces the data item of the target row.
                    // StartBusinessCalculation then recalculates that row's position from the new
                    // values.
                    copiedItems[j].CopyTo(tableItemShapeMarkWrapperViewModel.ItemViewModel.DataItem, false);
                    j = (j + 1 < copiedItems.Count) ? j + 1 : 0;
                    StartBusinessCalculation(tableItemShapeMarkWrapperViewModel.ItemViewModel);
                }
            }

            EventAggregator.Publish(new ShapeEditorChangeInfoMessage(SingleShapeDataViewModel.SingleShape), false, "OnPasteItemTableExecuted");
        }

        private void OnRemoveMarkCommandExecuted(IList list)
        {
            // The command path always runs the removal inside its own transaction.
            OnRemoveMarkCommandExecuted(list, true);
        }

        /// <summary>
        /// Removes the marks behind the given wrapper rows through the shape-mark business logic,
        /// but only when at least one of their keys belongs to the current parent line. If none do,
        /// no transaction is opened and no change message is sent. withTransaction is passed on to
        /// the TransactionUnit.
        /// </summary>
        private void OnRemoveMarkCommandExecuted(IList list, bool withTransaction)
        {
            TableItemShapeMarkWrapperViewModel[] tableItemShapeMarkWrapperViewModelArray =
                new TableItemShapeMarkWrapperViewModel[list.OfType<TableItemShapeMarkWrapperViewModel>().Count()];
            list.CopyTo(tableItemShapeMarkWrapperViewModelArray, 0);
            // removingKeys is lazy, so Select runs again for every mark of the parent line that
            // Any checks; a key matches when its inner Key value equals that of a line mark.
            IEnumerable<ushort> removingKeys =
                list.OfType<TableItemShapeMarkWrapperViewModel>().Select(wrapper => wrapper.ItemViewModel.Key.Key);
            if (TableItemShapeLineViewModel.TableItemShapeMarkCollection.Any(
                    o => removingKeys.Contains(o.Key.Key)))
            {
                using (new TransactionUnit(IsGks ? (TransactionId)TransactionId.Table_ShapeMark_ItemAdd : (TransactionId)TransactionId.Table_ShapeMark_ItemRemoved, withTransaction))
                {
                    // The business service is resolved from dependency injection, and all selected
                    // marks are deleted in one call.
                    DependencyInjectionFactory.GetInstance<UI.ApplicationService.IApplicationService>()
                        .ShapeService.ShapingBase.ShapeMarkBusiness.DeleteLineDependentShapeMarks(
                            tableItemShapeMarkWrapperViewModelArray.Select(itm => itm.ItemViewModel).ToArray());
                }
                EventAggregator.Publish(new ShapeEditorChangeInfoMessage(SingleShapeDataViewModel.SingleShape), false,
                    "OnRemoveMarkCommandExecuted");
            }
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Gets the column source collection.
        /// </summary>
        public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; } = new ObservableCollection<ColumnPropertyWrapper>();

        /// <summary>
        /// Initializes a new instance of the <see cref="TableShapeMarkControlViewModel" /> class.
        /// </summary>
        /// <param name="shapeCollectionViewModel">The shape collection view model.</param>
        /// <param name="tableItemShapeLineViewModel">The table item shape line view model.</param>
        /// <param name="isGks">if set to <c>true</c> [is GKS].</param>
        public TableShapeMarkControlViewModel(IShapeCollectionViewModel shapeCollectionViewModel, ITableItemShapeLineViewModel tableItemShapeLineViewModel, bool isGks)
            : base(shapeCollectionViewModel.PatternProjectDataViewModel)
        {
            // The order matters here. The parent line is stored first, because the replayed Add
            // below and CreateColumns read it. Setting SingleShapeDataViewModel also subscribes to
            // its ItemChanged event.
            ShapeCollectionViewModel = shapeCollectionViewModel;
            TableItemShapeLineViewModel = tableItemShapeLineViewModel;
            SingleShapeDataViewModel = tableItemShapeLineViewModel.SingleShapeDataViewModel;
            IsGks = isGks;
            ShapeMarkItems = new ObservableCollection<TableItemShapeMarkWrapperViewModel>();
            TableItemShapeLineViewModel.TableItemShapeMarkCollection.AddCollectionChanged(
                OnShapeMarkItemCollectionChanged);
            // The marks that already exist are replayed as one Add event, so wrapper rows are
            // built by the same code that handles later additions. The cast requires the mark
            // collection to implement IList.
            OnShapeMarkItemCollectionChanged(null,
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                    (IList)TableItemShapeLineViewModel.TableItemShapeMarkCollection));
            // The row handler is attached only after the initial rows exist, so building them does
            // not reach InsertShapeMark or the delete paths in OnItemsCollectionChanged.
            ShapeMarkItems.CollectionChanged += OnItemsCollectionChanged;
            // CollectionView wraps the live ShapeMarkItems collection, so rows added or removed
            // later appear in the grid without creating a new view.
            CollectionView = new ListCollectionView(ShapeMarkItems);

            // Columns are built before the commands; UpdateColumnVisibility at the end of
            // CreateColumns reads IsGks and SingleShape, which are already set at this point.
            CreateColumns();
            InitCommands();
        }

        /// <summary>
        /// Gets the collection view for table row items (ShapeMarkCollectionWrapperViewModel
        /// items).
        /// </summary>
        public ListCollectionView CollectionView { get; }

        /// <summary>
        /// Gets the copy paste format string.
        /// </summary>
        public static string CopyPasteFormatString => "Table_ShapeMark";

        /// <summary>
        /// The internal selected ShapeMark item
        /// </summary>
        public TableItemShapeMarkWrapperViewModel InternalSelectedShapeMark { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is GKS.
        /// </summary>
        public bool IsGks { get; }

        /// <summary>
        /// Determines whether the shape input type is lines.
        /// </summary>
        public bool IsInputTypeLines => false /* SingleShape?.ShapeInputType == ShapeInputType.Lines (other version) */;

        /// <summary>
        /// Determines whether the shape input unit of measurement is CM.
        /// </summary>
        public bool IsInputUnitCm => SingleShape?.ShapeCollection.Grading.GradingProperties.UserInputUnit == ShapeInputUnit.cm;

        /// <summary>
        /// Determines whether the shape input unit of measurement is inch.
        /// </summary>
        public bool IsInputUnitInch => SingleShape?.ShapeCollection.Grading.GradingProperties.UserInputUnit == ShapeInputUnit.inch;

        /// <summary>
        /// Gets or sets the selected shape mark.
        /// </summary>
        public TableItemShapeMarkWrapperViewModel SelectedShapeMark
        {
            // The getter and setter both use InternalSelectedShapeMark, which is why the setter
            // raises change notifications for both properties.
            get => InternalSelectedShapeMark;
            set
            {
                // Notifications and SelectedMarkChanged fire only when the value actually changes;
                // setting the same row again raises no events.
                if (InternalSelectedShapeMark != value)
                {
                    InternalSelectedShapeMark = value;
                    if (value != null)
                    {
                        ScrollToItem(value);
                    }
                    OnAutoPropertyChanged();
                    OnPropertyChanged(() => InternalSelectedShapeMark);
                    SelectedMarkChanged?.Invoke(this, EventArgs.Empty);
                }
                // Scrolling also runs when the value is unchanged, so selecting the current row
                // again still brings it into view. A changed, non-null value is scrolled to twice.
                if (value != null)
                {
                    ScrollToItem(value);
                }
            }
        }

        /// <summary>
        /// Gets the shape collection view model.
        /// </summary>
        public IShapeCollectionViewModel ShapeCollectionViewModel { get; }

        /// <summary>
        /// Gets the shape marks collection.
        /// </summary>
        public ObservableCollection<TableItemShapeMarkWrapperViewModel> ShapeMarkItems { get; }

        /// <summary>
        /// The single shape data (wpf  singleShapeDataViewModel)
        /// </summary>
        public ISingleShapeData SingleShape { get; set; }

        /// <summary>
        /// The single shape data (wpf  singleShapeDataViewModel)
        /// </summary>
        public ISingleShapeDataViewModel SingleShapeDataViewModel
        {
            // Returns the stored view model; the setter below keeps exactly one ItemChanged
            // subscription, on the current instance.
            get => singleShapeDataViewModel;
            set
            {
                // Without this equality check, setting the same instance twice would remove and
                // add the handler for no effect.
                if (SingleShapeDataViewModel != value)
                {
                    if (singleShapeDataViewModel != null)
                    {
                        // The old instance is unsubscribed so its later ItemChanged events no
                        // longer reach this table.
                        singleShapeDataViewModel.ItemChanged -= OnSingleShapeDataViewModelChanged;
                    }
                    singleShapeDataViewModel = value;
                    if (singleShapeDataViewModel != null)
                    {
                        singleShapeDataViewModel.ItemChanged += OnSingleShapeDataViewModelChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the table item shape line view model.
        /// </summary>
        public ITableItemShapeLineViewModel TableItemShapeLineViewModel { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Changes of the grid selection are ignored while the collection view is adding a new row,
        /// so SelectedShapeMark stays as it is until that row has been committed.
        /// </summary>
        protected override void SelectionChanged()
        {
            if (!CollectionView.IsAddingNew)
            {
                UpdateSelectedShapeLineItem();
            }
        }

        /// <summary>
        /// Switches the table to another parent line while keeping the columns and commands. The
        /// row handler and the old line's collection handler are removed first, the rows are
        /// cleared, and the rows are then rebuilt from the new line in the same order the
        /// constructor uses. This keeps the rebuild from being handled as user edits.
        /// </summary>
        public void SetParentShapeLine(ITableItemShapeLineViewModel tableItemShapeLineViewModel)
        {
            ShapeMarkItems.CollectionChanged -= OnItemsCollectionChanged;
            TableItemShapeLineViewModel.TableItemShapeMarkCollection.RemoveCollectionChanged(OnShapeMarkItemCollectionChanged);
            ShapeMarkItems.Clear();

            TableItemShapeLineViewModel = tableItemShapeLineViewModel;
            TableItemShapeLineViewModel.TableItemShapeMarkCollection.AddCollectionChanged(OnShapeMarkItemCollectionChanged);
            OnShapeMarkItemCollectionChanged(null,
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                    (IList)TableItemShapeLineViewModel.TableItemShapeMarkCollection));
            ShapeMarkItems.CollectionChanged += OnItemsCollectionChanged;
        }

        /// <summary>
        /// Starts the business calculation.
        /// </summary>
        /// <param name="tableItemShapeMarkViewModel">The added base view model.</param>
        /// <exception cref="System.ArgumentException">ShapingBase is not ShapingGrading</exception>
        internal void StartBusinessCalculation(ITableItemShapeMarkViewModel tableItemShapeMarkViewModel)
        {
            // In IsGks mode the shaping base must implement IShapingGrading; any other type throws
            // ArgumentException and no position is updated.
            if (IsGks)
            {
                var shapingGrading = ApplicationService.ShapeService.ShapingBase as IShapingGrading;
                if (shapingGrading == null)
                {
                    throw new ArgumentException("ShapingBase is not ShapingGrading");
                }
                // The IsGks path recalculates the position in cm and returns, so the line-shape
                // path below never runs for it.
                shapingGrading.ShapeMarkBusiness.UpdateLineDependentAbsolutePositionInCm(tableItemShapeMarkViewModel);
                return;
            }

            // Outside IsGks mode the position is recalculated only when the shaping base
            // implements IShapingLineShape; for any other type the call does nothing.
            if (ApplicationService.ShapeService.ShapingBase is IShapingLineShape shapingLineshape)
                shapingLineshape.ShapeMarkBusiness.UpdateLineDependentAbsolutePosition(tableItemShapeMarkViewModel);
        }

        #endregion

        #region Private Methods

        #region Commands CommonItemOperations

        /// <summary>
        /// Copies this line's marks to the mirrored line, but only when the parent line's geometry
        /// mirror type is Vertical; null is passed as the second argument.
        /// </summary>
        private void CheckAndCopyMarksToMirroredShapeLine()
        {
            if (TableItemShapeLineViewModel.ShapeElementDataViewModel.GeometryMirrorType == MirrorKind.Vertical)
            {
                ApplicationService.ShapeService.ShapingBase.ShapeLineBusiness.CopyMarksToMirroredShapeLine(
                    TableItemShapeLineViewModel, null);
            }
        }

        /// <summary>
        /// Orders rows by mark key, with null rows first; two nulls compare equal. For example,
        /// rows with keys 7, null and 3 sort to null, 3, 7.
        /// </summary>
        private static int CompareItems(TableItemShapeMarkWrapperViewModel item1,
            TableItemShapeMarkWrapperViewModel item2)
        {
            if (item1 == null)
            {
                return item2 == null ? 0 : -1;
            }
            return item2 == null ? 1 : item1.ItemViewModel.Key.CompareTo(item2.ItemViewModel.Key);
        }

        #endregion

        /// <summary>
        /// Creates the columns.
        /// </summary>
        private void CreateColumns()
        {
            // The comparison with true means that any other result of the rights check hides the
            // key column; it stays visible only when the right is granted.
            bool isShowGeometryItemKeyAccessRightGranted = AccessSecurity.IsRightGranted(SecurityRights.SDV_TABLE_SHOW_GEOMETRY_ITEM_KEY) == true;

            // dummyItem holds the default value of the wrapper type; it is only the typed root of
            // the lambdas given to Property.NameOf to build binding paths.
            var dummyItem = default(TableItemShapeMarkWrapperViewModel);

            ColumnsSource.Add(new TextColumnPropertyWrapper(ShapeMarkColumns.Key)
            {
                Binding = Property.NameOf(() => dummyItem.ItemViewModel.Key),
                CellProperties =
                {
                    CanUserEdit = false,
                },
                ColumnProperties =
                {
                    CanUserSort = false,
                    IsVisible = isShowGeometryItemKeyAccessRightGranted,
                    LocalizedName = "KEY",
                    TranslationToolTipKey = "KeyTooltip",
                    IsAvailableInHeaderContextMenu = false
                }
            });

            // The unit columns exist only in IsGks mode. Inside this branch IsGks is true, so each
            // unit column is created read-only and hidden, with !IsGks giving false.
            // UpdateColumnVisibility then shows either the cm pair or the inch pair.
            if (IsGks)
            {
                ColumnsSource.Add(
                    new NumberColumnPropertyWrapper(ShapeMarkColumns.OffsetXInUnitAtShapeLine)
                    {
                        Binding = Property.NameOf(() => dummyItem.OffsetXInUnitAtShapeLine),
                        DecimalPlaces = DecimalPlacesCm,
                        CanBeNull = false,
                        MaxValue = ValueRanges.Table_ShapeLine_MarksDistanceX_MaxValue,
                        MinValue = ValueRanges.Table_ShapeLine_MarksDistanceX_MinValue,
                        StepSize = StepSizeCm,
                        CellProperties =
                        {
                            CanUserEdit = !IsGks,
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                            IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsInputTypeLines)
                        },
                        ColumnProperties =
                        {
                            IsVisible = !IsGks,
                            CanUserSort = false,
                            TranslationKey = "XDistanceCmHeaderTables",
                            TranslationToolTipKey = "XDistanceCmTooltipTables",
                            IsAvailableInHeaderContextMenu = !IsGks
                        }
                    });

                // The inch column binds the same OffsetXInUnitAtShapeLine property as the cm
                // column; the two differ only in identification, decimals, step and header keys.
                ColumnsSource.Add(
                    new NumberColumnPropertyWrapper(ShapeMarkColumns.OffsetXInUnitAtShapeLineInch)
                    {
                        Binding = Property.NameOf(() => dummyItem.OffsetXInUnitAtShapeLine),
                        DecimalPlaces = DecimalPlacesInch,
                        CanBeNull = false,
                        MaxValue = ValueRanges.Table_ShapeLine_MarksDistanceX_MaxValue,
                        MinValue = ValueRanges.Table_ShapeLine_MarksDistanceX_MinValue,
                        StepSize = StepSizeInch,
                        CellProperties =
                        {
                            CanUserEdit = !IsGks,
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                            IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsInputTypeLines)
                        },
                        ColumnProperties =
                        {
                            IsVisible = !IsGks,
                            CanUserSort = false,
                            TranslationKey = "XDistanceInchHeaderTables",
                            TranslationToolTipKey = "XDistanceInchTooltipTables",
                            IsAvailableInHeaderContextMenu = !IsGks
                        }
                    });

                ColumnsSource.Add(
                    new NumberColumnPropertyWrapper(ShapeMarkColumns.OffsetYInUnitAtShapeLine)
                    {
                        Binding = Property.NameOf(() => dummyItem.OffsetYInUnitAtShapeLine),
                        DecimalPlaces = DecimalPlacesCm,
                        CanBeNull = false,
                        MaxValue = ValueRanges.Table_ShapeLine_MarksDistanceY_MaxValue,
                        MinValue = ValueRanges.Table_ShapeLine_MarksDistanceY_MinValue,
                        StepSize = StepSizeCm,
                        CellProperties =
                        {
                            CanUserEdit = !IsGks,
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                            IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsInputTypeLines)
                        },
                        ColumnProperties =
                        {
                            IsVisible = !IsGks,
                            CanUserSort = false,
                            TranslationKey = "YDistanceCmHeaderTables",
                            TranslationToolTipKey = "YDistanceCmTooltipTables",
                            IsAvailableInHeaderContextMenu = !IsGks
                        }
                    });

                // Like the X pair, the Y inch column binds the same OffsetYInUnitAtShapeLine
                // property as its cm column.
                ColumnsSource.Add(
                    new NumberColumnPropertyWrapper(ShapeMarkColumns.OffsetYInUnitAtShapeLineInch)
                    {
                        Binding = Property.NameOf(() => dummyItem.OffsetYInUnitAtShapeLine),
                        DecimalPlaces = DecimalPlacesInch,
                        CanBeNull = false,
                        MaxValue = ValueRanges.Table_ShapeLine_MarksDistanceY_MaxValue,
                        MinValue = ValueRanges.Table_ShapeLine_MarksDistanceY_MinValue,
                        StepSize = StepSizeInch,
                        CellProperties =
                        {
                            CanUserEdit = !IsGks,
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                            IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsInputTypeLines)
                        },
                        ColumnProperties =
                        {
                            IsVisible = !IsGks,
                            CanUserSort = false,
                            TranslationKey = "YDistanceInchHeaderTables",
                            TranslationToolTipKey = "YDistanceInchTooltipTables",
                            IsAvailableInHeaderContextMenu = !IsGks
                        }
                    });
            }

            // The stitch columns are added in every mode and show whole numbers with step 1,
            // within the same X and Y ranges as the unit columns.
            ColumnsSource.Add(
                    new NumberColumnPropertyWrapper(ShapeMarkColumns.OffsetXInStitchesAtShapeLine)
                    {
                        Binding = Property.NameOf(() => dummyItem.OffsetXInStitchesAtShapeLine),
                        DecimalPlaces = 0,
                        CanBeNull = false,
                        MaxValue = ValueRanges.Table_ShapeLine_MarksDistanceX_MaxValue,
                        MinValue = ValueRanges.Table_ShapeLine_MarksDistanceX_MinValue,
                        StepSize = 1,
                        CellProperties =
                        {
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
                        },
                        ColumnProperties =
                        {
                            CanUserSort = false,
                            TranslationKey = "XDistanceStitchesHeaderTables",
                            TranslationToolTipKey = "XDistanceStitchesTooltipTables"
                        }
                    });

            ColumnsSource.Add(
                new NumberColumnPropertyWrapper(ShapeMarkColumns.OffsetYInStitchesAtShapeLine)
                {
                    Binding = Property.NameOf(() => dummyItem.OffsetYInStitchesAtShapeLine),
                    DecimalPlaces = 0,
                    CanBeNull = false,
                    MaxValue = ValueRanges.Table_ShapeLine_MarksDistanceY_MaxValue,
                    MinValue = ValueRanges.Table_ShapeLine_MarksDistanceY_MinValue,
                    StepSize = 1,
                    CellProperties =
                    {
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Right
                    },
                    ColumnProperties =
                    {
                        CanUserSort = false,
                        TranslationKey = "YDistanceStitchesHeaderTables",
                        TranslationToolTipKey = "YDistanceStitchesTooltipTables"
                    }
                });

            // shapeMarkLinePosDummy, like dummyItem, only supplies a typed root so that
            // SelectedValuePath resolves to the path of Value.
            var shapeMarkLinePosDummy = default(IShapeMarkLinePosItemViewModel);
            // The combo box takes its choices from each row's own item view model, stores the
            // selected item's Value in PositionAtShapeLine, and shows the tooltip of the selected
            // position item.
            ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(ShapeMarkColumns.PositionAtShapeLine)
            {
                Binding = Property.NameOf(() => dummyItem.PositionAtShapeLine),
                ComboBoxItemTemplateSelector = ComboBoxSelectorResource.ShapeMarkLinePosComboBoxDataTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf(() => dummyItem.ItemViewModel.ShapeMarkLinePosViewModel.Items),
                SelectedValuePath = Property.NameOf(() => shapeMarkLinePosDummy.Value),
                CellProperties =
                {
                    ToolTipBindingPath = Property.NameOf(()=>dummyItem.ItemViewModel.SelectedShapeMarkLinePosItemViewModel.ToolTipText),
                    HorizontalAlignment = HorizontalAlignment.Left
                },
                ColumnProperties =
                {
                    CanUserSort = false,
                    TranslationKey = "ReferencePointKEHeaderTables",
                    TranslationToolTipKey = "ReferencePointKETooltipTables"

                }
            });

            // The cell shows KnittingActionIdentifierViewModel, while copying and pasting within
            // this column use FillingElement through CopyPasteBindingPath. The open state of the
            // popup is bound to each row's IsKnittingActionComboBoxOpen, and the column has a
            // fixed width of 100.
            ColumnsSource.Add(new KnittingElementColumnPropertyWrapper(ShapeMarkColumns.KnittingElement)
            {
                Binding = Property.NameOf(() => dummyItem.ItemViewModel.KnittingActionIdentifierViewModel),
                PopupContentBindingPath = Property.NameOf(() => dummyItem.KnittingActionHelperViewModel),
                DataTemplate = DataGridColorParameterResource.KnittingElementDataGridDataTemplate,
                PopupTemplate = DataGridKnittingElementResource.KnittingElementListBoxPopupDataTemplate,
                IsDropDownOpenBindingPath = Property.NameOf(() => dummyItem.IsKnittingActionComboBoxOpen),
                IsCloseButtonVisible = false,
                ColumnProperties =
                {
                    TranslationKey = "KnittingElementHeaderTables",
                    TranslationToolTipKey = "KnittingElementTooltipTables",
                    CopyPasteBindingPath = Property.NameOf(()=>dummyItem.FillingElement),
                    Width = new System.Windows.Controls.DataGridLength(100),
                }
            });

            // Built the same way as the position column: per-row choices, Value as the selected
            // value, and the tooltip of the selected alignment item.
            var defaultAlignment = default(IShapeMarkAlignmentItemViewModel);
            ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(ShapeMarkColumns.Alignment)
            {
                Binding = Property.NameOf(() => dummyItem.Alignment),
                ComboBoxItemTemplateSelector = ComboBoxSelectorResource.ShapeMarkAlignmentComboBoxDataTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf(() => dummyItem.ItemViewModel.ShapeMarkAlignmentViewModel.Items),
                SelectedValuePath = Property.NameOf(() => defaultAlignment.Value),
                CellProperties =
                {
                    ToolTipBindingPath = Property.NameOf(()=>dummyItem.ItemViewModel.SelectedShapeMarkAlignmentItemViewModel.ToolTipText)
                },
                ColumnProperties =
                {
                    CanUserSort = false,
                    TranslationKey = "ShapeMarkContentAlignmentHeaderTables",
                    TranslationToolTipKey = "ShapeMarkContentAlignmentTooltipTables"

                }
            });

            // This must run after all columns are added, because it finds the unit columns by
            // their ShapeMarkColumns identification.
            UpdateColumnVisibility();
        }


        /// <summary>
        /// Handles changes made to the grid rows themselves. An added row without a mark starts
        /// InsertShapeMark, and removed rows delete their marks through the business logic. Only
        /// Add and Remove are handled; other actions are ignored.
        /// </summary>
        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var shaping = ApplicationService.ShapeService.ShapingBase;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        if (e.NewItems != null)
                        {
                            foreach (var tableItemShapeMarkWrapperViewModel in e.NewItems.OfType<TableItemShapeMarkWrapperViewModel>())
                            {
                                // A wrapper without an item view model is an empty row added from
                                // the grid. InsertShapeMark creates the mark, and
                                // OnShapeMarkItemCollectionChanged attaches it to this wrapper
                                // instead of appending a second row.
                                if (tableItemShapeMarkWrapperViewModel.ItemViewModel == null)
                                {
                                    this.InsertShapeMark();
                                }
                            }
                        }
                        return;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {
                        // When several rows are removed at once, each mark is deleted by its own
                        // business call, but all calls share one Table_ShapeMark_ItemRemoved
                        // transaction.
                        if (e.OldItems != null && e.OldItems.Count > 1)
                        {
                            TransactionManagerHelper.UseTransaction((TransactionId)TransactionId.Table_ShapeMark_ItemRemoved, () =>
                            {
                                foreach (var oldItem in e.OldItems.OfType<TableItemShapeMarkWrapperViewModel>())
                                {
                                    shaping.ShapeMarkBusiness.DeleteLineDependentShapeMarks(new ITableItemShapeMarkViewModel[] { oldItem.ItemViewModel });
                                }
                            });
                        }
                        else
                        {
                            TransactionManagerHelper.UseTransaction((TransactionId)TransactionId.Table_ShapeMark_ItemRemoved, () =>
                            {
                                if (e.OldItems != null)
                                {
                                    // For a single removed row the delete call receives the lazy
                                    // sequence directly; it is evaluated inside the business call,
                                    // within the transaction.
                                    var itemsToDelete = e.OldItems.OfType<TableItemShapeMarkWrapperViewModel>().Select(itm =>
                                    {
                                        return itm.ItemViewModel;
                                    });
                                    shaping.ShapeMarkBusiness.DeleteLineDependentShapeMarks(itemsToDelete);
                                }
                            });
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Keeps ShapeMarkItems in step with the parent line's mark collection. Add either fills an
        /// existing empty row or appends a new wrapper, Remove cleans up and drops the matching
        /// wrapper, and Reset cleans up and drops every wrapper.
        /// </summary>
        private void OnShapeMarkItemCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        if (e.NewItems != null)
                        {
                            foreach (var shapeMarkViewModel in e.NewItems.OfType<ITableItemShapeMarkViewModel>())
                            {
                                // Checked again for each new mark, so several empty rows are
                                // filled one per mark in list order. Once no empty row is left,
                                // the remaining marks get new wrappers.
                                var hasNullItem = ShapeMarkItems.Any(itm => itm.ItemViewModel == null);
                                TableItemShapeMarkWrapperViewModel tableItemShapeMarkWrapperViewModel;
                                if (hasNullItem)
                                {
                                    tableItemShapeMarkWrapperViewModel = ShapeMarkItems.First(itm => itm.ItemViewModel == null);
                                    // The wrapper is already in ShapeMarkItems, so it only
                                    // receives the mark and is not added again.
                                    tableItemShapeMarkWrapperViewModel.SetNewItem(this, shapeMarkViewModel);
                                }
                                else
                                {
                                    tableItemShapeMarkWrapperViewModel = new TableItemShapeMarkWrapperViewModel(this,
                                        shapeMarkViewModel);
                                }
                                if (!hasNullItem)
                                {
                                    ShapeMarkItems.Add(tableItemShapeMarkWrapperViewModel);
                                }
                            }
                        }
                        break;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {
                        if (e.OldItems != null)
                        {
                            foreach (var shapeMarkViewModel in e.OldItems.OfType<ITableItemShapeMarkViewModel>())
                            {
                                var item = shapeMarkViewModel;
                                // The wrapper is found by the Equals of its item view model; a
                                // mark without a wrapper is skipped.
                                var itemToDelete =
                                    ShapeMarkItems.FirstOrDefault(
                                        itm => itm != null && itm.ItemViewModel.Equals(item));
                                if (itemToDelete != null)
                                {
                                    // Cleanup runs before the wrapper leaves the list, so the
                                    // wrapper releases its resources before it is dropped.
                                    itemToDelete.Cleanup();
                                    ShapeMarkItems.Remove(itemToDelete);
                                }
                            }
                        }
                        break;
                    }
                case NotifyCollectionChangedAction.Reset:
                    {
                        // ToList takes a snapshot, because wrappers are removed from
                        // ShapeMarkItems while the loop runs.
                        foreach (var tableItemShapeMarkWrapperViewModel in ShapeMarkItems.ToList())
                        {
                            tableItemShapeMarkWrapperViewModel.Cleanup();
                            ShapeMarkItems.Remove(tableItemShapeMarkWrapperViewModel);
                        }
                        break;
                    }
            }
        }

        private void OnSingleShapeDataViewModelChanged(object sender, EventArgs<SingleShapeProperties> e)
        {
            // Only a change of the shape input type is handled. Each row updates itself first,
            // then the table updates its column visibility and unit notification.
            if (e.Argument == SingleShapeProperties.ShapeInputType)
            {
                ShapeMarkItems.ForEach(itm =>
                {
                    itm.UpdateInputType();
                });
                UpdateInputType();
            }
        }

        /// <summary>
        /// updates the column visibility depending on current input unit of measurement
        /// </summary>
        private void UpdateColumnVisibility()
        {
            // Outside IsGks mode the four unit columns are never created, so there is nothing to
            // switch.
            if (!IsGks)
            {
                return;
            }
            var offsetXInch = ColumnsSource.FirstOrDefault(itm => (ShapeMarkColumns)itm.ColumnIdentification == ShapeMarkColumns.OffsetXInUnitAtShapeLineInch);
            var offsetYInch = ColumnsSource.FirstOrDefault(itm => (ShapeMarkColumns)itm.ColumnIdentification == ShapeMarkColumns.OffsetYInUnitAtShapeLineInch);
            var offsetXCm = ColumnsSource.FirstOrDefault(itm => (ShapeMarkColumns)itm.ColumnIdentification == ShapeMarkColumns.OffsetXInUnitAtShapeLine);
            var offsetYCm = ColumnsSource.FirstOrDefault(itm => (ShapeMarkColumns)itm.ColumnIdentification == ShapeMarkColumns.OffsetYInUnitAtShapeLine);
            // All four unit columns must be found; if any is missing, the current visibility is
            // left as it is.
            if (offsetXCm != null && offsetYCm != null && offsetXInch != null && offsetYInch != null)
            {
                // Only cm shows the cm pair; every other result, including a null SingleShape, for
                // which IsInputUnitCm is false, shows the inch pair.
                if (IsInputUnitCm)
                {
                    offsetXCm.ColumnProperties.IsVisible = true;
                    offsetYCm.ColumnProperties.IsVisible = true;
                    offsetXInch.ColumnProperties.IsVisible = false;
                    offsetYInch.ColumnProperties.IsVisible = false;
                }
                else
                {
                    offsetXCm.ColumnProperties.IsVisible = false;
                    offsetYCm.ColumnProperties.IsVisible = false;
                    offsetXInch.ColumnProperties.IsVisible = true;
                    offsetYInch.ColumnProperties.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Updates the input Type
        /// </summary>
        private void UpdateInputType()
        {
            // Only the IsInputUnitCm change is raised; bindings to IsInputUnitInch are not
            // notified here.
            UpdateColumnVisibility();
            OnPropertyChanged(() => IsInputUnitCm);
        }

        /// <summary>
        /// Works out the current mark from the grid selection. One selected row wins; otherwise,
        /// cells that all lie in one row select that row; otherwise the result is null. For
        /// example, three selected cells in the same row group to one item and select it, while
        /// cells in two rows clear the selection. A non-wrapper item also gives null because of the
        /// as cast.
        /// </summary>
        private void UpdateSelectedShapeLineItem()
        {
            if (SelectedDataGridItems.Count == 1)
            {
                SelectedShapeMark = SelectedDataGridItems[0] as TableItemShapeMarkWrapperViewModel;
                return;
            }
            if (SelectedDataGridCells.Count > 0)
            {
                var selectedRowItems = SelectedDataGridCells.GroupBy(cell => cell.Item).Select(res => res.Key).ToList();
                if (selectedRowItems.Count == 1)
                {

                    SelectedShapeMark = selectedRowItems.First() as TableItemShapeMarkWrapperViewModel;
                    return;
                }
            }
            SelectedShapeMark = null;
        }
        #endregion

        #region Events

        /// <summary>
        /// Occurs, when SelectedMark has changed.
        /// </summary>
        public event EventHandler SelectedMarkChanged;

        #endregion

        #region Nested Types

        /// <summary>
        /// The values serve as ColumnIdentification of the column wrappers, and
        /// UpdateColumnVisibility casts them back to find columns. Values 1 to 4 only exist in
        /// IsGks mode.
        /// </summary>
        private enum ShapeMarkColumns
        {
            Key = 0,
            OffsetXInUnitAtShapeLine = 1,
            OffsetXInUnitAtShapeLineInch = 2,
            OffsetYInUnitAtShapeLine = 3,
            OffsetYInUnitAtShapeLineInch = 4,
            OffsetXInStitchesAtShapeLine = 5,
            OffsetYInStitchesAtShapeLine = 6,
            PositionAtShapeLine = 7,
            KnittingElement = 8,
            Alignment = 9,
        }

        #endregion
    }
}
