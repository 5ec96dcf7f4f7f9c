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
    /// This Guid differs from the design single-pattern dialog Guid only in its last digit.
    /// </summary>
    [Guid("63AC1E05-851C-4911-80EF-2D16C5A97EE0")]
    public interface INewSinglePatternDialog : IDialogBase, ICleanup, IHotKeyClient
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
        /// Gets only the relevant (part) data to describe the new jacquard.
        /// For creation of a new single pattern data - here the MC jacquard, please use ResultSinglePatternViewModel.
        /// </summary>
        [CanBeNull]
        ISinglePatternDataViewModel? ResultSinglePatternViewModel { get; }
    }
}
