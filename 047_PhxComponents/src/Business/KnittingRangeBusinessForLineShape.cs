/*
 * Line-shape counterpart of the grading knitting range business: the base receives a
 * ShapingLineShape, and Shaping hides the base property with that type.
 */
using Phx.Components.Business.Base;
using Phx.Components.Business.LineShape;

namespace Phx.Components.Business;

internal class KnittingRangeBusinessForLineShape : KnittingRangeBusinessBase, IKnittingRangeBusinessForLineShape
{
    internal KnittingRangeBusinessForLineShape(ShapingLineShape shaping)
        : base(shaping)
    {
    }

    public new ShapingLineShape Shaping
    {
        get { return base.Shaping as ShapingLineShape; }
    }
}
