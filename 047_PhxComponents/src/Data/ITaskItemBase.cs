namespace Phx.Components.Data;

/// <summary>
/// An element of a transaction task (<see cref="ITransactionTask"/>): a data task reference or a
/// data object element that undo and redo process.
/// </summary>
public interface ITaskItemBase
{
}
