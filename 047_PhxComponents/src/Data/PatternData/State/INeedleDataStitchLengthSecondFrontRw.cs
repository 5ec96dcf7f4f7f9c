namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataStitchLengthSecondFront"/>.
/// </summary>
public interface INeedleDataStitchLengthSecondFrontRw : INeedleDataStitchLengthSecondRw
{
}
