/*
 * Computes knit-in and knit-out marks for one single pattern of an order and writes them back into
 * pattern state. The interface Run and the static recolor variant share one pipeline. Each builds
 * a ColorFactory for the order, stores carrier assignments at technic colors, finds spans, expands
 * their colors, creates knit-in/out using the pattern's position in the order, and then writes the
 * result. Run works on the state given to SetStateData, so SetStateData must be called first. The
 * recolor variant instead works on the order's RecolorSlimState, limited to the pattern's rows.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;


namespace Phx.Components.Technic
{
    public class MarkKnitInAndKnitOut : IMarkKnitInAndKnitOut
    {
        /// <summary>
        /// Set only by SetStateData; Run reads both fields without checks.
        /// </summary>
        private IStateDataBase stateData;
        private List<EvidenceMessage> messages;
        private ISinglePatternData singlePattern;

        public void SetStateData(IStateDataBase stateData, ISinglePatternData singlePattern)
        {
            this.stateData = stateData;
            this.singlePattern = singlePattern;
        }

        bool IMarkKnitInAndKnitOut.Run()
        {
            // Rebuilt on every Run and never filled in this class, so GetMessages returns an empty
            // list after Run and null before the first Run.
            messages = new List<EvidenceMessage>();
            var colorFactory = new ColorFactory(singlePattern.Order, false);

            colorFactory.StoreAssignedYarnCarriersAtTechnicColors();
            var spansOfOrder = YarnColorAndCarrierUtils.FindSpans(stateData, null, -1, colorFactory, null, YarnColorAndCarrierUtils.FindSpansInputRule.YCColorsDesignColors);

            YarnColorAndCarrierUtils.ExpandColorsOfSpans(spansOfOrder, colorFactory, true, null);

            // Get the caller pasing index
            int singlePatternIndex = new List<ISinglePatternData>(singlePattern.Order.OrderedSinglePatterns).IndexOf(singlePattern);
            // IndexOf gives -1 when the pattern is not among the order's OrderedSinglePatterns,
            // and that value is passed on unchanged.
            YarnColorAndCarrierUtils.CreateKnitInAndOut(spansOfOrder, singlePatternIndex, colorFactory, null);

            // The null row argument means the whole given state is written, unlike the recolor
            // path, which passes its row indices.
            YarnColorAndCarrierUtils.WriteKnitInAndOutToPattern(spansOfOrder, stateData, null);
            return true;
        }

        IEnumerable<EvidenceMessage> IMarkKnitInAndKnitOut.GetMessages()
        {
            return messages;
        }

        public bool RecalculateDuringRecolor(ISinglePatternData pattern)
        {
            // Holds no instance state, so stateData set through SetStateData plays no part here.
            return MarkKnitInAndKnitOut.RecalculateDuringRecolor_Static(pattern);
        }

        internal static bool RecalculateDuringRecolor_Static(ISinglePatternData pattern)
        {
            var colorFactory = new ColorFactory(pattern.Order, false);

            colorFactory.StoreAssignedYarnCarriersAtTechnicColors();
            // The same row indices limit both the span search here and the write-back below, so
            // only this pattern's rows of the shared recolor state are touched.
            var spansOfOrder = YarnColorAndCarrierUtils.FindSpans(pattern.Order.RecolorSlimState, pattern.RowIndexsInRecolorSlimState, -1, colorFactory, null, YarnColorAndCarrierUtils.FindSpansInputRule.YCColorsDesignColors);
            YarnColorAndCarrierUtils.ExpandColorsOfSpans(spansOfOrder, colorFactory, true, null);

            // Get the caller pasing index
            int singlePatternIndex = new List<ISinglePatternData>(pattern.Order.OrderedSinglePatterns).IndexOf(pattern);
            YarnColorAndCarrierUtils.CreateKnitInAndOut(spansOfOrder, singlePatternIndex, colorFactory, null);

            YarnColorAndCarrierUtils.WriteKnitInAndOutToPattern(spansOfOrder, pattern.Order.RecolorSlimState, pattern.RowIndexsInRecolorSlimState);
            return true;
        }
    }
}
