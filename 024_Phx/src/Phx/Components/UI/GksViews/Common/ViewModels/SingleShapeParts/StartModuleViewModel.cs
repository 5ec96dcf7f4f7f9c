/*
 * Exposes a single shape's start data as a shape part. The start data reference is read once, in
 * the constructor, from the shape's fabric piece.
 */
using Phx.Components.Business;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts
{
    public class StartModuleViewModel : SingleShapePartViewModel
    {
        public StartModuleViewModel(GksSingleShapeViewModel gksSingleShapeViewModel) : base(gksSingleShapeViewModel)
        {
            // The property has no setter, so if the fabric piece is later given another start data
            // reference, this view model keeps the old one.
            StartDataRefViewModel = gksSingleShapeViewModel.SingleShapeDataViewModel.FabricPieceViewModel.StartDataRefViewModel;
        }
        public IStartDataRefViewModel StartDataRefViewModel { get;}
    }
}
