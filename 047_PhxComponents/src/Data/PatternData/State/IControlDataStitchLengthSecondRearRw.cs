namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Interface representing a writable copy of the <see cref="IControlDataStitchLengthSecondRear"/>.
    /// </summary>
    public interface IControlDataStitchLengthSecondRearRw : IControlDataStitchLengthRearRw
    {
    }
}
