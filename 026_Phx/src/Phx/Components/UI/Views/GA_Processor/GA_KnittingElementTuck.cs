/*
 * A tuck stitch whose floats end at its head on both sides. The float endpoint, control points and
 * line endpoint all come from the head position resolved by the base class, and both ending kinds
 * are tuck-top variants.
 */
using Phx.Infrastructure.Graphics;

namespace Phx.Components.UI.Views.GA_Processor
{
    public class GA_KnittingElementTuck : GA_KnittingElementLoopTuckFloat
    {
        public GA_KnittingElementTuck(KnittingElementType typ, int row, short col, short bed, int fdfIndex, ushort visualRow, int designColor) : base(typ, row, col, bed, fdfIndex, visualRow, designColor)
        {
        }

        public override FloatVector2d GetFloatEndpoint()
        {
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

        public override GA_GridPoint GetFloatLineEndpoint()
        {
            if (this.HeadPoint != null)
                return this.HeadPoint;
            else return new GA_GridPoint(null, this.KnitCol, HeadY, this.KnitRow, this.KnitCol);
        }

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
