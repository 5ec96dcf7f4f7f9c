/*
 * Move-shape drawing tool fixed at two graspers. Its hit-point algorithm override is empty, so it
 * contributes no hit-point calculation of its own beyond the Drawing2 base.
 */
namespace Phx.Components.Native.Drawing
{
    public class Drawing2MoveShape : Drawing2, IDrawing2MoveShape
    {
        public override int MaxGraspers
        {
            get
            {
                return 2;
            }
        }

        public override bool HasFixedNumberOfGraspers
        {
            get
            {
                return true;
            }
        }

        public Drawing2MoveShape()
            : base(DrawingToolKind.MoveShape)
        {
        }

        protected override void CalculateHitPointsAlgorithm()
        {
        }
    }
}
