/*
 * Pairs one yarn carrier table item with the group view model it belongs to. Both references are
 * set once in the constructor and exposed read-only, and Cleanup has no work to do.
 */
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.BarringRepository;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.FournisseurGrouping
{
    public class FournisseurYarnCarrierViewModel : BindingBase
    {
        public FournisseurYarnCarrierViewModel(FournisseurGroupViewModel parentViewModel, ITableItemYcViewModel tableItemYcViewModel)
        {
            ParentViewModel = parentViewModel;
            TableItemYcViewModel = tableItemYcViewModel;
        }

        public FournisseurGroupViewModel ParentViewModel { get; }

        public ITableItemYcViewModel TableItemYcViewModel { get; }

        public void Cleanup()
        {
        }
    }
}
