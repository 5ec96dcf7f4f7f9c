/*
 * An immutable record that pairs a single-shape data view model with a usage count and the
 * knitting-range wrapper view model it belongs to. All three values are set once in the
 * constructor and exposed through get-only properties, so no change notifications are raised.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

namespace Phx.Components.UI.VmControls.Common.Tables.KnittingRange
{
    public class KnittingRangeUsageDisplayViewModel : BindingBase
    {
        public KnittingRangeUsageDisplayViewModel(TableItemKnittingRangeWrapperViewModel parentViewModel, ISingleShapeDataViewModel singleShapeDataViewModel, int usages)
        {
            ParentViewModel = parentViewModel;
            SingleShapeDataViewModel = singleShapeDataViewModel;
            Usages = usages;
        }

        public TableItemKnittingRangeWrapperViewModel ParentViewModel { get; }

        /// <summary>
        /// This is the count passed to the constructor, unchanged. Zero or negative values are kept
        /// as given.
        /// </summary>
        public int Usages { get; }

        public ISingleShapeDataViewModel SingleShapeDataViewModel { get; }
    }
}
