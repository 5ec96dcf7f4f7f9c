using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node
{
    /// <summary>
    /// View model of a <see cref="IWideningRef"/>
    /// </summary>
    public interface IWideningRefViewModel : IRepositoryBindingBase, IFillingKnittingElement
    {
        /// <summary>
        /// Gets the default increase of <see cref="IWideningRef"/>.
        /// </summary>
        int DefaultIncrease { get; }

        /// <summary>
        /// Gets the default overlap width of widening.
        /// </summary>
        ShapeOverlapWidthWidening DefaultShapeOverlapWidthWidening { get; }

        /// <summary>
        /// Get the default width of <see cref="IWideningRef"/>.
        /// </summary>
        ushort DefaultWidth { get; }

        /// <summary>
        /// Gets the increase in stitches for the new needles to come at each side.
        /// </summary>
        /// <remarks>
        /// A widening takes place at the right border.
        /// </remarks>
        int? Increase { get; set; }

        /// <summary>
        /// Gets the overlap width of widening.
        /// </summary>
        ShapeOverlapWidthWidening? ShapeOverlapWidthWidening { get; set; }

        /// <summary>
        /// The width of the widening, i.e. the number of stitches that are taken into account when widening.
        /// </summary>
        ushort? Width { get; set; }

        /// <summary>
        /// Will be raised if something inside of the <see cref="IWideningRef"/> changed.
        /// </summary>
        event EventHandler<EventArgs<WideningRefProperties>> ItemChanged;
    }
}
