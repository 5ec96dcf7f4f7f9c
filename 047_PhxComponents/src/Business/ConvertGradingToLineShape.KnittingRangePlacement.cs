using System.Collections.Generic;
using Phx.Components.Data;

namespace Phx.Components.Business
{
    internal partial class ConvertGradingToLineShape
    {
        /// <summary>
        /// A knitting range copied for one total placement height (written: no file held it): the
        /// source range keys mapped to the copies' keys and the stitch heights of the placement.
        /// </summary>
        private struct KnittingRangePlacement
        {
            public Dictionary<Key16, Key16> KnittingRangeKeyMapping;
            public int[] StitchHeights;
        }
    }
}
