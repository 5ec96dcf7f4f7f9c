// Stand-in for Microsoft.Xaml.Behaviors: the collections of behaviors, triggers and actions. A
// collection attached to an element attaches every item added to it and detaches every item removed.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject
        where T : DependencyObject, IAttachedObject
    {
        private readonly List<T> attached = new List<T>();
        private DependencyObject associatedObject;

        internal AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        protected DependencyObject AssociatedObject => associatedObject;

        DependencyObject IAttachedObject.AssociatedObject => associatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject) return;
            if (associatedObject != null)
                throw new InvalidOperationException("The collection is already attached to an element.");
            associatedObject = dependencyObject;
            foreach (var item in this) item.Attach(dependencyObject);
        }

        public void Detach()
        {
            foreach (var item in this) item.Detach();
            associatedObject = null;
        }

        /// <summary>
        /// An item added twice stays in the collection and is attached once, with no error here.
        /// The library's collection throws an InvalidOperationException when the same instance is
        /// added again.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset (Clear) does not list the old items, so the attached list is kept apart.
            foreach (var item in attached.ToArray())
            {
                if (Contains(item)) continue;
                attached.Remove(item);
                item.Detach();
            }

            foreach (var item in this)
            {
                if (attached.Contains(item)) continue;
                attached.Add(item);
                if (associatedObject != null) item.Attach(associatedObject);
            }
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        protected override Freezable CreateInstanceCore() => new BehaviorCollection();
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        protected override Freezable CreateInstanceCore() => new TriggerCollection();
    }

    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        protected override Freezable CreateInstanceCore() => new TriggerActionCollection();
    }
}
