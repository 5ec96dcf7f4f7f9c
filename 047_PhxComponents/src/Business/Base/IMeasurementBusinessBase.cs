namespace Phx.Components.Business.Base
{
    /// <summary>
    /// Measurements; their operations are grading-only (IMeasurementBusinessForGrading).
    /// </summary>
    public interface IMeasurementBusinessBase : IShapingBusinessBase
    {
    }
}
