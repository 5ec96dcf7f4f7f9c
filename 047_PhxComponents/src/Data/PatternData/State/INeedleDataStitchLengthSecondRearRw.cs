namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataStitchLengthSecondRear"/>.
/// </summary>
public interface INeedleDataStitchLengthSecondRearRw : INeedleDataStitchLengthSecondRw
{
}
