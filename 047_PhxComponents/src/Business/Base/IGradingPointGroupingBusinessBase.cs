namespace Phx.Components.Business.Base
{
    /// <summary>
    /// Grading point grouping; its operations are grading-only
    /// (IGradingPointGroupingBusinessForGrading).
    /// </summary>
    public interface IGradingPointGroupingBusinessBase : IShapingBusinessBase
    {
    }
}
