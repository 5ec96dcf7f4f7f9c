/*
 * Holds per-instance settings for this partial check class: one array of symbol IDs and six
 * boolean flags.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    public partial class KECheck : IKECheck
    {
        /// <summary>
        /// Starts as null until some code assigns it.
        /// </summary>
        private SymbolId[] allowedSymbolsInRepeatRow;
        /// <summary>
        /// Like the five flags below, this starts as false until set.
        /// </summary>
        private bool doCheckSearchAttribsOutOfTiles;
        private bool doCheckNeedleRangeMarks;
        private bool doCheckDelayedCastOff;
        private bool doCheckRepeatAndSearchRanges;
        private bool doCheckJacFadeOutProperties;
        private bool doCheckDefinitionColorWithUseOfConnectionSymbol;
    }
}
