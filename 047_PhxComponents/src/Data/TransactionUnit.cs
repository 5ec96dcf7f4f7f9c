/*
 * Starts a transaction when none is open and the caller asks for one, and with any open
 * transaction makes sure a task is running by starting or reopening one. Dispose closes the
 * transaction only if this unit started it and merged mode was off right after starting. Tasks it
 * opens are not closed here.
 */
using System;
using System.Diagnostics;
using Phx;

namespace Phx.Components.Data;

/// <excludeapi/>
public class TransactionUnit : IDisposable
{
    /// <summary>
    /// A trace switch for transaction manager tracing, shared inside the assembly.
    /// </summary>
    internal static readonly TraceSwitch TraceSwitch = new TraceSwitch("TransactionManager.TraceSwitch", string.Empty);
    private readonly IInternalTransactionManager tm;
    private readonly bool withTransaction;
    private bool disposed;

    /// <excludeapi/>
    public TransactionUnit(TransactionId transactionId, bool withTransaction = true, Guid groupId = default(Guid))
    {
        this.tm = (IInternalTransactionManager)DependencyInjectionFactory.GetInstance<ITransactionManager>();
        // For example, withTransaction true with no open transaction gives true, while any open
        // transaction, merged or not, gives false.
        this.withTransaction = (
            this.tm.UseMergedTransaction && this.tm.IsTransactionOpened) == false &&
            (withTransaction && this.tm.IsTransactionOpened == false);
        if (this.withTransaction)
        {
            // The result of StartTransaction is not kept. Merged mode right after starting decides
            // whether this unit closes it.
            this.tm.StartTransaction(transactionId, groupId);
            this.withTransaction = !this.tm.UseMergedTransaction;
        }
        if (this.tm.IsTransactionOpened == true)
        {
            // In jedem Fall muss ein neuer Task begonnen werden
            if (this.tm.Current == null)
            { // Wenn kein Current vorhanden, immer ein Task erzeugen!
                this.tm.StartTask();
            }
            else if (this.tm.Current.IsOpened == false && this.tm.Current.IsSealed == false)
            { // Nur wenn kein Sealed BatchTask vorhanden ist.
                this.tm.OpenTask();
            }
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
            if (disposing && this.withTransaction)
            {
                this.tm.CloseTransaction();
            }
            this.disposed = true;
        }
    }

    /// <excludeapi/>
    ~TransactionUnit()
    {
        this.Dispose(false);
    }
}
