/*
 * Groups the design color, yarn carrier color, plating yarn carrier and multi-system yarn carrier
 * view models for one tool tip; all four are settable and may be left null.
 */
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.MultiSystemYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.PlatingYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

namespace Phx.Components.UI.YcView.ViewModels {
    public class YarnAreaToolTipInformation {
        public ITableItemColorViewModel DesignColorViewModel { get; set; }
        public ITableItemColorViewModel YarnCarrierColorViewModel { get; set; }
        public ITableItemPlatingYarnCarrierViewModel PlatingYarnCarrierViewModel { get; set; }
        public ITableItemMultiSystemYarnCarrierViewModel MultiSystemYarnCarrierViewModel { get; set; }
    }
}
