namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Interface representing a writable copy of the <see cref="IControlDataStitchLengthSecondFront"/>.
    /// </summary>
    public interface IControlDataStitchLengthSecondFrontRw : IControlDataStitchLengthFrontRw
    {
    }
}
