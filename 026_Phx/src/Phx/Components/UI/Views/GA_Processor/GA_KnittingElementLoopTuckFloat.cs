/*
 * Models a loop or tuck stitch on a knitting grid. It holds the stitch's row, column and bed,
 * links to its neighbors, and the indices of the polygon and wale it belongs to. The head position
 * is resolved on demand by HeadCoordinates: the base of the loop above comes first, then an
 * attached head grid point, then a fallback at (KnitCol, HeadY). GetHeadControlPoints follows the
 * same precedence. Subclasses supply the float endpoints and ending kinds, while GetIndex and
 * KEIndex pack the grid position into integers.
 */
using System;

using Phx.Infrastructure.Graphics;


namespace Phx.Components.UI.Views.GA_Processor
{
    public abstract class GA_KnittingElementLoopTuckFloat : GA_KnittingElement
    {
        public int RenderingBufferIndex;
        public GA_KnittingElementLoop UpperNeighbor;
        public GA_GridPoint HeadPoint;
        public GA_GridLine LeftFloatLine;
        public GA_GridLine RightFloatLine;
        public int KnitRow;
        public short KnitCol;
        public short Bed;   // 1: F, 2:B
        public float HeadY;
        public GA_KnittingElementLoopTuckFloat LeftNeighbor;
        public GA_KnittingElementLoopTuckFloat RightNeighbor;

        // Index of polygon containing this element (-1 if not part of any polygon)
        public int PolygonIndex;

        // Index of wale containing this element (-1 if not part of any wale)
        public int WaleIndex;
        // Layer relative to other Head points.
        public int HeadLayer;
        public int VisualRow;

        public override string ToString()
        {
            return Typ.ToString() + " r:" + KnitRow + " c:" + KnitCol;
        }

        public GA_KnittingElementLoopTuckFloat(KnittingElementType typ, int row, short col, short bed, int fdfIndex, int visualRow, int designColor) : base(typ, fdfIndex, designColor)
        {
            UpperNeighbor = null;
            HeadPoint = null;
            VisualRow = visualRow;
            KnitRow = row;
            KnitCol = col;
            Bed = bed;
            HeadY = 0;
            PolygonIndex = -1;  // Not in any polygon initially
            WaleIndex = -1;     // Not in any wale initially
        }


        /// <summary>
        /// Precedence matters here: when a loop sits above, the head is placed at that loop's base
        /// so the two stitches meet. In the fallback case the column number is used directly as the
        /// X coordinate.
        /// </summary>
        public FloatVector2d HeadCoordinates()
        {
            if (UpperNeighbor != null)
                return UpperNeighbor.BaseCoordinates();
            else if (HeadPoint != null)
                return HeadPoint.NewPos;
            else return new FloatVector2d(
                    (float)this.KnitCol,
                    HeadY);
        }

        public abstract void GetFloatEndpoints(out FloatVector2d leftControlPoint, out FloatVector2d rightControlPoint);

        public abstract GA_GridPoint GetFloatLineEndpoint();

        public abstract FloatVector2d GetFloatEndpoint();

        public abstract GA_Types.FloatEndingKind GetLeftFloatKind();
        public abstract GA_Types.FloatEndingKind GetRightFloatKind();

        public uint GetIndex(int numRows, int numCols, int numBeds)
        {
            // Row-major index in which the bed varies fastest. For example, with numCols 10,
            // numBeds 2, row 3, col 4 and bed 1, it gives 3*20 + 4*2 + 1 = 69.
            return (uint)(KnitRow * numCols * numBeds + KnitCol * numBeds + Bed);
        }


        /// <summary>
        /// Virtual method to get head control points.
        /// This will be overridden by concrete classes.
        /// </summary>
        public virtual void GetHeadControlPoints(out FloatVector2d leftControlPoint, out FloatVector2d rightControlPoint)
        {
            // Head control points are currently dependent directly on X,Y so independent of neighbor.
            if (UpperNeighbor != null)
            {
                // Reusing the upper loop's base control points makes this head's curve join that
                // loop's base curve exactly.
                leftControlPoint = UpperNeighbor.leftBaseControlPoint;
                rightControlPoint = UpperNeighbor.rightBaseControlPoint;
                return;
            }
            else if (this is GA_KnittingElementTuck)
            {
                var headCoords = HeadCoordinates();
                // Tuck heads get a fixed half-unit-wide span centered on the head: for example,
                // head (5, 2) yields control points (4.75, 2) and (5.25, 2).
                leftControlPoint = headCoords + new FloatVector2d(-0.25f, 0);
                rightControlPoint = headCoords + new FloatVector2d(0.25f, 0);
                return;
            }
            else
            {
                GA_KnittingElementLoop loop = this as GA_KnittingElementLoop;
                // With no upper neighbor, a loop's head control points are its own base control
                // points shifted up by one unit in Y.
                leftControlPoint = loop.leftBaseControlPoint + new FloatVector2d(0, 1.0f);
                rightControlPoint = loop.rightBaseControlPoint + new FloatVector2d(0, 1.0f);
            }
        }

        /// <summary>
        /// Bed goes in bit 31, KnitCol starts at bit 18, and KnitRow fills the low bits. For
        /// example, bed 1, col 3 and row 5 give 0x800C0005.
        /// </summary>
        public uint KEIndex => this != null ? (uint)Bed << 31 | (uint)(KnitCol << 18) | (uint)KnitRow : uint.MaxValue;

        public uint KEFlags => 0x0;
    }
}
