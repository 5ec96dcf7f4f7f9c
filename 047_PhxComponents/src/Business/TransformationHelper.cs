using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using System.Collections.Generic;


namespace Phx.Components.Business
{
    /// <summary>
    /// Helps when transforming one structure to the other.
    /// </summary>
    internal class TransformationHelper
    {
        /// <summary>
        /// The source min X coordinate.
        /// </summary>
        public int SrcMinX { get; set; }

        /// <summary>
        /// The source min Y coordinate.
        /// </summary>
        public int SrcMinY { get; set; }

        /// <summary>
        /// The source max X coordinate.
        /// </summary>
        public int SrcMaxX { get; set; }

        /// <summary>
        /// The source max Y coordinate.
        /// </summary>
        public int SrcMaxY { get; set; }

        /// <summary>
        /// The destination min X coordinate.
        /// </summary>
        public int DestMinX { get; set; }

        /// <summary>
        /// The destination min Y coordinate.
        /// </summary>
        public int DestMinY { get; set; }

        /// <summary>
        /// The destination max X coordinate.
        /// </summary>
        public int DestMaxX { get; set; }

        /// <summary>
        /// The destination max Y coordinate.
        /// </summary>
        public int DestMaxY { get; set; }

        /// <summary>
        /// Destination dimension.
        /// </summary>
        public Dimension<int> DestDimension { get { return new Dimension<int>(this.DestMaxX - this.DestMinX + 1, this.DestMaxY - this.DestMinY + 1); } }

        /// <summary>
        /// Pattern element.
        /// </summary>
        public IPatternElementData SrcPatternElement { get; set; }

        /// <summary>
        /// Matcher to match source pattern index to destination pattern index.
        /// </summary>
        public Dictionary<int, Position<int>[]> SrcDestMatcher = new Dictionary<int, Position<int>[]>();
    }
}
