/*
 * Base for task items, holding the transaction client set at construction and shown in the
 * debugger display.
 */
using System.Diagnostics;

namespace Phx.Components.Data;

[DebuggerDisplay("Client: {Client}")]
internal class TaskItemBase : ITaskItemBase
{
    internal TaskItemBase(ITransactionClient client)
    {
        this.Client = client;
    }

    public ITransactionClient Client { get; private set; }
}
