namespace Phx.Components.Business.Base
{
    /// <summary>
    /// Marks a business object of the grading cockpit's shaping.
    /// </summary>
    public interface IShapingBusinessForGradingBase
    {
    }
}
