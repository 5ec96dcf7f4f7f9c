namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataStitchLengthIndexFront"/>.
/// </summary>
public interface INeedleDataStitchLengthIndexFrontRw : INeedleDataStitchLengthIndexRw
{
}
