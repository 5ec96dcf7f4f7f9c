/*
 * Holds the PushBinding items for one FrameworkElement. The constructor subscribes the collection
 * to its own change notifications, so each item added is immediately wired to that element through
 * SetupTargetBinding.
 */
using System.Collections.Specialized;
using System.Windows;
namespace Phx.Components.UI.BasicControls.Helpers.PushBinding
{
    /// <summary>
    /// collection of PushBindings with the target is the DependancyObject itself
    /// </summary>
    public class PushBindingCollection : FreezableCollection<PushBinding>
    {
        public PushBindingCollection(FrameworkElement targetObject)
        {
            TargetObject = targetObject;
            ((INotifyCollectionChanged)this).CollectionChanged += CollectionChanged;
        }

        public FrameworkElement TargetObject { get; }

        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions are acted on; removing, replacing or resetting items calls nothing
            // on any PushBinding.
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    ((PushBinding)item).SetupTargetBinding(TargetObject);
                }
            }
        }
    }
}
