using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node
{
    /// <summary>
    /// View model of a <see cref="ISteppingPresetRef"/>
    /// </summary>
    public interface ISteppingPresetRefViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// See <see cref="ITableItemSteppingPresetRefViewModel.PropertyChangedAction"/>
        /// </summary>
        event EventHandler<EventArgs<SteppingPresetRefProperties>> ItemChanged;

        /// <summary>
        /// Gets the height of the step when forming a narrowing.
        /// </summary>
        int StepHeightNarrowing { get; set; }

        /// <summary>
        /// Gets the height of the step when forming a widening.
        /// </summary>
        int StepHeightWidening { get; set; }

        /// <summary>
        /// Gets the width in stitches of a narrowing step.
        /// </summary>
        int StepWidthNarrowing { get; set; }

        /// <summary>
        /// Gets the width of the step when forming a widening.
        /// </summary>
        int StepWidthWidening { get; set; }
    }
}
