using Phx.Infrastructure.Graphics;

namespace Phx.Components.UI.Views.GA_Processor
{
    public class GA_Intersection
    {
        public GA_GridLine L1;
        public GA_GridLine L2;
        public bool L2IsTop;   // ignored in UpdateZInfo since we are allready in one of the UpdateZInfoInt implementations
        public byte ZIndex;
        public float U1, U2;  // parameter values on the lines corresponding to the intersection point
        public bool Undecideable;
        public uint Index;    // 0 <= Index < total number of intersections

        /// <summary>
        /// Index takes the grid counter after incrementing it. Without a grid it stays 0. U1 and U2
        /// hold float.MinValue until they are set.
        /// </summary>
        public GA_Intersection(GA_OrderGrid grid, GA_GridLine l1, GA_GridLine l2, bool l2IsTop)
        {
            L1 = l1;
            L2 = l2;
            L2IsTop = l2IsTop;
            if (grid != null)
            {
                Index = ++grid.IntersectionIndex;
            }
            U1 = float.MinValue;
            U2 = float.MinValue;
            Undecideable = false;
        }

        public override string ToString()
        {
            return "Int(" + Index.ToString() + "):" + L1.Index.ToString() + " X " + L2.Index.ToString();
        }
    }
}
