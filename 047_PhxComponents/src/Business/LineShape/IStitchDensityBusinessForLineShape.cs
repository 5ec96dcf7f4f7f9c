using Phx.Components.Business.Base;

namespace Phx.Components.Business.LineShape
{
    /// <summary>
    /// Business of the stitch densities in the line shape editing mode; its members are those of
    /// <see cref="IStitchDensityBusinessBase"/>.
    /// </summary>
    public interface IStitchDensityBusinessForLineShape : IShapingBusinessForLineShapeBase, IStitchDensityBusinessBase
    {
    }
}
