using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataFormModuleKeyL1"/>.
/// </summary>
public interface INeedleDataFormModuleKeyL1Rw : INeedleDataBaseRw<KeKey16> {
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

		#endregion
	}
