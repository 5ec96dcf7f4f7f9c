using Phx.Components.Business.Base;

namespace Phx.Components.Business.Grading
{
    /// <summary>
    /// Business of the stitch densities in the grading editing mode; its members are those of
    /// <see cref="IStitchDensityBusinessBase"/>.
    /// </summary>
    public interface IStitchDensityBusinessForGrading : IShapingBusinessForGradingBase, IStitchDensityBusinessBase
    {
    }
}
