using Phx.Components.Business.Base;

namespace Phx.Components.Business.LineShape
{
    /// <summary>
    /// Business of the drawing order in the line shape editing mode; its members are those of
    /// <see cref="IRearrangeBusinessBase"/>.
    /// </summary>
    public interface IRearrangeBusinessForLineShape : IShapingBusinessForLineShapeBase, IRearrangeBusinessBase
    {
    }
}
