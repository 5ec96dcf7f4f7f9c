/*
 * An ItemsControl subclass that takes over item collection change handling in OnItemsChanged,
 * branching on each change action: add, remove, replace, move and reset.
 */
using System.Collections.Specialized;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls
{
    public class InnerMagazineItemsControl : ItemsControl
    {
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    break;
                case NotifyCollectionChangedAction.Remove:
                    break;
                case NotifyCollectionChangedAction.Replace:
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                case NotifyCollectionChangedAction.Reset:
                    break;
            }
        }
    }
}
