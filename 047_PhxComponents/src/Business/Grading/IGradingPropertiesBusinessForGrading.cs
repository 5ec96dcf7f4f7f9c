using Phx.Components.Business.Base;

namespace Phx.Components.Business.Grading
{
    /// <summary>
    /// Business of the grading properties in the grading editing mode; its members are those of
    /// <see cref="IGradingPropertiesBusinessBase"/>.
    /// </summary>
    public interface IGradingPropertiesBusinessForGrading : IShapingBusinessForGradingBase, IGradingPropertiesBusinessBase
    {
    }
}
