namespace Phx.Components.Data
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Config;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.PatternProject;
    using Phx.Components.Data.PatternData.State;

    /// <summary>
    /// Defines the contract for undo/redo transaction manager. Stacks all tasks (multiple transaction ids).
    /// </summary>
    [SingletonAttribute]
    [Guid("067E8B47-11AD-425B-981A-4E3A474A791E")]
    public interface ITransactionManager
    {
        /// <summary>
        /// Occurs when a transaction was stated.
        /// </summary>
        event EventHandler<EventArgs<TransactionId>> TransactionStarted;

        /// <summary>
        /// Occurs when transaction was closed.
        /// </summary>
        event EventHandler<EventArgs<TransactionId>> TransactionClosed;

        /// <summary>
        /// Occurs when active pattern result was changed after a transaction.
        /// </summary>
        event EventHandler<EventArgs<IDataContract>> ContextChanged;

        /// <summary>
        /// Occurs when undo stack changed.
        /// </summary>
        event EventHandler<EventArgs<UndoRedoCollectionChangeType, ITransactionTask>> UndoCollectionChanged;

        /// <summary>
        /// Occurs when redo stack changed.
        /// </summary>
        event EventHandler<EventArgs<UndoRedoCollectionChangeType, ITransactionTask>> RedoCollectionChanged;

        /// <summary>
        /// Starts a transaction with the specified id.
        /// </summary>
        /// <param name="transactionId">The transaction id.</param>
        /// <param name="groupId">A unique id of a group of tasks or Guid.empty </param>
        /// <returns><see langword="true"/> if the transaction was successfully started else <see langword="false"/></returns>
        /// <remarks> Defining an id for a group of tasks is used to support richtext task groups</remarks>
        bool StartTransaction(TransactionId transactionId, Guid groupId = default(Guid));

        /// <summary>
        /// Closes the opened transaction.
        /// </summary>
        void CloseTransaction();

        /// <summary>
        /// Task-level counterparts to StartTransaction and CloseTransaction. Each StartTask is
        /// meant to be paired with a CloseTask so that the value changes recorded between them end
        /// up in one ITransactionTask.
        /// </summary>
        void StartTask();
        /// <summary>
        /// Closes the task begun by StartTask. Calling it without a matching StartTask leaves the
        /// pairing up to the implementation, so keep calls balanced.
        /// </summary>
        void CloseTask();
        /// <summary>
        /// Returns a bool, unlike StartTask. Callers should check the result before recording
        /// changes, because a false result means no task is open to receive them.
        /// </summary>
        bool OpenTask();

        /// <summary>
        /// Resets this instance (removes all internal tasks)
        /// </summary>
        void Reset();

        /// <summary>
        /// Gets the current task.
        /// </summary>
        ITransactionTask Current { get; }

        /// <summary>
        /// Gets or sets a value whether this instance is disabled for new transaction tasks (using to prevent events issues).
        /// </summary>
        /// <value><see langword="true"/> if disabled; otherwise, <see langword="false"/>.</value>
        bool Disabled { get; set; }

        /// <summary>
        /// Gets or sets the maximum undo buffer.
        /// </summary>
        /// <value>The maximum undo buffer.</value>
        ushort MaxUndoBuffer { get; set; }

        /// <summary>
        /// Gets a value whether the transaction is opened.
        /// </summary>
        bool IsTransactionOpened { get; }

        /// <summary>
        /// Undoes the last transaction.
        /// </summary>
        void Undo();

        /// <summary>
        /// Gets a value whether can execute undo once.
        /// </summary>
        bool CanUndo { get; }

        /// <summary>
        /// Redos the last transaction.
        /// </summary>
        void Redo();

        /// <summary>
        /// Gets a value whether can execute redo once.
        /// </summary>
        bool CanRedo { get; }

        /// <summary>
        /// Gets a value whether is more than one undo/redo times executed.
        /// </summary>
        bool IsUndoRedoState { get; }

        /// <summary>
        /// Gets a value whether is currently executed redo.
        /// </summary>
        bool IsRedoState { get; }

        /// <summary>
        /// Gets a value whether is currently executed undo.
        /// </summary>
        bool IsUndoState { get; }

        /// <summary>
        /// Gets or sets a value whether is all undo/redo operations disabled.
        /// </summary>
        bool IsUndoRedoDisabled { get; set; }

        /// <summary>
        /// Replaces the actual transaction id with an other. If this transaction id is already opend it only be renamed else started.
        /// </summary>
        /// <param name="transactionId">The transaction id to use as replacement.</param>
        /// <returns><see langword="true" /> if the transaction was successfully renamed otherwise <see langword="false" /></returns>
        bool ReplaceTransactionId(TransactionId transactionId);

        /// <summary>
        /// Removes all transaction tasks of group.
        /// </summary>
        /// <param name="groupId">The group GUID to remove.</param>
        bool RemoveTaskOfGroup(Guid groupId);

        /// <summary>
        /// Removes the task from stack
        /// </summary>
        /// <param name="task">The task to remove.</param>
        bool RemoveTask(ITransactionTask task);

        /// <summary>
        /// Adds data task item of an data contract item in the current task of the open transaction.
        /// </summary>
        /// <typeparam name="T">The type of the property.</typeparam>
        /// <param name="dataObject">The data object.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="property">The property of the <paramref name="dataObject"/>.</param>
        void AddDataTaskElementIfTransactionIsOpen<T>(IDataContractRef dataObject, T oldValue, T newValue, Enum property);

        /// <summary>
        /// Same as the overload above, but it also passes a client, which goes to
        /// ITransactionTask.AddDataTaskElement. That parameter is optional there and may be null.
        /// ITransactionClient declares HandleUndoOperation and HandleRedoOperation, so a client
        /// given here is the object that can react to undoing or redoing this recorded change.
        /// Without a client, only the old and new values are recorded.
        /// </summary>
        void AddDataTaskElementIfTransactionIsOpen<T>(IDataContractRef dataObject, T oldValue, T newValue, Enum property,
            ITransactionClient transactionClient);

        /// <summary>
        /// When an object was changed in a context menu command it must be an other task group to bundle it in the undo/redo system. 
        /// This method can be used to get a task group id of an object. When then id is already available it will be returned.
        /// If not a new id will be generated and returned.
        /// </summary>
        /// <typeparam name="T">The class type of the specified data object.</typeparam>
        /// <param name="obj">The data object.</param>
        /// <returns>The transaction group id.</returns>
        /// <remarks>
        /// All add methods to transaction manager needs a transaction group id. Based on this id all undo/redo operations can be splitted.
        /// </remarks>
        long GetTransactionGroupId<T>(T obj) where T : class;

        /// <summary>
        /// Simple adds a call back as undo/redo task to update something in undo operation.
        /// </summary>
        /// <param name="action">The call back method.</param>
        void AddUndoRedoCallBack(Action action);

        /// <summary>
        /// Gets or sets the active data contract. 
        /// Data contracts are regions or collections, logical sets, screen projects (<see cref="XamlProject" />) and docklayout projects (<see cref="DockLayoutProject" />). 
        /// </summary>
        IDataContract ActiveDataContract { get; set; }

        /// <summary>
        /// Removes all tasks of a data contract: <see cref="XamlProject" />, <see cref="DockLayoutProject" />, <see cref="ISinglePatternData" />, <see cref="IPatternCollection" />, <see cref="IColorArrangementData" />, <see cref="IModuleArrangementData" />, <see cref="IDefaultControlDataOfState" />
        /// </summary>
        bool RemoveTaskFor(IDataContract dataContract);

        /// <summary>
        /// Gets a value indicating whether undo is on active context. 
        /// Means that the undo task is part of the actual context.
        /// </summary>
        /// <value><see langword="true" /> if undo is on active context; otherwise, <see langword="false" />.</value>
        bool IsUndoOnActiveContext { get; }

        /// <summary>
        /// Gets a value indicating whether redo is on active context. 
        /// Means that the redo task is part of the actual context.
        /// </summary>
        /// <value><see langword="true" /> if redo is on active context; otherwise, <see langword="false" />.</value>
        bool IsRedoOnActiveContext { get; }

        /// <summary>
        /// Read-only views of the undo stack and the redo stack. Callers must not cast them back to
        /// change the stacks. Any change has to go through Undo, Redo, RemoveTask,
        /// RemoveTaskOfGroup, RemoveTaskFor or Reset, which is how UndoCollectionChanged and
        /// RedoCollectionChanged get raised.
        /// </summary>
        IReadOnlyList<ITransactionTask> UndoStack { get; }
        IReadOnlyList<ITransactionTask> RedoStack { get; }
        /// <summary>
        /// Undoes tasks up to and including identifierTask, not just the last one. The identifier
        /// is expected to be a task from UndoStack, and ExecuteRedoInclusive likewise expects a
        /// task from RedoStack.
        /// </summary>
        void ExecuteUndoInclusive(ITransactionTask identifierTask);
        void ExecuteRedoInclusive(ITransactionTask identifierTask);
    }
}
