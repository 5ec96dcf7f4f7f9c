/*
 * Makes sure a transaction with a running task exists. If none is open, it starts a transaction
 * plus a task; otherwise it starts or reopens a task on the open transaction. Dispose undoes only
 * what the constructor did, closing its own transaction or else its own task, and does nothing
 * while merged mode is on.
 */
using System;
using Phx;

namespace Phx.Components.Data;

/// <excludeapi/>
public class WeakTransactionUnit : IDisposable
{
    private readonly IInternalTransactionManager tm;
    private readonly bool transactionOpened;
    private bool disposed;
    private readonly bool taskOpened;

    /// <excludeapi/>
    public WeakTransactionUnit(TransactionId transactionid, Guid groupId = default(Guid))
    {
        this.tm = (IInternalTransactionManager)DependencyInjectionFactory.GetInstance<ITransactionManager>();
        // This is false only when the current task is already opened or sealed, and then Dispose
        // closes nothing.
        this.taskOpened = true;
        if (this.tm.IsTransactionOpened == false)
        {
            this.transactionOpened = this.tm.StartTransaction(transactionid, groupId);
            this.tm.StartTask();
        }
        else if (this.tm.Current == null)
        { // Wenn kein Current vorhanden, immer ein Task erzeugen!
            this.tm.StartTask();
        }
        else if (this.tm.Current.IsOpened == false && this.tm.Current.IsSealed == false)
        { // Nur wenn kein Sealed BatchTask vorhanden ist.
            this.tm.OpenTask();
        }
        else
        {
            this.taskOpened = false;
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
            // Merged mode is checked at dispose time rather than at construction, so ending a
            // MergedTransaction first changes what happens here.
            if (disposing && (this.tm.UseMergedTransaction == false))
            {
                if (this.transactionOpened)
                {
                    this.tm.CloseTransaction();
                }
                else if (taskOpened)
                {
                    this.tm.CloseTask();
                }
            }
            this.disposed = true;
        }
    }

    /// <excludeapi/>
    ~WeakTransactionUnit()
    {
        this.Dispose(false);
    }
}
