using System;
using Phx;

namespace Phx.Components.Data;

/// <excludeapi/>
public class TransactionBlock : IDisposable
{
    /// <summary>
    /// Disposable scope that starts a transaction on creation and closes it on dispose only if this
    /// instance started it and no merged transaction is active.
    /// </summary>
    private readonly IInternalTransactionManager tm;
    private readonly bool transactionOpened;
    private readonly bool withTransaction;
    private bool disposed;

    /// <excludeapi/>
    public TransactionBlock(TransactionId transactionId, bool withTransaction = true, Guid groupId = default(Guid))
    {
        this.tm = (IInternalTransactionManager)DependencyInjectionFactory.GetInstance<ITransactionManager>();
        // Inside an open merged transaction a nested block joins it instead of starting its own,
        // so the whole merge stays one undo step.
        this.withTransaction = (this.tm.UseMergedTransaction && this.tm.IsTransactionOpened) ? false : withTransaction;
        if (this.withTransaction)
        {
            this.transactionOpened = this.tm.StartTransaction(transactionId, groupId);
            // Under a merged transaction, closing is left to whoever ends the merge, so this block
            // must not close it.
            this.withTransaction = !this.tm.UseMergedTransaction;
        }
    }

    /// <excludeapi/>
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <excludeapi/>
    public void Close()
    {
        this.Dispose();
    }

    private void Dispose(bool disposing)
    {
        if (this.disposed == false)
        {
            // The finalizer passes false, so an undisposed block never closes the transaction;
            // only an explicit Dispose or Close does.
            if (disposing && this.withTransaction && this.transactionOpened)
            {
                this.tm.CloseTransaction();
            }
            this.disposed = true;
        }
    }

    /// <excludeapi/>
    ~TransactionBlock()
    {
        this.Dispose(false);
    }
}
