/*
 * Presents the lines of one shape element as editable tables split into a left half and a right
 * half, each with a main view and a separate view for completion lines. All four views are
 * live-filtered windows over the one shared ShapeLineItems collection, which SetParentShapeElement
 * refills from the current element's TableItemShapeLineCollection whenever the element is
 * switched. Column layout is built once by CreateColumns, seeded from or into
 * ShapeLineConfigurationDataViewModel, recomputed by UpdateColumnsVisibility after element, input
 * type or attribute-toggle changes, and written back to InterProcessData by SaveLayout.
 * UpdateSortIndex numbers the rows of each half independently, and HandleHotKey maps keyboard
 * actions onto the inherited insert commands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.ShapeLine.Settings;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine
{
    /// <summary>
    ///    ViewModel used by <see cref="TableShapeLineControl" />.
    /// </summary>
    public sealed class TableShapeLineControlViewModelLineShape : TableShapeLineControlViewModelBase
    {
        /// <summary>
        /// Backs the RequestOptimizeColumnWidth event; handlers are stored through UiWeakEvent
        /// instead of a plain delegate field, and OptimizeColumnWidth fires it after the set of
        /// shown columns changes.
        /// </summary>
        private readonly UiWeakEvent requestOptimizeColumnWidthWeakEvent = new UiWeakEvent("OptimizeColumnWidthEvent");

        /// <summary>
        ///    Flag, ob der linke Expander standardmässig offen ist.
        /// </summary>
        private bool isLeftExpanderExpanded = true;

        /// <summary>
        ///    Flag, ob der rechte Expander standardmässig offen ist.
        /// </summary>
        private bool isRightExpanderExpanded = true;

        /// <summary>Flag ob die selektierte Zeile im linken und rechten Grid zurückgesetzt wird.</summary>
        private bool resetTableSelection;

        /// <summary>
        /// Filled by CreateColumns with one header view model for each column whose IsAttribute
        /// flag is set; it is cleared first, so a repeated call does not duplicate entries.
        /// </summary>
        public IList<ShapeLineColumnHeaderViewModel> ColumnManagementHeaderItems { get; } = new List<ShapeLineColumnHeaderViewModel>();

        /// <summary>
        ///    .ctor
        /// </summary>
        public TableShapeLineControlViewModelLineShape(
            IShapeCollectionViewModel shapeCollectionViewModel,
            ISingleShapeDataViewModel singleShapeDataViewModel, IShapeElementDataViewModel shapeElementDataViewModel)
            : base(shapeCollectionViewModel, singleShapeDataViewModel)
        {
            {
                // Runs before the views are built, so ShapeLineItems already holds the element's
                // lines when the views below wrap it; UpdateColumnsVisibility inside it returns
                // early because CreateColumns has not yet assigned ColumnsSource.
                SetParentShapeElement(shapeElementDataViewModel);
                // Stays null; it is only referenced inside the lambdas handed to Property.NameOf,
                // which give the property paths a typed receiver.
                TableItemShapeLineWrapperViewModel dummyItem = null;

                // Main table of the left half: visible, non-completion lines located in LeftHalf,
                // sorted by SortIndex.
                LeftItemsCollectionView = new ListCollectionView(ShapeLineItems);
                if (LeftItemsCollectionView.CanChangeLiveSorting)
                {
                    // SortIndex ascending is also the order UpdateSortIndex walks when it assigns
                    // row headers, so displayed order and numbering agree.
                    LeftItemsCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.ItemViewModel.SortIndex), ListSortDirection.Ascending));
                    // Live sorting re-sorts a row as soon as its SortIndex changes, without a
                    // manual Refresh.
                    LeftItemsCollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.ItemViewModel.SortIndex));
                    LeftItemsCollectionView.IsLiveSorting = true;
                }
                if (LeftItemsCollectionView.CanChangeLiveFiltering)
                {
                    // LiveFilteringProperties must list every property the filter reads; a filter
                    // that reads a property missing here would not re-evaluate when that property
                    // changes.
                    LeftItemsCollectionView.Filter = LeftCollectionViewFilter;
                    LeftItemsCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.IsVisible));
                    LeftItemsCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.ItemViewModel.LineLocationForMainLine));
                    LeftItemsCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.ItemViewModel.IsCompletionLine));
                    LeftItemsCollectionView.IsLiveFiltering = true;
                }
                // Completion lines of the left half get their own view; it has no sort
                // description, so rows keep the order of ShapeLineItems.
                LeftCompletionLineView = new ListCollectionView(ShapeLineItems);
                if (LeftCompletionLineView.CanChangeLiveFiltering)
                {
                    LeftCompletionLineView.Filter = LeftCompletionLineFilter;
                    LeftCompletionLineView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.IsVisible));
                    LeftCompletionLineView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.ItemViewModel.LineLocationForMainLine));
                    LeftCompletionLineView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.ItemViewModel.IsCompletionLine));
                    LeftCompletionLineView.IsLiveFiltering = true;
                }

                // Mirror of the left setup with RightHalf, used when the element has a right side
                // to edit.
                RightItemsCollectionView = new ListCollectionView(ShapeLineItems);
                if (RightItemsCollectionView.CanChangeLiveSorting)
                {
                    RightItemsCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.ItemViewModel.SortIndex), ListSortDirection.Ascending));
                    RightItemsCollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.ItemViewModel.SortIndex));
                    RightItemsCollectionView.IsLiveSorting = true;
                }
                if (RightItemsCollectionView.CanChangeLiveFiltering)
                {
                    RightItemsCollectionView.Filter = RightCollectionViewFilter;
                    RightItemsCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.IsVisible));
                    RightItemsCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.ItemViewModel.LineLocationForMainLine));
                    RightItemsCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.ItemViewModel.IsCompletionLine));
                    RightItemsCollectionView.IsLiveFiltering = true;
                }
                // Right-half counterpart of LeftCompletionLineView, also unsorted.
                RightCompletionLineView = new ListCollectionView(ShapeLineItems);
                if (RightCompletionLineView.CanChangeLiveFiltering)
                {
                    RightCompletionLineView.Filter = RightCompletionLineFilter;
                    RightCompletionLineView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.IsVisible));
                    RightCompletionLineView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.ItemViewModel.LineLocationForMainLine));
                    RightCompletionLineView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.ItemViewModel.IsCompletionLine));
                    RightCompletionLineView.IsLiveFiltering = true;
                }
            }

            // Both add commands insert a main line into a fixed half, independent of the current
            // focus.
            AddingNewItemRightSideCommand = new ActionCommand(OnAddingNewItemRightSideCommandExecute);
            AddingNewItemLeftSideCommand = new ActionCommand(OnAddingNewItemLeftSideCommandExecute);

            // Created before CreateColumns, which relies on its Items to decide whether a default
            // configuration must be generated.
            ShapeLineConfigurationDataViewModel = new ShapeLineConfigurationDataViewModel();
            XElement xmlData = InterProcessData.GetShapeLineConfigurationDataV2();
            if (xmlData != null)
            {
                // Stored layout from a previous SaveLayout call restores column visibility and the
                // ShowAttributes state.
                ShapeLineConfigurationDataViewModel.Load(xmlData);
            }
            else
            {
                // Without stored data, the attribute columns start hidden and CreateColumns
                // generates the default items.
                ShapeLineConfigurationDataViewModel.ShowAttributes = false;
            }

            // CreateColumns, UpdateSortIndex and UpdateGroupInformation run in this order after
            // the element is attached so columns, row headers and group data reflect its lines.
            CreateColumns();
            UpdateSortIndex();
            UpdateGroupInformation();

            // Toggles ShapeLineConfigurationDataViewModel.ShowAttributes through
            // OnShowPropertiesCommandExecute.
            ShowPropertiesCommand = new ActionRibbonCommand(OnShowPropertiesCommandExecute)
            {
                ImageSourceSmallKey = "TableShowColumns16",
                LabelTranslationKey = "ShapeLineEditor_ShowPropertyColumns",
            };
        }

        /// <summary>
        /// Whether the left table is expanded; SetParentShapeElement loads it from the element and
        /// writes it back when the element is left.
        /// </summary>
        public bool IsLeftExpanderExpanded
        {
            get
            {
                return isLeftExpanderExpanded;
            }
            set
            {
                // Comparing through the getter suppresses a change notification when the value is
                // unchanged.
                if (IsLeftExpanderExpanded != value)
                {
                    isLeftExpanderExpanded = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Whether the right table is expanded; when the element stores no value it defaults to
        /// open only for mirrored elements.
        /// </summary>
        public bool IsRightExpanderExpanded
        {
            get
            {
                return isRightExpanderExpanded;
            }
            set
            {
                if (IsRightExpanderExpanded != value)
                {
                    isRightExpanderExpanded = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public ActionCommand AddingNewItemLeftSideCommand { get; }

        public ActionCommand AddingNewItemRightSideCommand { get; }

        /// <summary>ViewModel to get the dataGrid Content for the LeftSide.</summary>
        public ListCollectionView LeftCompletionLineView { get; }

        public ListCollectionView LeftItemsCollectionView { get; }

        /// <summary>ViewModel to get the dataGrid Content for the RightSide.</summary>
        public ListCollectionView RightCompletionLineView { get; }

        public ListCollectionView RightItemsCollectionView { get; }

        public ShapeLineConfigurationDataViewModel ShapeLineConfigurationDataViewModel { get; }

        public ActionRibbonCommand ShowPropertiesCommand { get; }

        /// <summary>
        /// Its value carries no meaning on its own: SetParentShapeElement flips it on each element
        /// switch, and every assignment raises a notification, because the setter has no equality
        /// check.
        /// </summary>
        public bool ResetTableSelection
        {
            get
            {
                return resetTableSelection;
            }
            set
            {
                resetTableSelection = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        ///    Horizontaler Offset des Bezugspunkt.
        /// </summary>
        public int ShapeElementAnchorHorizontalOffsetInStitches
        {
            // Reads from the anchor view model, so after a set the shown value is whatever the
            // business layer stored there.
            get
            {
                return ShapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalOffsetInStitches;
            }
            set
            {
                // An unchanged value returns before a transaction is opened.
                if (ShapeElementAnchorHorizontalOffsetInStitches == value)
                {
                    return;
                }

                // The change goes through the fabric piece business of the current line shape
                // inside a transaction; the true argument selects the horizontal offset.
                using (new TransactionUnit(TransactionId.FromIntern))
                {
                    // When the current shaping is not a line shape, nothing is stored, but the
                    // notification below is still raised and the getter keeps returning the old
                    // value.
                    if (ApplicationService.ShapeService.ShapingBase is IShapingLineShape shapingLineShape)
                    {
                        shapingLineShape.FabricPieceBusiness.SetAnchorOffsetOfShapeElement(ShapeElementDataViewModel, true, value);
                    }
                }

                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        ///    Vertikaler Offset des Bezugspunkt.
        /// </summary>
        public int ShapeElementAnchorVerticalOffsetInStitches
        {
            // Vertical counterpart of ShapeElementAnchorHorizontalOffsetInStitches, read from the
            // same anchor view model.
            get
            {
                return ShapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalOffsetInStitches;
            }
            set
            {
                if (ShapeElementAnchorVerticalOffsetInStitches == value)
                {
                    return;
                }

                using (new TransactionUnit(TransactionId.FromIntern))
                {
                    if (ApplicationService.ShapeService.ShapingBase is IShapingLineShape shapingLineShape)
                    {
                        // The false argument selects the vertical offset in
                        // SetAnchorOffsetOfShapeElement.
                        shapingLineShape.FabricPieceBusiness.SetAnchorOffsetOfShapeElement(ShapeElementDataViewModel, false, value);
                    }
                }

                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Detaches the view model from its element and the shared collection before it is
        /// discarded.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();

            // Reset the Element first to deregister from all events on the ShapeElementDataViewModel
            SetParentShapeElement(null);

            // SetParentShapeElement(null) attaches OnItemsCollectionChanged again near its end, so
            // the handler has to be removed after that call, not before.
            ShapeLineItems.CollectionChanged -= OnItemsCollectionChanged;
        }

        /// <summary>
        /// Raised by OptimizeColumnWidth so a subscribed view can recompute its column widths.
        /// </summary>
        public event EventHandler RequestOptimizeColumnWidth
        {
            add => requestOptimizeColumnWidthWeakEvent.Add(value);
            remove => requestOptimizeColumnWidthWeakEvent.Remove(value);
        }

        /// <summary>
        ///    Optimiert die Spaltenbreite.
        /// </summary>
        private void OptimizeColumnWidth()
        {
            requestOptimizeColumnWidthWeakEvent.FireEvent(this, EventArgs.Empty);
        }

        /// <summary>
        ///    Speichert die Layout Infos in die eigenschaft InterProcessData.ShapeLineConfigurationData
        /// </summary>
        public void SaveLayout()
        {
            // Counterpart of the load in the constructor; the XML goes to InterProcessData, where
            // the next instance reads it back.
            XElement newLayout = ShapeLineConfigurationDataViewModel.Save();
            InterProcessData.SetShapeLineConfigurationDataV2(newLayout);
        }

        /// <summary>
        /// Switches the edited element; the expander states, event subscriptions, table content,
        /// anchor offsets, group data, column visibility and selection are all moved over in one
        /// pass.
        /// </summary>
        public void SetParentShapeElement(IShapeElementDataViewModel newShapeElementDataViewModel)
        {
            // Reference equality; passing the current element again does nothing, including when
            // both are null.
            if (ShapeElementDataViewModel == newShapeElementDataViewModel)
            {
                return;
            }

            // Raised for the whole switch and cleared at the end, covering the selection re-sync
            // below.
            fromGlobalStatusTransactionActive = true;

            // Detached so the bulk removal and insertion of lines during the switch do not reach
            // OnItemsCollectionChanged line by line.
            ShapeLineItems.CollectionChanged -= OnItemsCollectionChanged;
            if (ShapeElementDataViewModel != null)
            {
                // Stores the expander states on the outgoing element so they are restored when it
                // is selected again.
                ShapeElementDataViewModel.IsLeftSideShapeLinesVisible = IsLeftExpanderExpanded;
                ShapeElementDataViewModel.IsRightSideShapeLinesVisible = IsRightExpanderExpanded;

                ShapeElementDataViewModel.ItemChanged -= OnShapeElementViewModelItemChanged;
                ShapeElementDataViewModel.ShapeElementAnchorViewModel.ItemChanged -= OnShapeElementAnchorViewModelChanged;

                ShapeElementDataViewModel.TableItemShapeLineCollection.RemoveCollectionChanged(OnSourceItemsCollectionChanged);
                // A synthetic Remove event carrying the whole old collection drives the same
                // handler that normally processes source changes, which clears the old element's
                // lines from ShapeLineItems.
                OnSourceItemsCollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, ShapeElementDataViewModel.TableItemShapeLineCollection));
            }

            ShapeElementDataViewModel = newShapeElementDataViewModel;
            if (ShapeElementDataViewModel != null)
            {
                // IsExpanded
                IsLeftExpanderExpanded = !ShapeElementDataViewModel.IsLeftSideShapeLinesVisible.HasValue
                                         || ShapeElementDataViewModel.IsLeftSideShapeLinesVisible.Value;

                if (ShapeElementDataViewModel.IsRightSideShapeLinesVisible.HasValue)
                {
                    IsRightExpanderExpanded = ShapeElementDataViewModel.IsRightSideShapeLinesVisible.Value;
                }
                else
                {
                    // No stored value for the right side: it opens only if the attributes or the
                    // geometry are mirrored, e.g. GeometryMirrorType other than None opens it,
                    // both None keep it closed.
                    IsRightExpanderExpanded = ShapeElementDataViewModel.AttributesMirrorType != MirrorKind.None || ShapeElementDataViewModel.GeometryMirrorType != MirrorKind.None;
                }

                // An element from another single shape also moves the ItemChanged subscription to
                // that shape.
                if (SingleShapeDataViewModel != ShapeElementDataViewModel.SingleShapeDataViewModel)
                {
                    SingleShapeDataViewModel.ItemChanged -= OnSingleShapeViewModelChanged;
                    SingleShapeDataViewModel = ShapeElementDataViewModel.SingleShapeDataViewModel;
                    SingleShapeDataViewModel.ItemChanged += OnSingleShapeViewModelChanged;
                }

                // Synthetic Add event with the whole new collection fills ShapeLineItems through
                // the regular source handler.
                OnSourceItemsCollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ShapeElementDataViewModel.TableItemShapeLineCollection));

                ShapeElementDataViewModel.ItemChanged += OnShapeElementViewModelItemChanged;
                ShapeElementDataViewModel.ShapeElementAnchorViewModel.ItemChanged += OnShapeElementAnchorViewModelChanged;
                // The getters read from the new element's anchor, so both offsets are announced as
                // changed.
                OnPropertyChanged(() => ShapeElementAnchorHorizontalOffsetInStitches);
                OnPropertyChanged(() => ShapeElementAnchorVerticalOffsetInStitches);
                UpdateGroupInformation();

                // Subscribed only after the initial fill, so later edits of the element's
                // collection are forwarded from here on.
                ShapeElementDataViewModel.TableItemShapeLineCollection.AddCollectionChanged(OnSourceItemsCollectionChanged);
            }

            // Flipping the value signals the view to clear the selected row in both grids.
            ResetTableSelection = !ResetTableSelection;

            // Column visibility depends on the new single shape's input type and on whether any
            // line is grouped.
            UpdateColumnsVisibility();

            // Re-attached after all bulk changes, matching the detach at the start.
            ShapeLineItems.CollectionChanged += OnItemsCollectionChanged;

            // Während des Wechsels der Liste Auswahl nicht ändern.
            OnSelectedMainLinesInGlobalStatusChanged(null, new EventArgs<IEnumerable<ITableItemShapeLineViewModel>>(GlobalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItems));
            fromGlobalStatusTransactionActive = false;
        }

        /// <summary>
        /// Maps anchor change notifications onto the two offset properties; other anchor properties
        /// are ignored.
        /// </summary>
        private void OnShapeElementAnchorViewModelChanged(object sender, EventArgs<ShapeElementAnchorRefProperties> e)
        {
            switch (e.Argument)
            {
                case ShapeElementAnchorRefProperties.HorizontalOffsetInStitches:
                    OnPropertyChanged(() => ShapeElementAnchorHorizontalOffsetInStitches);
                    break;

                case ShapeElementAnchorRefProperties.VerticalOffsetInStitches:
                    OnPropertyChanged(() => ShapeElementAnchorVerticalOffsetInStitches);
                    break;
            }
        }

        /// <summary>
        /// Returns true when the key was handled here; anything not handled falls through to the
        /// base class.
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            HotkeyActions hotkeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);
            switch (hotkeyAction)
            {
                case HotkeyActions.AddMainItemTable:
                    {
                        // Zeile in linker und rechter Seite einfügen.
                        // wo liegt der aktuelle Focus?
                        LineLocation? lineLocation = null;
                        // With exactly one expander open, that side is the target.
                        if (IsLeftExpanderExpanded && !IsRightExpanderExpanded)
                        {
                            lineLocation = LineLocation.LeftHalf;
                        }

                        if (!IsLeftExpanderExpanded && IsRightExpanderExpanded)
                        {
                            lineLocation = LineLocation.RightHalf;
                        }

                        // Both expanders open or both closed: the side is taken from the
                        // LineLocation stored in the Tag of the grid that has focus, found either
                        // directly or through the focused cell's column.
                        if (!lineLocation.HasValue)
                        {
                            DataGridBase dataGrid = null;
                            if (e.OriginalSource is DataGridBase grid)
                            {
                                dataGrid = grid;
                            }
                            else if (e.OriginalSource is DataGridCell dataGridCell)
                            {
                                // A cell does not reference its grid directly, so the owning grid
                                // is resolved from the column.
                                DataGridBase tableView = DataGridHelper.GetDataGridParent(dataGridCell.Column);
                                if (tableView != null)
                                {
                                    dataGrid = tableView;
                                }
                            }

                            if (dataGrid != null)
                            {
                                object tag = dataGrid.Tag;
                                // Grids whose Tag is not a LineLocation leave the side undecided.
                                if (tag is LineLocation)
                                {
                                    var location = (LineLocation)tag;
                                    lineLocation = location;
                                }
                            }
                        }

                        // Still undecided and the geometry is mirrored: the left half is used,
                        // e.g. both expanders closed with focus outside a grid.
                        if (!lineLocation.HasValue && IsGeometryMirrored)
                        {
                            lineLocation = LineLocation.LeftHalf;
                        }

                        // Without a determined side the key is not consumed and reaches
                        // base.HandleHotKey.
                        if (lineLocation.HasValue)
                        {
                            AddMainItemTableCommand.Execute(lineLocation.Value);
                            return true;
                        }
                    }

                    break;
                case HotkeyActions.InsertItemsBefore:
                    // The other hotkeys execute their command only when it can run; otherwise the
                    // key goes on to the base class.
                    if (InsertShapeLineBeforeCommand.CanExecute(null))
                    {
                        InsertShapeLineBeforeCommand.Execute();
                        return true;
                    }

                    break;

                case HotkeyActions.InsertItemsAfter:
                    if (InsertShapeLineAfterCommand.CanExecute(null))
                    {
                        InsertShapeLineAfterCommand.Execute();
                        return true;
                    }

                    break;

                case HotkeyActions.AddSubItemTable:
                    if (AddSubItemTableCommand.CanExecute(null))
                    {
                        AddSubItemTableCommand.Execute();
                        return true;
                    }

                    break;
            }

            return base.HandleHotKey(e);
        }

        /// <summary>
        /// Assigns each row a header per half: main lines count 1, 2, 3 and sub-lines below them
        /// count N.1, N.2. For example left rows main, sub, sub, main, sub become 1, 1.1, 1.2, 2,
        /// 2.1; a sub-line before any main line becomes 0.1.
        /// </summary>
        protected internal override void UpdateSortIndex()
        {
            int mainCounterLeft = 0;
            int subLineCounterLeft = 1;
            int mainCounterRight = 0;
            int subLineCounterRight = 1;

            // The ordered copy is numbered in SortIndex order, matching the sort of the main
            // views, and the hidden state is ignored so numbering stays stable when rows are
            // filtered out.
            foreach (TableItemShapeLineWrapperViewModel item in ShapeLineItems.OrderBy(itm => itm.ItemViewModel.SortIndex).ToList())
            {
                // The adding-filters leave out IsVisible, so hidden lines also consume a number;
                // completion lines match neither side and get no header here.
                if (LeftCollectionViewFilterForAdding(item))
                {
                    if (item.IsMainItem)
                    {
                        mainCounterLeft++;
                        item.RunningRowHeader = mainCounterLeft.ToString();
                        // Each main line restarts the sub-line count of its own half only.
                        subLineCounterLeft = 1;
                    }
                    else
                    {
                        item.RunningRowHeader = $"{mainCounterLeft}.{subLineCounterLeft}";
                        subLineCounterLeft++;
                    }
                }
                else if (RightCollectionViewFilterForAdding(item))
                {
                    if (item.IsMainItem)
                    {
                        mainCounterRight++;
                        item.RunningRowHeader = mainCounterRight.ToString();
                        subLineCounterRight = 1;
                    }
                    else
                    {
                        item.RunningRowHeader = $"{mainCounterRight}.{subLineCounterRight}";
                        subLineCounterRight++;
                    }
                }
            }
        }

        /// <summary>
        /// True while either main grid is in the middle of adding a new row.
        /// </summary>
        protected override bool IsAddingNewItem()
        {
            return LeftItemsCollectionView.IsAddingNew || RightItemsCollectionView.IsAddingNew;
        }

        /// <summary>
        /// Recomputes column visibility from scratch: everything except attribute columns is
        /// hidden, then the always-shown columns, the configured attribute columns and the
        /// input-type-specific columns are turned on.
        /// </summary>
        protected override void UpdateColumnsVisibility()
        {
            // Returns early until CreateColumns has assigned ColumnsSource, e.g. when called
            // during construction.
            if (ColumnsSource == null)
            {
                return;
            }

            // Number
            List<ShapeLineNumberColumnPropertyWrapper> numberColumns = ColumnsSource.OfType<ShapeLineNumberColumnPropertyWrapper>().ToList();
            List<FactorColumnColumnPropertyWrapper> factorColumns = ColumnsSource.OfType<FactorColumnColumnPropertyWrapper>().ToList();

            // Attribute columns are skipped here; their visibility is decided by the configuration
            // loop below.
            ColumnsSource.Where(itm => !(itm is IIsAttributeColumn attributeColumn && attributeColumn.IsAttribute)).ForEach(itm => itm.ColumnProperties.IsVisible = false);
            SetColumnVisibility(ShapeLineColumns.IsShownSubItems, true);
            // The group factor column is only shown if at least one line is grouped.
            bool isGrouped = ShapeLineItems.Any(itm => itm.IsGrouped);
            SetColumnVisibility(ShapeLineColumns.GroupFactor, isGrouped);

            // Only attribute columns are affected by the configuration; entries without a matching
            // column are skipped.
            foreach (ShapeLineConfigurationItemData item in ShapeLineConfigurationDataViewModel.Items)
            {
                ColumnPropertyWrapper column = ColumnsSource.FirstOrDefault(itm => (ShapeLineColumns)itm.ColumnIdentification == item.ColumnIdentifier);
                if (column == null)
                {
                    continue;
                }

                if (column is IIsAttributeColumn columnDefinitionIsAttribute && columnDefinitionIsAttribute.IsAttribute)
                {
                    // ShowAttributes shows all attribute columns regardless of the per-column
                    // setting; otherwise each follows its stored IsVisible.
                    if (ShapeLineConfigurationDataViewModel.ShowAttributes)
                    {
                        column.ColumnProperties.IsVisible = true;
                    }
                    else
                    {
                        column.ColumnProperties.IsVisible = item.IsVisible;
                    }
                }
            }

            bool inputTypeIsSteps = false;
            bool inputTypeIsFactor = false;
            bool inputTypeIsHandKnitting = false;

            // Only Steps and HandKnitting set a flag; for other input types none of the blocks
            // below runs and only the general columns stay shown.
            switch (SingleShapeDataViewModel.ShapeInputType)
            {
                // case ShapeInputType.Factor: (other version: no such input type here)
                //     inputTypeIsFactor = true;
                //     break;

                case ShapeInputType.Steps:
                    inputTypeIsSteps = true;
                    break;
                case ShapeInputType.HandKnitting:
                    inputTypeIsHandKnitting = true;
                    break;
            }

            if (inputTypeIsSteps)
            {
                // Input Type = Steps
                numberColumns.Where(itm => itm.ShapeInputType == SingleShapeDataViewModel.ShapeInputType).ForEach(itm => itm.ColumnProperties.IsVisible = true);
                SetColumnVisibility(ShapeLineColumns.ShapeCurvePreview, true);
                SetColumnVisibility(ShapeLineColumns.LineSteppingYInStitches, true);
                SetColumnVisibility(ShapeLineColumns.LineSteppingYInStitchesForInputTypeSteps, false);
                SetColumnVisibility(ShapeLineColumns.LineSteppingXInStitches, true);
                SetColumnVisibility(ShapeLineColumns.LineSteppingXInStitchesForInputTypeSteps, false);
                SetColumnVisibility(ShapeLineColumns.LineSizeYInStitches, false);
                SetColumnVisibility(ShapeLineColumns.LineSizeXInStitches, false);
                SetColumnVisibility(ShapeLineColumns.LineSizeXInStitchesForInputTypeStitches, true);
                SetColumnVisibility(ShapeLineColumns.LineSizeYInStitchesForInputTypeStitches, true);
                SetColumnVisibility(ShapeLineColumns.SteppingFactor, true);
                SetColumnVisibility(ShapeLineColumns.SteppingFactorForInputTypeSteps, false);
                SetColumnVisibility(ShapeLineColumns.LineSteppingRemainingYInStitches, true);
                SetColumnVisibility(ShapeLineColumns.LineSteppingRemainingXInStitches, true);
            }

            if (inputTypeIsFactor)
            {
                // Input Type = Factor
                factorColumns.Where(itm => !itm.IsHandKnittingFactor).ForEach(itm => itm.ColumnProperties.IsVisible = true);
                SetColumnVisibility(ShapeLineColumns.LineSizeYInStitchesForInputTypeStitches, false);
                SetColumnVisibility(ShapeLineColumns.LineSizeXInStitchesForInputTypeStitches, false);
                SetColumnVisibility(ShapeLineColumns.LineSizeYInStitches, true);
                SetColumnVisibility(ShapeLineColumns.LineSizeXInStitches, true);
                SetColumnVisibility(ShapeLineColumns.LineSteppingYInStitchesForInputTypeSteps, true);
                SetColumnVisibility(ShapeLineColumns.LineSteppingXInStitchesForInputTypeSteps, true);
                SetColumnVisibility(ShapeLineColumns.LineSteppingXInStitches, false);
                SetColumnVisibility(ShapeLineColumns.LineSteppingYInStitches, false);
                SetColumnVisibility(ShapeLineColumns.SteppingFactor, false);
                SetColumnVisibility(ShapeLineColumns.SteppingFactorForInputTypeSteps, true);
            }

            if (inputTypeIsHandKnitting)
            {
                // Input Type = HandKnitting
                numberColumns.Where(itm => itm.ShapeInputType == SingleShapeDataViewModel.ShapeInputType).ForEach(itm => itm.ColumnProperties.IsVisible = true);
                factorColumns.Where(itm => itm.IsHandKnittingFactor).ForEach(itm => itm.ColumnProperties.IsVisible = true);
                SetColumnVisibility(ShapeLineColumns.LineSizeYInStitchesForInputTypeStitches, false);
                SetColumnVisibility(ShapeLineColumns.LineSizeXInStitchesForInputTypeStitches, false);
                SetColumnVisibility(ShapeLineColumns.LineSizeYInStitches, true);
                SetColumnVisibility(ShapeLineColumns.LineSizeXInStitches, true);
            }

            // These developer columns are only created by CreateColumns when the same right is
            // granted.
            if (AccessSecurity.IsRightGranted(SecurityRights.RmodpaProjectDeveloper))
            {
                SetColumnVisibility(ShapeLineColumns.SortIndex, true);
                SetColumnVisibility(ShapeLineColumns.LineLocationForMainLine, true);
                SetColumnVisibility(ShapeLineColumns.Key, true);
            }

            // Description is set last, so it stays visible whichever branch ran.
            SetColumnVisibility(ShapeLineColumns.Description, true);
        }

        /// <summary>
        /// Builds the column set once, seeds a default configuration when none was loaded, fills
        /// ColumnManagementHeaderItems and applies visibility.
        /// </summary>
        private void CreateColumns()
        {
            var columns = new ObservableCollection<ColumnPropertyWrapper>();

            // The same right check as in UpdateColumnsVisibility adds the developer-only columns
            // into the sequence at fixed positions.
            bool isModeProjectDataVisible = AccessSecurity.IsRightGranted(SecurityRights.RmodpaProjectDeveloper);
            columns.Add(CreateColumnShowSubItems());
            if (isModeProjectDataVisible)
            {
                columns.Add(CreateColumnSortIndex());
                columns.Add(CreateColumnLineLocation());
                columns.Add(CreateColumnKey());
            }

            columns.Add(CreateColumnColorPicker());
            columns.Add(CreateColumnShapeCurveType());
            columns.Add(CreateColumnGroupFactor());
            if (isModeProjectDataVisible)
            {
                columns.Add(CreateColumnGroupFactorDev());
                columns.Add(CreateColumnGroupFactorIdDev());
            }

            columns.Add(CreateColumnLineSizeYInCm());
            columns.Add(CreateColumnLineSizeXInCm());
            columns.Add(CreateColumnLineSizeYInInch());
            columns.Add(CreateColumnLineSizeXInInch());
            columns.Add(CreateColumnLineSizeYInStitches());
            columns.Add(CreateColumnLineSizeYInStitchesForDisplay());
            columns.Add(CreateColumnLineSizeXInStitches());
            columns.Add(CreateColumnLineSizeXInStitchesForDisplay());
            columns.Add(CreateColumnLineSteppingYInStitches());
            columns.Add(CreateColumnLineSteppingYInStitchesForDisplay());
            columns.Add(CreateColumnLineSteppingXInStitches());
            columns.Add(CreateColumnLineSteppingXInStitchesForDisplay());
            columns.Add(CreateColumnSteppingFactor());
            columns.Add(CreateColumnSteppingFactorForDisplay());
            columns.Add(CreateColumnLineHandKnittingYInCourses());
            columns.Add(CreateColumnLineHandKnittingXInStitches());
            columns.Add(CreateColumnSteppingFactorHandKnitting());
            if (isModeProjectDataVisible)
            {
                columns.Add(CreateColumnIsHandKnittingSuppressFirstYForSubLine());
            }

            columns.Add(CreateColumnLineSteppingRemainingYInStitches());
            columns.Add(CreateColumnLineSteppingRemainingXInStitches());
            columns.Add(CreateColumnShapeLineFunctionType());
            columns.Add(CreateColumnFunctionWidth());
            columns.Add(CreateColumnFunctionKnittingElementAssignment());
            columns.Add(CreateColumnNarrowingShapeNarrowingLook());
            columns.Add(CreateColumnFadeOutWidth());
            columns.Add(CreateColumnFadeOutKnittingElementAssignment());
            columns.Add(CreateColumnStitchLengthBorderKeyFront());
            columns.Add(CreateColumnStitchLengthBorderWidthFront());
            columns.Add(CreateColumnStitchLengthBorderKeyRear());
            columns.Add(CreateColumnStitchLengthBorderWidthRear());
            columns.Add(CreateColumnDescription());

            ColumnsSource = columns;

            // All columns start hidden; UpdateColumnsVisibility turns on what should be shown.
            ColumnsSource.ForEach(itm => itm.ColumnProperties.IsVisible = false);

            // default Konfiguration
            if (!ShapeLineConfigurationDataViewModel.Items.Any())
            {
                foreach (ColumnPropertyWrapper column in columns)
                {
                    var configurationItemData = new ShapeLineConfigurationItemData
                    {
                        ColumnIdentifier = (ShapeLineColumns)column.ColumnIdentification,
                        IsVisible = column.ColumnProperties.IsVisible
                    };
                    if (column is IIsAttributeColumn columnDefinitionIsAttribute)
                    {
                        columnDefinitionIsAttribute.IsVisible = false;
                        configurationItemData.IsVisible = false;
                    }

                    if (configurationItemData.ColumnIdentifier == ShapeLineColumns.FunctionWidth
                        || configurationItemData.ColumnIdentifier == ShapeLineColumns.FadeOutWidth)
                    {
                        configurationItemData.IsVisible = true;
                    }

                    ShapeLineConfigurationDataViewModel.Items.Add(configurationItemData);
                }
            }

            // Cleared so a repeated call does not leave header items for stale column objects.
            ColumnManagementHeaderItems.Clear();

            foreach (IIsAttributeColumn itm in ColumnsSource.OfType<IIsAttributeColumn>().Where(itm => itm.IsAttribute))
            {
                ColumnManagementHeaderItems.Add(new ShapeLineColumnHeaderViewModel(this, (ColumnPropertyWrapper)itm));
            }

            // Applies the configuration just loaded or seeded.
            UpdateColumnsVisibility();
        }

        /// <summary>
        /// Left main table filter: rows without an ItemViewModel pass on IsVisible alone; others
        /// also need to be non-completion lines in the left half.
        /// </summary>
        private bool LeftCollectionViewFilter(object o)
        {
            if (!(o is TableItemShapeLineWrapperViewModel itm))
            {
                return false;
            }

            if (itm.ItemViewModel != null)
            {
                return itm.IsVisible
                       && !itm.ItemViewModel.IsCompletionLine
                       && itm.ItemViewModel.LineLocationForMainLine == LineLocation.LeftHalf;
            }

            return itm.IsVisible;
        }

        /// <summary>
        /// Same test as LeftCollectionViewFilter without IsVisible, used by UpdateSortIndex so
        /// hidden rows are still numbered.
        /// </summary>
        private bool LeftCollectionViewFilterForAdding(object o)
        {
            if (!(o is TableItemShapeLineWrapperViewModel itm))
            {
                return false;
            }

            if (itm.ItemViewModel != null)
            {
                return !itm.ItemViewModel.IsCompletionLine
                       && itm.ItemViewModel.LineLocationForMainLine == LineLocation.LeftHalf;
            }

            return itm.IsVisible;
        }

        /// <summary>
        /// Left completion table filter: visible completion lines located in the left half.
        /// </summary>
        private bool LeftCompletionLineFilter(object o)
        {
            if (!(o is TableItemShapeLineWrapperViewModel itm))
            {
                return false;
            }

            if (itm.ItemViewModel != null)
            {
                return itm.IsVisible
                       && itm.ItemViewModel.IsCompletionLine
                       && itm.ItemViewModel.LineLocationForMainLine == LineLocation.LeftHalf;
            }

            return itm.IsVisible;
        }

        private void OnAddingNewItemLeftSideCommandExecute()
        {
            // The auto-add flags are raised only around the insert and IsAutoModeLeftSide records
            // that the left side triggered it.
            IsAutoAddMode = true;
            IsAutoModeLeftSide = true;
            InsertMainShapeLine(true, LineLocation.LeftHalf);
            IsAutoAddMode = false;
        }

        private void OnAddingNewItemRightSideCommandExecute()
        {
            // Right-side counterpart; IsAutoModeLeftSide false marks the right side as origin.
            IsAutoAddMode = true;
            IsAutoModeLeftSide = false;
            InsertMainShapeLine(true, LineLocation.RightHalf);
            IsAutoAddMode = false;
        }

        private void OnShowPropertiesCommandExecute()
        {
            // Toggles between showing every attribute column and showing only the configured ones.
            ShapeLineConfigurationDataViewModel.ShowAttributes = !ShapeLineConfigurationDataViewModel.ShowAttributes;

            List<IIsAttributeColumn> columns = ColumnsSource.OfType<IIsAttributeColumn>().Where(itm => itm.IsAttribute).ToList();
            // Attribute flags are reset before the recompute, which then sets column visibility
            // from ShowAttributes or the configuration.
            columns.ForEach(itm => itm.IsVisible = false);

            UpdateColumnsVisibility();

            // The set of shown columns changed, so the view is asked to re-fit widths.
            OptimizeColumnWidth();
        }

        /// <summary>
        /// Right main table filter, same rules as the left one with RightHalf.
        /// </summary>
        private bool RightCollectionViewFilter(object o)
        {
            if (!(o is TableItemShapeLineWrapperViewModel itm))
            {
                return false;
            }

            if (itm.ItemViewModel != null)
            {
                return itm.IsVisible
                       && !itm.ItemViewModel.IsCompletionLine
                       && itm.ItemViewModel.LineLocationForMainLine == LineLocation.RightHalf;
            }

            return itm.IsVisible;
        }

        /// <summary>
        /// Right-side counterpart of LeftCollectionViewFilterForAdding, checked in UpdateSortIndex
        /// only for rows that did not match the left side.
        /// </summary>
        private bool RightCollectionViewFilterForAdding(object o)
        {
            if (!(o is TableItemShapeLineWrapperViewModel itm))
            {
                return false;
            }

            if (itm.ItemViewModel != null)
            {
                return !itm.ItemViewModel.IsCompletionLine
                       && itm.ItemViewModel.LineLocationForMainLine == LineLocation.RightHalf;
            }

            return itm.IsVisible;
        }

        /// <summary>
        /// Right completion table filter: visible completion lines located in the right half.
        /// </summary>
        private bool RightCompletionLineFilter(object o)
        {
            if (!(o is TableItemShapeLineWrapperViewModel itm))
            {
                return false;
            }

            if (itm.ItemViewModel != null)
            {
                return itm.IsVisible
                       && itm.ItemViewModel.IsCompletionLine
                       && itm.ItemViewModel.LineLocationForMainLine == LineLocation.RightHalf;
            }

            return itm.IsVisible;
        }
    }
}
