using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.Node;

namespace Phx.Components.ViewModelFactory.Base.Table.TableItem;

/// <summary>
/// View model containing changeable properties of abstract <see cref="ITableItemRefParameterBase{TDataNode}"/>.
/// </summary>
/// <typeparam name="TDataTableItem">
///   Type of view model of abstract declared <see cref="TableItemRef{TNodeViewModel,TDataTableItem,TDataNode}.DataItem"/>.
/// </typeparam>
/// <typeparam name="TNodeViewModel">
///   Type of view model of abstract declared <see cref="TableItemRefNode{TViewModel,TDataItem,TDataNode}.Node"/>.
/// </typeparam>
/// <typeparam name="TDataNode">
///   Type of data model of abstract declared <see cref="TableItemRef{TNodeViewModel,TDataTableItem,TDataNode}.DataItem"/>.
/// </typeparam>
public interface ITableItemRefParameterBaseViewModel<out TDataTableItem, TNodeViewModel, TDataNode> :
    ITableItemRefNodeBaseViewModel<TDataTableItem, TNodeViewModel, TDataNode>,
    ITableItemRefParameterBaseViewModelT,
    ITableItemRefParameterBaseViewModel,
    IIndicatorViewModel
    where TDataTableItem : ITableItemRefParameterBase<TDataNode>
    where TNodeViewModel : ITableItemNodeBaseViewModel<TDataNode>
    where TDataNode : ITableItemRefNodeBase
{
    /// <summary>
    /// Gets the underlying data item.
    /// </summary>
    new TDataTableItem DataItem { get; }
}
