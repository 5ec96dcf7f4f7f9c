// Stand-in for ActiproSoftware.Windows: DeferrableObservableCollection (an observable collection
// whose change notices can be held back while it is filled).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace ActiproSoftware.Windows
{
    public class DeferrableObservableCollection<T> : ObservableCollection<T>
    {
        private int deferLevel;
        private bool changedWhileDeferred;

        public DeferrableObservableCollection()
        {
        }

        public DeferrableObservableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        /// <summary>Holds back change notices until EndUpdate; then one Reset is raised.</summary>
        public void BeginUpdate() => deferLevel++;

        public void EndUpdate()
        {
            if (deferLevel == 0) return;
            if (--deferLevel == 0 && changedWhileDeferred)
            {
                changedWhileDeferred = false;
                base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (deferLevel > 0)
            {
                changedWhileDeferred = true;
                return;
            }
            base.OnCollectionChanged(e);
        }
    }
}
