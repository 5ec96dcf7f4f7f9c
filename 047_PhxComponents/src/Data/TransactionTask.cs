/*
 * Holds one recorded transaction as an ordered list of change items plus its id, group and
 * context. A task starts open and can be closed and reopened to pause recording until Seal makes
 * it permanently closed. Adding after sealing throws, while adding to a closed but unsealed task
 * is not refused here. HasSameContextForUndoRedo lets the manager decide whether a task belongs to
 * the active context.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;

using System;
using System.Collections;
using System.Collections.Generic;

namespace Phx.Components.Data;

internal class TransactionTask : ITransactionTask
{
    private readonly List<ITaskItemBase> elements = [];
    private bool isSealed;

    private readonly object thisLock = new();

    public TransactionTask(TransactionId transactionId, Guid groupId, IDataContract context)
    {
        TransactionId = transactionId;
        TransactionGroupId = groupId;
        TransactionContext = context;
        IsOpened = true;
    }

    public TransactionId TransactionId { get; internal set; }

    public Guid TransactionGroupId { get; internal set; }

    public IDataContract TransactionContext { get; internal set; }

    /// <summary>
    /// Irreversible: Open and Close have no effect afterwards.
    /// </summary>
    public void Seal()
    {
        IsOpened = false;
        isSealed = true;
    }

    public bool IsSealed => isSealed;

    public void Close()
    {
        if (!IsSealed)
        {
            IsOpened = false;
        }
    }

    public bool Open()
    {
        if (IsSealed)
        {
            return false;
        }

        IsOpened = true;
        return true;
    }

    public bool IsOpened { get; private set; }

    public bool HasElements => elements.Count != 0;

    public ITaskItemDataObject CreateDataObjectElement(ITransactionClient client) => new TaskItemDataObject(client);

    /// <summary>
    /// Wraps the change in a DataTaskRef for later undo or redo; the list is changed under
    /// thisLock.
    /// </summary>
    public void AddDataTaskElement<T>(IDataContractRef dataObject, T oldValue, T newValue, Enum property, ITransactionClient transactionClient)
    {
        if (!isSealed)
        {
            lock (thisLock)
            {
                var taskItemDataRef = new DataTaskRef<T>(dataObject, oldValue, newValue, property, transactionClient);
                elements.Add(taskItemDataRef);
            }
        }
        else
        {
            throw new InvalidOperationException("TransactionTask is already sealed");
        }
    }

    public void Add(ITaskItemBase element)
    {
        if (!isSealed)
        {
            lock (thisLock)
            {
                elements.Add(element);
            }
        }
        else
        {
            throw new InvalidOperationException("TransactionTask is already sealed");
        }
    }

    /// <summary>
    /// State data of the three listed kinds is replaced by its SinglePattern on both sides, so a
    /// task recorded on state data matches the pattern it wraps.
    /// </summary>
    public bool HasSameContextForUndoRedo(IDataContract activeContract)
    {
        var contextA = TransactionContext;
        switch (contextA)
        {
            case IDesignStateData stateA:
                contextA = stateA.SinglePattern;
                break;
            case IFinishingStateData stateA:
                contextA = stateA.SinglePattern;
                break;
            case IDesignFilterStateData stateA:
                contextA = stateA.SinglePattern;
                break;
        }

        var contextB = activeContract;
        switch (contextB)
        {
            case IDesignStateData stateB:
                contextB = stateB.SinglePattern;
                break;
            case IFinishingStateData stateB:
                contextB = stateB.SinglePattern;
                break;
            case IDesignFilterStateData stateB:
                contextB = stateB.SinglePattern;
                break;
        }

        // Static Equals, so two null contexts count as equal.
        return Equals(contextA, contextB);
    }

    /// <summary>
    /// Enumerates the live list without the lock, so items added during enumeration make it throw.
    /// </summary>
    public IEnumerator<ITaskItemBase> GetEnumerator() => elements.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => elements.GetEnumerator();
}
