/*
 * Records edits as undoable transactions and replays them for undo and redo. A caller opens a
 * transaction with StartTransaction, creates its recording task with StartTask, feeds property
 * changes through AddDataTaskElementIfTransactionIsOpen, and finishes with CloseTransaction.
 * CloseTransaction seals the task and appends it to transactionMemory and the undo stack. The
 * field current serves two roles: while recording it is the unsealed task being filled, and
 * afterwards it is a cursor into transactionMemory marking the next task Redo would reapply, with
 * null meaning nothing to redo. Undo and Redo move that cursor, shift tasks between the two
 * stacks, and fire the collection events.
 */
using Phx.Components.Data.PatternData;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Data;

internal class TransactionManager : IInternalTransactionManager
{
    /// <summary>
    /// Switch read by the Trace.WriteLineIf calls in CloseTransaction, Undo and Redo, which write
    /// only at warning level or above.
    /// </summary>
    internal static readonly TraceSwitch TraceSwitch = new("TransactionManager.TraceSwitch", string.Empty);

    /// <summary>
    /// Backs GetTransactionGroupId, so the same object instance always maps to the same id.
    /// </summary>
    private readonly IdGenerator objectIdGenerator = new();
    private readonly WeakEvent transactionStartedEvent = new("Transaction Started Event");
    private readonly WeakEvent transactionClosedEvent = new("Transaction Closed Event");
    private readonly WeakEvent contextChangedEvent = new("TMGR Transaction active context changed Event");
    private readonly WeakEvent undoCollectionChangedEvent = new("TMGR undo stack changed Event");
    private readonly WeakEvent redoCollectionChangedEvent = new("TMGR redo stack changed Event");

    /// <summary>
    /// Either the open, unsealed task being recorded, or a sealed task in transactionMemory that is
    /// the next one to redo; null when no task is recording and there is nothing to redo.
    /// </summary>
    private TransactionTask current;
    private readonly object transactionLock = new();
    /// <summary>
    /// All sealed transactions in chronological order; tasks before current are undoable and
    /// current plus later ones are redoable.
    /// </summary>
    private List<TransactionTask> transactionMemory = [];

    private TransactionId currentTransactionId;
    private Guid transactionGroupId;
    private IDataContract activeDataContract;

    public ushort MaxUndoBuffer { get; set; } = 30;

    /// <summary>
    /// Actions queued by AddUndoRedoCallBack during an undo or redo, run once and then cleared at
    /// the end of that operation.
    /// </summary>
    private readonly List<Action> undoRedoCallBacks = [];

    private readonly List<ITransactionTask> undoStack = [];

    private readonly List<ITransactionTask> redoStack = [];

    //---------------------------------------------------------
    #region ITransactionManager Members

    public bool StartTransaction(TransactionId transactionId, Guid groupId)
    {
        // Returns false without changing state while an undo or redo is running, while a
        // transaction is already open, or while disabled; no task is created here, that is
        // StartTask's job.
        if (IsUndoRedoState || IsTransactionOpened || Disabled)
        {
            return false;
        }

        lock (transactionLock)
        {
            if (current is not null)
            {
                // An unsealed current is a task still recording, so a new transaction cannot
                // begin.
                if (!current.IsSealed)
                {
                    return false;
                }

                // A sealed current is the redo cursor, so starting new work discards it and
                // everything after it; for example, with memory [A,B,C] after two undos the cursor
                // is B, and memory becomes [A].
                var redoStackStartingIndex = transactionMemory.IndexOf(current);
                transactionMemory.RemoveRange(redoStackStartingIndex, transactionMemory.Count - redoStackStartingIndex);
                redoStack.Clear();
                redoCollectionChangedEvent.FireEvent(
                    this, new EventArgs<UndoRedoCollectionChangeType, ITransactionTask>(UndoRedoCollectionChangeType.Cleared, null));
                current = null;
            }
        }

        // Stored so that StartTask can stamp the new task with this id and group.
        currentTransactionId = transactionId;
        transactionGroupId = groupId;

        IsTransactionOpened = true;
        transactionStartedEvent.FireEvent(this, new EventArgs<TransactionId>(currentTransactionId));
        return true;
    }

    /// <summary>
    /// Does nothing while disabled or during undo or redo; otherwise it ends the transaction even
    /// if no task was ever started.
    /// </summary>
    public void CloseTransaction()
    {
        if (IsUndoRedoState || Disabled)
        {
            return;
        }

        TransactionId lastTransactionId;

        lock (transactionLock)
        {
            if (current is not null)
            {
                // current is detached first, so after this method the cursor is null and nothing
                // is left to redo.
                var closedTransaction = current;
                current = null;

                closedTransaction.Close();
                // Close then Seal leaves the task permanently closed, so later adds to it throw.
                closedTransaction.Seal();

                // A transaction that recorded nothing is dropped and never reaches the undo stack.
                if (closedTransaction.HasElements)
                {
                    transactionMemory.Add(closedTransaction);
                    undoStack.Add(closedTransaction);
                    undoCollectionChangedEvent.FireEvent(
                        this, new EventArgs<UndoRedoCollectionChangeType, ITransactionTask>(UndoRedoCollectionChangeType.Rearranged, null));

                    // ToHashSet ensures each distinct client is told once, however many of its
                    // changes the task holds.
                    closedTransaction.OfType<ITaskItemDataBase>().Select(x => x.Client).ToHashSet().ForEach(a =>
                    {
                        a.UpdateTransactionClient();
                    });

                    // The client of a data reference may be null, hence the null-conditional call.
                    closedTransaction.OfType<IInternalDataTaskRef>().Select(x => x.TransactionClient).ToHashSet().ForEach(a =>
                    {
                        a?.UpdateTransactionClient();
                    });
                }
            }
        }

        // Captured before the reset so the closed event still reports the id of the transaction
        // that just ended.
        lastTransactionId = currentTransactionId;
        currentTransactionId = TransactionId.UnNamed;
        transactionGroupId = Guid.Empty;

        IsTransactionOpened = false;

        // When a file named _maxUndoBuffer exists in the working directory, its first line
        // replaces MaxUndoBuffer; an empty file or a non-integer first line leaves the limit at 0,
        // so every stored transaction is trimmed.
        var maxUndoBuffer = 0;
        if (File.Exists("_maxUndoBuffer"))
        {
            var lines = File.ReadLines("_maxUndoBuffer").ToArray();
            if (lines.Any() && !int.TryParse(lines[0], out maxUndoBuffer))
            {
                maxUndoBuffer = 0;
            }
        }
        else
        {
            maxUndoBuffer = MaxUndoBuffer;
        }

        // Trims the oldest entries from the front of both lists; for example, with a limit of 30
        // and 31 stored tasks, overflow is 1 and the first task is removed.
        var overflow = transactionMemory.Count - maxUndoBuffer;
        if (overflow > 0)
        {
            transactionMemory.RemoveRange(0, overflow);
            undoStack.RemoveRange(0, overflow);
            undoCollectionChangedEvent.FireEvent(
                this, new EventArgs<UndoRedoCollectionChangeType, ITransactionTask>(UndoRedoCollectionChangeType.Rearranged, null));
        }


        Trace.WriteLineIf(
             TraceSwitch.TraceWarning, $"== TransactionManager.CloseTransaction () maxUndoBuffer={maxUndoBuffer}  sum={transactionMemory.Count}  undo={UndoStack.Count}  redo={RedoStack.Count}");

        transactionClosedEvent.FireEvent(this, new EventArgs<TransactionId>(lastTransactionId));
    }

    public bool Disabled { get; set; }

    public bool IsTransactionOpened { get; private set; }

    public bool UseMergedTransaction { get; set; }

    /// <summary>
    /// Discards all history and any recording task under the lock, then reports both stacks as
    /// cleared; Disabled, the active contract and the group id are left as they are.
    /// </summary>
    public void Reset()
    {
        lock (transactionLock)
        {
            transactionMemory = new List<TransactionTask>();
            current = null;
            currentTransactionId = TransactionId.UnNamed;
            IsTransactionOpened = false;
            redoStack.Clear();
            undoStack.Clear();
            undoCollectionChangedEvent.FireEvent(
                this, new EventArgs<UndoRedoCollectionChangeType, ITransactionTask>(UndoRedoCollectionChangeType.Cleared, null));
            redoCollectionChangedEvent.FireEvent(
                this, new EventArgs<UndoRedoCollectionChangeType, ITransactionTask>(UndoRedoCollectionChangeType.Cleared, null));
        }
    }

    /// <summary>
    /// Renames only a task that is still recording within an open transaction; returns false
    /// otherwise.
    /// </summary>
    public bool ReplaceTransactionId(TransactionId transactionId)
    {
        lock (transactionLock)
        {
            if (IsTransactionOpened && current is not null && !current.IsSealed)
            {
                current.TransactionId = transactionId;
                return true;
            }
        }

        return false;
    }

    public event EventHandler<EventArgs<TransactionId>> TransactionStarted
    {
        add => transactionStartedEvent.Add(value);
        remove => transactionStartedEvent.Remove(value);
    }

    public event EventHandler<EventArgs<TransactionId>> TransactionClosed
    {
        add => transactionClosedEvent.Add(value);
        remove => transactionClosedEvent.Remove(value);
    }

    public event EventHandler<EventArgs<IDataContract>> ContextChanged
    {
        add => contextChangedEvent.Add(value);
        remove => contextChangedEvent.Remove(value);
    }

    public event EventHandler<EventArgs<UndoRedoCollectionChangeType, ITransactionTask>> UndoCollectionChanged
    {
        add => undoCollectionChangedEvent.Add(value);
        remove => undoCollectionChangedEvent.Remove(value);
    }

    public event EventHandler<EventArgs<UndoRedoCollectionChangeType, ITransactionTask>> RedoCollectionChanged
    {
        add => redoCollectionChangedEvent.Add(value);
        remove => redoCollectionChangedEvent.Remove(value);
    }

    public long GetTransactionGroupId<T>(T obj) where T : class => objectIdGenerator.GetId(obj, out _);

    public IDataContract ActiveDataContract
    {
        get => activeDataContract;
        set
        {
            if (!ReferenceEquals(activeDataContract, value))
            {
                activeDataContract = value;
                contextChangedEvent?.FireEvent(this, new EventArgs<IDataContract>(activeDataContract));
            }
        }
    }

    /// <summary>
    /// Works only when no task is recording; removes every stored task whose context is this exact
    /// instance from history and from both stacks, and returns true even when none matched.
    /// </summary>
    public bool RemoveTaskFor(IDataContract dataContract)
    {
        lock (transactionLock)
        {
            if (current is null || current.IsSealed)
            {
                // If the redo cursor sits on a task being removed, it moves forward to the first
                // later task with another context, or to null when none remains.
                if (current is not null && ReferenceEquals(current.TransactionContext, dataContract))
                {
                    TransactionTask newCurrentTask = null;
                    var currentIndex = transactionMemory.IndexOf(current);
                    for (int i = currentIndex, count = transactionMemory.Count; i < count; i++)
                    {
                        if (!ReferenceEquals(transactionMemory[i].TransactionContext, dataContract))
                        {
                            newCurrentTask = transactionMemory[i];
                            break;
                        }
                    }

                    current = newCurrentTask;
                }

                transactionMemory.Where(a => ReferenceEquals(a.TransactionContext, dataContract)).ToArray().ForEach(a => transactionMemory.Remove(a));

                undoStack.OfType<TransactionTask>().Where(n => ReferenceEquals(n.TransactionContext, dataContract)).ToArray().ForEach(n => undoStack.Remove(n));
                undoCollectionChangedEvent.FireEvent(
                    this, new EventArgs<UndoRedoCollectionChangeType, ITransactionTask>(UndoRedoCollectionChangeType.Rearranged, null));

                redoStack.OfType<TransactionTask>().Where(n => ReferenceEquals(n.TransactionContext, dataContract)).ToArray().ForEach(n => redoStack.Remove(n));
                redoCollectionChangedEvent.FireEvent(
                    this, new EventArgs<UndoRedoCollectionChangeType, ITransactionTask>(UndoRedoCollectionChangeType.Rearranged, null));

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Creates the recording task for the open transaction, tagged with its id, group and the
    /// current ActiveDataContract; throws if a task already exists or no transaction is open.
    /// </summary>
    public void StartTask()
    {
        if (Disabled)
        {
            return;
        }

        if (current is not null || !IsTransactionOpened)
        {
            throw new InvalidOperationException("TransactionTask is already started");
        }

        lock (transactionLock)
        {
            current = new TransactionTask(currentTransactionId, transactionGroupId, ActiveDataContract);
        }
    }

    /// <summary>
    /// Only pauses recording: a closed but unsealed task can be reopened with OpenTask, and
    /// AddDataTaskElementIfTransactionIsOpen ignores changes while it is closed.
    /// </summary>
    public void CloseTask()
    {
        lock (transactionLock)
        {
            TransactionTask transactionTask = current;
            transactionTask?.Close();
        }
    }

    /// <summary>
    /// Returns false when there is no task or it is sealed.
    /// </summary>
    public bool OpenTask() => current?.Open() ?? false;

    public ITransactionTask Current => current;

    /// <summary>
    /// Same procedure as RemoveTaskFor, but matches tasks by group id instead of by context
    /// instance.
    /// </summary>
    public bool RemoveTaskOfGroup(Guid groupId)
    {
        lock (transactionLock)
        {
            if (current is null || current.IsSealed)
            {
                if (current is not null && current.TransactionGroupId == groupId)
                {
                    TransactionTask newCurrentTask = null;
                    var currentIndex = transactionMemory.IndexOf(current);
                    for (int i = currentIndex, count = transactionMemory.Count; i < count; i++)
                    {
                        if (transactionMemory[i].TransactionGroupId != groupId)
                        {
                            newCurrentTask = transactionMemory[i];
                            break;
                        }
                    }

                    current = newCurrentTask;
                }

                transactionMemory.Where(a => a.TransactionGroupId == groupId).ToArray().ForEach(a => transactionMemory.Remove(a));

                undoStack.OfType<TransactionTask>().Where(n => n.TransactionGroupId == groupId).ToArray().ForEach(n => undoStack.Remove(n));
                undoCollectionChangedEvent.FireEvent(
                    this, new EventArgs<UndoRedoCollectionChangeType, ITransactionTask>(UndoRedoCollectionChangeType.Rearranged, null));

                redoStack.OfType<TransactionTask>().Where(n => n.TransactionGroupId == groupId).ToArray().ForEach(n => redoStack.Remove(n));
                redoCollectionChangedEvent.FireEvent(
                    this, new EventArgs<UndoRedoCollectionChangeType, ITransactionTask>(UndoRedoCollectionChangeType.Rearranged, null));

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same procedure for one task; the task must be a TransactionTask, or the cast throws.
    /// </summary>
    public bool RemoveTask(ITransactionTask task)
    {
        lock (transactionLock)
        {
            if (current is null || current.IsSealed)
            {
                if (current is not null && ReferenceEquals(current, task))
                {
                    TransactionTask newCurrentTask = null;
                    var currentIndex = transactionMemory.IndexOf(current);
                    for (int i = currentIndex, count = transactionMemory.Count; i < count; i++)
                    {
                        if (!ReferenceEquals(transactionMemory[i], task))
                        {
                            newCurrentTask = transactionMemory[i];
                            break;
                        }
                    }

                    current = newCurrentTask;
                }

                var t = (TransactionTask)task;
                transactionMemory.Remove(t);

                undoStack.Remove(t);
                undoCollectionChangedEvent.FireEvent(
                    this, new EventArgs<UndoRedoCollectionChangeType, ITransactionTask>(UndoRedoCollectionChangeType.Rearranged, null));

                redoStack.Remove(t);
                redoCollectionChangedEvent.FireEvent(
                    this, new EventArgs<UndoRedoCollectionChangeType, ITransactionTask>(UndoRedoCollectionChangeType.Rearranged, null));

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Silently drops the change during undo or redo, while disabled, or when no open task exists,
    /// so replayed changes are not recorded again.
    /// </summary>
    public void AddDataTaskElementIfTransactionIsOpen<T>(IDataContractRef dataObject, T oldValue, T newValue, Enum property)
    {
        lock (transactionLock)
        {
            if (!IsUndoRedoState && !Disabled && Current is not null && Current.IsOpened)
            {
                Current.AddDataTaskElement(dataObject, oldValue, newValue, property, null);
            }
        }
    }

    public void AddDataTaskElementIfTransactionIsOpen<T>(
        IDataContractRef dataObject, T oldValue, T newValue, Enum property, ITransactionClient transactionClient)
    {
        lock (transactionLock)
        {
            if (!IsUndoRedoState && !Disabled && Current is not null && Current.IsOpened)
            {
                Current.AddDataTaskElement(dataObject, oldValue, newValue, property, transactionClient);
            }
        }
    }
    #endregion

    //---------------------------------------------------------
    #region ITransactionHandler Members

    public bool CanUndo => transactionMemory.Count > 0 && !ReferenceEquals(current, transactionMemory.First()) && !IsUndoRedoDisabled;

    /// <summary>
    /// Redo needs the cursor on a sealed task, meaning at least one undo has happened since the
    /// last new transaction.
    /// </summary>
    public bool CanRedo => transactionMemory.Count > 0 && current is not null && current.IsSealed && !IsUndoRedoDisabled;

    /// <summary>
    /// CanUndo holds when history is non-empty, the cursor is not on the first task and undo/redo
    /// is not disabled; the cursor moves back one step, to the last task when it was null, and that
    /// task is reverted.
    /// </summary>
    public void Undo()
    {
        if (CanUndo)
        {
            // While set, StartTransaction, CloseTransaction and change recording are blocked, and
            // AddUndoRedoCallBack queues actions.
            IsUndoState = true;

            if (current is null)
            {
                current = transactionMemory.Last();
            }
            else
            {
                var i = transactionMemory.IndexOf(current);
                if (i >= 0)
                {
                    current = transactionMemory[i - 1];
                }
            }

            transactionStartedEvent.FireEvent(this, new EventArgs<TransactionId>(Current.TransactionId));

            var affectedClients = new HashSet<ITransactionClient>();
            // Items are reverted newest first so that later changes are undone before the ones
            // they built on.
            foreach (var taskItem in Current.Reverse())
            {
                if (taskItem is ITaskItemDataBase dataTaskItem)
                {
                    // ResetChanges runs once per client, before its first undo item in this task.
                    if (!affectedClients.Contains(dataTaskItem.Client))
                    {
                        dataTaskItem.Client.ResetChanges();
                        affectedClients.Add(dataTaskItem.Client);
                    }

                    dataTaskItem.Client.HandleUndoOperation(dataTaskItem);
                }
                else if (taskItem is IInternalDataTaskRef itemRef)
                {
                    itemRef.Object.Process(itemRef, ProcessType.Undo);

                    if (itemRef.TransactionClient is not null && !affectedClients.Contains(itemRef.TransactionClient))
                    {
                        affectedClients.Add(itemRef.TransactionClient);
                    }
                }
            }

            // After this the undone task is the redo cursor and the last entry of the redo stack,
            // which ExecuteUndoInclusive relies on.
            undoStack.Remove(current);
            redoStack.Add(current);

            undoCollectionChangedEvent.FireEvent(
                this, new EventArgs<UndoRedoCollectionChangeType, ITransactionTask>(UndoRedoCollectionChangeType.Removed, current));
            redoCollectionChangedEvent.FireEvent(
                this, new EventArgs<UndoRedoCollectionChangeType, ITransactionTask>(UndoRedoCollectionChangeType.Added, current));

            // Clients are updated only after every item has been reverted and the stacks updated.
            foreach (var affected in affectedClients)
            {
                affected.UpdateTransactionClient();
            }

            undoRedoCallBacks.ForEach(a => a());
            undoRedoCallBacks.Clear();

            transactionClosedEvent.FireEvent(this, new EventArgs<TransactionId>(Current.TransactionId));

            IsUndoState = false;
            Trace.WriteLineIf(
                TraceSwitch.TraceWarning, $"== TransactionManager.Undo () sum={transactionMemory.Count}  undo={UndoStack.Count}  redo={RedoStack.Count}");
        }
    }

    /// <summary>
    /// Reapplies the task at the cursor in recorded order, then advances the cursor to the next
    /// task, or to null after the last one.
    /// </summary>
    public void Redo()
    {
        if (CanRedo)
        {
            IsRedoState = true;
            // Captured before the cursor advances so both events report the redone task's id.
            var transactionId = Current.TransactionId;

            transactionStartedEvent.FireEvent(this, new EventArgs<TransactionId>(transactionId));

            var affectedClients = new HashSet<ITransactionClient>();
            // ToArray iterates over a snapshot of the task's items.
            foreach (var taskItem in Current.ToArray())
            {
                if (taskItem is ITaskItemDataBase dataTaskItem)
                {
                    if (!affectedClients.Contains(dataTaskItem.Client))
                    {
                        dataTaskItem.Client.ResetChanges();
                        affectedClients.Add(dataTaskItem.Client);
                    }

                    dataTaskItem.Client.HandleRedoOperation(dataTaskItem);
                }
                else if (taskItem is IInternalDataTaskRef itemRef)
                {
                    itemRef.Object.Process(itemRef, ProcessType.Redo);
                    if (itemRef.TransactionClient is not null && !affectedClients.Contains(itemRef.TransactionClient))
                    {
                        affectedClients.Add(itemRef.TransactionClient);
                    }
                }
            }

            foreach (var affected in affectedClients)
            {
                affected.UpdateTransactionClient();
            }

            // Index taken before the stacks change; for example, with memory [A,B,C] and cursor B,
            // the cursor becomes C, and redoing C leaves it null.
            var currentIndex = transactionMemory.IndexOf(current) + 1;
            redoStack.Remove(current);
            undoStack.Add(current);
            redoCollectionChangedEvent.FireEvent(
                this, new EventArgs<UndoRedoCollectionChangeType, ITransactionTask>(UndoRedoCollectionChangeType.Removed, current));
            undoCollectionChangedEvent.FireEvent(
                this, new EventArgs<UndoRedoCollectionChangeType, ITransactionTask>(UndoRedoCollectionChangeType.Added, current));
            current = currentIndex < transactionMemory.Count ? transactionMemory[currentIndex] : null;

            undoRedoCallBacks.ForEach(a => a());
            undoRedoCallBacks.Clear();

            transactionClosedEvent.FireEvent(this, new EventArgs<TransactionId>(transactionId));
            IsRedoState = false;
            Trace.WriteLineIf(
                TraceSwitch.TraceWarning, $"== TransactionManager.Redo () sum={transactionMemory.Count}  undo={UndoStack.Count}  redo={RedoStack.Count}");
        }
    }

    public bool IsUndoRedoState => IsRedoState || IsUndoState;

    public bool IsUndoState { get; set; }

    public bool IsRedoState { get; set; }

    public bool IsUndoRedoDisabled { get; set; }

    /// <summary>
    /// Outside an undo or redo the action is discarded, not run.
    /// </summary>
    public void AddUndoRedoCallBack(Action action)
    {
        if (IsUndoRedoState)
        {
            undoRedoCallBacks.Add(action);
        }
    }
    #endregion

    //---------------------------------------------------------
    #region ITransactionHandler Members

    public bool IsUndoOnActiveContext
    {
        // Finds the task the next Undo would revert, the last task when the cursor is null or the
        // one before the cursor, and compares its context with ActiveDataContract; with no such
        // task the result is false.
        get
        {
            TransactionTask nextUndoTransaction = null;
            lock (transactionLock)
            {
                if (current is null && transactionMemory.Any())
                {
                    nextUndoTransaction = transactionMemory.Last();
                }
                else
                {
                    var i = transactionMemory.IndexOf(current);
                    if (i > 0)
                    {
                        nextUndoTransaction = transactionMemory[i - 1];
                    }
                }
            }

            return nextUndoTransaction is not null && nextUndoTransaction.HasSameContextForUndoRedo(ActiveDataContract);
        }
    }

    /// <summary>
    /// Checks the task the next Redo would reapply.
    /// </summary>
    public bool IsRedoOnActiveContext => current is not null && current.HasSameContextForUndoRedo(ActiveDataContract);


    public IReadOnlyList<ITransactionTask> UndoStack => undoStack;

    public IReadOnlyList<ITransactionTask> RedoStack => redoStack;

    /// <summary>
    /// Undoes repeatedly until the given task has itself been undone, making it the newest redo
    /// entry, or until undo is no longer possible.
    /// </summary>
    public void ExecuteUndoInclusive(ITransactionTask identifierTask)
    {
        while (CanUndo && (!redoStack.Any() || redoStack[^1] != identifierTask))
        {
            Undo();
        }
    }

    /// <summary>
    /// Redoes repeatedly until the given task has been redone and tops the undo stack, or until
    /// redo is no longer possible.
    /// </summary>
    public void ExecuteRedoInclusive(ITransactionTask identifierTask)
    {
        while (CanRedo && (!undoStack.Any() || undoStack[undoStack.Count - 1] != identifierTask))
        {
            Redo();
        }
    }

    #endregion
}

/// <summary>
/// Provides a generator for unique ids.
/// </summary>
internal sealed class IdGenerator
{
    /// <summary>
    /// Initializes a new instance of the IdGenerator class.
    /// </summary>
    public IdGenerator()
    { }

    /// <summary>
    /// Keys compare by reference, so equal but distinct objects get different ids; entries keep
    /// their keys alive for the generator's lifetime.
    /// </summary>
    private readonly Dictionary<object, long> _ids = new(ReferenceEqualityComparer.Instance);

    /// <summary>
    /// Returns the id of a specified object, generating a new id if the object has not been previously identified.
    /// </summary>
    /// <param name="obj">The object to get an id for.</param>
    /// <param name="firstTime">Returns a bool indicating if the object has not been previously identified.</param>
    /// <returns>An <see cref="long"/> giving the id of the object.</returns>
    public long GetId(object obj, out bool firstTime)
    {
        ArgumentNullException.ThrowIfNull(obj, nameof(obj));

        // Adds a zero entry for an unseen object and returns a reference to its value slot, so one
        // lookup serves both reading and assigning.
        ref var id = ref CollectionsMarshal.GetValueRefOrAddDefault(_ids, obj, out var exists);
        firstTime = !exists;

        if (firstTime)
        {
            // Count already includes the new entry, so ids start at 1: the first object gets 1 and
            // the second gets 2.
            id = _ids.Count;
        }

        return id;
    }
}
