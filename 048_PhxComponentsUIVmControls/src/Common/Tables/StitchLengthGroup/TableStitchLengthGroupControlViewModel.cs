/*
 * Drives the data grid for the stitch length group table by turning table items and their
 * per-single-pattern nodes into wrapper rows, building the grid's column set and showing the rows
 * through a filtered, custom-sorted ListCollectionView over InternalItems. The constructor replays
 * the existing base items as one Add notification, then creates the columns, sets their visibility
 * and builds the view, so the rows exist before column visibility and the view depend on them.
 * Copy and paste use one clipboard format for main rows and another for single-pattern rows. A
 * dissolve command folds each selected group's Np and Mm correction values into the nodes of every
 * stitch length in the group and then sets the group's values to zero. New items are marked as
 * favorites, get the next free Npgk index and are selected and scrolled into view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.DebugHelper.Builder.MethodCall;
using Phx.Components.HelpUtilities;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Columns;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.UI.VmControls.UserControls.Dialog;
using Phx.Components.Utilities.Localization;
using Phx.Components.Utilities.Logging;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;

namespace Phx.Components.UI.VmControls.Common.Tables.StitchLengthGroup
{
#pragma warning disable CS1574
    /// <summary>
    ///     Class TableStitchLengthGroupControlViewModel.
    /// </summary>
    [HelpTopic(HelpTopicId.ManageStitchLengths)]
    public class TableStitchLengthGroupControlViewModel
        : TableBaseControlViewModel<ITableRefStitchLengthGroup, ITableItemRefStitchLengthGroup,
            ITableItemStitchLengthGroupViewModel, ITableItemRefNodeStitchLengthGroup,
            ITableItemNodeStitchLengthGroupViewModel, TableItemStitchLengthGroupWrapperViewModel>
    {
        #region ust

        /// <summary>
        /// Identifies each grid column. CreateColumns passes one member to each column wrapper, and
        /// UpdateColumnVisibility and OnMachineChanged find a column again by casting its
        /// ColumnIdentification back to this enum. The members are listed in the same order in
        /// which CreateColumns adds the columns.
        /// </summary>
        enum StitchLengthGroupColumns
        {
            SortIndex,
            IsShownSubItems,
            Key,
            NpgkIndex,
            SinglePattern,
            ColorPicker,
            NpCorrectionValue,
            MmCorrectionValue,
            Description,
            MatchingName,
            Assignee
        }

        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TableStitchLengthGroupControlViewModel"/> class.
        /// </summary>
        /// <param name="tableBaseViewModel">The table base view model.</param>
        public TableStitchLengthGroupControlViewModel(ITableStitchLengthGroupViewModel tableBaseViewModel)
            : base(tableBaseViewModel)
        {

        if (false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Production ||
                PatternProjectDataViewModel.ProjectKind == PatternProjectKind.SamplingPiece */)
            {
                PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged +=
                    OnMachineChanged;

                PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationChanged += OnConfigurationChanged;
            }

            // Replays every current base item as a single Add change so the wrapper rows are in
            // InternalItems before anything reads them. UpdateColumnVisibility checks
            // InternalItems for single-pattern rows, and the view below is built over the same
            // collection.
            OnTableBaseItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TableBaseViewModel.Items));

            // Columns must exist before UpdateColumnVisibility runs, because that method does
            // nothing while ColumnsSource is empty.
            CreateColumns();
            UpdateColumnVisibility();

            // The view wraps InternalItems, hides rows rejected by BaseUsedItemFilter and orders
            // the rest with the CustomSort comparer.
            ListCollectionView = new ListCollectionView(InternalItems)
            {
                Filter = BaseUsedItemFilter,
                CustomSort = CustomSort
            };

            // Live sorting makes a row move as soon as one of the listed sort keys changes. The
            // keys are the item's own sort index and the sort indexes of its single pattern, of
            // that pattern's group and of its order. The keys are registered only when the view
            // reports that live sorting can be changed.
            if (ListCollectionView.CanChangeLiveSorting)
            {
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.ItemViewModel.SortIndex));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInOrder));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInGroup));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.TableItemSinglePatternGroupViewModel.SortIndex));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.OrderDataViewModel.SortIndex));
                ListCollectionView.IsLiveSorting = true;
                
            }

            if (ListCollectionView.CanChangeLiveFiltering)
            {
                // The base class supplies the properties that live filtering watches, so a row is
                // filtered again when one of them changes.
                AddTestFilterLiveFilterProperties(ListCollectionView);
                ListCollectionView.IsLiveFiltering = true;
            }

            // Marked as initialized only after the rows, columns and view have all been set up.
            IsItemsInitialized = true;
            // The command receives the selected rows as an IList, and each of its handlers uses
            // only the TableItemStitchLengthGroupWrapperViewModel entries in that list.
            DissolveItemCommand = new ActionRibbonCommand<IList>(OnDissolveItemCommandExecute,
                OnDissolveItemCommandCanExecute)
            {
                LabelTranslationKey = "TableStitchLengthGroup_Dissolve_CorrectionValues"
            };

        }

        #endregion

        #region ViewModel Properties

        /// <summary>
        ///     Gets or sets the table stitchLengthGroup view model.
        /// </summary>
        /// <value>The table stitchLengthGroup view model.</value>
        public ITableStitchLengthGroupViewModel TableStitchLengthGroupViewModel =>
            TableBaseViewModel as ITableStitchLengthGroupViewModel;
        /// <summary>
        /// Gets the list collection view.
        /// </summary>
        /// <value>The list collection view.</value>
        public ListCollectionView ListCollectionView { get; }

        /// <summary>
        /// Ribbon command that dissolves the correction values of the rows passed as its parameter.
        /// Whether it is enabled is decided by OnDissolveItemCommandCanExecute.
        /// </summary>
        public ActionRibbonCommand<IList> DissolveItemCommand { get; }

        #endregion

        #region protected methods

        /// <summary>
        /// Adds the columns in their display order. The Npgk, Np correction, Mm correction and
        /// Assignee columns are built here, and the remaining columns come from the base helper
        /// methods. Binding paths are built from expressions on DummyItem, so a renamed property
        /// shows up at compile time and not as a broken binding.
        /// </summary>
        internal override sealed void CreateColumns()
        {
            ColumnsSource.Add(CreateColumnSortIndexColumn(StitchLengthGroupColumns.SortIndex));
            ColumnsSource.Add(CreateColumnIsShownSubItems(StitchLengthGroupColumns.IsShownSubItems));
            ColumnsSource.Add(CreateColumnKey(StitchLengthGroupColumns.Key));

            #region NpgkIndex Column

            // The Npgk index belongs to the item, not to a node, so its cell is visible only on
            // main rows through the IsMainItem binding. Sorting uses the current node's
            // NpgkIndexSortable instead of the displayed value.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(StitchLengthGroupColumns.NpgkIndex)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.NpgkIndex),
                ValidationBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.IndexValidation),
                ValidationErrorTextBindingPath =
                    Property.NameOf(() => DummyItem.IndexValidationGroupErrorText),
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsMainItem)
                },
                ColumnProperties =
                {
                    TranslationKey = "TableStitchLengthGroup_NpgkIndex",
                    TranslationToolTipKey = "TableStitchLengthGroup_NpgkIndex_ToolTip",
                    IsAvailableInHeaderContextMenu = false,
                    SortMemberPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.NpgkIndexSortable)
                }
            });

            #endregion

            ColumnsSource.Add(CreateColumnSinglePattern(StitchLengthGroupColumns.SinglePattern));
            ColumnsSource.Add(CreateColumnColorPicker(StitchLengthGroupColumns.ColorPicker));

            // Both correction columns share one format, decimal count and step size. By default
            // the values show two decimals, a spinner step is 0.05, and the third format section
            // makes zero display as 0.00.
            GetMachineDependentValues(out var stringFormat, out var decimalPlaces, out var stepSize);

            #region NpCorrectionValue Column

            // Binds to the current node, so each main or single-pattern row edits its own node's
            // value. Null is rejected, and the allowed range comes from ValueRanges.
            var npCorrectionValueColumn = new NumberColumnPropertyWrapper(
                StitchLengthGroupColumns.NpCorrectionValue)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.NpCorrectionValue),
                CanBeNull = false,
                MinValue = ValueRanges.Table_StitchLengthGroup_NpCorrectionValue_MinValue,
                MaxValue = ValueRanges.Table_StitchLengthGroup_NpCorrectionValue_MaxValue,
                DecimalPlaces = decimalPlaces,
                StringFormat = stringFormat,
                StepSize = stepSize,
                CellProperties = { HorizontalAlignment = HorizontalAlignment.Right },
                ColumnProperties =
                {
                    TranslationKey = "TableStitchLengthGroup_NpCorrectionValue",
                    TranslationToolTipKey = "TableStitchLengthGroup_NpCorrectionValue_ToolTip",
                    IsAvailableInHeaderContextMenu = false
                }
            };

            ColumnsSource.Add(npCorrectionValueColumn);

            #endregion

            #region MmCorrectionValue Column

            // Mirrors the Np column but edits the Mm correction value, with its own range limits
            // from ValueRanges.
            var mmCorrectionValueColumn = new NumberColumnPropertyWrapper(
                StitchLengthGroupColumns.MmCorrectionValue)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.MmCorrectionValue),
                CanBeNull = false,
                MinValue = ValueRanges.Table_StitchLengthGroup_MmCorrectionValue_MinValue,
                MaxValue = ValueRanges.Table_StitchLengthGroup_MmCorrectionValue_MaxValue,
                DecimalPlaces = decimalPlaces,
                StringFormat = stringFormat,
                StepSize = stepSize,
                CellProperties = { HorizontalAlignment = HorizontalAlignment.Right },
                ColumnProperties =
                {
                    TranslationKey = "TableStitchLengthGroup_MmCorrectionValue",
                    TranslationToolTipKey = "TableStitchLengthGroup_MmCorrectionValue_ToolTip",
                    IsAvailableInHeaderContextMenu = false
                }
            };

            ColumnsSource.Add(mmCorrectionValueColumn);

            #endregion

            ColumnsSource.Add(CreateColumnDescription(StitchLengthGroupColumns.Description));
            ColumnsSource.Add(CreateColumnMatchingName(StitchLengthGroupColumns.MatchingName));

            #region read Only Columns
            // Binds to the whole wrapper row so the custom cell template and its tooltip template
            // can read any of its members. The column is read-only.
            var columnAssignee = new CustomTemplateColumnPropertyWrapper(StitchLengthGroupColumns.Assignee)
            {
                Binding =
                    Property.NameOf(() =>  DummyItem),
                CustomDataTemplate = DataGridCellDataTemplateResource.StitchLengthGroupAssigneeColumnDataTemplate,
                CellProperties =
                {
                    CanUserEdit = false,
                    ToolTipDataTemplate = DataGridCellDataTemplateResource
                        .StitchLengthGroupAssigneeColumnToolTipDataTemplate
                },
                ColumnProperties =
                {
                    TranslationKey = "TableStitchLengthGroup_StitchLengthAssignee",
                    TranslationToolTipKey = "TableStitchLengthGroup_StitchLengthAssignee_ToolTip",
                    IsAvailableInHeaderContextMenu = false
                }
            };

            ColumnsSource.Add(columnAssignee);

           #endregion

            // Runs after every column has been added, so each column, including those created by
            // the base helpers, routes pick actions to PickItem.
            foreach (var column in ColumnsSource)
            {
                column.CellProperties.HandlePickAction = PickItem;
            }
        }

        /// <summary>
        /// Pastes item-level fields and the clipboard item's main node values onto a main row.
        /// Description is set through the current node's view model, while the two correction
        /// values are written to the underlying NodeItem.
        /// </summary>
        protected override void CopyItemToMainItem(ITableItemRefStitchLengthGroup clipboardItem,
            TableItemStitchLengthGroupWrapperViewModel wrapperItem)
        {
            wrapperItem.ItemViewModel.NpgkIndex = clipboardItem.NpgkIndex;
            wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor.PhxClone();
            wrapperItem.CurrentNodeViewModel.Description = clipboardItem.MainNode.Description;
            wrapperItem.CurrentNodeViewModel.NodeItem.MmCorrectionValue = clipboardItem.MainNode.MmCorrectionValue;
            wrapperItem.CurrentNodeViewModel.NodeItem.NpCorrectionValue = clipboardItem.MainNode.NpCorrectionValue;
            wrapperItem.ItemViewModel.IsFavorite = clipboardItem.IsFavorite;
            wrapperItem.ItemViewModel.IsOverwritable = clipboardItem.IsOverwritable;
            wrapperItem.ItemViewModel.IsInSetup = clipboardItem.IsInSetup;
        }

        /// <summary>
        /// Uses the clipboard node whose single pattern key matches singlePatternKey. First throws
        /// InvalidOperationException if the clipboard item has no node for that key.
        /// </summary>
        protected override void CopyItemToSinglePatternItem(ITableItemRefStitchLengthGroup clipboardItem,
            TableItemStitchLengthGroupWrapperViewModel wrapperItem, ushort singlePatternKey)
        {
            var itemNode = clipboardItem.Nodes.First(itm => itm.SinglePatternKey.Key == singlePatternKey);
            wrapperItem.CurrentNodeViewModel.NodeItem.Description = itemNode.Description;
            wrapperItem.CurrentNodeViewModel.NodeItem.MmCorrectionValue = itemNode.MmCorrectionValue;
            wrapperItem.CurrentNodeViewModel.NodeItem.NpCorrectionValue = itemNode.NpCorrectionValue;
        }

        /// <summary>
        /// Main rows and single-pattern rows use separate clipboard formats, so one kind of row
        /// cannot be pasted onto the other. Any other wrapper type returns null.
        /// </summary>
        protected override string GetCopyPasteFormat(WrapperType wrapperType)
        {
            switch (wrapperType)
            {
                case WrapperType.MainItem:

                    return "TableStitchLengthGroup";
                case WrapperType.SinglePatternItem:
                    return "TableStitchLengthGroupRegionNode";
                default:
                    return null;
            }
        }

        protected override IList<TableItemStitchLengthGroupWrapperViewModel> GetItemsForSorting()
        {
            // Only main rows take part in sorting, and single-pattern rows are left out of the
            // list.
            return InternalItems.Where(itm => itm.IsMainItem).ToList();
        }

        /// <summary>
        /// Creates an item, marks it as a favorite and adds it. If AddItem returns null, nothing
        /// else happens.
        /// </summary>
        protected override void OnAddItemCommandExecute()
        {
            var newItem = TableBaseViewModel.CreateItem();
            newItem.IsFavorite = true;
            var newItemViewModel = TableBaseViewModel.AddItem(newItem);

            if (newItemViewModel != null)
            {
                // The Npgk index is assigned after the item is added. When the table reports no
                // free index (null), the new item keeps its default value.
                var freeNpgk = TableStitchLengthGroupViewModel.DataTable.GetNextFreeNpgkIndex();

                if (freeNpgk != null)
                {
                    newItemViewModel.NpgkIndex = (ushort)freeNpgk;
                }

                // Finds the new row by comparing item view models. If no matching wrapper is
                // found, the selection is left unchanged.
                var itemWrapperToBeSelected =
                    InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));

                if (itemWrapperToBeSelected != null)
                {
                    SelectAndScrollToItem(itemWrapperToBeSelected);
                }
            }
        }

        /// <summary>
        /// An item's main node becomes a main row built without a node argument. Any other node
        /// becomes a row bound to that specific node, so one item can appear as several rows.
        /// </summary>
        protected override TableItemStitchLengthGroupWrapperViewModel OnItemAdded(
            ITableItemStitchLengthGroupViewModel newItem, ITableItemNodeStitchLengthGroupViewModel currentNode)
        {
            if (newItem.MainNodeViewModel == currentNode)
            {
                return new TableItemStitchLengthGroupWrapperViewModel(this, newItem);
            }

            return new TableItemStitchLengthGroupWrapperViewModel(this, newItem, currentNode);
        }

        protected override void OnResetSortCommandExecute()
        {
            // The comparer is applied to the view again before the base reset runs, so the reset
            // sorts with the current grid's comparer.
            UpdateCustomSortComparer();
            base.OnResetSortCommandExecute();
        }

        protected override void SetParentToItem(TableItemStitchLengthGroupWrapperViewModel newWrapper)
        {
            newWrapper.SetParent(this);
        }

        /// <summary>
        /// Sealed because the constructor calls it. Each lookup uses First, which throws if a
        /// column is missing, so the method relies on CreateColumns having added every enum member;
        /// the Any check covers only the case where no columns exist yet.
        /// </summary>
        protected override sealed void UpdateColumnVisibility()
        {
            if (ColumnsSource.Any())
            {
                var columnSinglePattern = ColumnsSource.First(itm =>
                    (StitchLengthGroupColumns) itm.ColumnIdentification == StitchLengthGroupColumns.SinglePattern);
                var columnIsShownSubItems = ColumnsSource.First(itm =>
                    (StitchLengthGroupColumns) itm.ColumnIdentification == StitchLengthGroupColumns.IsShownSubItems);
                var columnSort = ColumnsSource.First(itm => (StitchLengthGroupColumns) itm.ColumnIdentification == StitchLengthGroupColumns.SortIndex);

                // The sort index column is hidden while the NpMmValue filter is active. For
                // example, with that filter on, IsVisible becomes false.
                columnSort.ColumnProperties.IsVisible = ActiveTableFilter != TableFilter.NpMmValue;
                // The single pattern column and the column that shows sub items are useful only
                // when at least one single-pattern row exists, so both follow the same check.
                columnSinglePattern.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);
                columnIsShownSubItems.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);

                if (false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Production ||
                    PatternProjectDataViewModel.ProjectKind == PatternProjectKind.SamplingPiece */)
                {
                    var mmCorrectionValueColumn =
                        ColumnsSource.First(itm =>
                            (StitchLengthGroupColumns) itm.ColumnIdentification ==
                            StitchLengthGroupColumns.MmCorrectionValue);
                    var npCorrectionValueColumn =
                        ColumnsSource.First(itm =>
                            (StitchLengthGroupColumns) itm.ColumnIdentification ==
                            StitchLengthGroupColumns.NpCorrectionValue);

                    if (PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel
                        .IsStitchLengthInMM)
                    {
                        mmCorrectionValueColumn.ColumnProperties.IsVisible = true;
                        npCorrectionValueColumn.ColumnProperties.IsVisible = false;
                    }
                    else
                    {
                        mmCorrectionValueColumn.ColumnProperties.IsVisible = false;
                        npCorrectionValueColumn.ColumnProperties.IsVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Left empty, so the filter assigned to the view in the constructor stays as it is.
        /// </summary>
        protected override void UpdateListCollectionFilter()
        {
        }

        protected override void RestoreSelectedIndex(int moveTo)
        {
            // For this table index does not apply due to custom grouping and sorting
        }

        protected override void UpdateCustomSortComparer()
        {
            // Hands the view, the comparer and the current grid to the shared static helper that
            // applies the custom sort.
            TableBaseControlViewModel.SetCustomSort(ListCollectionView, CustomSort, CurrentDataGrid);
        }

        protected override int GetSelectedIndex()
        {
            // Returns the current item's position in the view. It returns 0 when there is no view,
            // and IndexOf gives -1 when the current item is not in the view.
            return ListCollectionView?.IndexOf(ListCollectionView.CurrentItem) ?? default(int);
        }

        #endregion

        #region private methods

        /// <summary>
        /// on dissolve item command can execute
        /// </summary>
        /// <param name="parameter"></param>
        private bool OnDissolveItemCommandCanExecute(IList parameter)
        {
            if (true /* other version: PatternProjectDataViewModel.ProjectKind != PatternProjectKind.Production &&
                PatternProjectDataViewModel.ProjectKind != PatternProjectKind.SamplingPiece */)
            {
                return false;
            }

            foreach (var itm in parameter.OfType<TableItemStitchLengthGroupWrapperViewModel>())
            {
                if (itm.CurrentNodeViewModel.MmCorrectionValue.HasValue)
                {
                    if (!itm.CurrentNodeViewModel.MmCorrectionValue.Value.Equals(0d))
                    {
                        return true;
                    }
                }


                if (itm.CurrentNodeViewModel.NpCorrectionValue.HasValue)
                {
                    if (!itm.CurrentNodeViewModel.NpCorrectionValue.Value.Equals(0d))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// For each selected group row and each stitch length in that group, the method counts the
        /// single patterns whose used keys include that stitch length. If more than one pattern
        /// uses it, the correction is added to that stitch length's node for each of those
        /// patterns, and a missing node is created first. Otherwise the correction is added to
        /// every existing node. For example, an Np correction of 0.1 turns a node's NpValue of 2.0
        /// into 2.1, and the group's correction then becomes 0.
        /// </summary>
        private void OnDissolveItemCommandExecute(IList parameter)
        {
            var allSinglePatterns = PatternProjectDataViewModel.PatternCollectionViewModel.AllSinglePatternCollection;

            foreach (var item in parameter.OfType<TableItemStitchLengthGroupWrapperViewModel>())
            {
                foreach (var tableItemStitchLength in item.ItemViewModel.TableItemStitchLengthViewModels)
                {
                    // Read again for each stitch length. The group's values are reset only after
                    // the inner loop ends, so every stitch length in the group gets the same
                    // correction.
                    var npCorrectionValueFromParamter = item.CurrentNodeViewModel.NpCorrectionValue;
                    var mmCorrectionValueFromParameter = item.CurrentNodeViewModel.MmCorrectionValue;

                    var isStitchLengthUsed = false;
                    var stitchLengthUsedInPatternsCounter = 0;
                    var singlePatternDataList = new List<ISinglePatternDataViewModel>();

                    foreach (var singlePattern in allSinglePatterns)
                    {
                        if (singlePattern.SinglePattern.UsedInformation.IsTableKeyUsed(TableKind.StitchLength, tableItemStitchLength.Key))
                        {
                            stitchLengthUsedInPatternsCounter++;
                            singlePatternDataList.Add(singlePattern);
                        }

                        // The flag is set once a second using pattern is found. A stitch length
                        // used by exactly one pattern, or by none, takes the else branch.
                        if (stitchLengthUsedInPatternsCounter > 1)
                        {
                            isStitchLengthUsed = true;
                        }
                    }

                    if (isStitchLengthUsed)
                    {
                        foreach (var singlePatternDataViewModel in singlePatternDataList)
                        {
                            var stichLengthNode =
                                    tableItemStitchLength.NodeCollection.FirstOrDefault(itm => itm.SinglePatternKey.Key == singlePatternDataViewModel.Key.Key);

                            // A pattern that uses the stitch length but has no node for it gets a
                            // new node keyed to that pattern. If AddNode returns null, the check
                            // below skips that pattern.
                            if (stichLengthNode == null)
                            {
                                var newItem = tableItemStitchLength.CreateNode(singlePatternDataViewModel.Key);
                                stichLengthNode = tableItemStitchLength.AddNode(newItem);
                            }

                            // Nodes protected with inheritance keep their values and are not
                            // corrected.
                            if (stichLengthNode == null || stichLengthNode.IsProtectWithInheritance)
                            {
                                continue;
                            }

                            stichLengthNode.CurrentNpMmValueViewModel.NpValue =
                                 stichLengthNode.CurrentNpMmValueViewModel.NpValue +
                                  npCorrectionValueFromParamter;

                            stichLengthNode.CurrentNpMmValueViewModel.MmValue =
                                 stichLengthNode.CurrentNpMmValueViewModel.MmValue +
                                 mmCorrectionValueFromParameter;
                        }
                    }
                    else
                    {
                       // Touches only nodes that already exist and creates none.
                       foreach (var stichLengthNode in tableItemStitchLength.NodeCollection)
                        {
                            if (stichLengthNode.IsProtectWithInheritance)
                            {
                                continue;
                            }

                            stichLengthNode.CurrentNpMmValueViewModel.NpValue =
                                stichLengthNode.CurrentNpMmValueViewModel.NpValue +
                                npCorrectionValueFromParamter;

                            stichLengthNode.CurrentNpMmValueViewModel.MmValue =
                                stichLengthNode.CurrentNpMmValueViewModel.MmValue +
                                mmCorrectionValueFromParameter;
                        }
                    }
                }

                // The values are set to zero, not null, after every stitch length in the group has
                // been corrected.
                item.CurrentNodeViewModel.NpCorrectionValue = 0;
                item.CurrentNodeViewModel.MmCorrectionValue = 0;
            }
        }

        /// <summary>
        /// gets the machine dependent Values
        /// </summary>
        /// <param name="stringFormat"></param>
        /// <param name="decimalPlaces"></param>
        /// <param name="stepSize"></param>
        private void GetMachineDependentValues(out string stringFormat, out int decimalPlaces, out double stepSize)
        {
            // Defaults are two decimals, a step of 0.05 and a zero that displays as 0.00.
            stringFormat = "0.00;-0.00;0.00";
            decimalPlaces = 2;
            stepSize = 0.05;

            if (false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Production ||
                PatternProjectDataViewModel.ProjectKind == PatternProjectKind.SamplingPiece */)
            {
                if (PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.IsMachineSType())
                {
                    stringFormat = "0.0;-0.0;0.0";
                    decimalPlaces = 1;
                    stepSize = 0.1;
                }
            }
        }

        private void OnMachineChanged(object sender, EventArgs e)
        {
            // The column visibility is recalculated whenever the machine changes.
            UpdateColumnVisibility();

            if (false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Production ||
                PatternProjectDataViewModel.ProjectKind == PatternProjectKind.SamplingPiece */)
            {
                GetMachineDependentValues(out var stringFormat, out var decimalPlaces, out var stepSize);

                var mmCorrectionValueColumn =
                    ColumnsSource.OfType<NumberColumnPropertyWrapper>().First(itm =>
                        (StitchLengthGroupColumns) itm.ColumnIdentification ==
                        StitchLengthGroupColumns.MmCorrectionValue);

                var npCorrectionValueColumn =
                    ColumnsSource.OfType<NumberColumnPropertyWrapper>().First(itm =>
                        (StitchLengthGroupColumns) itm.ColumnIdentification ==
                        StitchLengthGroupColumns.NpCorrectionValue);

                if (CurrentDataGrid != null)
                {
                    if (CurrentDataGrid.Columns.FirstOrDefault(itm =>
                            DataGridHelper.GetColumnPropertyWrapper(itm) == mmCorrectionValueColumn) is
                        DataGridNumberControlColumn column)
                    {
                        column.StringFormat = stringFormat;
                        column.DecimalPlaces = decimalPlaces;
                        column.StepSize = stepSize;

                        mmCorrectionValueColumn.StringFormat = stringFormat;
                        mmCorrectionValueColumn.DecimalPlaces = decimalPlaces;
                        mmCorrectionValueColumn.StepSize = stepSize;
                    }

                    if (CurrentDataGrid.Columns.FirstOrDefault(itm =>
                            DataGridHelper.GetColumnPropertyWrapper(itm) == npCorrectionValueColumn) is
                        DataGridNumberControlColumn column1)
                    {
                        column1.StringFormat = stringFormat;
                        column1.DecimalPlaces = decimalPlaces;
                        column1.StepSize = stepSize;

                        npCorrectionValueColumn.StringFormat = stringFormat;
                        npCorrectionValueColumn.DecimalPlaces = decimalPlaces;
                        npCorrectionValueColumn.StepSize = stepSize;
                    }
                }
            }
        }

        private void OnConfigurationChanged(object sender, EventArgs<ConfigurationProperties> e)
        {
            if (false /* other version: e.Argument == ConfigurationProperties.MachineType */)
            {
                UpdateColumnVisibility();
            }
        }

        #endregion
    }
#pragma warning restore CS1574
}
