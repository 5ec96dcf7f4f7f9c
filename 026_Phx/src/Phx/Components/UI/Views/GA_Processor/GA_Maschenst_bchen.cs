/*
 * Chains stitch-column records through Next so that merged columns share one representative at the
 * end of the chain, and that node's CurrentLayer applies to all of them. Both lookups walk to the
 * last node, then repoint every node on the walked path straight at it, so later lookups take a
 * single hop.
 */
using System.Collections.Generic;

namespace Phx.Components.UI.Views.GA_Processor
{
    public class GA_Maschenstäbchen
    {
        public GA_Maschenstäbchen Next;
        public GA_GridPoint.GridPointLayer CurrentLayer;
        public LinkedList<GA_Intersection> UndecidableIntersections;
        public GA_Maschenstäbchen()
        {
            Next = null;
            UndecidableIntersections = new LinkedList<GA_Intersection>();
        }

        public GA_GridPoint.GridPointLayer GetTopLayer()
        {
            if (Next == null)
                return CurrentLayer;

            GA_Maschenstäbchen last = this;
            // Move to the end of the chain
            while (last.Next != null)
                last = last.Next;

            // Path compression: Update all nodes to point directly to last
            if (Next != last)
            {
                GA_Maschenstäbchen curr = this;
                while (curr.Next != null)
                {
                    GA_Maschenstäbchen nextNode = curr.Next;
                    curr.Next = last;
                    curr = nextNode;
                }
            }

            return last.CurrentLayer;
        }

        /// <summary>
        /// Uses the same walk and compression as GetTopLayer but returns the end node itself, or
        /// this node when it has no Next.
        /// </summary>
        public GA_Maschenstäbchen GetTopStäbchen()
        {
            if (Next == null)
                return this;

            GA_Maschenstäbchen last = this;
            // Move to the end of the chain
            while (last.Next != null)
                last = last.Next;

            // Path compression: Update all nodes to point directly to last
            if (Next != last)
            {
                GA_Maschenstäbchen curr = this;
                while (curr.Next != null)
                {
                    GA_Maschenstäbchen nextNode = curr.Next;
                    curr.Next = last;
                    curr = nextNode;
                }
            }

            return last;
        }
    }
}
