/*
 * Shows the multi-system yarn-carrier table as one flat, sorted and filtered grid. It mirrors two
 * project tables into wrapper rows in InternalItems: a header row for each multi-system color and
 * a row for each yarn-carrier entry, paired with its color by key. Collection-changed handlers
 * keep those rows in step with both tables, and UpdateItemVisibility recomputes which rows show
 * after every change. A single shared ColorSelectionViewModel serves all six slot popups:
 * GetColorSelectionViewModel records which row and slot is being edited, and
 * OnSelectedColorChanged later applies the chosen key inside a recolor transaction. Cleanup
 * unsubscribes the handlers and replays removals so each wrapper is cleaned up.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Root;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Helpers;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.MultiSystemYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace Phx.Components.UI.VmControls.Common.Tables.MultiSystemYarnCarrier
{
    /// <summary>
    /// Multi system yarn carrier view model
    /// </summary>
    public class TableMultiSystemYarnCarrierControlViewModel : TableBaseControlViewModel<ITableItemRefColor>
    {
        #region Private enum

        /// <summary>
        /// Enumeration indicating the multi system yarn carrier columns
        /// </summary>
        private enum MultiSystemYarnCarrierColumns
        {
            /// <summary>
            /// The members follow the same order as the columns that CreateColumns adds to
            /// ColumnsSource, and each column is created from its member.
            /// </summary>
            IsShownSubItems,
            Key,
            Index,
            IsInGlobalStatus,
            MultiSystemColor,
            YarnCarrierColor1,
            YarnCarrierColor2,
            YarnCarrierColor3,
            YarnCarrierColor4,
            YarnCarrierColor5,
            YarnCarrierColor6
        }

        #endregion Private enum

        #region Private fields

        /// <summary>
        /// Holds the row whose slot popup was opened most recently. GetColorSelectionViewModel sets
        /// it, and OnSelectedColorChanged reads it, because the shared selection event carries only
        /// the new key.
        /// </summary>
        private TableItemMultiSystemYarnCarrierWrapperViewModel currentColorSelectionItem;

        /// <summary>
        /// Holds the slot number (1 to 6) paired with currentColorSelectionItem. Any other value
        /// makes the slot switches match no case.
        /// </summary>
        private uint currentColorSelectionSlot;

        #endregion Private fields

        #region Constructor

        /// <summary>
        /// Wires the view to the two source tables. The target collection and its view must exist
        /// before the handlers are subscribed and replayed, since the handlers add rows to
        /// InternalItems.
        /// </summary>
        public TableMultiSystemYarnCarrierControlViewModel(
            IOrderDataViewModel orderDataViewModel,
            ITableMultiSystemYarnCarrierViewModel tableMultiSystemYarnCarrierViewModel,
            IYcViewBusiness ycViewBusiness) : base(tableMultiSystemYarnCarrierViewModel.PatternProjectDataViewModel)
        {
            OrderDataViewModel = orderDataViewModel;
            PatternCollectionViewModel = orderDataViewModel.PatternCollectionViewModel;
            TableMultiSystemYarnCarrierViewModel = tableMultiSystemYarnCarrierViewModel;
            YcBusiness = ycViewBusiness;
            
            // A single selector instance is shared by all slot cells. GetColorSelectionViewModel
            // re-targets it per cell instead of creating one per popup.
            ColorSelectionViewModel = new ColorSelectionViewModel
            {
                ShowPlatingYarnCarrierColor = true,
                ShowMagazineColor = true,
                ShowYarnCarrierColor = true,
                ShowAllYarnCarrier = true,
            };
            ColorSelectionViewModel.Init(PatternCollectionViewModel.PatternProjectDataViewModel);

            // Holds both header rows and yarn-carrier rows. The grid binds to ListCollectionView
            // over it, not to this collection directly.
            InternalItems = new ObservableCollection<TableItemMultiSystemYarnCarrierWrapperViewModel>();

            // ItemsFilter hides every row whose IsVisible is false. UpdateItemVisibility drives
            // that flag.
            var listCollectionView = new ListCollectionView(InternalItems)
            {
                Filter = ItemsFilter,
            };

            ListCollectionView = listCollectionView;

            // A null instance that serves only as the target of the Property.NameOf lambdas, so
            // property names come from the compiler rather than string literals.
            var dummyItem = default(TableItemMultiSystemYarnCarrierWrapperViewModel);

            // Rows are ordered by the wrapper's SortIndex, so the order in which rows are appended
            // to InternalItems does not decide where they appear.
            ListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.SortIndex), ListSortDirection.Ascending));


            // Live filtering on IsVisible re-runs ItemsFilter for a row as soon as its flag
            // changes, so UpdateItemVisibility needs no manual Refresh. Views that cannot
            // live-filter skip this.
            if (ListCollectionView.CanChangeLiveFiltering)
            {
                ListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.IsVisible));

                ListCollectionView.IsLiveFiltering = true;
            }
            // Subscribes first and then replays the current items as one Add event, so existing
            // entries and later additions take the same path.
            TableMultiSystemYarnCarrierViewModel.Items.AddCollectionChanged(OnTableMultiSystemYarnCarrierItemsChanged);

            // The yarn-carrier replay runs before any header rows exist. Its UpdateItemVisibility
            // therefore finds no header to copy from, and the rows' IsVisible stays as the wrapper
            // set it until the color replay below recomputes it.
            OnTableMultiSystemYarnCarrierItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TableMultiSystemYarnCarrierViewModel.Items));

            // Add all multi system colors
            PatternCollectionViewModel.PatternProjectDataViewModel.TableMultiSystemColorViewModel.Items.AddCollectionChanged(OnTableMultiSystemColorItemsChanged);

            // The color replay adds the header rows and ends with UpdateItemVisibility, which now
            // sees both kinds of row and sets visibility for all of them.
            OnTableMultiSystemColorItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, PatternCollectionViewModel.PatternProjectDataViewModel.TableMultiSystemColorViewModel.Items));

            // Columns are built after the rows exist, but they depend only on binding paths, not
            // on the current rows.
            CreateColumns();

            // The command takes the selected grid items. Both the can-execute and execute paths
            // ignore anything that is not a removable yarn-carrier row.
            RemoveItemCommand = new ActionRibbonCommand<IEnumerable>(
                OnRemoveItemCommandExecute,
                OnRemoveItemCommandCanExecute
                /* useTransaction: true - other version: no transaction mode here */)
            {
                LabelTranslationKey = "RemoveTableControlContextMenu",
                KeyTipAccessTextKey = "DeleteInputGesture",
                ImageSourceSmallKey = "Delete16",
                ImageSourceLargeKey = "Delete16",
            };

            // This command has no parameter. It removes every yarn-carrier row that is not
            // referenced, using the same rule as RemoveItemCommand.
            RemoveAllUnusedItemsCommand = new ActionRibbonCommand(
                OnRemoveAllUnusedItemsCommandExecute,
                OnRemoveAllUnusedItemsCommandCanExecute
                /* useTransaction: true - other version: no transaction mode here */)
            {
                LabelTranslationKey = "MeasurementTable_RemoveAllUnusedItems",
            };

            // The business answer is read once here and never re-evaluated while this view model
            // lives.
            CanEditYcPlatingOrMsColor = YcBusiness.CanEditYcPlatingOrMsColor();
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// The value is fixed at construction from YcBusiness.CanEditYcPlatingOrMsColor.
        /// </summary>
        public bool CanEditYcPlatingOrMsColor { get; }

        /// <summary>
        /// OrderDataViewModel
        /// </summary>
        public IOrderDataViewModel OrderDataViewModel { get; }

        /// <summary>
        /// YcBusiness
        /// </summary>
        public IYcViewBusiness YcBusiness { get; }

        /// <summary>
        /// ColumnsSource
        /// </summary>
        public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; private set; }

        /// <summary>
        /// InternalItems
        /// </summary>
        public ObservableCollection<TableItemMultiSystemYarnCarrierWrapperViewModel> InternalItems { get; }

        /// <summary>
        /// ListCollectionView
        /// </summary>
        public ListCollectionView ListCollectionView { get; }

        /// <summary>
        /// PatternCollectionViewModel
        /// </summary>
        public IPatternCollectionViewModel PatternCollectionViewModel { get; }

        /// <summary>
        /// RemoveAllUnusedItemsCommand
        /// </summary>
        public ActionRibbonCommand RemoveAllUnusedItemsCommand { get; }

        /// <summary>
        /// RemoveItemCommand
        /// </summary>
        public ActionRibbonCommand<IEnumerable> RemoveItemCommand { get; }

        /// <summary>
        /// TableMultiSystemYarnCarrierViewModel
        /// </summary>
        public ITableMultiSystemYarnCarrierViewModel TableMultiSystemYarnCarrierViewModel { get; }

        /// <summary>
        /// YarnItems
        /// </summary>
        public ObservableCollection<ITableItemYarnViewModel> YarnItems { get; set; }

        /// <summary>
        /// Kept private so callers reach the selector only through GetColorSelectionViewModel,
        /// which always re-targets it to a row and slot first.
        /// </summary>
        private ColorSelectionViewModel ColorSelectionViewModel { get; }

        /// <summary>
        /// Prepares the shared selector for one slot of one row and returns it. The same instance
        /// is returned for every row. If the row has no yarn-carrier view model (a header row), the
        /// selector and the remembered row and slot are left untouched.
        /// </summary>
        public ColorSelectionViewModel GetColorSelectionViewModel(TableItemMultiSystemYarnCarrierWrapperViewModel tableItemMultiSystemYarnCarrierWrapperViewModel, uint slot)
        {
            if (tableItemMultiSystemYarnCarrierWrapperViewModel.TableItemMultiSystemYarnCarrierViewModel != null)
            {
                // The row and slot are remembered here because the later SelectedColorChanged
                // event carries only the new key.
                currentColorSelectionItem = tableItemMultiSystemYarnCarrierWrapperViewModel;
                currentColorSelectionSlot = slot;
                // Unhooks the handler while SelectedKey and HiddenColors are set, so this setup
                // cannot reach OnSelectedColorChanged. The handler is re-attached after setup, and
                // the -= also stops a double subscription across repeated calls.
                ColorSelectionViewModel.SelectedColorChanged -= OnSelectedColorChanged;

                // Snapshot of the keys this row currently uses in its slots. It is the basis for
                // the colors hidden from the popup.
                var colorsInTable = tableItemMultiSystemYarnCarrierWrapperViewModel.TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColors.ToList();

                // Maps slot 1..6 to the matching key property. For a slot outside that range,
                // SelectedKey keeps whatever the previous call set.
                switch (slot)
                {
                    case 1:
                        ColorSelectionViewModel.SelectedKey = tableItemMultiSystemYarnCarrierWrapperViewModel.TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor1Key;
                        break;

                    case 2:
                        ColorSelectionViewModel.SelectedKey = tableItemMultiSystemYarnCarrierWrapperViewModel.TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor2Key;
                        break;

                    case 3:
                        ColorSelectionViewModel.SelectedKey = tableItemMultiSystemYarnCarrierWrapperViewModel.TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor3Key;
                        break;

                    case 4:
                        ColorSelectionViewModel.SelectedKey = tableItemMultiSystemYarnCarrierWrapperViewModel.TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor4Key;
                        break;

                    case 5:
                        ColorSelectionViewModel.SelectedKey = tableItemMultiSystemYarnCarrierWrapperViewModel.TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor5Key;
                        break;

                    case 6:
                        ColorSelectionViewModel.SelectedKey = tableItemMultiSystemYarnCarrierWrapperViewModel.TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor6Key;
                        break;
                }

                // Hides colors the row already uses elsewhere, but keeps the slot's own color
                // selectable. For example, with slots K1, K2, K3 and slot 2 opened, HiddenColors
                // becomes K1 and K3. Except also drops duplicate keys.
                ColorSelectionViewModel.HiddenColors = colorsInTable.Except(new[] { ColorSelectionViewModel.SelectedKey }).ToList();

                ColorSelectionViewModel.SelectedColorChanged += OnSelectedColorChanged;

                // Closes a drop-down left open from another cell, so the popup starts closed for
                // the newly targeted slot.
                if (ColorSelectionViewModel.IsDropDownOpen)
                {
                    ColorSelectionViewModel.IsDropDownOpen = false;
                }
            }

            return ColorSelectionViewModel;
        }

        /// <summary>
        /// Applies a color picked in the shared selector to the remembered row and slot. Nothing
        /// happens without a row, without the order's RecolorSlimState, or when the new key equals
        /// the slot's current key.
        /// </summary>
        private void OnSelectedColorChanged(object sender, EventArgs<Key16> e)
        {
            if (currentColorSelectionItem?.TableItemMultiSystemYarnCarrierViewModel != null)
            {
                // The yarn-carrier view model is taken once, so every read below refers to the
                // same row even if currentColorSelectionItem changes.
                var mscViewModel = currentColorSelectionItem.TableItemMultiSystemYarnCarrierViewModel;
                var slimState = TableMultiSystemYarnCarrierViewModel.OrderDataViewModel.RecolorSlimState;
                if (slimState != null)
                {
                    var msKey = mscViewModel.Key;
                    // Starts as Key16.Empty and keeps that value when currentColorSelectionSlot is
                    // outside 1..6.
                    var oldKey = Key16.Empty;
                    var newKey = e.Argument;

                    // Reads the slot's current key before anything is changed, so the business
                    // call gets both the old and the new key.
                    switch (currentColorSelectionSlot)
                    {
                        case 1:
                            oldKey = mscViewModel.YarnCarrierColor1Key;
                            break;

                        case 2:
                            oldKey = mscViewModel.YarnCarrierColor2Key;
                            break;

                        case 3:
                            oldKey = mscViewModel.YarnCarrierColor3Key;
                            break;

                        case 4:
                            oldKey = mscViewModel.YarnCarrierColor4Key;
                            break;

                        case 5:
                            oldKey = mscViewModel.YarnCarrierColor5Key;
                            break;

                        case 6:
                            oldKey = mscViewModel.YarnCarrierColor6Key;
                            break;
                    }

                    // Choosing the same color again is a no-op, so no transaction is opened.
                    if (!oldKey.Equals(newKey))
                    {
                        // All steps run as one MultiSystemRecolor transaction, so the business
                        // recolor, the selection clearing and the slot update form a single unit.
                        TransactionManagerHelper.UseTransaction(
                            TransactionId.MultiSystemRecolor,
                            () =>
                            {
                                // The business layer receives the multi-system key, the old and
                                // new carrier keys, and the slim state before the row's own slot
                                // key is overwritten below.
                                YcBusiness.ChangeYcForMsColor(msKey, oldKey, newKey, slimState);

                                // Clears the yarn-carrier selection service, so no selection still
                                // points at the previous carrier assignment after the recolor.
                                GlobalStatus.YarnCarrierSelectionService.SelectedColorParameterViewModels.Clear();
                                GlobalStatus.YarnCarrierSelectionService.SelectedYarnAreas.Clear();
                                GlobalStatus.YarnCarrierSelectionService.SelectedYarnCarrierViewModels.Clear();

                                // Writes the new key into the same slot that was read above.
                                // currentColorSelectionSlot is read again here, inside the lambda.
                                switch (currentColorSelectionSlot)
                                {
                                    case 1:
                                        currentColorSelectionItem.TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor1Key = newKey;
                                        break;

                                    case 2:
                                        currentColorSelectionItem.TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor2Key = newKey;
                                        break;

                                    case 3:
                                        currentColorSelectionItem.TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor3Key = newKey;
                                        break;

                                    case 4:
                                        currentColorSelectionItem.TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor4Key = newKey;
                                        break;

                                    case 5:
                                        currentColorSelectionItem.TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor5Key = newKey;
                                        break;

                                    case 6:
                                        currentColorSelectionItem.TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor6Key = newKey;
                                        break;
                                }

                                // Pushes the slim state's changes to the transaction client as the
                                // final step inside the transaction.
                                slimState.UpdateTransactionClient();
                            });
                    }
                }
            }
        }

        /// <summary>
        /// YarnListCollectionView
        /// </summary>
        public ListCollectionView YarnListCollectionView { get; set; }

        /// <summary>
        /// Unsubscribes both handlers before replaying removals, so no live event can add rows
        /// during teardown. Yarn-carrier rows go first, then header rows. Each replay calls Cleanup
        /// on every matching wrapper and removes it from InternalItems.
        /// </summary>
        public override void Cleanup()
        {
            TableMultiSystemYarnCarrierViewModel.Items.RemoveCollectionChanged(OnTableMultiSystemYarnCarrierItemsChanged);

            PatternCollectionViewModel.PatternProjectDataViewModel.TableMultiSystemColorViewModel.Items.RemoveCollectionChanged(OnTableMultiSystemColorItemsChanged);

            OnTableMultiSystemYarnCarrierItemsChanged(this, new(NotifyCollectionChangedAction.Remove, TableMultiSystemYarnCarrierViewModel.Items));

            OnTableMultiSystemColorItemsChanged(this, new(NotifyCollectionChangedAction.Remove, PatternCollectionViewModel.PatternProjectDataViewModel.TableMultiSystemColorViewModel.Items));

            // Drops every handler on the shared selector, including OnSelectedColorChanged, before
            // the selector is cleaned up.
            ColorSelectionViewModel.ClearSelectedColorChangedEventHandlers();
            ColorSelectionViewModel.Cleanup();

            // The base cleanup runs last, after the rows and the selector are released.
            base.Cleanup();
        }

        #endregion Public Properties

        #region internal methods

        /// <summary>
        /// Identifies this table as the multi-system yarn-carrier kind to the base class.
        /// </summary>
        internal override TableKind GetTableKind() => TableKind.MultiSystemYarnCarrier;

        /// <summary>
        /// Sets item to global status
        /// </summary>
        /// <param name="wrapperItem">The wrapper item</param>
        internal void SetItemToGlobalStatus(TableItemMultiSystemYarnCarrierWrapperViewModel wrapperItem)
        {
            // The flag is raised before the drawing attribute is added and lowered only after
            // SyncGlobalStatusToItems, so it brackets both calls.
            IgnoreGlobalStatusChange = true;

            // Header rows have no yarn-carrier view model and add nothing. The sync below still
            // runs for them.
            if (wrapperItem.TableItemMultiSystemYarnCarrierViewModel != null)
            {
                GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.Color, wrapperItem.TableItemMultiSystemYarnCarrierViewModel.TableItemColorViewModel.DataItem);
            }

            SyncGlobalStatusToItems();

            IgnoreGlobalStatusChange = false;
        }

        /// <summary>
        /// Clears the global-status flag on every row, header rows included.
        /// </summary>
        protected override void ResetGlobalStatus()
        {
            foreach (var item in InternalItems)
            {
                item.SetIsInGlobalStatus(false);
            }
        }

        protected override void UpdateGlobalStatus(
            ITableItemRefColor globalStatusContentFront,
            ITableItemRefColor globalStatusContentRear)
        {

        }

        /// <summary>
        /// A row is flagged when its color's key equals the front item's key. Header rows are
        /// skipped and keep their current flag.
        /// </summary>
        protected override void UpdateGlobalStatus(
            ITableItemRefColor globalStatusContentFront)
        {
            foreach (var item in InternalItems)
            {
                if (item.TableItemMultiSystemYarnCarrierViewModel != null)
                {
                    var shouldBeInGlobalState =
                        item.TableItemMultiSystemYarnCarrierViewModel.TableItemColorViewModel.DataItem.Key.Equals(
                            globalStatusContentFront.Key);

                    item.SetIsInGlobalStatus(shouldBeInGlobalState);
                }
            }
        }

        /// <summary>
        /// A row is flagged if any item in the list has its color's key. An empty list clears the
        /// flag on every yarn-carrier row. Header rows are untouched.
        /// </summary>
        protected override void UpdateGlobalStatus(IList<ITableItemRefColor> itemsInGlobalStatus)
        {
            foreach (var wrapperItem in InternalItems)
            {
                if (wrapperItem.TableItemMultiSystemYarnCarrierViewModel != null)
                {
                    var shouldBeInGlobalState =
                        itemsInGlobalStatus.Any(
                            itm =>
                                wrapperItem.TableItemMultiSystemYarnCarrierViewModel.TableItemColorViewModel.DataItem.Key.Equals(itm.Key));

                    wrapperItem.SetIsInGlobalStatus(shouldBeInGlobalState);
                }
            }
        }

        /// <summary>
        /// Unlike the key-based overloads, this compares the color data items themselves with
        /// Equals. Header rows are skipped.
        /// </summary>
        protected override void UpdateGlobalStatusFront(ITableItemRefColor globalStatusContentFront)
        {
            foreach (var item in InternalItems)
            {
                if (item.TableItemMultiSystemYarnCarrierViewModel != null)
                {
                    var shouldBeInGlobalState =
                        item.TableItemMultiSystemYarnCarrierViewModel.TableItemColorViewModel.DataItem.Equals(globalStatusContentFront);

                    item.SetIsInGlobalStatus(shouldBeInGlobalState);
                }
            }
        }

        /// <summary>
        /// Same rule as UpdateGlobalStatusFront, but matched against the rear item.
        /// </summary>
        protected override void UpdateGlobalStatusRear(ITableItemRefColor globalStatusContentRear)
        {
            foreach (var item in InternalItems)
            {
                if (item.TableItemMultiSystemYarnCarrierViewModel != null)
                {
                    var shouldBeInGlobalState =
                        item.TableItemMultiSystemYarnCarrierViewModel.TableItemColorViewModel.DataItem.Equals(globalStatusContentRear);

                    item.SetIsInGlobalStatus(shouldBeInGlobalState);
                }
            }
        }

        #endregion internal methods

        #region Private initialize methodes

        /// <summary>
        /// Create DataGridColumns
        /// </summary>
        private void CreateColumns()
        {
            // A null instance, like the one in the constructor, used only to get binding paths
            // from Property.NameOf.
            var dummyItem = default(TableItemMultiSystemYarnCarrierWrapperViewModel);

            // Column order follows the Add calls: expander, key, number, global status,
            // multi-system color, then slots A to F.
            ColumnsSource = new ObservableCollection<ColumnPropertyWrapper>();

            // The expander toggles IsShownSubItems on header rows (IsMainItemBindingPath). It is
            // enabled only when the row has sub items it can show.
            ColumnsSource.Add(new ShowSubItemsColumnPropertyWrapper(MultiSystemYarnCarrierColumns.IsShownSubItems)
            {
                Binding = Property.NameOf(() => dummyItem.IsShownSubItems),
                IsMainItemBindingPath = Property.NameOf(() => dummyItem.IsMultiSystemColorItem),
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf(() => dummyItem.HasShowAbleSubItems),
                },
                ColumnProperties =
                {
                    IsAvailableInHeaderContextMenu = false,
                    CanUserResize = false,
                    CanUserSort = false,
                    TranslationToolTipKey = "TableBaseControlViewModel_ShowHideRegionColumn_ToolTip",
                },
            });

            // The key column's visibility is taken from IsKeyColumnShown once, when the columns
            // are built.
            ColumnsSource.Add(new TextColumnPropertyWrapper(MultiSystemYarnCarrierColumns.Key)
            {
                Binding = Property.NameOf(() => dummyItem.TableItemMultiSystemYarnCarrierViewModel.Key),
                CellProperties = { CanUserEdit = false },
                ColumnProperties =
                {
                    LocalizedName = "KEY",
                    TranslationToolTipKey = "Key",
                    IsAvailableInHeaderContextMenu = false,
                    IsVisible = IsKeyColumnShown
                },
            });

            // Shows the multi-system color's name under the number header. Copying is disabled for
            // this column.
            ColumnsSource.Add(new TextColumnPropertyWrapper(MultiSystemYarnCarrierColumns.Index)
            {
                Binding = Property.NameOf(() => dummyItem.MultiSystemColorName),
                CellProperties = { CanUserEdit = false },
                ColumnProperties =
                {
                    TranslationKey = "NumberHeaderTables",
                    CanUserResize = false,
                    CanCopyContent = false
                },
            });

            // The checkbox is shown and enabled only on yarn-carrier rows. Header rows never
            // expose a global-status box.
            ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(MultiSystemYarnCarrierColumns.IsInGlobalStatus)
            {
                Binding = Property.NameOf(() => dummyItem.IsInGlobalStatus),
                IconResource = "GsAttributeBoth16",
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsMultiSystemYarnCarrierItem),
                    IsVisibleBindingPath = Property.NameOf(() => dummyItem.IsMultiSystemYarnCarrierItem),
                },
                ColumnProperties =
                {
                    IsAvailableInHeaderContextMenu = false,
                    CanUserResize = false,
                    CanUserSort = false,
                    HeaderIconResource = "GsAttributeBoth16",
                    TranslationToolTipKey = "GlobalStateFrontRearTooltipTables",
                },
            });

            // The empty binding and parameter paths give the cell template and the command the
            // whole row. Copy and paste use the row's ColorInHex, and picking uses
            // PickMultiSystemColor.
            ColumnsSource.Add(new ButtonColumnPropertyWrapper(MultiSystemYarnCarrierColumns.MultiSystemColor)
            {
                Binding = string.Empty,
                CommandParameterPath = string.Empty,
                CommandPath = Property.NameOf(() => dummyItem.ChangeColorCommand),
                ButtonTemplate = DataGridCellDataTemplateResource.MultiSystemYarnCarrierColorDataTemplate,
                CanBeNull = false,
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsMultiSystemYarnCarrierItem),
                    HandlePickAction = PickMultiSystemColor
                },
                ColumnProperties =
                {
                    IsAvailableInHeaderContextMenu = false,
                    CanUserResize = false,
                    CopyPasteBindingPath = Property.NameOf(() => dummyItem.ColorInHex),
                    TranslationToolTipKey = "ColorTooltipTables",
                    HeaderIconResource = "MultiSystemColorBase16",
                    Width = new DataGridLength(34)
                },
            });

            // Each slot column binds its popup content to the row's SlotN and uses the shared
            // color-selection popup template. Enabling, tooltip and pick handling are per slot,
            // and copy and paste go through the slot's key.
            ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(MultiSystemYarnCarrierColumns.YarnCarrierColor1)
            {
                Binding = string.Empty,
                PopupContentBindingPath = Property.NameOf(() => dummyItem.Slot1),
                CanBeNull = false,
                DataTemplate = DataGridCellDataTemplateResource.MultiSystemYarnCarrierSlot1ColorDataTemplate,
                PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsSlot1Enable),
                    ToolTipBindingPath = Property.NameOf(() => dummyItem.Slot1ToolTip),
                    HandlePickAction = PickYarnCarrierColor1,
                },
                ColumnProperties =
                {
                    CanUserResize = false,
                    CanCopyContent = true,
                    LocalizedName = "A",
                    CopyPasteBindingPath = Property.NameOf(() => dummyItem.TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor1Key),
                },
            });

            // Slot B. It follows the slot A layout, with index 2 for the key, template, enable
            // flag and pick handler.
            ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(MultiSystemYarnCarrierColumns.YarnCarrierColor2)
            {
                Binding = string.Empty,
                PopupContentBindingPath = Property.NameOf(() => dummyItem.Slot2),
                CanBeNull = false,
                DataTemplate = DataGridCellDataTemplateResource.MultiSystemYarnCarrierSlot2ColorDataTemplate,
                PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsSlot2Enable),
                    ToolTipBindingPath = Property.NameOf(() => dummyItem.Slot2ToolTip),
                    HandlePickAction = PickYarnCarrierColor2,
                },
                ColumnProperties =
                {
                    CanUserResize = false,
                    CanCopyContent = true,
                    LocalizedName = "B",
                    CopyPasteBindingPath = Property.NameOf(() => dummyItem.TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor2Key),
                },
            });

            // Slot C, with index 3 for every slot-specific member.
            ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(MultiSystemYarnCarrierColumns.YarnCarrierColor3)
            {
                Binding = string.Empty,
                PopupContentBindingPath = Property.NameOf(() => dummyItem.Slot3),
                CanBeNull = false,
                DataTemplate = DataGridCellDataTemplateResource.MultiSystemYarnCarrierSlot3ColorDataTemplate,
                PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsSlot3Enable),
                    ToolTipBindingPath = Property.NameOf(() => dummyItem.Slot3ToolTip),
                    HandlePickAction = PickYarnCarrierColor3,
                },
                ColumnProperties =
                {
                    CanUserResize = false,
                    CanCopyContent = true,
                    LocalizedName = "C",
                    CopyPasteBindingPath = Property.NameOf(() => dummyItem.TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor3Key),
                },
            });

            // Slot D, with index 4 for every slot-specific member.
            ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(MultiSystemYarnCarrierColumns.YarnCarrierColor4)
            {
                Binding = string.Empty,
                PopupContentBindingPath = Property.NameOf(() => dummyItem.Slot4),
                CanBeNull = false,
                DataTemplate = DataGridCellDataTemplateResource.MultiSystemYarnCarrierSlot4ColorDataTemplate,
                PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
                CellProperties =
                {
                    IsEnabledBindingPath =   Property.NameOf(() => dummyItem.IsSlot4Enable),
                    ToolTipBindingPath = Property.NameOf(() => dummyItem.Slot4ToolTip),
                    HandlePickAction = PickYarnCarrierColor4,
                },
                ColumnProperties =
                {
                    CanUserResize = false,
                    CanCopyContent = true,
                    LocalizedName = "D",
                    CopyPasteBindingPath = Property.NameOf(() => dummyItem.TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor4Key),
                },
            });

            // Slot E, with index 5 for every slot-specific member.
            ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(MultiSystemYarnCarrierColumns.YarnCarrierColor5)
            {
                Binding = string.Empty,
                PopupContentBindingPath = Property.NameOf(() => dummyItem.Slot5),
                CanBeNull = false,
                DataTemplate = DataGridCellDataTemplateResource.MultiSystemYarnCarrierSlot5ColorDataTemplate,
                PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsSlot5Enable),
                    ToolTipBindingPath = Property.NameOf(() => dummyItem.Slot5ToolTip),
                    HandlePickAction = PickYarnCarrierColor5,
                },
                ColumnProperties =
                {
                    CanUserResize = false,
                    CanCopyContent = true,
                    LocalizedName = "E",
                    CopyPasteBindingPath = Property.NameOf(() => dummyItem.TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor5Key),
                },
            });

            // Slot F, with index 6 for every slot-specific member.
            ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(MultiSystemYarnCarrierColumns.YarnCarrierColor6)
            {
                Binding = string.Empty,
                PopupContentBindingPath = Property.NameOf(() => dummyItem.Slot6),
                CanBeNull = false,
                DataTemplate = DataGridCellDataTemplateResource.MultiSystemYarnCarrierSlot6ColorDataTemplate,
                PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsSlot6Enable),
                    ToolTipBindingPath = Property.NameOf(() => dummyItem.Slot6ToolTip),
                    HandlePickAction = PickYarnCarrierColor6,
                },
                ColumnProperties =
                {
                    CanUserResize = false,
                    CanCopyContent = true,
                    LocalizedName = "F",
                    CopyPasteBindingPath = Property.NameOf(() => dummyItem.TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor6Key),
                },
            });
        }

        /// <summary>
        /// Picking on a header row sends that multi-system color's slot color to the global status.
        /// On a yarn-carrier row it sends the carrier's slot color, and nothing if that slot has no
        /// color view model.
        /// </summary>
        private static void PickYarnCarrierColor(
            TableItemMultiSystemYarnCarrierWrapperViewModel item,
            ITableItemColorViewModel colorViewModel,
            ITableItemColorViewModel yarnCarrierColor)
        {
            if (item.IsMultiSystemColorItem)
            {
                GlobalStatusHelper.SetColorToGlobalStatus(colorViewModel.DataItem);
            }
            else
            {
                if (yarnCarrierColor != null)
                {
                    GlobalStatusHelper.SetColorToGlobalStatus(yarnCarrierColor.DataItem);
                }
            }
        }

        #region Pick colors
        /// <summary>
        /// Runs only when GlobalStatusHelper allows a color pick for this pick type and the picked
        /// object is a row wrapper. It passes both candidate colors for slot 1, and
        /// PickYarnCarrierColor chooses by row kind.
        /// </summary>
        private static void PickYarnCarrierColor1(PickUpType pickUpType, object pickedItem)
        {
            if (GlobalStatusHelper.CanPickColor(pickUpType)
                && pickedItem is TableItemMultiSystemYarnCarrierWrapperViewModel item)
            {
                PickYarnCarrierColor(item, item.MultiSystemColorItemViewModel.Color1ViewModel, item.TableItemMultiSystemYarnCarrierViewModel?.YarnCarrierColor1ViewModel);
            }
        }

        /// <summary>
        /// Same as slot 1, but with the slot 2 color view models.
        /// </summary>
        private static void PickYarnCarrierColor2(PickUpType pickUpType, object pickedItem)
        {
            if (GlobalStatusHelper.CanPickColor(pickUpType)
                && pickedItem is TableItemMultiSystemYarnCarrierWrapperViewModel item)
            {
                PickYarnCarrierColor(item, item.MultiSystemColorItemViewModel.Color2ViewModel, item.TableItemMultiSystemYarnCarrierViewModel?.YarnCarrierColor2ViewModel);
            }
        }

        /// <summary>
        /// Same as slot 1, but with the slot 3 color view models.
        /// </summary>
        private static void PickYarnCarrierColor3(PickUpType pickUpType, object pickedItem)
        {
            if (GlobalStatusHelper.CanPickColor(pickUpType)
                && pickedItem is TableItemMultiSystemYarnCarrierWrapperViewModel item)
            {
                PickYarnCarrierColor(item, item.MultiSystemColorItemViewModel.Color3ViewModel, item.TableItemMultiSystemYarnCarrierViewModel?.YarnCarrierColor3ViewModel);
            }
        }

        /// <summary>
        /// Same as slot 1, but with the slot 4 color view models.
        /// </summary>
        private static void PickYarnCarrierColor4(PickUpType pickUpType, object pickedItem)
        {
            if (GlobalStatusHelper.CanPickColor(pickUpType)
                && pickedItem is TableItemMultiSystemYarnCarrierWrapperViewModel item)
            {
                PickYarnCarrierColor(item, item.MultiSystemColorItemViewModel.Color4ViewModel, item.TableItemMultiSystemYarnCarrierViewModel?.YarnCarrierColor4ViewModel);
            }
        }

        /// <summary>
        /// Same as slot 1, but with the slot 5 color view models.
        /// </summary>
        private static void PickYarnCarrierColor5(PickUpType pickUpType, object pickedItem)
        {
            if (GlobalStatusHelper.CanPickColor(pickUpType)
                && pickedItem is TableItemMultiSystemYarnCarrierWrapperViewModel item)
            {
                PickYarnCarrierColor(item, item.MultiSystemColorItemViewModel.Color5ViewModel, item.TableItemMultiSystemYarnCarrierViewModel?.YarnCarrierColor5ViewModel);
            }
        }

        /// <summary>
        /// Same as slot 1, but with the slot 6 color view models.
        /// </summary>
        private static void PickYarnCarrierColor6(PickUpType pickUpType, object pickedItem)
        {
            if (GlobalStatusHelper.CanPickColor(pickUpType)
                && pickedItem is TableItemMultiSystemYarnCarrierWrapperViewModel item)
            {
                PickYarnCarrierColor(item, item.MultiSystemColorItemViewModel.Color6ViewModel, item.TableItemMultiSystemYarnCarrierViewModel?.YarnCarrierColor6ViewModel);
            }
        }

        /// <summary>
        /// A header row sends its own multi-system color to the global status. A yarn-carrier row
        /// sends the color of its yarn-carrier view model, or nothing when that is null.
        /// </summary>
        private static void PickMultiSystemColor(PickUpType pickUpType, object pickedItem)
        {
            if (GlobalStatusHelper.CanPickColor(pickUpType)
                && pickedItem is TableItemMultiSystemYarnCarrierWrapperViewModel item)
            {
                if (item.IsMultiSystemColorItem)
                {
                    GlobalStatusHelper.SetColorToGlobalStatus(item.MultiSystemColorItemViewModel.TableItemColorViewModel.DataItem);
                }
                else
                {
                    if (item.TableItemMultiSystemYarnCarrierViewModel != null)
                    {
                        GlobalStatusHelper.SetColorToGlobalStatus(item.TableItemMultiSystemYarnCarrierViewModel.TableItemColorViewModel.DataItem);
                    }
                }
            }
        }

        #endregion Pick colors
        #endregion Private initialize methodes

        #region Private Methode

        /// <summary>
        /// Custom Filter for Items.
        /// </summary>
        /// <param name="o">The item</param>
        /// <returns>True if item should be visible else false</returns>
        private static bool ItemsFilter(object o)
        {
            // Objects of any other type are filtered out, and wrapper rows pass only while
            // IsVisible is true.
            return o is TableItemMultiSystemYarnCarrierWrapperViewModel item && item.IsVisible;
        }

        #region RemoveAllUnusedItemsCommand
        /// <summary>
        /// OnRemoveAllUnusedItemsCommandCanExecute
        /// </summary>
        /// <param name="o">The item</param>
        /// <returns>true if can execute</returns>
        private bool OnRemoveAllUnusedItemsCommandCanExecute(object o)
        {
            // True as soon as one yarn-carrier row is not referenced. Header rows are never
            // counted, so an empty table or a table of only referenced rows disables the command.
            return InternalItems.Any(itm => itm.IsMultiSystemYarnCarrierItem && !itm.TableItemMultiSystemYarnCarrierViewModel.IsReferenced);
        }

        /// <summary>
        /// OnRemoveAllUnusedItemsCommandExecute
        /// </summary>
        private void OnRemoveAllUnusedItemsCommandExecute()
        {
            // One transaction unit covers every removal made by this command.
            using var transactionUnit = new TransactionUnit(TransactionId.MultiSystemTable_RemoveAllUnusedItems);

            // Repeats whole passes until the can-execute rule finds no unreferenced yarn-carrier
            // row.
            while (OnRemoveAllUnusedItemsCommandCanExecute(default))
            {
                // ToArray snapshots the matches, so the loop does not enumerate InternalItems
                // while removal events may take rows out of it.
                foreach (var item in InternalItems.Where(itm => itm.IsMultiSystemYarnCarrierItem && !itm.TableItemMultiSystemYarnCarrierViewModel.IsReferenced).ToArray())
                {
                    OnRemoveItemCommandExecute(new[] { item });
                }
            }
        }
        #endregion RemoveAllUnusedItemsCommand

        #region RemoveItemCommand
        /// <summary>
        /// Check if remove items action can execute
        /// </summary>
        /// <param name="parameter">Removable items</param>
        /// <returns>True to enable remove command else false</returns>
        private static bool OnRemoveItemCommandCanExecute(IEnumerable parameter)
        {
            // Enables the command if at least one selected item is an unreferenced yarn-carrier
            // row. A selection of only header rows, or of other objects, returns false.
            foreach (var item in parameter.OfType<TableItemMultiSystemYarnCarrierWrapperViewModel>())
            {
                if (item.IsMultiSystemYarnCarrierItem && !item.TableItemMultiSystemYarnCarrierViewModel.IsReferenced)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Execute remove item action
        /// </summary>
        /// <param name="parameter">Removable items</param>
        private void OnRemoveItemCommandExecute(IEnumerable parameter)
        {
            // The selection is copied first, so later changes to the source collection do not
            // affect this loop.
            var toRemove = parameter.OfType<TableItemMultiSystemYarnCarrierWrapperViewModel>().ToList();

            using var transactionUnit = new TransactionUnit(TransactionId.MultiSystemTable_RemoveAllUnusedItems);

            // Each item is checked again with the can-execute rule, so referenced rows and header
            // rows in a mixed selection are skipped, not removed.
            foreach (var item in toRemove)
            {
                if (item.IsMultiSystemYarnCarrierItem && !item.TableItemMultiSystemYarnCarrierViewModel.IsReferenced)
                {
                    // Only the source table is changed here. The wrapper row leaves InternalItems
                    // through OnTableMultiSystemYarnCarrierItemsChanged if the table raises a
                    // Remove for it.
                    TableMultiSystemYarnCarrierViewModel.RemoveItem(item.TableItemMultiSystemYarnCarrierViewModel);
                }
            }
        }
        #endregion RemoveItemCommand

        #region OnTableCollection
        /// <summary>
        /// Keeps one header row per multi-system color. Add creates and selects a header for each
        /// new color. Remove cleans up and drops headers with the removed key, and leaves that
        /// color's yarn-carrier rows alone. Any other action only refreshes visibility.
        /// </summary>
        private void OnTableMultiSystemColorItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:

                    if (e.NewItems != null)
                    {
                        foreach (var itm in e.NewItems.OfType<ITableItemMultiSystemColorViewModel>())
                        {
                            var newItem = new TableItemMultiSystemYarnCarrierWrapperViewModel(
                                this,
                                itm);

                            InternalItems.Add(newItem);

                            // Each added header is selected and scrolled into view, so after a
                            // batch the last added one ends up selected.
                            SelectAndScrollToItem(newItem);
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:

                    if (e.OldItems != null)
                    {
                        foreach (var oldItem in e.OldItems.OfType<ITableItemMultiSystemColorViewModel>())
                        {
                            // Matches on key and also requires a header row. ToList snapshots the
                            // matches before InternalItems is modified.
                            foreach (var item in InternalItems.Where(itm => itm.MultiSystemColorItemViewModel.Key.Equals(oldItem.Key) && itm.IsMultiSystemColorItem).ToList())
                            {
                                item.Cleanup();

                                InternalItems.Remove(item);
                            }
                        }
                    }

                    break;
            }

            // Visibility is recomputed after every event, whichever action it carried.
            UpdateItemVisibility();
        }

        /// <summary>
        /// Keeps one row per yarn-carrier entry. An added entry gets a row only if the project's
        /// multi-system color table already holds a color with its MultiSystemColorKey.Key;
        /// otherwise it is skipped. Removed entries have their rows cleaned up and dropped by key.
        /// </summary>
        private void OnTableMultiSystemYarnCarrierItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:

                    if (e.NewItems != null)
                    {
                        foreach (var tableItemMultiSystemYarnCarrierViewModel in e.NewItems.OfType<ITableItemMultiSystemYarnCarrierViewModel>())
                        {
                            // The lookup searches the project's multi-system color table, not
                            // InternalItems, so it works before any header rows exist, as in the
                            // constructor's first replay.
                            var multiSystemColor = PatternCollectionViewModel.PatternProjectDataViewModel.TableMultiSystemColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(tableItemMultiSystemYarnCarrierViewModel.MultiSystemColorKey.Key));

                            if (multiSystemColor != null)
                            {
                                var newItem = new TableItemMultiSystemYarnCarrierWrapperViewModel(
                                this,
                                tableItemMultiSystemYarnCarrierViewModel, multiSystemColor);

                                InternalItems.Add(newItem);

                                SelectAndScrollToItem(newItem);
                            }
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:

                    if (e.OldItems != null)
                    {
                        foreach (var oldItem in e.OldItems.OfType<ITableItemMultiSystemYarnCarrierViewModel>())
                        {
                            // Only yarn-carrier rows match. A header row sharing the key is left
                            // for OnTableMultiSystemColorItemsChanged.
                            foreach (var item in InternalItems.Where(itm => itm.IsMultiSystemYarnCarrierItem && itm.TableItemMultiSystemYarnCarrierViewModel.Key.Equals(oldItem.Key)).ToList())
                            {
                                item.Cleanup();

                                InternalItems.Remove(item);
                            }
                        }
                    }

                    break;
            }

            // Runs for every action, including ones handled by neither case.
            UpdateItemVisibility();
        }

        /// <summary>
        /// Decides visibility in two passes. A header is visible only if some yarn-carrier row
        /// points at its color, and each yarn-carrier row then copies its header's flag. For
        /// example, color M with carrier rows C1 and C2 shows M, C1 and C2; color N with no carrier
        /// rows hides N.
        /// </summary>
        private void UpdateItemVisibility()
        {
            // Both lists are snapshots taken before any flag changes, so neither pass is affected
            // by the other.
            var multiSystemItems = InternalItems.Where(itm => itm.IsMultiSystemColorItem).ToList();
            var multiSystemYarnCarrierItems = InternalItems.Where(itm => itm.IsMultiSystemYarnCarrierItem).ToList();

            foreach (var multiSystemItem in multiSystemItems)
            {
                multiSystemItem.IsVisible = multiSystemYarnCarrierItems.Any(itm => itm.TableItemMultiSystemYarnCarrierViewModel != null && itm.TableItemMultiSystemYarnCarrierViewModel.MultiSystemColorKey.Equals(multiSystemItem.MultiSystemColorItemViewModel.Key));
            }

            foreach (var multiSystemYarnCarrierItem in multiSystemYarnCarrierItems)
            {
                if (multiSystemYarnCarrierItem.TableItemMultiSystemYarnCarrierViewModel != null)
                {
                    // Uses the header's already-updated IsVisible. A carrier row whose color has
                    // no header row keeps its current visibility.
                    var multiSystemItem = multiSystemItems.FirstOrDefault(itm => itm.MultiSystemColorItemViewModel.Key.Equals(multiSystemYarnCarrierItem.TableItemMultiSystemYarnCarrierViewModel.MultiSystemColorKey));

                    if (multiSystemItem != null)
                    {
                        multiSystemYarnCarrierItem.IsVisible = multiSystemItem.IsVisible;
                    }
                }
            }
        }

        #endregion OnTableCollection

        #endregion Private Methode
    }
}
