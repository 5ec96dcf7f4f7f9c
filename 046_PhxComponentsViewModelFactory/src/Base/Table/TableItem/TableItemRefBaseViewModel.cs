/*
 * Base view models for rows of a reference table. The non-generic class holds the data item and
 * the used, referenced and mouse-over highlight states; key, kind, copy, load and save all pass
 * through to the data item. The used and referenced flags change only through their Update
 * methods, which ignore a repeated value and otherwise set the field, raise the notification and
 * then call an overridable hook. The generic subclass adds a typed parent and typed data access,
 * and its hooks tell the parent about each flag change.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;


namespace Phx.Components.ViewModelFactory.Base.Table.TableItem;
public abstract partial class TableItemRefBaseViewModel : RepositoryItem, ITableItemRefBaseViewModel
{
  /// <summary>
  /// Shared by both DataItem properties; the generic one casts it to its own item type.
  /// </summary>
  protected ITableItemRefBase dataItem;
  private bool isUsed;
  private bool isReferenced;
  private bool hasHighlightMouseOver;

  protected TableItemRefBaseViewModel(ITableItemRefBase tableDataItem)
  {
    DataItem = tableDataItem;
  }

  public ITableItemRefBase DataItem
  {
    get => dataItem;
    set => dataItem = value;
  }

  public bool IsUsed => isUsed;

  public bool IsReferenced => isReferenced;

  /// <summary>
  /// Its return value decides HasHighlightMouseOver whenever SetHighlightMouseOver is called.
  /// </summary>
  private readonly MouseOverCounter mouseOverCounter = new();

  internal virtual void UpdateUsedFlag(bool used)
  {
    if (IsUsed == used)
    {
      return;
    }

    isUsed = used;
    OnPropertyChanged(() => IsUsed);
    OnUsedChanged();
  }

  protected virtual void OnUsedChanged()
  {

  }

  protected virtual void OnReferencedChanged()
  {

  }

  public Key16 Key
  {
    get => DataItem.Key;
    set
    {
      // Only the numeric Key member decides whether a transaction runs.
      if (Key.Key != value.Key)
      {
        TransactionManagerHelper.UseTransaction(TransactionId.EditTableItemKey, () => DataItem.Key = value);
      }
    }
  }

  public ushort KeyAsUshort => DataItem.Key.Key;

  public TableKind Kind => DataItem.Kind;

  /// <summary>
  /// Items sort by their numeric key; the item types override this for their own order and fall back
  /// to it for other objects.
  /// </summary>
  public virtual int CompareTo(object obj)
  {
    // Example: keys 3 and 7 give a negative result, so the row with key 3 sorts first. An object
    // that is not a table item view model compares as 0, which means equal.
    return obj is ITableItemRefBaseViewModel other ? KeyAsUshort.CompareTo(other.KeyAsUshort) : 0;
  }

  public void CopyTo(ITableItemRefBase copyToItem, bool withKey)
  {

    DataItem.CopyTo(copyToItem, withKey);
  }

  public bool Load(YElement node)
  {
    return DataItem.Load(node);
  }

  public YElement Save(IStorageSchema schema, YElement targetNode)
  {
    return DataItem.Save(schema, targetNode);
  }

  public void UpdateReferencedFlag(bool referenced)
  {
    if (IsReferenced == referenced)
    {
      return;
    }

    isReferenced = referenced;
    OnPropertyChanged(() => IsReferenced);
    OnReferencedChanged();
  }

  public bool HasHighlightMouseOver
  {
    get => hasHighlightMouseOver;
    set
    {
      if (HasHighlightMouseOver != value)
      {
        hasHighlightMouseOver = value;
        // Notifies by property name, unlike the flag methods, which use an expression.
        OnAutoPropertyChanged(nameof(HasHighlightMouseOver));
      }
    }
  }

  public virtual void SetHighlightMouseOver(bool value)
  {
    // The property setter then raises a notification only when the counter's answer differs from
    // the current state.
    HasHighlightMouseOver = mouseOverCounter.SetHighlightMouseOver(value);
  }
}

/// <summary>
/// Ties a row to its concrete table view model and data item type, so flag changes reach that
/// table.
/// </summary>
public abstract class TableItemRefBaseViewModel<TViewModel, TDataTableItem> : TableItemRefBaseViewModel, ITableItemRefBaseViewModel<TDataTableItem>
  where TViewModel : TableRefBaseViewModel, ITableRefBaseViewModel
  where TDataTableItem : ITableItemRefBase
{
  protected TableItemRefBaseViewModel(TViewModel parentViewModel, TDataTableItem tableDataItem)
    : base(tableDataItem)
  {
    ParentViewModel = parentViewModel;
  }

  public new TDataTableItem DataItem
  {
    // A null field casts to null. An object assigned through the base setter that is not a
    // TDataTableItem throws InvalidCastException here.
    get => (TDataTableItem)dataItem;
    set => dataItem = value;
  }

  protected override void OnUsedChanged()
  {
    // The parent is told first; the base hook does nothing, so the order only matters to further
    // overrides.
    ParentViewModel.FireIsUsedChangeEvent(this);
    base.OnUsedChanged();
  }

  protected override void OnReferencedChanged()
  {
    ParentViewModel.FireIsReferencedChangeEvent(this);
    base.OnReferencedChanged();
  }

  public TViewModel ParentViewModel { get; }

  /// <summary>
  /// Explicit implementation that returns the same typed parent through the interface's wider type.
  /// </summary>
  ITableRefBaseViewModel ITableItemRefBaseViewModel<TDataTableItem>.ParentViewModel
  {
    get { return ParentViewModel; }
  }
}
