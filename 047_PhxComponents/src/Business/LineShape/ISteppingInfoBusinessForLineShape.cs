using Phx.Components.Business.Base;

namespace Phx.Components.Business.LineShape
{
    /// <summary>
    /// Business of the stepping information in the line shape editing mode; its members are those of
    /// <see cref="ISteppingInfoBusinessBase"/>.
    /// </summary>
    public interface ISteppingInfoBusinessForLineShape : IShapingBusinessForLineShapeBase, ISteppingInfoBusinessBase
    {
    }
}
