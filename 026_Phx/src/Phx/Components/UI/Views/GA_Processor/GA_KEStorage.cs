/*
 * Holds a list of intersection crosses, each with a colour, a position and its intersection. The
 * constructor leaves the list null.
 */
using System.Collections.Generic;

namespace Phx.Components.UI.Views.GA_Processor
{
    public class GA_KEStorage
    {
        public LinkedList<IntersectionCross> IntersectionCrosses;

        public class IntersectionCross {
            public int Color;
            public float X, Y;
            public GA_Intersection Int;
        }

        public GA_KEStorage()
        {
        }
    }
}
