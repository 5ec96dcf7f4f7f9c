using Phx.Components.Business.Base;

namespace Phx.Components.Business.Grading
{
    /// <summary>
    /// Business of the control dimensionings in the grading editing mode; its members are those of
    /// <see cref="IControlDimensionBusinessBase"/>.
    /// </summary>
    public interface IControlDimensionBusinessForGrading : IShapingBusinessForGradingBase, IControlDimensionBusinessBase
    {
    }
}
