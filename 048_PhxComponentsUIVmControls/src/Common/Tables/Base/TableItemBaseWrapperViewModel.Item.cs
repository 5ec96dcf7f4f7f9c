using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.UI.VmControls.Common.Tables.Base;

/// <summary>
/// The row's link to its table item: the item's own values that the table's columns show, and the
/// subscription through which a main row follows the single-pattern nodes of its item.
/// </summary>
public abstract partial class TableItemBaseWrapperViewModel<TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel>
{
  /// <summary>
  /// The colour of the row's table item.
  /// </summary>
  public DataColor ItemColor
  {
    get => ItemViewModel.ItemColor;
    set => ItemViewModel.ItemColor = value;
  }

  /// <summary>
  /// True while no Sintral function uses the item; only then may its index stay empty.
  /// </summary>
  public bool IsNotUsedInSintralFunction => !ItemViewModel.IsUsedInSintralFunction;

  /// <summary>
  /// The name of the single pattern whose node the row shows; the sort key of the single-pattern
  /// column. Empty on a main row.
  /// </summary>
  public string SinglePatternName => IsSinglePatternItem ? CurrentNodeViewModel?.SinglePatternDataViewModel?.Name ?? string.Empty : string.Empty;

  /// <summary>
  /// The tool tip of the row's colour cell: the text of the item's indicator.
  /// </summary>
  public string ColorToolTip => ItemViewModel.IndicatorText;

  /// <summary>
  /// A main row follows the nodes of its item, so that a node added or removed for a single
  /// pattern adds or removes the row of that single pattern.
  /// </summary>
  internal virtual void InitItemViewModel()
  {
    if (IsMainItem)
    {
      ItemViewModel.NodeCollection.AddCollectionChanged(OnNodeCollectionChanged);
    }
  }

  /// <summary>
  /// Detaches what InitItemViewModel attached.
  /// </summary>
  public virtual void Cleanup()
  {
    if (IsMainItem && ItemViewModel != null)
    {
      ItemViewModel.NodeCollection.RemoveCollectionChanged(OnNodeCollectionChanged);
    }
  }
}
