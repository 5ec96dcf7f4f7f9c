/*
 * Static shortcuts to the transaction manager resolved from dependency injection, for pausing,
 * resuming and removing tasks.
 */
using System;
using Phx;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data;

/// <excludeapi/>
public static class TransactionManagerInstance
{
    /// <summary>
    /// The manager is resolved again on every access and not cached.
    /// </summary>
    private static ITransactionManager Instance
    {
        get { return DependencyInjectionFactory.GetInstance<ITransactionManager>(); }
    }

    /// <excludeapi/>
    public static bool PauseTransaction()
    {
        if (DependencyInjectionFactory.GetInstance<ITransactionManager>().Current?.IsOpened == true)
        {
            Instance.CloseTask();
            // This returns true only if the current task is no longer opened after CloseTask.
            return Instance.Current.IsOpened == false;
        }
        return false;
    }

    /// <excludeapi/>
    public static bool ResumeTransaction()
    {
        var transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
        // Only a closed, unsealed task can be resumed. With no current task or a sealed one,
        // nothing happens and false is returned.
        if (transactionManager.Current != null && transactionManager.Current.IsOpened == false && transactionManager.Current.IsSealed == false)
        {
            return Instance.OpenTask();
        }
        return false;
    }

    /// <excludeapi/>
    public static bool RemoveTaskOfGroup(Guid groupId)
    {
        return Instance.RemoveTaskOfGroup(groupId);
    }

    /// <excludeapi/>
    public static bool RemoveTaskFor(IDataContract dataContract)
    {
        return Instance.RemoveTaskFor(dataContract);
    }
}
