/*
 * An event aggregator message carrying a transaction info string, which is stored as given and can
 * be replaced later.
 */
using Phx.Components.Infrastructure;

namespace Phx.Components.Data;

/// <excludeapi/>
public sealed class TransactionChangedMessage : IEventAggregatorMessage
{
    /// <excludeapi/>
    public TransactionChangedMessage(string transactionInfo)
    {
        this.TransactionInfo = transactionInfo;
    }

    /// <excludeapi/>
    public string TransactionInfo { get; set; }
}
