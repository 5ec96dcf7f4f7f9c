/*
 * A plain value record that pairs a grid line with a grid point and six float fields.
 */
using Phx.Infrastructure.Graphics;
using static Phx.Components.UI.Views.GA_Processor.GA_Types;
using System.Runtime;

namespace Phx.Components.UI.Views.GA_Processor
{
    public struct LinePointPair
    {
        public GA_GridLine Line;
        public GA_GridPoint Point;
        public float U;
        public float T;
        public float DX;
        public float DY;
        public float NX;
        public float NY;
        /// <summary>
        /// Clear drops only the line reference and leaves the point and floats unchanged, while
        /// ClearAll resets every field. Because this is a struct, either call changes only the copy
        /// it is invoked on.
        /// </summary>
        public void Clear()
        {
            Line = null;
        }
        public void ClearAll()
        {
            Line = null;
            Point = null;
            U = 0;
            T = 0;
            DX = 0;
            DY = 0;
            NX = 0;
            NY = 0;
        }
    }
}
