/*
 * Holds one yarn area's rows, spans and colors, plus its knitting costs and graph indices in two
 * directions, forward and reverse, each with its own entry and exit span. Costs start at
 * long.MaxValue and node and edge indices at -1, and keep those values until they are assigned.
 * CostsToOtherAreas holds the transition costs from this area's exits to other areas' entries.
 */
using System.Collections.Generic;

namespace Phx.Components.Technic
{
    class YarnAreaDescriptor
    {
        internal bool YarnAreaIsValid = true;
        internal int Color;
        internal int YarnColor;
        internal int FirstRow;
        internal int LastRow;
        internal long CostForward;
        internal long CostReverse;
        internal int MagazinOrTechnicOrYcColorIndex;
        internal LinkedYarnSegmentSpan[] Spans;
        internal List<UIYarnArea> UiYarnAreas;

        internal LinkedYarnSegmentSpan ForwardFirstSpan;
        internal LinkedYarnSegmentSpan ReverseFirstSpan;
        internal LinkedYarnSegmentSpan ForwardLastSpan;
        internal LinkedYarnSegmentSpan ReverseLastSpan;

        /// <summary>
        /// long.MaxValue marks a cost that has not been computed or cannot be reached.
        /// </summary>
        internal long CostToKnitInToForwardEntry = long.MaxValue;
        internal long CostToKnitInToReverseEntry = long.MaxValue;
        internal long CostToKnitOutFromForwardExit = long.MaxValue;
        internal long CostToKnitOutFromReverseExit = long.MaxValue;
        /// <summary>
        /// -1 marks a node or edge that has not been assigned.
        /// </summary>
        internal int nodeIndexForwardEntry = -1;
        internal int nodeIndexReverseEntry = -1;
        internal int nodeIndexForwardExit = -1;
        internal int nodeIndexReverseExit = -1;
        internal int edgeIndexForward = -1;
        internal int edgeIndexReverse = -1;
        internal int ForwardEntryNodeIndex, ReverseEntryNodeIndex;
        internal int ForwardExitNodeIndex, ReverseExitNodeIndex;
        internal int YarnAreaIndex = -1;

        internal CostToOtherArea[] CostsToOtherAreas;
        /// <summary>
        /// Cost of leaving this area by either exit and entering another area by either entry; in
        /// ToString, long.MaxValue is shown as "Inf".
        /// </summary>
        internal struct CostToOtherArea
        {
            internal long fromForwardExitToForwardEntry;
            internal long fromReverseExitToForwardEntry;
            internal long fromForwardExitToReverseEntry;
            internal long fromReverseExitToReverseEntry;

            public override string ToString()
            {
                string retval = "";
                retval += "FF:" + (fromForwardExitToForwardEntry == long.MaxValue ? "Inf" : fromForwardExitToForwardEntry.ToString());
                retval += " FR:" + (fromForwardExitToReverseEntry == long.MaxValue ? "Inf" : fromForwardExitToReverseEntry.ToString());
                retval += " RF:" + (fromReverseExitToForwardEntry == long.MaxValue ? "Inf" : fromReverseExitToForwardEntry.ToString());
                retval += " RR:" + (fromReverseExitToReverseEntry == long.MaxValue ? "Inf" : fromReverseExitToReverseEntry.ToString());

                return retval;
            }
        }

        internal int flowForward, flowReverse;


        /// <summary>
        /// Reads Spans[0], so Spans must be nonempty; columns print doubled, and costs still at
        /// long.MaxValue print as their full digits.
        /// </summary>
        public override string ToString()
        {
            return "Color: " + Color.ToString() + " rows: (" + FirstRow.ToString("D4") + "-" + LastRow.ToString("D4") + ") cols: (" + Spans[0].LeftColTimes2.ToString("D4") + "-" + Spans[0].RightColTimes2.ToString("D4") + ") KI: (" + CostToKnitInToForwardEntry.ToString("D5") + ", " + CostToKnitInToReverseEntry.ToString("D5") + ") KO: (" + CostToKnitOutFromForwardExit.ToString("D5") + ", " + CostToKnitOutFromReverseExit.ToString("D5") + ")";
        }

        internal int YcAreaIndex;
    }
}
