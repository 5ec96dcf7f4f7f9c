/*
 * Wraps one YPI table entry as a grid row. It is either a main row for the item's main node or a
 * single-pattern row for one extra node, and each constructor sets CurrentNodeViewModel to match.
 * Only main rows can be dragged or receive drops, and a drop is allowed only between rows with the
 * same firmware flag. Adding or removing single-pattern rows, reordering, global status and the
 * maximum sort index are handed to the parent TableYpiControlViewModel. Property changes raised by
 * the item become notifications for the dependent row properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Base;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;

namespace Phx.Components.UI.VmControls.Common.Tables.Ypi
{
  public class TableItemYpiWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefYpi, ITableItemYpiViewModel, ITableItemRefNodeYpi, ITableItemNodeYpiViewModel>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="TableItemYpiWrapperViewModel"/> class.
    /// </summary>
    /// <param name="parentViewModel">The main ViewModel.</param>
    public TableItemYpiWrapperViewModel(TableYpiControlViewModel parentViewModel, ITableItemYpiViewModel itemViewModel)
      : base(itemViewModel, WrapperType.MainItem, true)
    {
      this.ParentViewModel = parentViewModel;

      this.CurrentNodeViewModel = this.ItemViewModel.MainNodeViewModel;
    }

    public TableItemYpiWrapperViewModel(TableYpiControlViewModel parentViewModel, ITableItemYpiViewModel itemViewModel, ITableItemNodeYpiViewModel singlePatternNode)
      : base(itemViewModel, WrapperType.SinglePatternItem, true)
    {
      this.ParentViewModel = parentViewModel;

      this.CurrentNodeViewModel = singlePatternNode;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TableItemYpiWrapperViewModel"/> class.
    /// </summary>
    public TableItemYpiWrapperViewModel()
    {
    }

    /// <inheritdoc/>
    public override bool CanDrag
    {
      get
      {
        // Sub rows never drag; main rows always do, except firmware items in the used and own
        // views (the firmware view sorts them among themselves).
        if (this.IsMainItem)
        {
          // A firmware main row returns false under TableFilter.Compare or TableFilter.Own; the
          // same row under any other filter returns true.
          if (this.ParentViewModel.ActiveTableFilter == TableFilter.Compare || this.ParentViewModel.ActiveTableFilter == TableFilter.Own)
          {
            if (this.ItemViewModel.IsFirmware)
            {
              return false;
            }
          }

          return true;
        }

        return false;
      }
    }

    /// <inheritdoc/>
    public override bool CanDrop
    {
      // Sub-rows refuse all drops; CanDropItem adds the firmware check for main rows.
      get { return this.IsMainItem; }
    }

    /// <inheritdoc/>
    public override bool IsInGlobalStatus
    {
      get
      {
        return base.IsInGlobalStatus;
      }

      set
      {
        // Does nothing when unchanged; otherwise stores the value and then has the parent apply it
        // via SetItemToGlobalStatus.
        if (this.IsInGlobalStatus != value)
        {
          base.IsInGlobalStatus = value;
          this.ParentViewModel.SetItemToGlobalStatus(this);
        }
      }
    }

    public TableYpiControlViewModel ParentViewModel { get; private set; }

    public bool IsEditable
    {
      get { return true; }
    }

    /// <summary>
    /// IsEditable is always true, so this reduces to IsUsedInSintralFunction: an index used in a
    /// Sintral function gives true.
    /// </summary>
    public bool IsIndexEditable
    {
      get { return !this.IsEditable || this.ItemViewModel.IsUsedInSintralFunction; }
    }

    /// <inheritdoc/>
    public override bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem)
    {
      // Items that are not YPI rows pass; YPI rows must share IsFirmware, so a firmware row
      // dropped onto a non-firmware row gives false.
      return (dataGridDragDropItem is not TableItemYpiWrapperViewModel item)
        || this.ItemViewModel.IsFirmware == item.ItemViewModel.IsFirmware;
    }

    /// <summary>
    /// Resets CurrentNodeViewModel to the main node even when this wrapper was built for a
    /// single-pattern node.
    /// </summary>
    public void SetParent(TableYpiControlViewModel tableYpiControlViewModel)
    {
      this.ParentViewModel = tableYpiControlViewModel;

      this.CurrentNodeViewModel = this.ItemViewModel.MainNodeViewModel;
    }

    /// <summary>
    /// Subscribes after base initialization; Cleanup unsubscribes after base cleanup.
    /// </summary>
    internal override void InitItemViewModel()
    {
      base.InitItemViewModel();
      this.ItemViewModel.ItemChanged += this.OnItemChanged;
    }

    public override void Cleanup()
    {
      base.Cleanup();
      this.ItemViewModel.ItemChanged -= this.OnItemChanged;
    }

    /// <inheritdoc/>
    protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefYpi, ITableItemYpiViewModel, ITableItemRefNodeYpi, ITableItemNodeYpiViewModel>> GetInternalItems()
    {
      return this.ParentViewModel.InternalItems;
    }

    /// <inheritdoc/>
    protected override int GetMaxSortIndex()
    {
      return this.ParentViewModel.GetMaxSortIndex();
    }

    /// <inheritdoc/>
    protected override void OnAddSinglePatternItems(System.Collections.Generic.IList<ITableItemNodeYpiViewModel> newItems)
    {
      // Gives the parent a copy of the new nodes so it can build their single-pattern rows under
      // this wrapper.
      this.ParentViewModel.CreateAndAddSinglePatternItems(this, newItems.ToList());
    }

    /// <inheritdoc/>
    protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefYpi, ITableItemYpiViewModel, ITableItemRefNodeYpi, ITableItemNodeYpiViewModel>> OnRemoveSinglePatternItems(System.Collections.Generic.IList<ITableItemNodeYpiViewModel> oldItems)
    {
      // The parent removes the rows for these nodes and returns the wrappers it dropped.
      return this.ParentViewModel.OnRemoveSinglePatternItems(oldItems.ToList());
    }

    /// <inheritdoc />
    protected override void ReorderItems(int newSortIndex)
    {
      this.ParentViewModel.ReorderItems(this, newSortIndex);
    }

    /// <summary>
    /// A change in IsUsedInSintralFunction refreshes IsIndexEditable and
    /// IsNotUsedInSintralFunction. A SortIndex change refreshes all three sort-index properties.
    /// Other values raise nothing.
    /// </summary>
    private void OnItemChanged(object sender, EventArgs<TableItemRefYpiProperties> e)
    {
      switch (e.Argument)
      {
        case TableItemRefYpiProperties.ItemColor:
          this.OnPropertyChanged(() => this.ItemColor);
          break;

        case TableItemRefYpiProperties.IsUsedInSintralFunction:
          this.OnPropertyChanged(() => this.IsIndexEditable);
          this.OnPropertyChanged(() => this.IsNotUsedInSintralFunction);
          break;

        case TableItemRefYpiProperties.SortIndex:
          this.OnPropertyChanged(() => this.SortIndex);
          this.OnPropertyChanged(() => this.SortIndexForWorkWithGroup);
          this.OnPropertyChanged(() => this.SortIndexForWorkWithOrder);
          break;

        default:
          break;
      }
    }
  }
}
