// Stand-in for the native fabric view's yarn texture coordinator (IYarnTextureCoordinator; C++/CLI
// code that is in no file), which renews the textures of changed yarns and tells which yarns a
// transaction changed. There are no textures to renew: it keeps the yarn keys invalidated between
// StartTransaction and EndTransaction and gives them back as the last transaction's changes.
// Invalidations outside a transaction belong to none.
using System.Collections.Generic;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

namespace Phx.Components.Native
{
    internal class YarnTextureCoordinatorStandIn : IYarnTextureCoordinator
    {
        private bool isInTransaction;
        private List<YarnKey> changes = new List<YarnKey>();
        private IReadOnlyList<YarnKey> lastTransactionChanges = new List<YarnKey>();

        public void InvalidateYarnTexture(IYarnElementViewModel yarnElementViewModel)
        {
            if (isInTransaction && !changes.Contains(yarnElementViewModel.YarnKey))
                changes.Add(yarnElementViewModel.YarnKey);
        }

        public void StartTransaction()
        {
            isInTransaction = true;
            changes = new List<YarnKey>();
        }

        public void EndTransaction()
        {
            isInTransaction = false;
            lastTransactionChanges = changes;
        }

        public IReadOnlyList<YarnKey> GetLastTransactionChanges() => lastTransactionChanges;

        public void Dispose()
        {
        }
    }
}
