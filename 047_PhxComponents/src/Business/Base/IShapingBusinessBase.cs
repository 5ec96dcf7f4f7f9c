namespace Phx.Components.Business.Base
{
    /// <summary>
    /// Marks a business object of the shaping (one slot of <see cref="IShapingBase"/>); the
    /// editing-mode markers <see cref="IShapingBusinessForGradingBase"/> and
    /// <see cref="IShapingBusinessForLineShapeBase"/> tell which shaping it serves.
    /// </summary>
    public interface IShapingBusinessBase
    {
    }
}
