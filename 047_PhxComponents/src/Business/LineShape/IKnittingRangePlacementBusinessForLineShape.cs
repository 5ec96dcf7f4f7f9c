using Phx.Components.Business.Base;

namespace Phx.Components.Business.LineShape
{
    /// <summary>
    /// Business of the knitting range placements in the line shape editing mode; its members are those of
    /// <see cref="IKnittingRangePlacementBusinessBase"/>.
    /// </summary>
    public interface IKnittingRangePlacementBusinessForLineShape : IShapingBusinessForLineShapeBase, IKnittingRangePlacementBusinessBase
    {
    }
}
