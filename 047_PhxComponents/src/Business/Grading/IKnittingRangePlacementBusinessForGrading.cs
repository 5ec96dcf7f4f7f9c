using Phx.Components.Business.Base;

namespace Phx.Components.Business.Grading
{
    /// <summary>
    /// Business of the knitting range placements in the grading editing mode; its members are those of
    /// <see cref="IKnittingRangePlacementBusinessBase"/>.
    /// </summary>
    public interface IKnittingRangePlacementBusinessForGrading : IShapingBusinessForGradingBase, IKnittingRangePlacementBusinessBase
    {
    }
}
