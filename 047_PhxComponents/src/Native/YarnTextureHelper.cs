/*
 * Runs an action inside a yarn texture coordinator transaction: start it, run the action, end it,
 * then return the yarn keys the coordinator reports as changed. The changes are read only after
 * EndTransaction.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data.PatternData.Yarn;

namespace Phx.Components.Native
{
    public static class YarnTextureHelper
    {
        public static IReadOnlyList<YarnKey> HandleTransactionAndGetChangedYarns(IYarnTextureCoordinator yarnTextureCoordinator, Action action)
        {
            yarnTextureCoordinator.StartTransaction();
            action();
            yarnTextureCoordinator.EndTransaction();
            return yarnTextureCoordinator.GetLastTransactionChanges();
        }
    }
}
