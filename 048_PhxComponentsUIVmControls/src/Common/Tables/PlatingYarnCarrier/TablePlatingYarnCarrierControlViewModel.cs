/*
 * Builds one table that places plating colors next to the yarn-carrier rows that use them, and
 * lets the user recolor any of eight slots per row. Two source collections feed one flat
 * InternalItems list of wrapper rows: the plating color table gives header rows, and the plating
 * yarn-carrier table gives the rows under them. The list is shown through a ListCollectionView
 * that is sorted by SortIndex and filtered by IsVisible. Each source change handler adds or
 * removes wrappers and then recomputes visibility, so a header row shows only while some
 * yarn-carrier row references it. Slot editing goes through one shared ColorSelectionViewModel:
 * GetColorSelectionViewModel records the row and slot, and OnSelectedColorChanged later reads that
 * record to apply the chosen color inside a transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Helpers;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.ToolTips;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.PlatingYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;

namespace Phx.Components.UI.VmControls.Common.Tables.PlatingYarnCarrier;

public class TablePlatingYarnCarrierControlViewModel : TableBaseControlViewModel<ITableItemRefColor> {
    /// <summary>
    /// Row whose slot popup last retargeted the shared selector. OnSelectedColorChanged reads it to
    /// decide which yarn-carrier item receives the chosen color.
    /// </summary>
    private TableItemPlatingYarnCarrierWrapperViewModel currentColorSelectionItem;
    /// <summary>
    /// Slot number (1 to 8) that goes with currentColorSelectionItem. A value outside 1 to 8 makes
    /// both switch statements fall through, so no key is read or written.
    /// </summary>
    private uint currentColorSelectionSlot;

    /// <summary>
    /// Evaluated once in the constructor from YcBusiness and never refreshed afterwards.
    /// </summary>
    public bool CanEditYcPlatingOrMsColor { get; }

    /// <summary>
    /// A single selector instance shared by every slot popup of every row. Each call to
    /// GetColorSelectionViewModel overwrites its SelectedKey and HiddenColors.
    /// </summary>
    private ColorSelectionViewModel ColorSelectionViewModel { get; }

    /// <summary>
    /// Retargets the shared selector to one row and slot, then returns it. For a plating color
    /// header row (no yarn-carrier item) the selector is returned untouched, and the recorded row
    /// and slot keep their earlier values.
    /// </summary>
    public ColorSelectionViewModel GetColorSelectionViewModel(TableItemPlatingYarnCarrierWrapperViewModel tableItemPlatingColorWrapperViewModel, uint slot) {
        if (tableItemPlatingColorWrapperViewModel.TableItemPlatingYarnCarrierViewModel != null) {
            currentColorSelectionItem = tableItemPlatingColorWrapperViewModel;
            currentColorSelectionSlot = slot;
            // Detaching before SelectedKey is changed keeps the retargeting itself out of
            // OnSelectedColorChanged. Detaching and then re-attaching at the end also leaves
            // exactly one subscription, however often popups are reopened.
            ColorSelectionViewModel.SelectedColorChanged -= OnSelectedColorChanged;
            
            // Copies every color currently assigned to this row's slots before the selector is
            // changed. The copy feeds the HiddenColors computation below.
            List<Key16> alreadySelectedColors = tableItemPlatingColorWrapperViewModel
                .TableItemPlatingYarnCarrierViewModel.YarnCarrierColors.ToList();
            // Preselects the key that the chosen slot holds now. If the slot number is outside 1
            // to 8, SelectedKey keeps whatever the previous popup left there.
            switch (slot) {
                case 1:
                    ColorSelectionViewModel.SelectedKey = tableItemPlatingColorWrapperViewModel.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor1Key;
                    break;
                case 2:
                    ColorSelectionViewModel.SelectedKey = tableItemPlatingColorWrapperViewModel.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor2Key;
                    break;
                case 3:
                    ColorSelectionViewModel.SelectedKey = tableItemPlatingColorWrapperViewModel.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor3Key;
                    break;
                case 4:
                    ColorSelectionViewModel.SelectedKey = tableItemPlatingColorWrapperViewModel.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor4Key;
                    break;
                case 5:
                    ColorSelectionViewModel.SelectedKey = tableItemPlatingColorWrapperViewModel.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor5Key;
                    break;
                case 6:
                    ColorSelectionViewModel.SelectedKey = tableItemPlatingColorWrapperViewModel.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor6Key;
                    break;
                case 7:
                    ColorSelectionViewModel.SelectedKey = tableItemPlatingColorWrapperViewModel.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor7Key;
                    break;
                case 8:
                    ColorSelectionViewModel.SelectedKey = tableItemPlatingColorWrapperViewModel.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor8Key;
                    break;
            }
            // Hides the colors used by the row's other slots but keeps the current slot's own
            // color visible. For example, if the row holds K1, K2 and K3 and slot 2 holds K2, the
            // hidden list is K1 and K3. Except also removes duplicates, so a color used twice
            // appears once.
            ColorSelectionViewModel.HiddenColors = alreadySelectedColors.Except(new []{ColorSelectionViewModel.SelectedKey}).ToList();

            ColorSelectionViewModel.SelectedColorChanged += OnSelectedColorChanged;
            
            // Makes sure a dropdown left open by an earlier popup does not carry over to the newly
            // targeted slot.
            if (ColorSelectionViewModel.IsDropDownOpen) {
                ColorSelectionViewModel.IsDropDownOpen = false;
            }
        }

        // The same instance comes back on every call, so all popups bind to one object whose
        // target changes.
        return ColorSelectionViewModel;
    }

    /// <summary>
    /// Applies a color chosen in the shared selector to the row and slot recorded by
    /// GetColorSelectionViewModel. Nothing happens if no yarn-carrier row is recorded or if the
    /// order has no RecolorSlimState.
    /// </summary>
    private void OnSelectedColorChanged(object sender, EventArgs<Key16> e) {
        if (currentColorSelectionItem?.TableItemPlatingYarnCarrierViewModel != null) {
            IRecolorSlimStateData slimState = TablePlatingYarnCarrierViewModel.OrderDataViewModel.RecolorSlimState;
            if (slimState != null) {
                // The yarn-carrier item's own key. It is passed to the business call together with
                // the slot's old and new color keys.
                Key16 msKey = currentColorSelectionItem.TableItemPlatingYarnCarrierViewModel.Key;
                Key16 oldKey = Key16.Empty;
                Key16 newKey = e.Argument;
                // Reads the key the slot holds before the change. For a slot outside 1 to 8,
                // oldKey stays Key16.Empty.
                switch (currentColorSelectionSlot) {
                    case 1:
                        oldKey = currentColorSelectionItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor1Key;
                        break;
                    case 2:
                        oldKey = currentColorSelectionItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor2Key;
                        break;
                    case 3:
                        oldKey = currentColorSelectionItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor3Key;
                        break;
                    case 4:
                        oldKey = currentColorSelectionItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor4Key;
                        break;
                    case 5:
                        oldKey = currentColorSelectionItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor5Key;
                        break;
                    case 6:
                        oldKey = currentColorSelectionItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor6Key;
                        break;
                    case 7:
                        oldKey = currentColorSelectionItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor7Key;
                        break;
                    case 8:
                        oldKey = currentColorSelectionItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor8Key;
                        break;
                }

                // Picking the color the slot already holds opens no transaction and changes
                // nothing.
                if (!oldKey.Equals(newKey)) {
                    // Groups the business change, the clearing of selections and the key write
                    // into one transaction under a single transaction id.
                    TransactionManagerHelper.UseTransaction(TransactionId.YarnCarrierColorTablesEditModelChange,
                        () => {
                            // Runs before the view model key is overwritten. The business layer
                            // therefore receives the old key captured above together with the new
                            // one.
                            YcBusiness.ChangeYcForPlatingColor(msKey, oldKey, newKey, slimState);

                            // Empties all three selections of the yarn-carrier selection service,
                            // so no selection made before the recolor survives it.
                            GlobalStatus.YarnCarrierSelectionService.SelectedColorParameterViewModels.Clear();
                            GlobalStatus.YarnCarrierSelectionService.SelectedYarnAreas.Clear();
                            GlobalStatus.YarnCarrierSelectionService.SelectedYarnCarrierViewModels.Clear();
                            
                            // Writes the new key into the same slot that was read earlier. Both
                            // switches use currentColorSelectionSlot, so the slot that was read is
                            // the slot that is written.
                            switch (currentColorSelectionSlot) {
                                case 1:
                                    currentColorSelectionItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor1Key = newKey;
                                    break;
                                case 2:
                                    currentColorSelectionItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor2Key = newKey;
                                    break;
                                case 3:
                                    currentColorSelectionItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor3Key =
                                        newKey;
                                    break;
                                case 4:
                                    currentColorSelectionItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor4Key =
                                        newKey;
                                    break;
                                case 5:
                                    currentColorSelectionItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor5Key =
                                        newKey;
                                    break;
                                case 6:
                                    currentColorSelectionItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor6Key =
                                        newKey;
                                    break;
                                case 7:
                                    currentColorSelectionItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor7Key =
                                        newKey;
                                    break;
                                case 8:
                                    currentColorSelectionItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor8Key =
                                        newKey;
                                    break;
                            }

                            // Called last inside the transaction, after both the business change
                            // and the slot key update.
                            slimState.UpdateTransactionClient();
                        });
                }
            }
        }
    }

    /// <summary>
    /// Construction order: the selector is configured, then the filtered and sorted view is built,
    /// then each source collection is subscribed and its existing items are replayed as a single
    /// Add event, then columns and commands are created. The yarn-carrier items are replayed first.
    /// Their wrappers look up plating colors in the source table rather than in InternalItems, so
    /// they do not need the header wrappers to exist yet.
    /// </summary>
    public TablePlatingYarnCarrierControlViewModel(IOrderDataViewModel orderDataViewModel, ITablePlatingYarnCarrierViewModel tablePlatingYarnCarrierViewModel, IYcViewBusiness ycViewBusiness) : base(tablePlatingYarnCarrierViewModel.PatternProjectDataViewModel) {
        OrderDataViewModel = orderDataViewModel;
        PatternCollectionViewModel = orderDataViewModel.PatternCollectionViewModel;
        TablePlatingYarnCarrierViewModel = tablePlatingYarnCarrierViewModel;
        YcBusiness = ycViewBusiness;
        ColorSelectionViewModel =
            new ColorSelectionViewModel() { ShowMagazineColor = true, ShowYarnCarrierColor = true, ShowAllYarnCarrier = true };
        ColorSelectionViewModel.Init(PatternCollectionViewModel.PatternProjectDataViewModel);

        // The filter keeps only wrapper rows whose IsVisible is true. ItemsFilter rejects every
        // other object.
        ListCollectionView = new ListCollectionView(InternalItems) {
            Filter = ItemsFilter
        };
        // A null variable that is never read. It only gives the lambdas passed to Property.NameOf
        // a typed expression, from which the property name string is produced.
        TableItemPlatingYarnCarrierWrapperViewModel dummyItem = null;
        ListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.SortIndex), ListSortDirection.Ascending));

        // Live filtering hides or shows a row as soon as its IsVisible changes. Without it, a
        // visibility change on an existing row would not re-filter the view. It is enabled only
        // where the view supports it.
        if (ListCollectionView.CanChangeLiveFiltering) {
            ListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.IsVisible));
            ListCollectionView.IsLiveFiltering = true;
        }

        TablePlatingYarnCarrierViewModel.Items.AddCollectionChanged(OnTablePlatingYarnCarrierItemsChanged);
        // Replays the items already present as one Add event, so wrappers exist for them and not
        // only for items added later.
        OnTablePlatingYarnCarrierItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TablePlatingYarnCarrierViewModel.Items));

        PatternCollectionViewModel.PatternProjectDataViewModel.TablePlatingColorViewModel.Items.AddCollectionChanged(OnTablePlatingColorItemsChanged);
        // Same replay for the plating colors. Its handler finishes by recomputing visibility, this
        // time with both kinds of rows present.
        OnTablePlatingColorItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, PatternCollectionViewModel.PatternProjectDataViewModel.TablePlatingColorViewModel.Items));

        CreateColumns();

        // Receives the selected rows as a plain IEnumerable. Both its can-execute and execute
        // handlers ignore anything that is not an unreferenced yarn-carrier row.
        RemoveItemCommand = new ActionRibbonCommand<IEnumerable> (
            OnRemoveItemCommandExecute, OnRemoveItemCommandCanExecute, true)
        {
            LabelTranslationKey = "RemoveTableControlContextMenu",
            KeyTipAccessTextKey = "DeleteInputGesture",
            ImageSourceSmallKey = "Delete16",
            ImageSourceLargeKey = "Delete16"
        };

        // Removes every yarn-carrier row that is not referenced, with no selection needed.
        RemoveAllUnusedItemsCommand = new ActionRibbonCommand(OnRemoveAllUnusedItemsCommandExecute, OnRemoveAllUnusedItemsCommandCanExecute, true)
        {
            LabelTranslationKey = "MeasurementTable_RemoveAllUnusedItems"
        };

        // Read only here, so later permission changes are not reflected.
        CanEditYcPlatingOrMsColor = YcBusiness.CanEditYcPlatingOrMsColor();
    }

    public IOrderDataViewModel OrderDataViewModel { get; }

    public IYcViewBusiness YcBusiness { get; }

    public ListCollectionView ListCollectionView { get; }

    public IPatternCollectionViewModel PatternCollectionViewModel { get; }

    public ActionRibbonCommand RemoveAllUnusedItemsCommand { get; }

    public ActionRibbonCommand<IEnumerable> RemoveItemCommand { get; }

    public ITablePlatingYarnCarrierViewModel TablePlatingYarnCarrierViewModel { get; }

    /// <summary>
    /// Unsubscribes from both sources before replaying their current items as Remove events. This
    /// way each wrapper is cleaned up and removed, and no source event can add new wrappers during
    /// teardown. Clearing the selector's event handlers also detaches OnSelectedColorChanged before
    /// the selector itself is cleaned up.
    /// </summary>
    public override void Cleanup() {
        TablePlatingYarnCarrierViewModel.Items.RemoveCollectionChanged(OnTablePlatingYarnCarrierItemsChanged);
        PatternCollectionViewModel.PatternProjectDataViewModel.TablePlatingColorViewModel.Items.RemoveCollectionChanged(OnTablePlatingColorItemsChanged);

        OnTablePlatingYarnCarrierItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, TablePlatingYarnCarrierViewModel.Items));
        OnTablePlatingColorItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, PatternCollectionViewModel.PatternProjectDataViewModel.TablePlatingColorViewModel.Items));

        ColorSelectionViewModel.ClearSelectedColorChangedEventHandlers();
        ColorSelectionViewModel.Cleanup();
        base.Cleanup();
    }

    /// <summary>
    /// Tells the base class that this table shows plating yarn-carrier data.
    /// </summary>
    internal override TableKind GetTableKind() {
        return TableKind.PlatingYarnCarrier;
    }

    /// <summary>
    /// Puts the color item of a yarn-carrier row into the global drawing attributes and then syncs
    /// the row flags. IgnoreGlobalStatusChange stays raised across both steps. For a header row
    /// nothing is added, but the sync still runs.
    /// </summary>
    internal void SetItemToGlobalStatus(TableItemPlatingYarnCarrierWrapperViewModel wrapperItem) {
        IgnoreGlobalStatusChange = true;

        if (wrapperItem.TableItemPlatingYarnCarrierViewModel != null) {
            GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.Color, wrapperItem.TableItemPlatingYarnCarrierViewModel.TableItemColorViewModel.DataItem);
        }

        SyncGlobalStatusToItems();
        IgnoreGlobalStatusChange = false;
    }

    #region Override

    /// <summary>
    /// Clears the global status flag on every wrapper, header rows included.
    /// </summary>
    protected override void ResetGlobalStatus() {
        foreach (TableItemPlatingYarnCarrierWrapperViewModel item in InternalItems) {
            item.SetIsInGlobalStatus(false);
        }
    }

    protected override void UpdateGlobalStatus(ITableItemRefColor globalStatusContentFront, ITableItemRefColor globalStatusContentRear) {
    }

    /// <summary>
    /// Matches by color key. Header rows have no yarn-carrier item, so they are skipped and keep
    /// their current flag.
    /// </summary>
    protected override void UpdateGlobalStatus(ITableItemRefColor globalStatusContentFront) {
        foreach (TableItemPlatingYarnCarrierWrapperViewModel item in InternalItems) {
            if (item.TableItemPlatingYarnCarrierViewModel != null) {
                var isInGlobalStatusFront = item.TableItemPlatingYarnCarrierViewModel.TableItemColorViewModel.DataItem.Key.Equals(globalStatusContentFront.Key);
                item.SetIsInGlobalStatus(isInGlobalStatusFront);
            }
        }
    }

    /// <summary>
    /// A yarn-carrier row is flagged when its color key equals the key of any item in the list. An
    /// empty list clears the flag on every yarn-carrier row. Header rows are not touched.
    /// </summary>
    protected override void UpdateGlobalStatus(IList<ITableItemRefColor> itemsInGlobalStatus) {
        foreach (TableItemPlatingYarnCarrierWrapperViewModel wrapperItem in InternalItems) {
            if (wrapperItem.TableItemPlatingYarnCarrierViewModel != null) {
                var isInGlobalStatus = itemsInGlobalStatus.Any(itm => wrapperItem.TableItemPlatingYarnCarrierViewModel.TableItemColorViewModel.DataItem.Key.Equals(itm.Key));
                wrapperItem.SetIsInGlobalStatus(isInGlobalStatus);
            }
        }
    }

    /// <summary>
    /// Compares the data items with Equals instead of comparing keys. Front and rear both write the
    /// same IsInGlobalStatus flag, so whichever of the two runs last decides a row's state.
    /// </summary>
    protected override void UpdateGlobalStatusFront(ITableItemRefColor globalStatusContentFront) {
        foreach (TableItemPlatingYarnCarrierWrapperViewModel item in InternalItems) {
            if (item.TableItemPlatingYarnCarrierViewModel != null) {
                var isInGlobalStatusFront = item.TableItemPlatingYarnCarrierViewModel.TableItemColorViewModel.DataItem.Equals(globalStatusContentFront);
                item.SetIsInGlobalStatus(isInGlobalStatusFront);
            }
        }
    }

    /// <summary>
    /// Mirror of the front variant for the rear content. It overwrites the same single flag per
    /// row.
    /// </summary>
    protected override void UpdateGlobalStatusRear(ITableItemRefColor globalStatusContentRear) {
        foreach (TableItemPlatingYarnCarrierWrapperViewModel item in InternalItems) {
            if (item.TableItemPlatingYarnCarrierViewModel != null) {
                var isInGlobalStatusRear = item.TableItemPlatingYarnCarrierViewModel.TableItemColorViewModel.DataItem.Equals(globalStatusContentRear);
                item.SetIsInGlobalStatus(isInGlobalStatusRear);
            }
        }
    }

    #endregion Override

    #region Columns

    /// <summary>
    /// Identifies each column. The member order matches the order in which CreateColumns adds the
    /// columns.
    /// </summary>
    private enum PlatingYarnCarrierColumns {
        IsShownSubItems,
        Key,
        Index,
        IsInGlobalStatus,
        PlatingColor,
        YarnCarrierColor1,
        YarnCarrierColor2,
        YarnCarrierColor3,
        YarnCarrierColor4,
        YarnCarrierColor5,
        YarnCarrierColor6,
        YarnCarrierColor7,
        YarnCarrierColor8,
    }

    /// <summary>
    /// Column descriptors that the view binds to. CreateColumns fills them once, during
    /// construction.
    /// </summary>
    public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; } = new ObservableCollection<ColumnPropertyWrapper>();

    /// <summary>
    /// A flat list that mixes header rows (IsPlatingColorItem) with yarn-carrier rows
    /// (IsPlatingYarnCarrierItem). Display order comes from SortIndex in ListCollectionView, not
    /// from insertion order.
    /// </summary>
    public ObservableCollection<TableItemPlatingYarnCarrierWrapperViewModel> InternalItems { get; } = new ObservableCollection<TableItemPlatingYarnCarrierWrapperViewModel>();

    /// <summary>
    /// Builds the columns in a fixed order: sub-item toggle, key, name, global status, plating
    /// color, and the eight slot columns. Binding paths come from Property.NameOf, so renaming a
    /// wrapper property updates the paths as well.
    /// </summary>
    private void CreateColumns() {
        TableItemPlatingYarnCarrierWrapperViewModel dummyItem = null;

        // SubItem toggle column
        ColumnsSource.Add(new ShowSubItemsColumnPropertyWrapper(PlatingYarnCarrierColumns.IsShownSubItems) {
            Binding = Property.NameOf(() => dummyItem.IsShownSubItems),
            IsMainItemBindingPath = Property.NameOf(() => dummyItem.IsPlatingColorItem),
            CellProperties = { IsEnabledBindingPath = Property.NameOf(() => dummyItem.HasShowAbleSubItems), },
            ColumnProperties = {
                IsAvailableInHeaderContextMenu = false,
                CanUserResize = false,
                CanUserSort = false,
                TranslationToolTipKey = "TableBaseControlViewModel_ShowHideRegionColumn_ToolTip"
            }
        });

        // key column
        ColumnsSource.Add(new TextColumnPropertyWrapper(PlatingYarnCarrierColumns.Key) {
            Binding = Property.NameOf(() => dummyItem.TableItemPlatingYarnCarrierViewModel.Key),
            CellProperties = {
                CanUserEdit = false,
            },
            ColumnProperties = {
                LocalizedName = "KEY",
                TranslationToolTipKey = "Key",
                IsAvailableInHeaderContextMenu = false,
                IsVisible = IsKeyColumnShown
            }
        });

        // index column
        ColumnsSource.Add(new TextColumnPropertyWrapper(PlatingYarnCarrierColumns.Index) {
            Binding = Property.NameOf(() => dummyItem.PlatingColorName),
            CellProperties = {
                CanUserEdit = false,
            },
            ColumnProperties = {
                TranslationKey = "NumberHeaderTables",
                CanUserResize = false,
                CanCopyContent = false
            }
        });

        // is in global status column
        ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(PlatingYarnCarrierColumns.IsInGlobalStatus) {
            Binding = Property.NameOf(() => dummyItem.IsInGlobalStatus),
            IconResource = "GsAttributeBoth16",
            CellProperties = {
                IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsPlatingYarnCarrierItem),
                IsVisibleBindingPath = Property.NameOf(() => dummyItem.IsPlatingYarnCarrierItem),
            },
            ColumnProperties = {
                IsAvailableInHeaderContextMenu = false,
                CanUserResize = false,
                CanUserSort = false,
                HeaderIconResource = "GsAttributeBoth16",
                TranslationToolTipKey = "GlobalStateFrontRearTooltipTables"
            }
        });

        // color value column
        ColumnsSource.Add(new ButtonColumnPropertyWrapper(PlatingYarnCarrierColumns.PlatingColor) {
            Binding = string.Empty,
            CommandParameterPath = string.Empty,
            CommandPath = Property.NameOf<ActionCommand<IChangeableColor>>(() => dummyItem.ChangeColorCommand),
            ButtonTemplate = DataGridCellDataTemplateResource.PlatingYarnCarrierColorDataTemplate,
            CanBeNull = false,
            CellProperties = {
                IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsPlatingYarnCarrierItem),
                HandlePickAction = PickPlatingColor
            },
            ColumnProperties = {
                IsAvailableInHeaderContextMenu = false,
                CopyPasteBindingPath = Property.NameOf(() => dummyItem.ColorInHex),
                CanUserResize = false,
                TranslationToolTipKey = "ColorTooltipTables",
                HeaderIconResource = "PlatingColorBase16",
                Width = new DataGridLength(34)
            }
        });

        // The eight slot columns share one shape and differ only in slot number and header letter
        // (A to H). Each column's popup binds to SlotN, is enabled by IsSlotNEnable, takes its
        // tooltip from SlotNToolTip, and copies or pastes the raw YarnCarrierColorNKey.
        ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(PlatingYarnCarrierColumns.YarnCarrierColor1) {
            Binding = string.Empty,
            PopupContentBindingPath = Property.NameOf(() => dummyItem.Slot1),
            CanBeNull = false,
            DataTemplate = DataGridCellDataTemplateResource.PlatingYarnCarrierSlot1ColorDataTemplate,
            PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
            CellProperties =  {
                IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsSlot1Enable),
                ToolTipBindingPath = Property.NameOf(() => dummyItem.Slot1ToolTip),
                HandlePickAction = PickYarnCarrierColor1
            },
            ColumnProperties = {
                CanUserResize = false,
                CanCopyContent = true,
                LocalizedName = "A",
                CopyPasteBindingPath = Property.NameOf(() => dummyItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor1Key),
            }
        });

        ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(PlatingYarnCarrierColumns.YarnCarrierColor2) {
            Binding = string.Empty,
            PopupContentBindingPath = Property.NameOf(() => dummyItem.Slot2),
            CanBeNull = false,
            DataTemplate = DataGridCellDataTemplateResource.PlatingYarnCarrierSlot2ColorDataTemplate,
            PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
            CellProperties =  {
                IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsSlot2Enable),
                ToolTipBindingPath = Property.NameOf(() => dummyItem.Slot2ToolTip),
                HandlePickAction = PickYarnCarrierColor2
            },
            ColumnProperties = {
                CanUserResize = false,
                CanCopyContent = true,
                LocalizedName = "B",
                CopyPasteBindingPath = Property.NameOf(() => dummyItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor2Key),
            }
        });

        ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(PlatingYarnCarrierColumns.YarnCarrierColor3) {
            Binding = string.Empty,
            PopupContentBindingPath = Property.NameOf(() => dummyItem.Slot3),
            CanBeNull = false,
            DataTemplate = DataGridCellDataTemplateResource.PlatingYarnCarrierSlot3ColorDataTemplate,
            PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
            CellProperties =  {
                IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsSlot3Enable),
                ToolTipBindingPath = Property.NameOf(() => dummyItem.Slot3ToolTip),
                HandlePickAction = PickYarnCarrierColor3
            },
            ColumnProperties = {
                CanUserResize = false,
                CanCopyContent = true,
                LocalizedName = "C",
                CopyPasteBindingPath = Property.NameOf(() => dummyItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor3Key),
            }
        });

        ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(PlatingYarnCarrierColumns.YarnCarrierColor4) {
            Binding = string.Empty,
            PopupContentBindingPath = Property.NameOf(() => dummyItem.Slot4),
            CanBeNull = false,
            DataTemplate = DataGridCellDataTemplateResource.PlatingYarnCarrierSlot4ColorDataTemplate,
            PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
            CellProperties =  {
                IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsSlot4Enable),
                ToolTipBindingPath = Property.NameOf(() => dummyItem.Slot4ToolTip),
                HandlePickAction = PickYarnCarrierColor4
            },
            ColumnProperties = {
                CanUserResize = false,
                CanCopyContent = true,
                LocalizedName = "D",
                CopyPasteBindingPath = Property.NameOf(() => dummyItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor4Key),
            }
        });

        ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(PlatingYarnCarrierColumns.YarnCarrierColor5) {
            Binding = string.Empty,
            PopupContentBindingPath = Property.NameOf(() => dummyItem.Slot5),
            CanBeNull = false,
            DataTemplate = DataGridCellDataTemplateResource.PlatingYarnCarrierSlot5ColorDataTemplate,
            PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
            CellProperties =  {
                IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsSlot5Enable),
                ToolTipBindingPath = Property.NameOf(() => dummyItem.Slot5ToolTip),
                HandlePickAction = PickYarnCarrierColor5
            },
            ColumnProperties = {
                CanUserResize = false,
                CanCopyContent = true,
                LocalizedName = "E",
                CopyPasteBindingPath = Property.NameOf(() => dummyItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor5Key),
            }
        });

        ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(PlatingYarnCarrierColumns.YarnCarrierColor6) {
            Binding = string.Empty,
            PopupContentBindingPath = Property.NameOf(() => dummyItem.Slot6),
            CanBeNull = false,
            DataTemplate = DataGridCellDataTemplateResource.PlatingYarnCarrierSlot6ColorDataTemplate,
            PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
            CellProperties =  {
                IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsSlot6Enable),
                ToolTipBindingPath = Property.NameOf(() => dummyItem.Slot6ToolTip),
                HandlePickAction = PickYarnCarrierColor6
            },
            ColumnProperties = {
                CanUserResize = false,
                CanCopyContent = true,
                LocalizedName = "F",
                CopyPasteBindingPath = Property.NameOf(() => dummyItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor6Key),
            }
        });

        ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(PlatingYarnCarrierColumns.YarnCarrierColor7) {
            Binding = string.Empty,
            PopupContentBindingPath = Property.NameOf(() => dummyItem.Slot7),
            CanBeNull = false,
            DataTemplate = DataGridCellDataTemplateResource.PlatingYarnCarrierSlot7ColorDataTemplate,
            PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
            CellProperties =  {
                IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsSlot7Enable),
                ToolTipBindingPath = Property.NameOf(() => dummyItem.Slot7ToolTip),
                HandlePickAction = PickYarnCarrierColor7
            },
            ColumnProperties = {
                CanUserResize = false,
                CanCopyContent = true,
                LocalizedName = "G",
                CopyPasteBindingPath = Property.NameOf(() => dummyItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor7Key),
            }
        });

        ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(PlatingYarnCarrierColumns.YarnCarrierColor8) {
            Binding = string.Empty,
            PopupContentBindingPath = Property.NameOf(() => dummyItem.Slot8),
            CanBeNull = false,
            DataTemplate = DataGridCellDataTemplateResource.PlatingYarnCarrierSlot8ColorDataTemplate,
            PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
            CellProperties =  {
                IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsSlot8Enable),
                ToolTipBindingPath = Property.NameOf(() => dummyItem.Slot8ToolTip),
                HandlePickAction = PickYarnCarrierColor8
            },
            ColumnProperties = {
                CanUserResize = false,
                CanCopyContent = true,
                LocalizedName = "H",
                CopyPasteBindingPath = Property.NameOf(() => dummyItem.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor8Key),
            }
        });
    }

    /// <summary>
    /// On a header row, picks the plating color's component color for the slot. On a yarn-carrier
    /// row, picks that row's slot color, and does nothing if that color is null.
    /// </summary>
    private static void PickYarnCarrierColor(TableItemPlatingYarnCarrierWrapperViewModel item, ITableItemColorViewModel colorViewModel, ITableItemColorViewModel yarnCarrierColor) {
        if (item.IsPlatingColorItem) {
            GlobalStatusHelper.SetColorToGlobalStatus(colorViewModel.DataItem);
        } else if (yarnCarrierColor != null) {
            GlobalStatusHelper.SetColorToGlobalStatus(yarnCarrierColor.DataItem);
        }
    }
    
    /// <summary>
    /// Pick handler for slot column A. Like the other seven slot handlers, it checks the pick type
    /// and the row type, then reads PlatingColorItemViewModel for both kinds of row. Both wrapper
    /// construction sites pass in a plating color item.
    /// </summary>
    private static void PickYarnCarrierColor1(PickUpType pickUpType, object row) {
        if (GlobalStatusHelper.CanPickColor(pickUpType) && row is TableItemPlatingYarnCarrierWrapperViewModel item) {
            PickYarnCarrierColor(item, item.PlatingColorItemViewModel.Color1ViewModel, item.TableItemPlatingYarnCarrierViewModel?.YarnCarrierColor1ViewModel);
        }
    }
    
    private static void PickYarnCarrierColor2(PickUpType pickUpType, object row) {
        if (GlobalStatusHelper.CanPickColor(pickUpType) && row is TableItemPlatingYarnCarrierWrapperViewModel item) {
            PickYarnCarrierColor(item, item.PlatingColorItemViewModel.Color2ViewModel, item.TableItemPlatingYarnCarrierViewModel?.YarnCarrierColor2ViewModel);
        }
    }
    
    private static void PickYarnCarrierColor3(PickUpType pickUpType, object row) {
        if (GlobalStatusHelper.CanPickColor(pickUpType) && row is TableItemPlatingYarnCarrierWrapperViewModel item) {
            PickYarnCarrierColor(item, item.PlatingColorItemViewModel.Color3ViewModel, item.TableItemPlatingYarnCarrierViewModel?.YarnCarrierColor3ViewModel);
        }
    }

    private static void PickYarnCarrierColor4(PickUpType pickUpType, object row) {
        if (GlobalStatusHelper.CanPickColor(pickUpType) && row is TableItemPlatingYarnCarrierWrapperViewModel item) {
            PickYarnCarrierColor(item, item.PlatingColorItemViewModel.Color4ViewModel, item.TableItemPlatingYarnCarrierViewModel?.YarnCarrierColor4ViewModel);
        }
    }

    private static void PickYarnCarrierColor5(PickUpType pickUpType, object row) {
        if (GlobalStatusHelper.CanPickColor(pickUpType) && row is TableItemPlatingYarnCarrierWrapperViewModel item) {
            PickYarnCarrierColor(item, item.PlatingColorItemViewModel.Color5ViewModel, item.TableItemPlatingYarnCarrierViewModel?.YarnCarrierColor5ViewModel);
        }
    }

    private static void PickYarnCarrierColor6(PickUpType pickUpType, object row) {
        if (GlobalStatusHelper.CanPickColor(pickUpType) && row is TableItemPlatingYarnCarrierWrapperViewModel item) {
            PickYarnCarrierColor(item, item.PlatingColorItemViewModel.Color6ViewModel, item.TableItemPlatingYarnCarrierViewModel?.YarnCarrierColor6ViewModel);
        }
    }

    private static void PickYarnCarrierColor7(PickUpType pickUpType, object row) {
        if (GlobalStatusHelper.CanPickColor(pickUpType) && row is TableItemPlatingYarnCarrierWrapperViewModel item) {
            PickYarnCarrierColor(item, item.PlatingColorItemViewModel.Color7ViewModel, item.TableItemPlatingYarnCarrierViewModel?.YarnCarrierColor7ViewModel);
        }
    }

    private static void PickYarnCarrierColor8(PickUpType pickUpType, object row) {
        if (GlobalStatusHelper.CanPickColor(pickUpType) && row is TableItemPlatingYarnCarrierWrapperViewModel item) {
            PickYarnCarrierColor(item, item.PlatingColorItemViewModel.Color8ViewModel, item.TableItemPlatingYarnCarrierViewModel?.YarnCarrierColor8ViewModel);
        }
    }
    
    /// <summary>
    /// Pick handler for the plating color column. A header row yields its plating color's own
    /// color. A yarn-carrier row yields its own color item, the same item the global status
    /// comparisons use.
    /// </summary>
    private static void PickPlatingColor(PickUpType pickUpType, object row) {
        if (GlobalStatusHelper.CanPickColor(pickUpType) && row is TableItemPlatingYarnCarrierWrapperViewModel item) {
            if (item.IsPlatingColorItem) {
                GlobalStatusHelper.SetColorToGlobalStatus(item.PlatingColorItemViewModel.TableItemColorViewModel.DataItem);
            } else if(item.TableItemPlatingYarnCarrierViewModel != null){
                GlobalStatusHelper.SetColorToGlobalStatus(item.TableItemPlatingYarnCarrierViewModel.TableItemColorViewModel.DataItem);
            }
        }
    }

    #endregion Columns

    #region Items collection change

    /// <summary>
    /// Anything that is not a wrapper row is filtered out.
    /// </summary>
    private static bool ItemsFilter(object o) {
        return o is TableItemPlatingYarnCarrierWrapperViewModel itm && itm.IsVisible;
    }

    /// <summary>
    /// Two passes. First, a header row becomes visible when any yarn-carrier row's PlatingColorKey
    /// matches its key. Second, each yarn-carrier row copies the visibility of the first matching
    /// header row. Example: headers P1 and P2, with row Y1 pointing at P1, gives P1 visible, P2
    /// hidden, Y1 visible. A yarn-carrier row with no matching header keeps its previous IsVisible.
    /// </summary>
    private void UpdateItemVisibility() {
        List<TableItemPlatingYarnCarrierWrapperViewModel> platingItems = InternalItems.Where(itm => itm.IsPlatingColorItem).ToList();
        List<TableItemPlatingYarnCarrierWrapperViewModel> platingYcItems = InternalItems.Where(itm => itm.IsPlatingYarnCarrierItem).ToList();
        
        foreach (TableItemPlatingYarnCarrierWrapperViewModel platingItem in platingItems) {
            platingItem.IsVisible = platingYcItems.Any(itm => itm.TableItemPlatingYarnCarrierViewModel != null && itm.TableItemPlatingYarnCarrierViewModel.PlatingColorKey.Equals(platingItem.PlatingColorItemViewModel.Key));
        }
        
        foreach (TableItemPlatingYarnCarrierWrapperViewModel platingYarnCarrierItem in platingYcItems) {
            if (platingYarnCarrierItem.TableItemPlatingYarnCarrierViewModel != null) {
                TableItemPlatingYarnCarrierWrapperViewModel platingWrapperItem = platingItems.FirstOrDefault(itm => itm.PlatingColorItemViewModel.Key.Equals(platingYarnCarrierItem.TableItemPlatingYarnCarrierViewModel.PlatingColorKey));
                if (platingWrapperItem != null) {
                    platingYarnCarrierItem.IsVisible = platingWrapperItem.IsVisible;
                }
            }
        }
    }

    /// <summary>
    /// True when at least one yarn-carrier row in the table is not referenced.
    /// </summary>
    private bool OnRemoveAllUnusedItemsCommandCanExecute(object o) {
        return InternalItems.Any(itm => itm.IsPlatingYarnCarrierItem && !itm.TableItemPlatingYarnCarrierViewModel.IsReferenced);
    }

    /// <summary>
    /// One outer transaction wraps every removal. Each pass works on a ToArray snapshot, because
    /// removals change InternalItems through the collection change handler. The loop re-checks and
    /// stops only when no unreferenced yarn-carrier row remains.
    /// </summary>
    private void OnRemoveAllUnusedItemsCommandExecute() {
        using TransactionUnit _ = new TransactionUnit(TransactionId.Table_PlatingColor_DeleteUnusedItem, true);
        while (OnRemoveAllUnusedItemsCommandCanExecute(null)) {
            foreach (TableItemPlatingYarnCarrierWrapperViewModel item in InternalItems.Where(itm => itm.IsPlatingYarnCarrierItem && !itm.TableItemPlatingYarnCarrierViewModel.IsReferenced).ToArray()) {
                OnRemoveItemCommandExecute(new[] {item});
            }
        }
    }

    /// <summary>
    /// True if the passed objects contain at least one unreferenced yarn-carrier row. Header rows
    /// and other objects are ignored, and an empty input gives false.
    /// </summary>
    private static bool OnRemoveItemCommandCanExecute(IEnumerable parameter) {
        foreach (object item in parameter.OfType<TableItemPlatingYarnCarrierWrapperViewModel>()) {
            if (item is TableItemPlatingYarnCarrierWrapperViewModel wrapper
                && wrapper.IsPlatingYarnCarrierItem
                && !wrapper.TableItemPlatingYarnCarrierViewModel.IsReferenced) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Removes matching items from the source table only. InternalItems shrinks when that table
    /// raises its Remove notification, which OnTablePlatingYarnCarrierItemsChanged handles.
    /// Referenced rows and header rows are skipped without notice.
    /// </summary>
    private void OnRemoveItemCommandExecute(IEnumerable parameter) {
        List<TableItemPlatingYarnCarrierWrapperViewModel> list = parameter.OfType<TableItemPlatingYarnCarrierWrapperViewModel>().ToList();

        using TransactionUnit _ = new TransactionUnit(TransactionId.Table_PlatingColor_DeleteUnusedItem, true);

        foreach (TableItemPlatingYarnCarrierWrapperViewModel item in list.ToList()) {
            if (item.IsPlatingYarnCarrierItem && !item.TableItemPlatingYarnCarrierViewModel.IsReferenced) {
                TablePlatingYarnCarrierViewModel.RemoveItem(item.TableItemPlatingYarnCarrierViewModel);
            }
        }
    }

    /// <summary>
    /// Add creates one header wrapper per new plating color. Remove cleans up and drops header
    /// wrappers with the same key, but leaves the yarn-carrier rows under that color in place.
    /// Replace, Move and Reset change no wrappers, although visibility is still recomputed.
    /// </summary>
    private void OnTablePlatingColorItemsChanged(object sender, NotifyCollectionChangedEventArgs e) {
        switch (e.Action) {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems != null) {
                    foreach (ITableItemPlatingColorViewModel tableItemPlatingColorViewModel in e.NewItems.OfType<ITableItemPlatingColorViewModel>()) {
                        TableItemPlatingYarnCarrierWrapperViewModel wrapper = new TableItemPlatingYarnCarrierWrapperViewModel(this, tableItemPlatingColorViewModel);
                        InternalItems.Add(wrapper);
                        SelectAndScrollToItem(wrapper);
                    }
                }

                break;
            case NotifyCollectionChangedAction.Remove:
                if (e.OldItems != null) {
                    foreach (ITableItemPlatingColorViewModel oldItem in e.OldItems.OfType<ITableItemPlatingColorViewModel>()) {
                        // Snapshots the matches with ToList so InternalItems can be changed while
                        // they are processed.
                        foreach (TableItemPlatingYarnCarrierWrapperViewModel itm in InternalItems.Where(itm => itm.PlatingColorItemViewModel.Key.Equals(oldItem.Key) && itm.IsPlatingColorItem).ToList()) {
                            itm.Cleanup();
                            InternalItems.Remove(itm);
                        }
                    }
                }

                break;
        }

        // Runs for every action, so a header row appears or disappears as soon as the set of rows
        // changes.
        UpdateItemVisibility();
    }

    /// <summary>
    /// Add wraps each new yarn-carrier item together with its plating color, found in the source
    /// plating color table. An item whose plating color is not found gets no wrapper, and none is
    /// created later, because the plating color handler adds only header rows. Remove drops
    /// wrappers whose yarn-carrier key matches.
    /// </summary>
    private void OnTablePlatingYarnCarrierItemsChanged(object sender, NotifyCollectionChangedEventArgs e) {
        switch (e.Action) {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems != null) {
                    foreach (ITableItemPlatingYarnCarrierViewModel tableItemPlatingYarnCarrierViewModel in e.NewItems.OfType<ITableItemPlatingYarnCarrierViewModel>()) {
                        ITableItemPlatingColorViewModel platingColorItemViewModel
                            = PatternCollectionViewModel.PatternProjectDataViewModel.TablePlatingColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(tableItemPlatingYarnCarrierViewModel.PlatingColorKey.Key));
                        if (platingColorItemViewModel != null) {
                            TableItemPlatingYarnCarrierWrapperViewModel wrapper = new TableItemPlatingYarnCarrierWrapperViewModel(this,
                                tableItemPlatingYarnCarrierViewModel, platingColorItemViewModel);

                            InternalItems.Add(wrapper);
                            SelectAndScrollToItem(wrapper);
                        }
                    }
                }

                break;
            case NotifyCollectionChangedAction.Remove:
                if (e.OldItems != null) {
                    foreach (ITableItemPlatingYarnCarrierViewModel oldItem in e.OldItems.OfType<ITableItemPlatingYarnCarrierViewModel>()) {
                        foreach (TableItemPlatingYarnCarrierWrapperViewModel itm in InternalItems.Where(itm => 
                            itm.IsPlatingYarnCarrierItem &&
                            itm.TableItemPlatingYarnCarrierViewModel.Key.Equals(oldItem.Key)).ToList()) {
                            // The wrapper is cleaned up before it leaves the list.
                            itm.Cleanup();
                            InternalItems.Remove(itm);
                        }
                    }
                }

                break;
        }

        // Removing the last yarn-carrier row of a color hides that color's header row here.
        UpdateItemVisibility();
    }

    #endregion Items collection change
}
