using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.Data;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.NewSinglePattern
{
    /// <summary>
    /// The fixed Guid identifies this KW contract for COM interop and must stay unique.
    /// </summary>
    [Guid("3B50B3F8-46EE-41D0-877B-DC77CB6C831F")]
    public interface INewSingleKwPatternDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        /// <summary>
        /// Init creates the pattern inside the given group of the order.
        /// </summary>
        void Init(IOrderDataViewModel orderDataViewModel, Key16 groupKey);

        /// <summary>
        /// InitForSingleShapePlacement is used when the pattern is placed on a single shape.
        /// </summary>
        void InitForSingleShapePlacement(IOrderDataViewModel orderDataViewModel, ISingleShapeDataViewModel singleShapeDataViewModel);

        /// <summary>
        /// Gets only the relevant (part) data to describe the new KW jacquard.
        /// For creation of a new single pattern data - here the KW jacquard, please use ResultSinglePatternViewModel.
        /// </summary>
        [CanBeNull]
        ISinglePatternDataViewModel? ResultSinglePatternViewModel { get; }
    }
}
