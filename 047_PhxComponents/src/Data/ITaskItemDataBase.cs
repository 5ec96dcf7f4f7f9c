namespace Phx.Components.Data
{
    /// <summary>
    ///     Stellt a Ausgabeinformationen zur Verfügung
    /// </summary>
    public interface ITaskItemDataBase
    {
        /// <summary>
        /// Gets the client.
        /// </summary>
        /// <value>The client.</value>
        ITransactionClient Client
        {
            // Read-only here. IInternalDataTaskRef exposes a separate, settable TransactionClient.
            get;
        }
    }
}
