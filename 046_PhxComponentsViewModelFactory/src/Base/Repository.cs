using System.Collections.ObjectModel;
using System.Linq;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.Base
{
    /// <summary>
    ///     Represents a repository of items.
    /// </summary>
    /// <typeparam name="TItem">TItem for the repository item.</typeparam>
    public abstract class Repository<TItem> : RepositoryBase, IRepository<TItem> where TItem : IRepositoryItem
    {
        /// <summary>
        ///     The internal observable collection.
        /// </summary>
        private AsyncObservableCollection<TItem> internalItems;

        #region IRepository<TItem> Members

        /// <summary>
        ///     Gets the items.
        /// </summary>
        /// <value>The items.</value>
        public ReadOnlyObservableCollection<TItem> Items { get; private set; }

        internal AsyncObservableCollection<TItem> InternalItems
        {
            get => internalItems;
            set
            {
                // Replacing the backing collection also creates a new read-only wrapper, so
                // bindings holding the old Items stop seeing changes.
                if (InternalItems != value)
                {
                    internalItems = value;
                    Items = new ReadOnlyObservableCollection<TItem>(InternalItems);
                }
            }
        }

        #endregion

        /// <summary>
        ///     When language is changed.
        /// </summary>
        public override void ChangeLanguage()
        {
            // Only items that derive from RepositoryItem are updated; other IRepositoryItem
            // implementations are skipped. A null collection is tolerated.
            this.InternalItems?.OfType<RepositoryItem>()
                .ForEach(itm => itm.ChangeLanguage());

            base.ChangeLanguage();
        }
    }
}
