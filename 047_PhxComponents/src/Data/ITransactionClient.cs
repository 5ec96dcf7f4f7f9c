namespace Phx.Components.Data
{
    /// <summary>
    /// Defines contract of a client to work transaction undo/redo system.
    /// </summary>
    public interface ITransactionClient
    {
        /// <summary>
        /// Updates the client for a transaction.
        /// </summary>
        void UpdateTransactionClient();

        /// <summary>
        /// Resets all items in the client.
        /// </summary>
        void ResetChanges();

        /// <summary>
        /// Handles a regisered undo operation.
        /// </summary>
        void HandleUndoOperation(ITaskItemDataBase element);

        /// <summary>
        /// Handles a regisered redo operation.
        /// </summary>
        void HandleRedoOperation(ITaskItemDataBase element);
    }
}
