using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data
{
    /// <summary>
    /// Defines a contract for a Transaction task to support undo/redo operations.
    /// </summary>
    public interface ITransactionTask : IEnumerable<ITaskItemBase>
    {
        /// <summary>
        /// Gets the transaction id.
        /// </summary>
        /// <value>The transaction id.</value>
        TransactionId TransactionId { get; }

        /// <summary>
        /// Gets the transaction context.
        /// </summary>
        /// <value>The transaction context.</value>
        IDataContract TransactionContext { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is opened.
        /// </summary>
        /// <value><see langword="true"/> if this instance is opened; otherwise, <see langword="false"/>.</value>
        bool IsOpened { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is sealed.
        /// </summary>
        /// <value><see langword="true"/> if this instance is sealed; otherwise, <see langword="false"/>.</value>
        bool IsSealed { get; }

        /// <summary>
        /// Creates a data-object item that is bound to the given client. Unlike AddDataTaskElement,
        /// it returns the ITaskItemDataObject it made. The caller can fill in that item and then
        /// hand it to Add, which takes any ITaskItemBase.
        /// </summary>
        ITaskItemDataObject CreateDataObjectElement(ITransactionClient client);

        /// <summary>
        /// Adds data contract undo item.
        /// </summary>
        /// <typeparam name="T">The type of the property.</typeparam>
        /// <param name="dataObject">The data contract reference.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="property">The property if the <paramref name="dataObject"/>.</param>
        /// <param name="transactionClient">Sets a client to register the undo redo operation if it is required</param>
        void AddDataTaskElement<T>(IDataContractRef dataObject, T oldValue, T newValue, Enum property, ITransactionClient transactionClient = null);

        /// <summary>
        /// Adds the specified element as item to the task.
        /// </summary>
        /// <param name="element">The element to add.</param>
        void Add(ITaskItemBase element);

        /// <summary>
        /// Determines wether the task has the same context for undo or redo operations compared to the activeContract.
        /// </summary>
        /// <param name="activeContract">The context to check.</param>
        bool HasSameContextForUndoRedo(IDataContract activeContract);
    }
}
