/*
 * Runs an action or function inside a TransactionUnit if no transaction is open yet, otherwise
 * runs it directly in the open transaction.
 */
using System;
using Phx;

namespace Phx.Components.Data;

/// <excludeapi/>
public static class TransactionManagerHelper
{
    /// <excludeapi/>
    public static void UseTransaction(TransactionId transactionId, Action action)
    {
        if (!DependencyInjectionFactory.GetInstance<ITransactionManager>().IsTransactionOpened)
        {
            using (new TransactionUnit(transactionId))
            {
                action();
            }
        }
        else { action(); }
    }

    /// <excludeapi/>
    public static T UseTransaction<T>(TransactionId transactionId, Func<T> func)
    {
        if (!DependencyInjectionFactory.GetInstance<ITransactionManager>().IsTransactionOpened)
        {
            using (new TransactionUnit(transactionId))
            {
                // The unit is disposed after func returns or throws, so the result reaches the
                // caller only after disposal.
                return func();
            }
        }
        else
        {
            return func();
        }
    }
}
