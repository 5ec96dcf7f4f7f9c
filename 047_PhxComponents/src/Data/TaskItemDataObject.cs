using System;
using System.Collections.Generic;

namespace Phx.Components.Data;

/// <summary>
/// Repräsentation eines Entities, welches in der Transaktion bearbeitet wird. Die
/// Entity selbst wird nicht im TransactionManager gehalten, nur Referenzen sind vorhanden.
/// </summary>
internal class TaskItemDataObject : TaskItemBase, ITaskItemDataObject
{
    internal TaskItemDataObject(ITransactionClient client) : base(client)
    {
    }

    /// <summary>
    /// Kind of change made to the referenced entity; only a reference is held, never the entity
    /// itself.
    /// </summary>
    public TransactionModification Type { get; set; }
    public object Reference { get; set; }
    readonly List<object> parameters = new List<object>();
    /// <summary>
    /// The list is created once and handed out live, so callers add to it in place and cannot
    /// replace it.
    /// </summary>
    public IList<object> Parameters { get { return this.parameters; } }
}
