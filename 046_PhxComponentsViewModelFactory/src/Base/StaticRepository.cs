/*
 * Base class for repositories whose items are built from a constructor value by CreateNewItem.
 * Cleanup clears the items through ClearSyncToUiThread, and GetEditAbleItems returns a new list
 * holding the current items.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;

namespace Phx.Components.ViewModelFactory.Base
{
    public abstract class StaticRepository<TItem, TConstructorValue> : Repository<TItem>
        where TItem : IStaticRepositoryItem<TConstructorValue>
    {
        #region private functions

        internal abstract TItem CreateNewItem(TConstructorValue value);

        #endregion


        #region public functions

        public override void Cleanup()
        {
            InternalItems.ClearSyncToUiThread();
        }

        public IEnumerable<TItem> GetEditAbleItems()
        {
            return InternalItems.Select(e => e).ToList();
        }

        #endregion
    }
}
