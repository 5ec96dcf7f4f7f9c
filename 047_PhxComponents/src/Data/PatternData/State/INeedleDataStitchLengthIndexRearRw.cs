namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataStitchLengthIndexRear"/>.
/// </summary>
public interface INeedleDataStitchLengthIndexRearRw : INeedleDataStitchLengthIndexRw
{
}
