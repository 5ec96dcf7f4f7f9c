/*
 * Holds a directed link from one yarn segment span to the next, with its link type, uncoolness,
 * flow and color values. Links are either built directly, taking a running index from a shared
 * static counter, or created empty in bulk by CreateArray and then filled by Read. Chk4Differences
 * compares two links field by field and then recurses into their next spans.
 */
using Phx.Infrastructure.Datastructures;
using Phx.Components.Infrastructure.SequentialIO;

namespace Phx.Components.Technic
{
    public class SpanLink
    {
        public LinkedYarnSegmentSpan next;
        public bool connectionPointLink;
        public int uncoolnessFactor;
        public int Flow;

        // link with yarnSection!
        public SpanLinkType typ;

        public GenericDirectedGraph<YarnAreaCalculator.KnittingResolutionGraph.NodeInfo, YarnAreaCalculator.KnittingResolutionGraph.EdgeInfo>.Edge Edge;  // only for building the graph
        //and in the final graph (for knit in edges)
        // in case of an graph that results in strands beeing knit-in, this is outgoingPseudoEdge - otherwise incomingPseudoEdge
        public GenericDirectedGraph<YarnAreaCalculator.KnittingResolutionGraph.NodeInfo, YarnAreaCalculator.KnittingResolutionGraph.EdgeInfo>.Edge directKnitInEdge;
        public bool flatLink;
        public int flowUsed;

        // these are for determining the color of the yarn segment connected with this link
        public int color1;
        public int color2;

        public LinkedYarnSegmentSpan startSpan;

        public int linkIndex;

        public int displayLinkIndex;

        /// <summary>
        /// Shared by all instances; each call to the public constructor takes the current value and
        /// increments it, so the first link built gets index 0 and the next gets 1.
        /// </summary>
        internal static int LinkIndexCounter;

        public SpanLink(LinkedYarnSegmentSpan next, SpanLinkType typ, int uncoolness)
        {
            // A zero uncoolness marks the link as a connection point link; any other value,
            // including a negative one, leaves the flag false.
            this.connectionPointLink = (uncoolness == 0);
            this.uncoolnessFactor = uncoolness;
            this.Flow = 0;
            this.typ = typ;
            Edge = null;
            directKnitInEdge = null;
            flatLink = false;
            flowUsed = 0;

            color1 = 0;
            color2 = 0;
            this.next = next;
            this.linkIndex = LinkIndexCounter++;
        }

        /// <summary>
        /// Leaves every field at its default and does not take a value from the counter; Read fills
        /// in the fields afterwards.
        /// </summary>
        internal SpanLink() { }

        internal void Read(Phx.Components.Infrastructure.SequentialIO.TypedReader r, ImportArrays a)
        {
            int objectVersion = -1;

            int expectedVersion;
            r.ReadVersionHeader(182823434, out objectVersion, out expectedVersion);
            // Only object version 1 fills the fields; for any other version the link keeps its
            // defaults. The fields are read in a fixed order, so reordering these reads shifts
            // every later value.
            if (objectVersion == 1)
            {
                connectionPointLink = r.ReadBool();
                uncoolnessFactor = r.ReadInt();
                Flow = r.ReadInt();
                flowUsed = r.ReadInt();
                color1 = r.ReadInt();
                color2 = r.ReadInt();
                this.typ = (SpanLinkType)r.ReadInt();
                next = LinkedYarnSegmentSpan.ReadLink(r, a);
                flatLink = r.ReadBool();
                startSpan = LinkedYarnSegmentSpan.ReadLink(r, a);
                linkIndex = r.ReadInt();
                displayLinkIndex = r.ReadInt();
            }
        }

        internal static SpanLink ReadLink(Phx.Components.Infrastructure.SequentialIO.TypedReader r, ImportArrays a)
        {
            // A negative stored value stands for a null reference. Any other value indexes
            // a.spanLinks directly, so a stored 3 returns the fourth entry of that array.
            long ptrValue = r.ReadInt();
            if (ptrValue < 0)
                return null;
            else
                return a.spanLinks[ptrValue];
        }

        internal static SpanLink[] CreateArray(int nrOfElements)
        {
            SpanLink[] a = new SpanLink[nrOfElements];
            for (int i = 0; i < a.Length; i++)
            {
                a[i] = new SpanLink();
            }
            return a;
        }


        /// <summary>
        /// Each mismatch is passed to DebugSupport.HandleDifference with doThrow and the identical
        /// flag by reference, and the comparison then goes on into the next span.
        /// </summary>
        internal static void Chk4Differences(SpanLink yNative, SpanLink s2, bool doThrow, ref bool identical)
        {
            if (yNative.connectionPointLink != s2.connectionPointLink) DebugSupport.HandleDifference(doThrow, ref identical);
            if (yNative.uncoolnessFactor != s2.uncoolnessFactor) DebugSupport.HandleDifference(doThrow, ref identical);
            if (yNative.typ != s2.typ) DebugSupport.HandleDifference(doThrow, ref identical);
            if (yNative.flatLink != s2.flatLink) DebugSupport.HandleDifference(doThrow, ref identical);
            if (yNative.color1 != s2.color1) DebugSupport.HandleDifference(doThrow, ref identical);
            if (yNative.color2 != s2.color2) DebugSupport.HandleDifference(doThrow, ref identical);
            if (yNative.color2 != s2.color2) DebugSupport.HandleDifference(doThrow, ref identical);
            LinkedYarnSegmentSpan.Chk4Differences(yNative.next, s2.next, doThrow, ref identical, false);
            // this.startSpan is not needed - after loading, the start span of each link is already defined!
        }

        public override string ToString()
        {
            // Starts with the enum name of the link type and appends the next span's text only
            // when a next span is set.
            string result = this.typ.ToString();
            if (next != null)
                result += " " + next.ToString();
            return result;
        }


    }
}
