using Phx.Components.Business.Base;

namespace Phx.Components.Business.LineShape
{
    /// <summary>
    /// Business of the control dimensionings in the line shape editing mode; its members are those of
    /// <see cref="IControlDimensionBusinessBase"/>.
    /// </summary>
    public interface IControlDimensionBusinessForLineShape : IShapingBusinessForLineShapeBase, IControlDimensionBusinessBase
    {
    }
}
