using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using System;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node
{
    /// <summary>
    /// View model of a <see cref="INarrowingRef"/>
    /// </summary>
    public interface INarrowingRefViewModel : IRepositoryBindingBase, IFillingKnittingElement
    {
        /// <summary>
        /// Gets the default increase of <see cref="INarrowingRef"/>.
        /// </summary>
        int DefaultIncrease { get; }

        /// <summary>
        /// Gets the default look of narrowing.
        /// </summary>
        ShapeNarrowingLook DefaultShapeNarrowingLook { get; }

        /// <summary>
        /// Get the default width of <see cref="INarrowingRef"/>.
        /// </summary>
        ushort DefaultWidth { get; }

        /// <summary>
        /// Gets the increase in stitches for the new needles to come at each side.
        /// </summary>
        /// <remarks>
        /// A narrowing takes place at the right border.
        /// </remarks>
        int? Increase { get; set; }

        /// <summary>
        /// Gets the look of narrowing.
        /// </summary>
        ShapeNarrowingLook? ShapeNarrowingLook { get; set; }

        /// <summary>
        /// The width of the narrowing, i.e. the number of stitches that are taken into account when narrowing.
        /// </summary>
        ushort? Width { get; set; }

        /// <summary>
        /// Will be raised if something inside of the <see cref="INarrowingRef"/> changed.
        /// </summary>
        event EventHandler<EventArgs<NarrowingRefProperties>> ItemChanged;
    }
}
