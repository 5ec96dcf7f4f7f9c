/*
 * Opens or starts a task on the current transaction for the span of a using block, if a
 * transaction is open and withTask is true. Dispose closes that task when this block started or
 * opened it. With no manager resolved or no open transaction, construction and disposal leave the
 * manager untouched.
 */
using System;
using Phx;

namespace Phx.Components.Data;

/// <excludeapi/>
public class TaskBlock : IDisposable
{
    private readonly bool taskStarted;
    private readonly ITransactionManager tm;
    private readonly bool withTask;
    private bool disposed;

    /// <excludeapi/>
    public TaskBlock(bool withTask = true)
    {
        this.tm = DependencyInjectionFactory.GetInstance<ITransactionManager>();
        this.withTask = withTask;
        if (this.tm != null && this.tm.IsTransactionOpened && this.withTask)
        {
            // This stays true when Current is sealed, so Dispose then still calls CloseTask.
            this.taskStarted = true;
            if (this.tm.Current == null)
            { // Wenn kein Current vorhanden, immer ein Task erzeugen!
                this.tm.StartTask();
            }
            else if (this.tm.Current.IsSealed == false)
            { // Nur wenn kein Sealed BatchTask vorhanden ist.
             // Wenn noch nicht geöffnet, dann Task schliesen
                this.taskStarted = !this.tm.Current.IsOpened;
                // taskStarted was set from IsOpened before this call, so an already opened task is
                // opened again but left for its opener to close.
                this.tm.OpenTask();
            }
        }
    }

    /// <excludeapi/>
    public ITransactionTask TransactionTask
    {
        get
        {
            // A sealed task is never handed out; callers get null instead.
            if (this.tm == null || this.tm.Current == null || this.tm.Current.IsSealed)
            {
                return null;
            }
            return this.tm.Current;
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
            if (disposing && this.tm != null && this.tm.IsTransactionOpened && this.withTask && this.taskStarted)
            {
                this.tm.CloseTask();
            }
            this.disposed = true;
        }
    }

    /// <excludeapi/>
    ~TaskBlock()
    {
        this.Dispose(false);
    }
}
