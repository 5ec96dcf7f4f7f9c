/*
 * Bundles one shape with its size data and knitting technology, which are fixed at construction.
 * Settable properties for design state, mapping flag, form, piece count and stitch density key
 * start as null, false or zero until assigned.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    #region RasteredFormElement classes

    internal class RasteredShapeItem
    {
        /// <summary>
        /// Arguments are stored without null checks and cannot be replaced afterwards, since the
        /// matching properties have no setters.
        /// </summary>
        public RasteredShapeItem(ISingleShapeData singleShape, IShapeSizeData shapeSize, KnittingTechnology knittingTechnology)
        {
            this.SingleShape = singleShape;
            this.ShapeSize = shapeSize;
            this.KnittingTechnology = knittingTechnology;
        }

        public ISingleShapeData SingleShape { get; }
        public IShapeSizeData ShapeSize { get; }
        public IDesignStateData? DesignState { get; set; }
        public KnittingTechnology KnittingTechnology { get; }
        public bool IsMapped { get; set; }
        public IPatternElementData? Form { get; set; }
        /// <summary>
        /// Starts at zero, and any integer is accepted, including a negative one.
        /// </summary>
        public int NumberOfPiecesToKnit { get; set; }
        public Key16 StitchDensityKey { get; set; }

    }
    #endregion RasteredFormElement classes
}
