using Phx.Components.Business.Base;

namespace Phx.Components.Business.Grading
{
    /// <summary>
    /// Business of the knitting ranges in the grading editing mode; its members are those of
    /// <see cref="IKnittingRangeBusinessBase"/>.
    /// </summary>
    public interface IKnittingRangeBusinessForGrading : IShapingBusinessForGradingBase, IKnittingRangeBusinessBase
    {
    }
}
