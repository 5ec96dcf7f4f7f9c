namespace Phx.Components.Business.Base
{
    /// <summary>
    /// Marks a business object of the line shape editor's shaping.
    /// </summary>
    public interface IShapingBusinessForLineShapeBase
    {
    }
}
