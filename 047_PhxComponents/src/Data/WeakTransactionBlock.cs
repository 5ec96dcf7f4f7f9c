/*
 * Starts a transaction only when none is open and the caller asks for one. Dispose closes it if
 * StartTransaction returned true and merged mode was off right after the start. Unlike
 * TransactionUnit, it neither starts nor opens tasks.
 */
using System;
using Phx;

namespace Phx.Components.Data;

/// <excludeapi/>
public class WeakTransactionBlock : IDisposable
{
    private readonly IInternalTransactionManager tm;
    private readonly bool transactionOpened;
    private readonly bool withTransaction;
    private bool disposed;

    /// <excludeapi/>
    public WeakTransactionBlock(TransactionId transactionId, bool withTransaction = true, Guid groupId = default(Guid))
    {
        this.tm = (IInternalTransactionManager)DependencyInjectionFactory.GetInstance<ITransactionManager>();
        // For example, with a transaction already open the block does nothing at all, even when
        // withTransaction is true.
        this.withTransaction = (
            this.tm.UseMergedTransaction && this.tm.IsTransactionOpened) == false &&
            (withTransaction && this.tm.IsTransactionOpened == false);
        if (this.withTransaction)
        {
            this.transactionOpened = this.tm.StartTransaction(transactionId, groupId);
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
            // Both flags are needed, because a start that returned false or ran in merged mode
            // leaves closing to someone else.
            if (disposing && this.withTransaction && this.transactionOpened)
            {
                this.tm.CloseTransaction();
            }
            this.disposed = true;
        }
    }

    /// <excludeapi/>
    ~WeakTransactionBlock()
    {
        this.Dispose(false);
    }
}
