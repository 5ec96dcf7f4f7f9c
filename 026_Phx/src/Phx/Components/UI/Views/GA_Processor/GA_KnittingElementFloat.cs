/*
 * Represents a float element whose endpoint is its head. Its head control points come from
 * connectionKE when that is set, and otherwise sit 0.25 to either side of the head. Both float
 * ending kinds are fixed to the tuck-top kinds, and the float endpoints are the same as the head
 * control points.
 */
using Phx.Infrastructure.Graphics;

namespace Phx.Components.UI.Views.GA_Processor
{

    public class GA_KnittingElementFloat : GA_KnittingElementLoopTuckFloat
    {
        /// <summary>
        /// When non-null, this element's head control points replace the float's own.
        /// </summary>
        public GA_KnittingElementLoopTuckFloat connectionKE;

        public GA_KnittingElementFloat(int row, short col, short bed, int fdfIndex, ushort visualRow, int designColor) :
            base(KnittingElementType.Flottung, row, col, bed, fdfIndex, visualRow, designColor)
        {
            // The head row is the visual row passed in.
            HeadY = visualRow;
        }

        public override FloatVector2d GetFloatEndpoint() {
            return HeadCoordinates();
        }

        public override GA_Types.FloatEndingKind GetLeftFloatKind()
        {
            return GA_Types.FloatEndingKind.Ending_LeftTuckTop;
        }

        public override GA_Types.FloatEndingKind GetRightFloatKind()
        {
            return GA_Types.FloatEndingKind.Ending_RightTuckTop;
        }

        /// <summary>
        /// Without connectionKE, a head at (4,2) gives left (3.75,2) and right (4.25,2).
        /// </summary>
        public override void GetHeadControlPoints(out FloatVector2d leftControlPoint, out FloatVector2d rightControlPoint)
        {
            if (null != connectionKE)
            {
                connectionKE.GetHeadControlPoints(out leftControlPoint, out rightControlPoint);
            }
            else
            {
                FloatVector2d c = HeadCoordinates();
                leftControlPoint = c + new FloatVector2d(-0.25f, 0);
                rightControlPoint = c + new FloatVector2d(0.25f, 0);
            }
        }

        /// <summary>
        /// Without HeadPoint, each call builds a new, unregistered point at (KnitCol, HeadY) with
        /// Index UInt32.MaxValue, so two calls return different instances.
        /// </summary>
        public override GA_GridPoint GetFloatLineEndpoint()
        {
            if (null != HeadPoint)
            {
                return HeadPoint;
            }
            else
            {
                return new GA_GridPoint(null, KnitCol, HeadY, KnitRow, KnitCol);  // sadly, lines are directed from P1 to P2.
            }
        }

        /// <summary>
        /// Float endpoints are the same as the head control points.
        /// </summary>
        public override void GetFloatEndpoints(out FloatVector2d leftControlPoint, out FloatVector2d rightControlPoint)
        {
            GetHeadControlPoints(out leftControlPoint, out rightControlPoint);
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
