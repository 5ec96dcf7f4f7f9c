using Phx.Components.Business.Base;

namespace Phx.Components.Business.Grading
{
    /// <summary>
    /// Business of the stepping information in the grading editing mode; its members are those of
    /// <see cref="ISteppingInfoBusinessBase"/>.
    /// </summary>
    public interface ISteppingInfoBusinessForGrading : IShapingBusinessForGradingBase, ISteppingInfoBusinessBase
    {
    }
}
