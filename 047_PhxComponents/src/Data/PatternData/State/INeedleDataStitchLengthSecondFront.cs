namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface for direct read-only access to the data base.
/// Attention: This creates a complete copy of the data. If suitable, try to use the <see cref="IDangerousTryGetInternalNeedleDataBuffer{T}"/> interface instead.
/// </summary>
public interface INeedleDataStitchLengthSecondFront : INeedleDataStitchLengthSecond {
	/// <summary>
	/// Returns a writable object for the NeedleData. This will create a clone of the data.
	/// </summary>
	INeedleDataStitchLengthSecondFrontRw GetWriteable();
}
