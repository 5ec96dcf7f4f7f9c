/*
 * Grading variant of the knitting range business: it hands a ShapingGrading to the base and
 * re-exposes Shaping with that narrower type through an as-cast.
 */
using Phx.Components.Business.Base;
using Phx.Components.Business.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;

namespace Phx.Components.Business;

internal class KnittingRangeBusinessForGrading : KnittingRangeBusinessBase, IKnittingRangeBusinessForGrading
{
    internal KnittingRangeBusinessForGrading(ShapingGrading shaping)
            : base(shaping)
    {
    }

    public new ShapingGrading Shaping
    {
        get { return base.Shaping as ShapingGrading; }
    }
}
