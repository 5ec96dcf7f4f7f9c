/*
 * Builds and drives a data grid view model for the SFO init table. The constructor wraps the
 * table's items in wrapper view models and defines the grid columns. It then sets the column
 * visibility and numeric ranges and exposes the wrappers through a ListCollectionView sorted by
 * supplier group. Visibility and range updates find columns in ColumnsSource by their
 * SfoInitColumns identifier, so they depend on CreateColumns having run first. The refresh and
 * remove-unused commands resolve an IFournisseur service on each call and hand it the project
 * data, which updates the table outside this class.
 */
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Tables;
using Phx.Framework;
using Phx.Components.Infrastructure;
using Phx.Components.UI.HelpHandling;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.Fournisseur;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurGroupRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoInitRef;
using Phx.Components.ViewModelFactory.StaticRepositories.OperationMode;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

namespace Phx.Components.UI.VmControls.Common.Tables.SfoInit
{
  /// <summary>
  /// DataTable
  /// DataTableForSelector
  /// Included into ListBox - "MasterView" when used in VmControl Selector with MasterDetailView
  /// </summary>
  [HelpTopic(HelpTopicId.Beh_Setup_Table_Fournisseur_SFO_INIT)]
  public class TableSfoInitControlViewModel : TableBaseControlViewModel<ITableRefSfoInit, ITableItemRefSfoInit, ITableItemSfoInitViewModel, 
                                                                         ITableItemRefNodeSfoInit, ITableItemNodeSfoInitViewModel, 
                                                                         TableItemSfoInitWrapperViewModel>
  {
    /// <summary>
    /// Setup order matters. Item wrappers are built first, then the columns. Only then can the
    /// visibility and range code find its columns, and only after that is the view created over the
    /// filled InternalItems.
    /// </summary>
    public TableSfoInitControlViewModel(ITableSfoInitViewModel tableBaseViewModel)
      : base(tableBaseViewModel)
    {
      // Without a pattern collection the constructor stops here. No columns are created,
      // ListCollectionView and both commands stay null, and IsItemsInitialized is never set.
      // GetSelectedIndex's null check covers this case.
      if (PatternProjectDataViewModel.PatternCollectionViewModel == null)
        return;

      if (false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Series || PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Sample */)
      {
        PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged += OnMachineChanged;
        PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel.DataChanged += OnFeedWheelOnDataChanged;
      }

      //The OnTableBaseItemsChanged method is first called when building the MainItems (collection), 
      //then each single pattern items (sub items) are added and the OnTableBaseItemsChanged method is every time called
      //after the end of each method (item add) the method will be called again
      OnTableBaseItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TableBaseViewModel.Items));

      // CreateColumns must run before the next call and before UpdateTableMinMaxValues. Both of
      // those look columns up with First and cast them to NumberColumnPropertyWrapper, and both
      // skip all work while ColumnsSource is empty.
      CreateColumns();
      UpdateColumnVisibility();

      // The view wraps InternalItems after the OnTableBaseItemsChanged call above has filled it,
      // so existing wrappers appear in the view at once. Later additions reach it through the
      // collection's change notifications.
      ListCollectionView = new ListCollectionView(InternalItems);

      //Initialize sorting
      ListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => DummyItem.FournisseurGroup),
                                                                  ListSortDirection.Ascending));

      // Live sorting is enabled only when the view reports support for it. Once on, a wrapper
      // whose FournisseurGroup changes is moved to its sorted place without a manual Refresh.
      if (ListCollectionView.CanChangeLiveSorting)
      {
        ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.FournisseurGroup));
        ListCollectionView.IsLiveSorting = true;
      }

      if (ListCollectionView.CanChangeLiveFiltering)
      {
        // The base class registers the properties that live filtering watches. Filtering is
        // switched on only after they are added, so edits to those properties re-evaluate the
        // filter for the changed rows.
        AddTestFilterLiveFilterProperties(ListCollectionView);
        ListCollectionView.IsLiveFiltering = true;
      }

      // Set only after the wrappers, the columns and the view all exist. The early return above
      // leaves it unset.
      IsItemsInitialized = true;

      // These commands are created only here, after the view. Both stay null if the constructor
      // returned early.
      RefreshTableCommand = new ActionCommand(OnRefreshTableCommandExecute);
      RemoveUnusedEntriesCommand = new ActionCommand(OnRemoveUnusedEntriesCommandExecute);
      
      // The table is first brought up to date through the service. Then the column bounds are
      // reapplied for the current editor mode.
      UpdateTable();
      UpdateTableMinMaxValues();
    }

    /// <summary>
    /// Assigned once in the constructor. It is null when the constructor returned early for lack of
    /// a pattern collection.
    /// </summary>
    public ListCollectionView ListCollectionView { get; }

    /// <summary>
    /// Declared with new, so bindings resolved against this class get this command and not the base
    /// class's command of the same name.
    /// </summary>
    public new ActionCommand RefreshTableCommand { get; }

    public new ActionCommand RemoveUnusedEntriesCommand { get; }

    /// <summary>
    /// Ends with base.Cleanup, so the base table is torn down after this class's own handling.
    /// </summary>
    public override void Cleanup()
    {
      if (false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Series || PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Sample */)
      {
        PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged -= OnMachineChanged;
        PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel.DataChanged -= OnFeedWheelOnDataChanged;
      }

      base.Cleanup();
    }

    /// <summary>
    /// Picks the comparer from the collection's mode. When IsWorkingWithOrders is true, the orders
    /// sort is used. When it is false, or the pattern collection is null (the null-conditional
    /// yields null, which is not equal to true), the groups sort is used.
    /// </summary>
    protected override void UpdateCustomSortComparer()
    {
      IComparer comparer;

      if (PatternProjectDataViewModel.PatternCollectionViewModel?.IsWorkingWithOrders == true)
      {
        comparer = new TableSfoInitWorkWithOrdersCustomSort();
      }
      else
      {
        comparer = new TableSfoInitWorkWithGroupsCustomSort();
      }

      // Applies the chosen comparer to this class's view and to the data grid currently attached,
      // so the grid shows the custom order instead of the column sort.
      SetCustomSort(ListCollectionView, comparer, CurrentDataGrid);
    }

    protected override int GetSelectedIndex()
    {
      // Reports the current item's position within the sorted and filtered view, not within
      // InternalItems. Returns 0 when the view was never created.
      return ListCollectionView?.IndexOf(ListCollectionView.CurrentItem) ?? 0;
    }

    protected override void RestoreSelectedIndex(int moveTo)
    {
    }

    protected override void UpdateListCollectionFilter()
    {
    }

    /// <summary>
    /// Reset the sort
    /// </summary>
    protected override void OnResetSortCommandExecute()
    {
      // The comparer is chosen again before the base reset runs, so a switch between orders and
      // groups since construction is reflected in the reset order.
      UpdateCustomSortComparer();
      base.OnResetSortCommandExecute();
    }

    /// <summary>
    /// Columns appear in the order they are added here, not in the order of the SfoInitColumns
    /// values. For example, FournisseurGroup is value 2 but is added first. REC, PREC, Windings and
    /// the three correction columns must each be added exactly once as NumberColumnPropertyWrapper,
    /// because later lookups use First and a hard cast.
    /// </summary>
    internal sealed override void CreateColumns()
    {
      // The group column uses a custom cell template and cannot be edited. It is also left out of
      // the header context menu, so users cannot hide it from there.
      ColumnsSource.Add(new CustomTemplateColumnPropertyWrapper(SfoInitColumns.FournisseurGroup)
      {
        CustomDataTemplate = DataGridCellDataTemplateResource.TableSfoInitFournisseurGroupDataTemplate,
        CellProperties =
        {
          CanUserEdit = false,
        },
        ColumnProperties =
        {
          IsAvailableInHeaderContextMenu = false,
          TranslationKey = "TableSfo_Column_Group",
          TranslationToolTipKey = "TableSfo_Column_Group_Tooltip"
        },
      });
      ColumnsSource.Add(CreateColumnIsShownSubItems(SfoInitColumns.IsShownSubItems));
      ColumnsSource.Add(CreateColumnKey(SfoInitColumns.Key));
      ColumnsSource.Add(CreateColumnSinglePattern(SfoInitColumns.SinglePattern));

      // A nullable numeric column with one decimal place and a step of 0.1. Its initial bounds are
      // the same constants that UpdateTableMinMaxValues sets in its default branch. This column
      // has no IsEnabledBindingPath, so its cells stay editable whatever IsNotAtc is.
      ColumnsSource.Add(new NumberColumnPropertyWrapper(SfoInitColumns.WorkingCorrection)
      {
        Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.WorkingCorrection),
        CanBeNull = true,
        DecimalPlaces = 1,
        StringFormat = "0.0",
        MaxValue = ValueRanges.Table_Fournisseur_Memminger_WorkingCorrection_MaxValue,
        MinValue = ValueRanges.Table_Fournisseur_Memminger_WorkingCorrection_MinValue,
        StepSize = 0.1,
        CellProperties =
        {
          HorizontalAlignment = HorizontalAlignment.Right,
        },
        ColumnProperties =
          {
            CanUserSort = false,
            TranslationKey = "TableSfo_Column_WorkingCorrection",
            TranslationToolTipKey = "TableSfo_Column_WorkingCorrection_Tooltip"
          },
      });

      // Editing is tied to IsNotAtc on the row's current node. When that value is false, the cell
      // is disabled. The commute, operation mode, windings, REC and PREC columns use the same
      // rule.
      ColumnsSource.Add(new NumberColumnPropertyWrapper(SfoInitColumns.LoweringCorrection)
      {
        Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.LoweringCorrection),
        CanBeNull = true,
        DecimalPlaces = 1,
        StringFormat = "0.0",
        MaxValue = ValueRanges.Table_Fournisseur_Memminger_LoweringCorrection_MaxValue,
        MinValue = ValueRanges.Table_Fournisseur_Memminger_LoweringCorrection_MinValue,
        StepSize = 0.1,
        CellProperties =
        {
          IsEnabledBindingPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.IsNotAtc),
          HorizontalAlignment = HorizontalAlignment.Right,
        },
        ColumnProperties =
          {
            CanUserSort = false,
            TranslationKey = "TableSfo_Column_LoweringCorrection",
            TranslationToolTipKey = "TableSfo_Column_LoweringCorrection_Tooltip"
          },
      });

      ColumnsSource.Add(new NumberColumnPropertyWrapper(SfoInitColumns.CommuteCorrection)
      {
        Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.CommuteCorrection),
        DecimalPlaces = 1,
        CanBeNull = true,
        StringFormat = "0.0",
        MaxValue = ValueRanges.Table_Fournisseur_Memminger_CommuteCorrection_MaxValue,
        MinValue = ValueRanges.Table_Fournisseur_Memminger_CommuteCorrection_MinValue,
        StepSize = 0.1,
        CellProperties =
        {
          IsEnabledBindingPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.IsNotAtc),
          HorizontalAlignment = HorizontalAlignment.Right,
        },
        ColumnProperties =
          {
            CanUserSort = false,
            TranslationKey = "TableSfo_Column_CommuteCorrection",
            TranslationToolTipKey = "TableSfo_Column_CommuteCorrection_Tooltip"
          },
      });

      // Each row supplies its own choices through the node's OperationModeItems. The selection
      // binds to SelectedOperationMode, and CanBeNull lets the cell hold no selection.
      ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(SfoInitColumns.OperationMode)
      {
        Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.SelectedOperationMode),
        ComboBoxItemTemplateSelector = ComboBoxSelectorResource.OperationModeSfoComboBoxDataTemplateSelector,
        ItemsSourceBindingPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.OperationModeItems),
        CanBeNull = true,
        CellProperties =
          {
            IsEnabledBindingPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.IsNotAtc),
          },
        ColumnProperties =
          {
            CanUserSort = false,
            TranslationKey = "TableSfo_Column_OperationMode",
            TranslationToolTipKey = "TableSfo_Column_OperationMode_Tooltip"
          },
      });

      #region HD2017

      // A whole-number column: zero decimal places and a step of 1. There is no StringFormat,
      // unlike the correction columns, which format with "0.0".
      ColumnsSource.Add(new NumberColumnPropertyWrapper(SfoInitColumns.Windings)
      {
        Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.Windings),
        DecimalPlaces = 0,
        CanBeNull = true,
        MaxValue = ValueRanges.Table_Fournisseur_Memminger_Windings_MaxValue,
        MinValue = ValueRanges.Table_Fournisseur_Memminger_Windings_MinValue,
        StepSize = 1,
        CellProperties =
          {
            HorizontalAlignment = HorizontalAlignment.Right,
            IsEnabledBindingPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.IsNotAtc),
          },
        ColumnProperties =
          {
            CanUserSort = false,
            TranslationKey = "TableSfoInit_Column_Windings",
            TranslationToolTipKey = "TableSfoInit_Column_Windings_Tooltip"
          },
      });

      // This column's visibility and bounds are changed after creation by UpdateColumnVisibility
      // and UpdateTableMinMaxValues. The PREC column below is handled the same way.
      ColumnsSource.Add(new NumberColumnPropertyWrapper(SfoInitColumns.REC)
      {
        Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.REC),
        DecimalPlaces = 0,
        CanBeNull = true,
        MaxValue = ValueRanges.Table_Fournisseur_Memminger_REC_MaxValue,
        MinValue = ValueRanges.Table_Fournisseur_Memminger_REC_MinValue,
        StepSize = 1,
        CellProperties =
          {
            IsEnabledBindingPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.IsNotAtc),
            HorizontalAlignment = HorizontalAlignment.Right,
          },
        ColumnProperties =
          {
            CanUserSort = false,
            TranslationKey = "TableSfo_Column_REC",
            TranslationToolTipKey = "TableSfo_Column_REC_Tooltip"
          },
      });

      ColumnsSource.Add(new NumberColumnPropertyWrapper(SfoInitColumns.PREC)
      {
        Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.PREC),
        DecimalPlaces = 0,
        CanBeNull = true,
        MaxValue = ValueRanges.Table_Fournisseur_Memminger_PREC_MaxValue,
        MinValue = ValueRanges.Table_Fournisseur_Memminger_PREC_MinValue,
        StepSize = 1,
        CellProperties =
          {
            IsEnabledBindingPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.IsNotAtc),
            HorizontalAlignment = HorizontalAlignment.Right,
          },
        ColumnProperties =
          {
            CanUserSort = false,
            TranslationKey = "TableSfoInit_Column_PREC",
            TranslationToolTipKey = "TableSfoInit_Column_PREC_Tooltip"
          },
      });

      #endregion

      // The description and in-setup columns come from the base class's factory methods and are
      // placed last, after the numeric block.
      ColumnsSource.Add(CreateColumnDescription(SfoInitColumns.Description));
      ColumnsSource.Add(CreateColumnIsInSetup(SfoInitColumns.IsInSetup));
    }

    protected override void CopyItemToMainItem(ITableItemRefSfoInit clipboardItem, TableItemSfoInitWrapperViewModel wrapperItem)
    {
    }

    protected override void CopyItemToSinglePatternItem(ITableItemRefSfoInit clipboardItem, TableItemSfoInitWrapperViewModel wrapperItem, ushort singlePatternKey)
    {
    }

    protected override string GetCopyPasteFormat(WrapperType wrapperType)
    {
      return null;
    }

    /// <summary>
    /// Only wrappers whose sub-item is visible are sorted, so collapsed sub-items stay out of the
    /// sort. ToList takes a snapshot, so changes to InternalItems during sorting do not affect the
    /// list being sorted.
    /// </summary>
    protected override IList<TableItemSfoInitWrapperViewModel> GetItemsForSorting()
    {
      return InternalItems.Where(itm => itm.IsSubItemVisible).ToList();
    }

    /// <summary>
    /// Adds a new item and brings its row into view. If AddItem returns null, or no wrapper yet
    /// holds the new view model (matched with Equals), nothing is selected.
    /// </summary>
    protected override void OnAddItemCommandExecute()
    {
      var itemRefSfod = TableBaseViewModel.CreateItem();

      //When an item is added, it should be shown!
      itemRefSfod.IsFavorite = true;
      var newItemViewModel = TableBaseViewModel.AddItem(itemRefSfod);

      if (newItemViewModel != null)
      {
        //Make sure the main item is availble!
        var item = InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));

        if (item != null)
          SelectAndScrollToItem(item);
      }
    }

    /// <summary>
    /// Chooses the wrapper kind by reference comparison of nodes. When the added node is the item's
    /// main node, the wrapper is built without a node (the main row). Any other node gets a wrapper
    /// bound to that node (a sub row).
    /// </summary>
    protected override TableItemSfoInitWrapperViewModel OnItemAdded(ITableItemSfoInitViewModel newItem, ITableItemNodeSfoInitViewModel currentNode)
    {
      if (newItem.MainNodeViewModel == currentNode)
        return new TableItemSfoInitWrapperViewModel(this, newItem);

      return new TableItemSfoInitWrapperViewModel(this, newItem, currentNode);
    }

    /// <summary>
    /// Removal is allowed when at least one selected wrapper is unreferenced, is not used in a
    /// function, and is both the main item and a single-pattern item. Selected objects that are not
    /// wrappers are ignored, and an empty selection yields false.
    /// </summary>
    protected override bool OnRemoveItemCommandCanExecute(IList items)
    {
      return items.OfType<TableItemSfoInitWrapperViewModel>().Any(itm => !itm.ItemViewModel.IsReferenced && 
                                                                         !itm.ItemViewModel.IsUsedInSintralFunction && 
                                                                          itm.IsMainItem && 
                                                                          itm.IsSinglePatternItem);
    }

    protected override void SetParentToItem(TableItemSfoInitWrapperViewModel newWrapper)
    {
      // Re-attaches a wrapper to this table, for example a wrapper created elsewhere and then
      // handed to this view model.
      newWrapper.SetParent(this);
    }

    /// <summary>
    /// Does nothing to REC or PREC while ColumnsSource is empty. Once columns exist, First requires
    /// both columns to be present. The base call at the end runs in every case.
    /// </summary>
    protected sealed override void UpdateColumnVisibility()
    {
      if (ColumnsSource.Any())
      {
        var recDataGridCell = (NumberColumnPropertyWrapper)ColumnsSource.First(itm => (SfoInitColumns)itm.ColumnIdentification == SfoInitColumns.REC);
        var precDataGridCell = (NumberColumnPropertyWrapper)ColumnsSource.First(itm => (SfoInitColumns)itm.ColumnIdentification == SfoInitColumns.PREC);

        if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
        {
          // REC and PREC are both shown unless the machine's active feed wheel type is the one
          // type excluded here. The same feed wheel query is evaluated separately for each column.
          recDataGridCell.ColumnProperties.IsVisible = PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() != FeedWheelType.BTSR_CAN /* BTSR */;
          precDataGridCell.ColumnProperties.IsVisible = PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() != FeedWheelType.BTSR_CAN /* BTSR */;

          if (PatternProjectDataViewModel.PatternCollectionViewModel != null &&
              true /* other version: PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() != FeedWheelType.MGL && 
              PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() != FeedWheelType.Opitec */)
          {
            // Only the first order in the collection is checked. When an order exists, the PREC
            // visibility set just above is replaced by the result of the supplier group lookup on
            // that order's table.
            var order = PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection.FirstOrDefault();

            if (order != null)
            {
              var fournisseurGroup = ((ITableFournisseurGroupViewModel)order.TableFournisseurGroupViewModel).Items.FirstOrDefault(x => false /* other version: x.Model == FournisseurModel.MGL */);

              // PREC is shown when the lookup finds no matching supplier group item and hidden
              // when it finds one.
              precDataGridCell.ColumnProperties.IsVisible = fournisseurGroup == null;
            }
          }
          else
          {
            precDataGridCell.ColumnProperties.IsVisible = true;
          }
        }
      }

      // The base runs after the flags above are set, so it sees the final REC and PREC visibility.
      base.UpdateColumnVisibility();
    }

    private void OnFeedWheelOnDataChanged(object sender, EventArgs<FeedWheelProperties> e)
    {
      if (false /* other version: e.Argument == FeedWheelProperties.BTSR || e.Argument == FeedWheelProperties.Opitec || e.Argument == FeedWheelProperties.MGL */)
      {
        UpdateColumnVisibility();
        UpdateTableMinMaxValues();
      }
    }

    /// <summary>
    /// Resets the numeric bounds of the six number columns. When there are no columns it returns at
    /// once. When there is no pattern collection it also leaves the bounds unchanged. Otherwise it
    /// picks the default bounds or the user template editor bounds and returns.
    /// </summary>
    private void UpdateTableMinMaxValues()
    {
      //force update all values in all cells
      if (true /* other version: PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() != FeedWheelType.MGL &&
          PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() != FeedWheelType.Opitec */)
      {
        // Columns exist only after CreateColumns, so an early caller ends here without changes.
        if (!ColumnsSource.Any())
          return;

        var recDataGridCell = (NumberColumnPropertyWrapper)ColumnsSource.First(itm => (SfoInitColumns)itm.ColumnIdentification == SfoInitColumns.REC);
        var precDataGridCell = (NumberColumnPropertyWrapper)ColumnsSource.First(itm => (SfoInitColumns)itm.ColumnIdentification == SfoInitColumns.PREC);
        var windingsDataGridCell = (NumberColumnPropertyWrapper)ColumnsSource.First(itm => (SfoInitColumns)itm.ColumnIdentification == SfoInitColumns.Windings);
        var commuteCorrectionDataGridCell = (NumberColumnPropertyWrapper)ColumnsSource.First(itm => (SfoInitColumns)itm.ColumnIdentification == SfoInitColumns.CommuteCorrection);
        var workingCorrectionDataGridCell = (NumberColumnPropertyWrapper)ColumnsSource.First(itm => (SfoInitColumns)itm.ColumnIdentification == SfoInitColumns.WorkingCorrection);
        var loweringCorrectionDataGridCell = (NumberColumnPropertyWrapper)ColumnsSource.First(itm => (SfoInitColumns)itm.ColumnIdentification == SfoInitColumns.LoweringCorrection);

        // Outside the user template editor, every column gets the same bounds CreateColumns gave
        // it. This undoes any other bounds assigned earlier.
        if (PatternProjectDataViewModel.PatternCollectionViewModel != null && !IsUserTemplateEditor)
        {
          recDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_Memminger_REC_MaxValue;
          recDataGridCell.MinValue = ValueRanges.Table_Fournisseur_Memminger_REC_MinValue;
          //Commute Correction is in mm
          commuteCorrectionDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_Memminger_CommuteCorrection_MaxValue;
          commuteCorrectionDataGridCell.MinValue = ValueRanges.Table_Fournisseur_Memminger_CommuteCorrection_MinValue;
          workingCorrectionDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_Memminger_WorkingCorrection_MaxValue;
          workingCorrectionDataGridCell.MinValue = ValueRanges.Table_Fournisseur_Memminger_WorkingCorrection_MinValue;
          loweringCorrectionDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_Memminger_LoweringCorrection_MaxValue;
          loweringCorrectionDataGridCell.MinValue = ValueRanges.Table_Fournisseur_Memminger_LoweringCorrection_MinValue;
          precDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_Memminger_PREC_MaxValue;
          precDataGridCell.MinValue = ValueRanges.Table_Fournisseur_Memminger_PREC_MinValue;
          windingsDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_Memminger_Windings_MaxValue;
          windingsDataGridCell.MinValue = ValueRanges.Table_Fournisseur_Memminger_Windings_MinValue;
        }
        else if (PatternProjectDataViewModel.PatternCollectionViewModel != null && IsUserTemplateEditor)
        {
          // In the user template editor, REC, PREC and Windings keep the default bounds. The three
          // correction columns take alternate range constants instead.
          recDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_Memminger_REC_MaxValue;
          recDataGridCell.MinValue = ValueRanges.Table_Fournisseur_Memminger_REC_MinValue;
          //Commute Correction is in mm
          commuteCorrectionDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_LGL_LoweringCorrection_MaxValue;
          commuteCorrectionDataGridCell.MinValue = ValueRanges.Table_Fournisseur_BTSR_LoweringCorrection_MinValue;
          workingCorrectionDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_LGL_LoweringCorrection_MaxValue;
          workingCorrectionDataGridCell.MinValue = ValueRanges.Table_Fournisseur_BTSR_LoweringCorrection_MinValue;
          loweringCorrectionDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_LGL_LoweringCorrection_MaxValue;
          loweringCorrectionDataGridCell.MinValue = ValueRanges.Table_Fournisseur_BTSR_LoweringCorrection_MinValue;
          precDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_Memminger_PREC_MaxValue;
          precDataGridCell.MinValue = ValueRanges.Table_Fournisseur_Memminger_PREC_MinValue;
          windingsDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_Memminger_Windings_MaxValue;
          windingsDataGridCell.MinValue = ValueRanges.Table_Fournisseur_Memminger_Windings_MinValue;
        }

        // Both editor branches end here, so nothing after this point runs on this path.
        return;
      }

      if (false /* other version: PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() == FeedWheelType.Opitec */)
      {
        if (ColumnsSource.Any())
        {
          var recDataGridCell = (NumberColumnPropertyWrapper)ColumnsSource.First(itm => (SfoInitColumns)itm.ColumnIdentification == SfoInitColumns.REC);
          var precDataGridCell = (NumberColumnPropertyWrapper)ColumnsSource.First(itm => (SfoInitColumns)itm.ColumnIdentification == SfoInitColumns.PREC);
          var windingsDataGridCell = (NumberColumnPropertyWrapper)ColumnsSource.First(itm => (SfoInitColumns)itm.ColumnIdentification == SfoInitColumns.Windings);
          var commuteCorrectionDataGridCell = (NumberColumnPropertyWrapper)ColumnsSource.First(itm => (SfoInitColumns)itm.ColumnIdentification == SfoInitColumns.CommuteCorrection);
          var workingCorrectionDataGridCell = (NumberColumnPropertyWrapper)ColumnsSource.First(itm => (SfoInitColumns)itm.ColumnIdentification == SfoInitColumns.WorkingCorrection);
          var loweringCorrectionDataGridCell = (NumberColumnPropertyWrapper)ColumnsSource.First(itm => (SfoInitColumns)itm.ColumnIdentification == SfoInitColumns.LoweringCorrection);

          if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
          {
            recDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_Memminger_REC_MaxValue;
            recDataGridCell.MinValue = ValueRanges.Table_Fournisseur_Memminger_REC_MinValue;
            //Commute Correction is in mm
            commuteCorrectionDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_LGL_CommuteCorrection_MaxValue;
            commuteCorrectionDataGridCell.MinValue = ValueRanges.Table_Fournisseur_LGL_CommuteCorrection_MinValue;
            workingCorrectionDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_LGL_WorkingCorrection_MaxValue;
            workingCorrectionDataGridCell.MinValue = ValueRanges.Table_Fournisseur_LGL_WorkingCorrection_MinValue;
            loweringCorrectionDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_LGL_LoweringCorrection_MaxValue;
            loweringCorrectionDataGridCell.MinValue = ValueRanges.Table_Fournisseur_LGL_LoweringCorrection_MinValue;
            precDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_BTSR_PREC_MaxValue;
            precDataGridCell.MinValue = ValueRanges.Table_Fournisseur_BTSR_PREC_MinValue;
            windingsDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_BTSR_Windings_MaxValue;
            windingsDataGridCell.MinValue = ValueRanges.Table_Fournisseur_BTSR_Windings_MinValue;
          }
        }
      }
      else if (ColumnsSource.Any())
      {
        var recDataGridCell = (NumberColumnPropertyWrapper)ColumnsSource.First(itm => (SfoInitColumns)itm.ColumnIdentification == SfoInitColumns.REC);
        var precDataGridCell = (NumberColumnPropertyWrapper)ColumnsSource.First(itm => (SfoInitColumns)itm.ColumnIdentification == SfoInitColumns.PREC);
        var windingsDataGridCell = (NumberColumnPropertyWrapper)ColumnsSource.First(itm => (SfoInitColumns)itm.ColumnIdentification == SfoInitColumns.Windings);
        var commuteCorrectionDataGridCell = (NumberColumnPropertyWrapper)ColumnsSource.First(itm => (SfoInitColumns)itm.ColumnIdentification == SfoInitColumns.CommuteCorrection);
        var workingCorrectionDataGridCell = (NumberColumnPropertyWrapper)ColumnsSource.First(itm => (SfoInitColumns)itm.ColumnIdentification == SfoInitColumns.WorkingCorrection);
        var loweringCorrectionDataGridCell = (NumberColumnPropertyWrapper)ColumnsSource.First(itm => (SfoInitColumns)itm.ColumnIdentification == SfoInitColumns.LoweringCorrection);

        if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
        {
          recDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_BTSR_REC_MaxValue;
          recDataGridCell.MinValue = ValueRanges.Table_Fournisseur_BTSR_REC_MinValue;
          //Commute Correction is in mm
          commuteCorrectionDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_BTSR_CommuteCorrection_MaxValue;
          commuteCorrectionDataGridCell.MinValue = ValueRanges.Table_Fournisseur_BTSR_CommuteCorrection_MinValue;
          workingCorrectionDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_BTSR_WorkingCorrection_MaxValue;
          workingCorrectionDataGridCell.MinValue = ValueRanges.Table_Fournisseur_BTSR_WorkingCorrection_MinValue;
          loweringCorrectionDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_BTSR_LoweringCorrection_MaxValue;
          loweringCorrectionDataGridCell.MinValue = ValueRanges.Table_Fournisseur_BTSR_LoweringCorrection_MinValue;
          precDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_BTSR_PREC_MaxValue;
          precDataGridCell.MinValue = ValueRanges.Table_Fournisseur_BTSR_PREC_MinValue;
          windingsDataGridCell.MaxValue = ValueRanges.Table_Fournisseur_BTSR_Windings_MaxValue;
          windingsDataGridCell.MinValue = ValueRanges.Table_Fournisseur_BTSR_Windings_MinValue;
        }
      }
    }

    /// <summary>
    /// Runs the same table update the constructor performs, on demand.
    /// </summary>
    private void OnRefreshTableCommandExecute()
    {
      UpdateTable();
    }

    private void OnRemoveUnusedEntriesCommandExecute()
    {
      RemoveUnusedItems();
    }

    /// <summary>
    /// Resolves the service from the dependency injection factory on each call, with no cached
    /// instance. It passes the whole project data, and the service applies the update to it.
    /// </summary>
    private void UpdateTable()
    {
      var fournisseur = DependencyInjectionFactory.GetInstance<IFournisseur>();
      fournisseur.UpdateTableSfo(PatternProjectDataViewModel.PatternProjectData);
    }

    /// <summary>
    /// Like UpdateTable, this resolves the service on each call. The removal itself is done by the
    /// service on the project data, and the grid picks up the result through the table's item
    /// change notifications.
    /// </summary>
    private void RemoveUnusedItems()
    {
      var fournisseur = DependencyInjectionFactory.GetInstance<IFournisseur>();
      fournisseur.RemoveUnusedItemsInTableSfoINIT(PatternProjectDataViewModel.PatternProjectData);
    }

    /// <summary>
    /// A machine exchange updates only column visibility. The numeric bounds are not recomputed
    /// here.
    /// </summary>
    private void OnMachineChanged(object sender, EventArgs e)
    {
      UpdateColumnVisibility();
    }

    /// <summary>
    /// Identifies each column. The value is stored in ColumnIdentification and cast back for the
    /// lookups in UpdateColumnVisibility and UpdateTableMinMaxValues. The numbers do not set
    /// display order, which follows the order of the calls in CreateColumns.
    /// </summary>
    private enum SfoInitColumns
    {
      IsShownSubItems = 0,
      Key = 1,
      FournisseurGroup = 2,
      WorkingCorrection = 3,
      LoweringCorrection = 4,
      CommuteCorrection = 5,
      OperationMode = 6,
      REC = 7,
      PREC = 8,
      Windings = 9,
      IsInSetup = 10,
      SinglePattern = 11,
      Description = 12,
    }
  }
}
