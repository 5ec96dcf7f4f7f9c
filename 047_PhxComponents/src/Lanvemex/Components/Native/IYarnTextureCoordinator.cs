/*
 * A shared singleton that collects yarn texture invalidations. StartTransaction and EndTransaction
 * bracket a batch, and GetLastTransactionChanges returns the yarn keys recorded for the last
 * batch.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

namespace Phx.Components.Native
{
    [SingletonAttribute]
    [Guid("7912863C-FF04-4D6E-AE5A-D6FA89539548")]
    public interface IYarnTextureCoordinator : IDisposable
    {
        void InvalidateYarnTexture(IYarnElementViewModel yarnElementViewModel);

        void StartTransaction();
        void EndTransaction();

        IReadOnlyList<YarnKey> GetLastTransactionChanges();
    }
}
