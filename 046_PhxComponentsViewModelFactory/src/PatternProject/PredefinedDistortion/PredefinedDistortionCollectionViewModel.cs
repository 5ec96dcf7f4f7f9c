/*
 * Keeps a read-only observable list of distortion view models in step with the module's distortion
 * data collection. The constructor takes the data collection from the parent module view model and
 * subscribes to its CollectionChanged event. It then builds the initial items by replaying every
 * existing data item as an Added event through the same handler. Items found at construction and
 * items added later are therefore wrapped in the same way. The public read-only wrapper shows
 * every change made to the private list, so the UI sees adds and removes as they happen.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.KnittingElements.PredefinedDistortion;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;

namespace Phx.Components.ViewModelFactory.PatternProject.PredefinedDistortion
{
    public class PredefinedDistortionCollectionViewModel : BindingBase, IPredefinedDistortionCollectionViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing list for the read-only PredefinedDistortionCollection; only OnCollectionChanged
        /// adds to it or removes from it.
        /// </summary>
        private readonly ObservableCollection<IPredefinedDistortionViewModel> predefinedDistortionItems = new ObservableCollection<IPredefinedDistortionViewModel>();

        public PredefinedDistortionCollectionViewModel(ModuleLocalViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            PredefinedDistortionCollectionData = ParentViewModel.ModuleData.PredefinedDistortionCollection;
            PredefinedDistortionCollectionData.CollectionChanged += OnCollectionChanged;

            PredefinedDistortionCollection = new ReadOnlyObservableCollection<IPredefinedDistortionViewModel>(predefinedDistortionItems);

            // Seeds the list by sending each existing data item through the handler as an Added
            // change with a null sender, so view models are built in the data collection's order.
            foreach (IPredefinedDistortionData item in PredefinedDistortionCollectionData.PredefinedDistortions)
            {
                OnCollectionChanged(null, new EventArgs<PredefinedDistortionCollectionChangeType, IPredefinedDistortionData>(PredefinedDistortionCollectionChangeType.Added, item));
            }
        }

        public ModuleLocalViewModel ParentViewModel { get; }

        public ReadOnlyObservableCollection<IPredefinedDistortionViewModel> PredefinedDistortionCollection { get; }

        public IPredefinedDistortionCollection PredefinedDistortionCollectionData { get; }

        /// <summary>
        /// Change types other than Added and Removed fall through the switch and leave the list
        /// unchanged.
        /// </summary>
        private void OnCollectionChanged(object sender, EventArgs<PredefinedDistortionCollectionChangeType, IPredefinedDistortionData> e)
        {
            switch (e.FirstArgument)
            {
                case PredefinedDistortionCollectionChangeType.Added:
                    IPredefinedDistortionViewModel addedItem = new PredefinedDistortionViewModel(this, e.SecondArgument);
                    predefinedDistortionItems.Add(addedItem);
                    break;
                case PredefinedDistortionCollectionChangeType.Removed:
                    // Matches by reference to the data object; if no view model wraps it,
                    // FirstOrDefault yields null and Remove removes nothing.
                    IPredefinedDistortionViewModel itemToRemove = predefinedDistortionItems.FirstOrDefault(itm => itm.PredefinedDistortionData == e.SecondArgument);
                    predefinedDistortionItems.Remove(itemToRemove);
                    break;
            }
        }
    }
}
