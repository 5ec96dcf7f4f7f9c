using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface for direct read-only access to the data base.
/// Attention: This creates a complete copy of the data. If suitable, try to use the <see cref="IDangerousTryGetInternalNeedleDataBuffer{T}"/> interface instead.
/// </summary>
public interface INeedleDataFormModuleKeyL1 : INeedleDataBase<KeKey16> {
		#region Methods

	/// <summary>
	/// Returns the next 'KE' range with the same key. Or <see cref="PhxSpan{T}.Empty"/> if there is no more range with the same KE Key.
	/// </summary>
	/// <param name="value">The KE Key.</param>
	/// <param name="startPos">The start position.</param>
	PhxSpan<int> GetNextRange(IEnumerable<KeKey16> value, int startPos = 0);
	/// <summary>
	/// Returns the next 'KE' range with the same key. Or <see cref="PhxSpan{T}.Empty"/> if there is no more range with the same KE Key.
	/// </summary>
	/// <param name="value">The KE Key.</param>
	/// <param name="startPos">The start position.</param>
	PhxSpan<int> GetNextRange(IEnumerable<Key16> value, int startPos = 0);
	/// <summary>
	/// Returns the next 'KE' range with the same key. Or <see cref="PhxSpan{T}.Empty"/> if there is no more range with the same KE Key.
	/// </summary>
	/// <param name="value">The KE Key.</param>
	/// <param name="startPos">The start position.</param>
	PhxSpan<int> GetNextRange(KeKey16 value, int startPos = 0);
	/// <summary>
	/// Returns the next 'KE' range with the same key. Or <see cref="PhxSpan{T}.Empty"/> if there is no more range with the same KE Key.
	/// </summary>
	/// <param name="value">The KE Key.</param>
	/// <param name="startPos">The start position.</param>
	PhxSpan<int> GetNextRange(Key16 value, int startPos = 0);

	/// <summary>
	/// Gets the data without the graphical data.
	/// </summary>
	Key16[] GetUnflaggedData();

	/// <summary>
	/// Returns a writable object for the NeedleData. This will create a clone of the data.
	/// </summary>
	INeedleDataFormModuleKeyL1Rw GetWriteable();

	#endregion
}
