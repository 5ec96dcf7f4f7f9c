/*
 * Sets the transaction manager's merged-transaction flag for this object's lifetime, and
 * TransactionUnit and the transaction blocks read that flag and leave closing to this object.
 * Dispose clears the flag and closes the transaction only if none was open at construction.
 */
using System;
using Phx;

namespace Phx.Components.Data;

/// <excludeapi/>
public class MergedTransaction : IDisposable
{
    private readonly IInternalTransactionManager tm;
    private readonly bool closeTransaction;
    private bool disposed;

    /// <excludeapi/>
    public MergedTransaction()
    {
        this.tm = (IInternalTransactionManager)DependencyInjectionFactory.GetInstance<ITransactionManager>();
        // This is read before the flag is set, so an enclosing transaction stays open after
        // Dispose.
        this.closeTransaction = !this.tm.IsTransactionOpened;
        this.tm.UseMergedTransaction = true;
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
            if (disposing)
            {
                this.tm.UseMergedTransaction = false;
                if (this.closeTransaction)
                {
                    this.tm.CloseTransaction();
                }
            }
            this.disposed = true;
        }
    }
}
