/*
 * Presents a presser foot correction table in a WPF data grid by wrapping every table item and
 * each of its single pattern nodes in a wrapper view model and exposing them through one
 * ListCollectionView with a filter, a custom sort, live sorting and live filtering. The
 * constructor's order matters: the view is built first, then existing items are replayed as an Add
 * notification to create wrappers, then columns are built, and only then is column visibility
 * applied. The active TableFilter drives the view's filter predicate, the visibility of several
 * columns, which items take part in automatic sorting, and the filter switch made when a hidden
 * item must be shown. Copy and paste move the four correction values from clipboard data, which
 * holds them as integers, into the view model, which holds them in tenths.
 */
namespace Phx.Components.UI.VmControls.Common.Tables.PresserFootCorrection;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using BasicControls.Controls.DataGrid;
using BasicControls.Controls.DataGrid.ColumnDefinition;

using BasicControls.Enums;

using BasicControls.Helpers;

using BasicControls.Validation;
using Commands;
using Common.Helpers;
using Common.Tables.Base;

using Data.Extensions;

using Data.PatternData.PatternProject;
using Data.PatternData.Tables;
using ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;

using Infrastructure;

using ViewModelFactory.Base.Events;

/// <summary>
/// ViewModel for PresserFootCorrection table
/// </summary>
[HelpTopic(HelpTopicId.LbPresserFootCorrection)]
public class TablePresserFootCorrectionControlViewModel :
    TableBaseControlViewModel<ITableRefPresserFootCorrection, ITableItemRefPresserFootCorrection,
        ITableItemPresserFootCorrectionViewModel, ITableItemRefNodePresserFootCorrection,
        ITableItemNodePresserFootCorrectionViewModel, TableItemPresserFootCorrectionWrapperViewModel>
{
    /// <summary>
    /// Identifies each column; UpdateColumnVisibility finds columns by casting ColumnIdentification
    /// back to this enum, so every value it looks up must have a column added in CreateColumns or
    /// its First call throws.
    /// </summary>
    private enum PresserFootCorrectionColumns
    {
        SortIndex,
        IsShownSubItems,
        IsInGlobalStatus,
        Key,
        SinglePattern,
        ColorPicker,
        IsFirmware,
        Description,
        IsFavorite,
        IsOverwritable,
        IsInSetup,
        WPresserFootDown,
        WPresserFootUp,
        EPresserFootDown,
        EPresserFootUp,
        ESCIIndex,
        IsFromTemplate,
        MatchingName,
    }

    #region constructor

    /// <summary>
    /// Creates the view model for the PresserFootCorrection table
    /// </summary>
    /// <param name="tableBaseViewModel">the PresserFootCorrection table view model</param>
    public TablePresserFootCorrectionControlViewModel(ITablePresserFootCorrectionViewModel tableBaseViewModel)
        : base(tableBaseViewModel)
    {
        // The view wraps InternalItems and starts with BaseUsedItemFilter, which is the same
        // predicate UpdateFilter assigns for TableFilter.All.
        ListCollectionView lc = new(InternalItems)
        {
            Filter = BaseUsedItemFilter,
            CustomSort = CustomSort
        };

        // Set before the initial item load and column setup below; RestoreSelectedIndex and
        // GetSelectedIndex still guard against it being null.
        ListCollectionView = lc;

        // Live sorting is only switched on when the view supports it. The property paths below
        // make the view re-sort a row when its own sort index, or the order, group or group sort
        // indices of its single pattern data, change, without a full Refresh.
        if (ListCollectionView.CanChangeLiveSorting)
        {
            ListCollectionView.LiveSortingProperties.Add(
                Property.NameOf(() => DummyItem.ItemViewModel.SortIndex));
            ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() =>
                DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel
                .SortIndexInOrder));
            ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() =>
                DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel
                .SortIndexInGroup));
            ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() =>
                DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel
                .TableItemSinglePatternGroupViewModel.SortIndex));
            ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() =>
                DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel
                .OrderDataViewModel.SortIndex));
            // Turned on only after all live sorting paths are registered.
            ListCollectionView.IsLiveSorting = true;
        }

        if (ListCollectionView.CanChangeLiveFiltering)
        {
            // Registers the properties that the filters read, so a row is filtered in or out again
            // as soon as one of them changes.
            this.AddTestFilterLiveFilterProperties(ListCollectionView);
            ListCollectionView.IsLiveFiltering = true;
        }

        // The ESCI column's validation path points at ParentViewModel.IndexDirectValidation, so
        // every row validates against this one validator taken from the table view model.
        IndexDirectValidation = tableBaseViewModel.IndexDirectValidation;

        // Replays all items already in the table as a single Add event through the same handler
        // used for later changes, so they get wrappers exactly as newly added items would.
        this.OnTableBaseItemsChanged(this,
            new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList)TableBaseViewModel.Items));
        // Columns must exist before UpdateColumnVisibility runs; with an empty ColumnsSource that
        // method does nothing, and no visibility would be applied.
        this.CreateColumns();

        this.UpdateColumnVisibility();

        if (false /* other version: this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternTable ||
            this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternTableDifferenceEditor */)
        {
            this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged +=
                this.OnMachineViewModelChanged;
            this.OnMachineViewModelChanged(this, null);
        }

        // Set last, once items, columns and visibility are all in place.
        IsItemsInitialized = true;
    }

    #endregion

    #region public properties

    #region validation

    /// <summary>
    /// Validator for ESCI index, used while editing ESCI index in table
    /// </summary>
    public Validator IndexDirectValidation { get; }

    #endregion validation

    /// <summary>
    /// ListView collection for display, sort and filter item collection
    /// </summary>
    public ListCollectionView ListCollectionView { get; }

    #endregion

    /// <summary>
    /// Request bring into view a tableitem
    /// </summary>
    /// <param name="itemToSelect"> the <see cref="TableItemPresserFootCorrectionWrapperViewModel"/> item </param>
    protected override void RequestBringIntoView(TableItemPresserFootCorrectionWrapperViewModel itemToSelect)
    {
        // When the current filter hides the requested row, the filter is switched to one that can
        // show it before the base class scrolls to it.
        if (!ListCollectionView.Contains(itemToSelect))
        {
            // Own and Firmware swap with each other; in Setup the target follows the item, for
            // example a firmware item selects Firmware. TableFilter.All has no case, so the filter
            // stays unchanged.
            switch (this.ActiveTableFilter)
            {
                case TableFilter.Own:
                    this.ActiveTableFilter = TableFilter.Firmware;
                    break;
                case TableFilter.Firmware:
                    this.ActiveTableFilter = TableFilter.Own;
                    break;
                case TableFilter.Setup:
                    this.ActiveTableFilter = itemToSelect.ItemViewModel.IsFirmware ? TableFilter.Firmware : TableFilter.Own;
                    break;
            }
        }

        // Runs after any filter switch, so the view is already filtered the new way when the base
        // class brings the item into view.
        base.RequestBringIntoView(itemToSelect);
    }

    /// <summary>
    /// Create table columns to display table
    /// </summary>
    internal sealed override void CreateColumns()
    {
        // Columns are added in this sequence; the enum value only identifies a column and plays no
        // part in its position.
        this.ColumnsSource.Add(this.CreateColumnSortIndexColumn(PresserFootCorrectionColumns.SortIndex));
        this.ColumnsSource.Add(this.CreateColumnIsShownSubItems(PresserFootCorrectionColumns.IsShownSubItems));

        // The global status column exists only outside the user template editor;
        // UpdateColumnVisibility never looks it up, so leaving it out is allowed.
        if (!IsUserTemplateEditor)
        {
            this.ColumnsSource.Add(this.CreateColumnIsInGlobalStatus(PresserFootCorrectionColumns.IsInGlobalStatus));
        }

        this.ColumnsSource.Add(this.CreateColumnKey(PresserFootCorrectionColumns.Key));

        // The ESCI index column edits EsciIndexEditable through the shared validator and sorts by
        // the node's EsciIndexSortable. It is visible only on main rows, editable only when the
        // item is used in a Sintral function, may be empty when it is not, and cannot be hidden
        // from the header context menu.
        TextColumnPropertyWrapper esciColumn = new(PresserFootCorrectionColumns.ESCIIndex)
        {
            Binding = Property.NameOf(() => DummyItem.ItemViewModel.
                EsciIndexEditable),
            CanBeNullBinding =
                new Binding(Property.NameOf(
                    () => DummyItem.IsNotUsedInSintralFunction)),
            ValidationBindingPath = Property.NameOf(() => DummyItem.
                ParentViewModel.IndexDirectValidation),
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                IsVisibleBindingPath =
                    Property.NameOf(() => DummyItem.IsMainItem),
                IsEnabledBinding = new Binding
                {
                    Path = new PropertyPath(Property.NameOf(() =>
                        DummyItem.ItemViewModel.
                        IsUsedInSintralFunction))
                }
            },
            ColumnProperties =
            {
                TranslationKey = "ESCIIndexHeaderTables",
                TranslationToolTipKey = "ESCIIndexTooltipTables",
                IsAvailableInHeaderContextMenu = false,
                SortMemberPath = Property.NameOf(
                    () => DummyItem.CurrentNodeViewModel.
                        EsciIndexSortable)
            }
        };
        // Placed after the key column and before the single pattern column.
        this.ColumnsSource.Add(esciColumn);

        // Visibility of the single pattern and IsFirmware columns is set later in
        // UpdateColumnVisibility.
        this.ColumnsSource.Add(this.CreateColumnSinglePattern(PresserFootCorrectionColumns.SinglePattern));
        this.ColumnsSource.Add(this.CreateColumnColorPicker(PresserFootCorrectionColumns.ColorPicker));
        this.ColumnsSource.Add(this.CreateColumnIsFirmware(PresserFootCorrectionColumns.IsFirmware,
            Property.NameOf(() =>
                DummyItem.ItemViewModel.IsFirmware)));

        // The value may be left empty only on single pattern rows. It is edited in steps of 0.5
        // with one decimal within the ValueRanges limits; a stored integer of 15 shows here as
        // 1.5, as the copy methods divide by ten.
        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(PresserFootCorrectionColumns.WPresserFootDown)
        {
            Binding = Property.NameOf(() =>
                DummyItem.CurrentNodeViewModel
                .WPresserFootDownCorrectionNic32),
            CanBeNullBinding =
                new Binding(
                    Property.NameOf(() =>
                        DummyItem.IsSinglePatternItem)),
            MaxValue = ValueRanges.Table_PresserFootCorrection_WPresserFootDownCorrectionNic32_MaxValue,
            MinValue = ValueRanges.Table_PresserFootCorrection_WPresserFootDownCorrectionNic32_MinValue,
            DecimalPlaces = 1,
            StepSize = 0.5,
            ColumnProperties =
            {
                TranslationKey = "SetupData_WPresserFootDownCorrection",
                TranslationToolTipKey = "SetupData_Tooltip_WPresserFootDownCorrection"
            },
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            }
        });

        // Same setup as the column above, applied to the upward W correction and its own range.
        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(PresserFootCorrectionColumns.WPresserFootUp)
        {
            Binding = Property.NameOf(() =>
                DummyItem.CurrentNodeViewModel
                .WPresserFootUpCorrectionNic32),
            CanBeNullBinding =
                new Binding(
                    Property.NameOf(() =>
                        DummyItem.IsSinglePatternItem)),
            MaxValue = ValueRanges.Table_PresserFootCorrection_WPresserFootUpCorrectionNic32_MaxValue,
            MinValue = ValueRanges.Table_PresserFootCorrection_WPresserFootUpCorrectionNic32_MinValue,
            DecimalPlaces = 1,
            StepSize = 0.5,
            ColumnProperties =
            {
                TranslationKey = "SetupData_WPresserFootUpCorrection",
                TranslationToolTipKey = "SetupData_Tooltip_WPresserFootUpCorrection"
            },
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            }
        });

        // Same setup, applied to the downward E correction.
        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(PresserFootCorrectionColumns.EPresserFootDown)
        {
            Binding = Property.NameOf(() =>
                DummyItem.CurrentNodeViewModel
                .EPresserFootDownCorrectionNic32),
            CanBeNullBinding =
                new Binding(
                    Property.NameOf(() =>
                        DummyItem.IsSinglePatternItem)),
            MaxValue = ValueRanges.Table_PresserFootCorrection_EPresserFootDownCorrectionNic32_MaxValue,
            MinValue = ValueRanges.Table_PresserFootCorrection_EPresserFootDownCorrectionNic32_MinValue,
            DecimalPlaces = 1,
            StepSize = 0.5,
            ColumnProperties =
            {
                TranslationKey = "SetupData_EPresserFootDownCorrection",
                TranslationToolTipKey = "SetupData_Tooltip_EPresserFootDownCorrection"
            },
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            }
        });

        // Same setup, applied to the upward E correction.
        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(PresserFootCorrectionColumns.EPresserFootUp)
        {
            Binding = Property.NameOf(() =>
                DummyItem.CurrentNodeViewModel
                .EPresserFootUpCorrectionNic32),
            CanBeNullBinding =
                new Binding(
                    Property.NameOf(() =>
                        DummyItem.IsSinglePatternItem)),
            MaxValue = ValueRanges.Table_PresserFootCorrection_EPresserFootUpCorrectionNic32_MaxValue,
            MinValue = ValueRanges.Table_PresserFootCorrection_EPresserFootUpCorrectionNic32_MinValue,
            DecimalPlaces = 1,
            StepSize = 0.5,
            ColumnProperties =
            {
                TranslationKey = "SetupData_EPresserFootUpCorrection",
                TranslationToolTipKey = "SetupData_Tooltip_EPresserFootUpCorrection"
            },
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            }
        });

        // The remaining columns come from shared base helpers and are keyed by their enum values.
        this.ColumnsSource.Add(this.CreateColumnDescription(PresserFootCorrectionColumns.Description));
        this.ColumnsSource.Add(this.CreateColumnMatchingName(PresserFootCorrectionColumns.MatchingName));
        this.ColumnsSource.Add(this.CreateColumnIsFromTemplate(PresserFootCorrectionColumns.IsFromTemplate));
        this.ColumnsSource.Add(this.CreateColumnIsFavorite(PresserFootCorrectionColumns.IsFavorite));
        this.ColumnsSource.Add(this.CreateColumnIsOverwritable(PresserFootCorrectionColumns.IsOverwritable));
        this.ColumnsSource.Add(this.CreateColumnIsInSetup(PresserFootCorrectionColumns.IsInSetup));

        // Runs after every Add, so every column, including the ESCI and numeric columns built
        // here, gets the pick handler.
        foreach (ColumnPropertyWrapper w in this.ColumnsSource)
        {
            w.CellProperties.HandlePickAction = PickItem;
        }
    }

    /// <summary>
    /// Method used when copy and paste, only clipboard item is available
    /// </summary>
    /// <param name="clipboardItem"> clipboard item to copy data from</param>
    /// <param name="wrapperItem"> target wrapper item</param>
    protected override void CopyItemToMainItem(ITableItemRefPresserFootCorrection clipboardItem,
        TableItemPresserFootCorrectionWrapperViewModel wrapperItem)
    {
        // Main item paste copies the item-level fields and the main node's description and
        // corrections from the clipboard item.
        wrapperItem.ItemViewModel.EsciIndex = clipboardItem.EsciIndex;
        wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor.PhxClone();
        wrapperItem.CurrentNodeViewModel.Description = clipboardItem.MainNode.Description;
        wrapperItem.ItemViewModel.IsFavorite = clipboardItem.IsFavorite;
        wrapperItem.ItemViewModel.IsOverwritable = clipboardItem.IsOverwritable;
        wrapperItem.ItemViewModel.IsInSetup = clipboardItem.IsInSetup;
        // Clipboard values are integers in tenths, so 25 becomes 2.5; a missing value stays null.
        // The same conversion is applied to the other three corrections.
        wrapperItem.CurrentNodeViewModel.WPresserFootDownCorrectionNic32 =
            clipboardItem.MainNode.WPresserFootDownCorrectionNic32.HasValue
                ? clipboardItem.MainNode.WPresserFootDownCorrectionNic32.Value / 10.0
                : null;
        wrapperItem.CurrentNodeViewModel.EPresserFootDownCorrectionNic32 =
            clipboardItem.MainNode.EPresserFootDownCorrectionNic32.HasValue
            ? clipboardItem.MainNode.EPresserFootDownCorrectionNic32.Value / 10.0
            : null;
        wrapperItem.CurrentNodeViewModel.EPresserFootUpCorrectionNic32 =
            clipboardItem.MainNode.EPresserFootUpCorrectionNic32.HasValue
            ? clipboardItem.MainNode.EPresserFootUpCorrectionNic32.Value / 10.0
            : null;
        wrapperItem.CurrentNodeViewModel.WPresserFootUpCorrectionNic32 =
            clipboardItem.MainNode.WPresserFootUpCorrectionNic32.HasValue
            ? clipboardItem.MainNode.WPresserFootUpCorrectionNic32.Value / 10.0
            : null;
    }

    /// <summary>
    /// Method used when copy and paste, only clipboard item and singlePatternKey are available
    /// </summary>
    /// <param name="clipboardItem"> clipboard item to copy data from</param>
    /// <param name="wrapperItem"> target wrapper item</param>
    /// <param name="singlePatternKey">single pattern key to find correct node in clipboard item</param>
    protected override void CopyItemToSinglePatternItem(ITableItemRefPresserFootCorrection clipboardItem,
        TableItemPresserFootCorrectionWrapperViewModel wrapperItem, ushort singlePatternKey)
    {
        // The clipboard item must contain a node with this single pattern key; First throws
        // InvalidOperationException when none matches.
        var matchingNode =
            clipboardItem.Nodes.First(itm => itm.SinglePatternKey.Key == singlePatternKey);

        // Only the node's description and its four corrections are copied; item-level fields such
        // as the ESCI index, color and flags are left as they are.
        wrapperItem.CurrentNodeViewModel.Description = matchingNode.Description;
        // Same conversion from tenths as in main item paste, for example 10 becomes 1.0; a null
        // value stays null.
        wrapperItem.CurrentNodeViewModel.WPresserFootDownCorrectionNic32 =
            matchingNode.WPresserFootDownCorrectionNic32.HasValue
                ? matchingNode.WPresserFootDownCorrectionNic32.Value / 10.0
                : null;
        wrapperItem.CurrentNodeViewModel.EPresserFootDownCorrectionNic32 =
            matchingNode.EPresserFootDownCorrectionNic32.HasValue
                ? matchingNode.EPresserFootDownCorrectionNic32.Value / 10.0
                : null;
        wrapperItem.CurrentNodeViewModel.EPresserFootUpCorrectionNic32 =
            matchingNode.EPresserFootUpCorrectionNic32.HasValue
                ? matchingNode.EPresserFootUpCorrectionNic32.Value / 10.0
                : null;
        wrapperItem.CurrentNodeViewModel.WPresserFootUpCorrectionNic32 =
            matchingNode.WPresserFootUpCorrectionNic32.HasValue
                ? matchingNode.WPresserFootUpCorrectionNic32.Value / 10.0
                : null;
    }

    /// <summary>
    /// Creates the copy paste format name string
    /// </summary>
    /// <param name="wrapperType">nodeType of did item type</param>
    /// <returns>format name string</returns>
    protected override string GetCopyPasteFormat(WrapperType wrapperType)
    {
        // Main rows and single pattern rows use separate clipboard format names, so data copied
        // from one kind of row is kept apart from data copied from the other.
        switch (wrapperType)
        {
            case WrapperType.MainItem:
                return "TablePresserFootCorrectionIndex";
            case WrapperType.SinglePatternItem:
                return "TablePresserFootCorrectionIndexRegionNode";
        }

        // Any other wrapper type has no clipboard format.
        return null;
    }

    /// <summary>
    /// Items used for automatic sorting
    /// </summary>
    /// <returns> a list of filtered <see cref="TableItemPresserFootCorrectionWrapperViewModel"/></returns>
    protected override IList<TableItemPresserFootCorrectionWrapperViewModel> GetItemsForSorting()
    {
        // Only main rows take part in automatic sorting. The Firmware filter sorts firmware items,
        // and every other filter, including All and Setup, sorts non-firmware items.
        return this.ActiveTableFilter == TableFilter.Firmware ?
            InternalItems.Where(itm => itm.IsMainItem && itm.ItemViewModel.IsFirmware).ToList() :
            InternalItems.Where(itm => itm.IsMainItem && !itm.ItemViewModel.IsFirmware).ToList();
    }

    /// <summary>
    /// Creates a new user item, adds it to the table and selects it
    /// </summary>
    protected override void OnAddItemCommandExecute()
    {
        // The new item is marked as favorite before it is handed to AddItem.
        var item = this.TableBaseViewModel.CreateItem();
        // item.ItemType = TableItemPresserFootCorrectionType.User; (other version)
        item.IsFavorite = true;
        // AddItem may return null; in that case nothing is selected.
        var newItemViewModel = this.TableBaseViewModel.AddItem(item);

        if (newItemViewModel != null)
        {
            // The wrapper is found by Equals on its item view model; if none is found yet, the
            // item stays in the table but is not selected.
            var wrapper = this.InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));

            if (wrapper != null)
            {
                this.SelectAndScrollToItem(wrapper);
            }
        }
    }

    /// <summary>
    /// Creates the wrapper for an added item or node
    /// </summary>
    /// <param name="newItem">the added item</param>
    /// <param name="currentNode">the node to wrap</param>
    /// <returns>a main item wrapper if the node is the main node, otherwise a single pattern item wrapper</returns>
    protected override TableItemPresserFootCorrectionWrapperViewModel OnItemAdded(
        ITableItemPresserFootCorrectionViewModel newItem, ITableItemNodePresserFootCorrectionViewModel currentNode)
    {
        // A reference check against the main node decides the row type: the main node gets a main
        // item wrapper, and any other node gets a single pattern wrapper bound to that node.
        if (ReferenceEquals(newItem.MainNodeViewModel, currentNode))
        {
            return new TableItemPresserFootCorrectionWrapperViewModel(this, newItem);
        }

        return new TableItemPresserFootCorrectionWrapperViewModel(this, newItem, currentNode);
    }

    /// <summary>
    /// Resets the sorting of the items
    /// </summary>
    protected override void OnResetSortCommandExecute()
    {
        // The comparer is refreshed on the view before the base class resets sorting, so the reset
        // uses the current comparer.
        UpdateCustomSortComparer();
        base.OnResetSortCommandExecute();
    }

    /// <summary>
    /// Sets every item the parent
    /// </summary>
    /// <param name="newWrapper">Every item of this type must call SetParent in this method</param>
    protected override void SetParentToItem(TableItemPresserFootCorrectionWrapperViewModel newWrapper)
    {
        // Every new wrapper is pointed at this view model, which its bindings reach through
        // ParentViewModel.
        newWrapper.SetParent(this);
    }

    /// <summary>
    /// Update column visibility depending on current state
    /// </summary>
    protected sealed override void UpdateColumnVisibility()
    {
        // Before CreateColumns has run the collection is empty, and the First lookups below would
        // throw.
        if (this.ColumnsSource.Any())
        {
            // Despite its name, columnGrooveType holds the IsFirmware column.
            ColumnPropertyWrapper columnGrooveType = ColumnsSource.First(itm =>
                (PresserFootCorrectionColumns)itm.ColumnIdentification == PresserFootCorrectionColumns.IsFirmware);
            ColumnPropertyWrapper columnSinglePattern = ColumnsSource.First(itm =>
                (PresserFootCorrectionColumns)itm.ColumnIdentification == PresserFootCorrectionColumns.SinglePattern);
            ColumnPropertyWrapper columnIsShownSubItems = ColumnsSource.First(itm =>
                (PresserFootCorrectionColumns)itm.ColumnIdentification ==
                PresserFootCorrectionColumns.IsShownSubItems);
            ColumnPropertyWrapper columnSortCharacter = ColumnsSource.First(itm =>
                (PresserFootCorrectionColumns)itm.ColumnIdentification ==
                PresserFootCorrectionColumns.SortIndex);
            ColumnPropertyWrapper columnFromTemplate = this.ColumnsSource.First(itm =>
                (PresserFootCorrectionColumns)itm.ColumnIdentification == PresserFootCorrectionColumns.IsFromTemplate);

            // The sort index column is hidden only in the Setup filter.
            columnSortCharacter.ColumnProperties.IsVisible = ActiveTableFilter != TableFilter.Setup;

            // In the user template editor the IsFirmware column is hidden and the from-template
            // column is shown only under the Firmware filter; elsewhere IsFirmware is always shown
            // and from-template is always hidden.
            if (IsUserTemplateEditor)
            {
                columnGrooveType.ColumnProperties.IsVisible = false;
                columnFromTemplate.ColumnProperties.IsVisible = this.ActiveTableFilter == TableFilter.Firmware;
            }
            else
            {
                columnGrooveType.ColumnProperties.IsVisible = true;
                columnFromTemplate.ColumnProperties.IsVisible = false;
            }

            // Both columns are shown when at least one single pattern row exists in InternalItems,
            // whichever filter is active.
            columnSinglePattern.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);
            columnIsShownSubItems.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);
            // The matching name column is hidden only under the Firmware filter.
            this.ColumnsSource.First(itm => (PresserFootCorrectionColumns)itm.ColumnIdentification == PresserFootCorrectionColumns.MatchingName).
                ColumnProperties.IsVisible = !(ActiveTableFilter == TableFilter.Firmware);
        }
    }

    /// <summary>
    /// Restore item selection and item scroll, matching index from previous selection index
    /// </summary>
    /// <param name="moveTo"> index so select new</param>
    protected override void RestoreSelectedIndex(int moveTo)
    {
        // Called while no view exists, this does nothing.
        if (this.ListCollectionView == null)
        {
            return;
        }

        // Refresh first, so the position is counted against the current filter and sort;
        // MoveCurrentToPosition throws for positions below -1 or above the item count.
        this.ListCollectionView.Refresh();
        this.ListCollectionView.MoveCurrentToPosition(moveTo);
        this.ScrollToItem(this.ListCollectionView.CurrentItem);
    }

    /// <summary>
    /// Updates ListCollection view filter
    /// </summary>
    protected override void UpdateListCollectionFilter()
    {
        UpdateFilter();
    }

    /// <summary>
    /// Updates the custom sort comparer for item sorting
    /// </summary>
    protected override void UpdateCustomSortComparer()
    {
        TableBaseControlViewModel.SetCustomSort(this.ListCollectionView, CustomSort, CurrentDataGrid);
    }

    /// <summary>
    /// Get the current selected item index
    /// </summary>
    /// <returns> current index</returns>
    protected override int GetSelectedIndex()
    {
        // Returns 0 when there is no view, and -1 from IndexOf when the current item is not found
        // in the view.
        return this.ListCollectionView?.IndexOf(this.ListCollectionView.CurrentItem) ?? 0;
    }

    /// <summary>
    /// Setup filter predicate: accepts a wrapper only when its sub item is visible and its item is
    /// used, is in setup, or is used in a Sintral function; any other object is rejected.
    /// </summary>
    private bool ItemsFilterSetup(object o)
    {
        if (o is TableItemPresserFootCorrectionWrapperViewModel wrapper && wrapper.IsSubItemVisible)
        {
            if (false /* other version: wrapper.ItemViewModel.ItemType == TableItemPresserFootCorrectionType.Element */)
            {
                return false;
            }

            return wrapper.ItemViewModel.IsUsed || wrapper.ItemViewModel.IsInSetup || wrapper.ItemViewModel.IsUsedInSintralFunction;
        }

        return false;
    }

    /// <summary>
    /// Reapplies column visibility after a machine exchange, but only while pattern project data is
    /// present.
    /// </summary>
    private void OnMachineViewModelChanged(object sender, EventArgs e)
    {
        if (this.PatternProjectDataViewModel != null)
        {
            this.UpdateColumnVisibility();
        }
    }

    private void UpdateFilter()
    {
        // Maps the active filter to a predicate: Setup uses the local filter and the others use
        // base filters. Any other TableFilter value leaves the current predicate in place.
        switch (this.ActiveTableFilter)
        {
            case TableFilter.All:
                ListCollectionView.Filter = BaseUsedItemFilter;
                break;
            case TableFilter.Own:
                ListCollectionView.Filter = BaseOwnItemFilter;
                break;
            case TableFilter.Firmware:
                ListCollectionView.Filter = BaseFirmwareItemFilter;
                break;
            case TableFilter.Setup:
                ListCollectionView.Filter = this.ItemsFilterSetup;
                break;
        }
    }
}
