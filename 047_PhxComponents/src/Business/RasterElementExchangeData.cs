using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Business
{
    /// <summary>
    /// What the raster form update takes over from a recalculated shape (written: no file held
    /// it): the border ranges to exchange, the raster mode, and, when a new raster element was
    /// built, the element and its offset to the shape's place in the pattern.
    /// </summary>
    public class RasterElementExchangeData
    {
        public IPatternElementData RasterElement { get; set; }

        public List<BorderDataExchangeRange> BorderDataExchangeRangeList { get; set; }

        public Position<int> PositionOffset { get; set; }

        public RasterFormMode Mode { get; set; }
    }
}
