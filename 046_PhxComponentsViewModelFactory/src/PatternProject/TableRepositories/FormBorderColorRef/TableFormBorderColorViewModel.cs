/*
 * Wraps a form border color reference table in a view model that holds one item view model per
 * data item and relays item changes to its own subscribers. Either constructor stores its owner,
 * reaches the project view model through that owner, then passes every existing data item to
 * OnItemAdded, which skips items that already have a view model. Item view models call
 * FireItemChangeEvent when their data changes, and the table re-raises the change with the sending
 * item attached. Cleanup clears the relayed event's subscribers after the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.UsedFlags;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.Status;


using FactoryAlias = Phx.Components.ViewModelFactory.Factory;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef
{
  public class TableFormBorderColorViewModel : TableRefBaseViewModel<ITableRefFormBorderColor, ITableItemRefFormBorderColor, ITableItemFormBorderColorViewModel>, ITableFormBorderColorViewModel
  {
    /// <summary>
    /// Holds the ItemChanged subscribers; emptied in Cleanup.
    /// </summary>
    private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

    /// <summary>
    /// Each instance is built from exactly one owner, so only one of SinglePatternDataViewModel and
    /// PatternElementLocalViewModel is set and the other stays null.
    /// </summary>
    public TableFormBorderColorViewModel([NotNull] SinglePatternDataViewModel singlePatternDataViewModel, [NotNull] ITableRefFormBorderColor table) : base(table)
    {
      this.SinglePatternDataViewModel = singlePatternDataViewModel;
      this.PatternProjectDataViewModel = singlePatternDataViewModel.ParentViewModel.PatternCollectionViewModel.PatternProjectDataViewModel;

      // Seeds item view models from rows already in the table, which the base constructor has made
      // available.
      foreach(ITableItemRefFormBorderColor item in this.DataTable)
      {
        this.OnItemAdded(item);
      }
    }

    public TableFormBorderColorViewModel([NotNull] PatternElementLocalViewModel patternElementLocalViewModel, [NotNull] ITableRefFormBorderColor table) : base(table)
    {
      this.PatternElementLocalViewModel = patternElementLocalViewModel;
      this.PatternProjectDataViewModel = patternElementLocalViewModel.PatternElementCollectionViewModel.PatternProjectDataViewModel;

      foreach(ITableItemRefFormBorderColor item in this.DataTable)
      {
        this.OnItemAdded(item);
      }
    }

    public override IPatternProjectDataViewModel PatternProjectDataViewModel { get; }
    public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }
    public IPatternElementLocalViewModel PatternElementLocalViewModel { get; }

    #region Events

    /// <inheritdoc/>
    public event EventHandler<EventArgs<ITableItemFormBorderColorViewModel, TableItemRefFormBorderColorProperties>> ItemChanged
    {
      add => this.itemChangedUiWeakEvent.Add(value);
      remove => this.itemChangedUiWeakEvent.Remove(value);
    }

    #endregion

    /// <summary>
    ///   Cleanups the instance.
    /// </summary>
    public override void Cleanup()
    {
      base.Cleanup();
      this.itemChangedUiWeakEvent.Clear();
    }

    /// <summary>
    /// Pairs the changed property reported by an item with that item, so table-level listeners
    /// learn both which row and which property changed.
    /// </summary>
    internal void FireItemChangeEvent(ITableItemFormBorderColorViewModel tableItemColorCombinationViewModel, EventArgs<TableItemRefFormBorderColorProperties> e) => this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemFormBorderColorViewModel, TableItemRefFormBorderColorProperties>(tableItemColorCombinationViewModel, e.Argument));

    internal void InitUsedFlags(IUsedInformation[] usedInfos)
    {
      // Only items deriving from TableItemRefBaseViewModel get their used status refreshed; OfType
      // skips any others.
      foreach(TableItemRefBaseViewModel tableItemColorCombinationViewModel in this.MyItems.OfType<TableItemRefBaseViewModel>())
      {
        UsedInformationViewModel.UpdateTableItemStatus(tableItemColorCombinationViewModel, usedInfos);
      }
    }

    protected sealed override ITableItemFormBorderColorViewModel OnItemAdded(ITableItemRefFormBorderColor item)
    {
      // Returns null for a data item that already has a view model, so one data item never gets
      // two view models.
      if(this.MyItems.All(itm => itm.DataItem != item))
      {
        TableItemFormBorderColorViewModel tableItemViewModel = new TableItemFormBorderColorViewModel(this, item);
        // The item is added only after its constructor has run, so the Index it computed from the
        // count of existing items is its 1-based position.
        this.InternalItems.AddSyncToUiThread(tableItemViewModel);
        return tableItemViewModel;
      }

      return null;
    }

    protected override void SetBaseInformation()
    {
      this.IconResource = "FormBorderColors16";
      // The white icon name is derived from the normal one by adding a suffix, so changing
      // IconResource changes both.
      this.IconWhiteResource = this.IconResource + "_White";
      this.DisplayName = this.Translation["FormBorderColor_ToolWindowTitle"].ToString();
    }
  }
}
