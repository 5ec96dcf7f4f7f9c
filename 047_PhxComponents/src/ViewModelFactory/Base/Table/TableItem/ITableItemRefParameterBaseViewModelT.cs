namespace Phx.Components.ViewModelFactory.Base.Table.TableItem;

/// <summary>
/// The non-generic side of a parameter table item ViewModel that owns nodes, beside
/// <see cref="ITableItemRefNodeBaseViewModelT"/>.
/// </summary>
public interface ITableItemRefParameterBaseViewModelT : ITableItemRefNodeBaseViewModelT
{
}
