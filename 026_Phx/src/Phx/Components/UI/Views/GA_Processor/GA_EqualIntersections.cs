using System.Collections.Generic;

namespace Phx.Components.UI.Views.GA_Processor
{
    /// <summary>
    /// Groups intersections that count as equal. The list starts empty, and P, L and Parent stay
    /// null until assigned.
    /// </summary>
    public class GA_EqualIntersections
    {
        public LinkedList<GA_Intersection> Intersections; // any two elements of this list are considered to be equal
        public GA_GridPoint P;
        public GA_GridLine L;          // at least one of P and L will be null
        public GA_EqualIntersections Parent;


        public GA_EqualIntersections()
        {
            Intersections = new LinkedList<GA_Intersection>();
        }

    }
}
