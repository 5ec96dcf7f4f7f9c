using System;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node
{
    /// <summary>
    /// View model of a <see cref="IMultiStepWideningItemRef"/>
    /// </summary>
    public interface IMultiStepWideningItemRefViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// See <see cref="ITableItemMultiStepWideningItemRefViewModel.PropertyChangedAction"/>
        /// </summary>
        event EventHandler<EventArgs<MultiStepWideningItemRefProperties>> ItemChanged;

        /// <summary>
        /// The distance in stitches of the steppings seen from the border.
        /// </summary>
        short Distance { get; set; }

        /// <summary>
        /// Gets the maximum valid value for <see cref="Distance"/>.
        /// </summary>
        ushort MaxDistanceValue { get; }

        /// <summary>
        /// Gets the minimum valid value for <see cref="Distance"/>.
        /// </summary>
        short MinDistanceValue { get; }

        /// <summary>
        /// Index is always right side of row.
        /// </summary>
        ushort Index { get; set; }

        /// <summary>
        /// Indicates how narrowing/widening segments are handled when they collide.
        /// </summary>
        ShapeOverlapWidthWidening ShapeOverlapWidthWidening { get; set; }

        /// <summary>
        /// Gets the <see cref="IMultiStepWideningItemRef"/>.
        /// </summary>
        IMultiStepWideningItemRef DataItem { get; }
    }
}
