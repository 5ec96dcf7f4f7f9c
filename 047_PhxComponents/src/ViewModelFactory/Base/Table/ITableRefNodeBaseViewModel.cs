namespace Phx.Components.ViewModelFactory.Base.Table;

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

/// <summary>
/// The table reference ViewModel interface of a table whose items own nodes
/// (<see cref="TableRefNodeBaseViewModel{TDataTable,TDataTableItem,TItemViewModel,TDataNode,TNodeViewModel}"/>).
/// </summary>
public interface ITableRefNodeBaseViewModel<out TDataTable, TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel>
  : ITableRefBaseViewModel<TDataTable, TDataTableItem, TItemViewModel>
  where TDataTable : ITableRefBase<TDataTableItem> where TDataTableItem : ITableItemRefNodesProviderBase<TDataNode>
  where TItemViewModel : ITableItemRefNodeBaseViewModel<TDataTableItem, TNodeViewModel, TDataNode>
  where TDataNode : ITableItemRefNodeBase where TNodeViewModel : ITableItemNodeBaseViewModel<TDataNode>
{
}
