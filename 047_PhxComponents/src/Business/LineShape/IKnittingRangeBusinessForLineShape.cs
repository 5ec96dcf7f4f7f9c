using Phx.Components.Business.Base;

namespace Phx.Components.Business.LineShape
{
    /// <summary>
    /// Business of the knitting ranges in the line shape editing mode; its members are those of
    /// <see cref="IKnittingRangeBusinessBase"/>.
    /// </summary>
    public interface IKnittingRangeBusinessForLineShape : IShapingBusinessForLineShapeBase, IKnittingRangeBusinessBase
    {
    }
}
