namespace Phx.Components.Data;

/// <summary>
/// An element of a transaction task: it knows the client that undoes or redoes it.
/// </summary>
public interface ITaskItemBase
{
    ITransactionClient Client { get; }
}
