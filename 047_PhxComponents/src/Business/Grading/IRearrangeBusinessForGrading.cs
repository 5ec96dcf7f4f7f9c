using Phx.Components.Business.Base;

namespace Phx.Components.Business.Grading
{
    /// <summary>
    /// Business of the drawing order in the grading editing mode; its members are those of
    /// <see cref="IRearrangeBusinessBase"/>.
    /// </summary>
    public interface IRearrangeBusinessForGrading : IShapingBusinessForGradingBase, IRearrangeBusinessBase
    {
    }
}
