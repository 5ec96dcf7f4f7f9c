using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface for direct read-only access to the data base.
/// Attention: This creates a complete copy of the data. If suitable, try to use the <see cref="IDangerousTryGetInternalNeedleDataBuffer{T}"/> interface instead.
/// </summary>
/// <typeparam name="T">Type of the data base.</typeparam>
public interface INeedleDataBase<T> : IEnumerable<T>, INeedleDataBase, IDangerousTryGetInternalNeedleDataBuffer<T>, IEnumerable where T : struct {
	#region Properties

	/// <summary>
	/// Gets all available types.
	/// </summary>
	IReadOnlyCollection<T> Occurrences { get; }

	#endregion

	#region Indexer

	/// <summary>
	/// Gets the data at the specified index.
	/// </summary>
	/// <param name="index">The index.</param>
	T this[int index] { get; }

	#endregion

	#region Methods

	/// <summary>
	/// Returns a writeable representation the the <see cref="INeedleDataBase{T}"/>. This will create a clone of the data.
	/// </summary>
	INeedleDataBaseRw<T> PhxClone();

	/// <summary>
	/// Determines whether the data base contains a specified value.
	/// </summary>
	/// <param name="value">The value.</param>
	[Pure]
	bool Contains(T value);

	/// <summary>
	/// Returns the index of the first occurrence of a value.
	/// </summary>
	/// <param name="value">The value.</param>
	[Pure]
	int IndexOf(T value);

	/// <summary>
	/// Returns the index of the first matching element.
	/// </summary>
	/// <param name="predicate">The predicate.</param>
	[Pure]
	int IndexOf([NotNull] Func<T, bool> predicate);

	/// <summary>
	/// Returns the index of the first matching sequence.
	/// </summary>
	/// <param name="value">The value.</param>
	[Pure]
	int IndexOf([NotNull] IEnumerable<T> value);

	/// <summary>
	/// Returns a copy of the data block as an array.
	/// </summary>
	[Pure]
	T[] CopyToArray();

	/// <summary>
	/// Gets the value of the cell at the specified position.
	/// </summary>
	/// <param name="pos">The position.</param>
	[Pure]
	T GetAt(int pos);

	/// <summary>
	/// Gets the value of the cells at the specified position.
	/// </summary>
	/// <param name="pos">The start position.</param>
	/// <param name="length">The number of cells to read.</param>
	[Pure]
	T[] GetAt(int pos, int length);

	/// <summary>
	/// Gets the value of the cells at the specified index.
	/// </summary>
	/// <param name="index">The index.</param>
	[Pure]
	T GetAtIndex(int index);
#nullable disable

	/// <summary>
	/// Returns the index of the last occurrence of a value.
	/// </summary>
	/// <param name="value">The value.</param>
	[Pure]
	int LastIndexOf(T value);

	/// <summary>
	/// Returns the index of the first matching element.
	/// </summary>
	/// <param name="predicate">The predicate.</param>
	[Pure]
	int LastIndexOf(Func<T, bool> predicate);

	/// <summary>
	/// Returns the index of the last matching sequence.
	/// </summary>
	/// <param name="value">The value.</param>
	[Pure]
	int LastIndexOf(IEnumerable<T> value);

	/// <summary>
	/// Gets the highest value.
	/// </summary>
	[Pure]
	T Max();

	/// <summary>
	/// Gets the lowest value.
	/// </summary>
	[Pure]
	T Min();

	/// <summary>
	/// Returns the next range of the sequence or <see cref="PhxSpan{T}.Empty"/>.
	/// </summary>
	/// <param name="value">The sequence.</param>
	/// <param name="startPos">The starting position.</param>
	[Pure]
	PhxSpan<int> GetNextRange([NotNull] IEnumerable<T> value, int startPos = 0);

	/// <summary>
	/// Returns the next range for the first element or <see cref="PhxSpan{T}.Empty"/>.
	/// </summary>
	/// <param name="value">The element to be searched for.</param>
	/// <param name="startPos">The starting position.</param>
	[Pure]
	PhxSpan<int> GetNextRange(T value, int startPos = 0);

	/// <summary>
	/// Returns a read-only list of all ranges with the same index.
	/// </summary>
	[Pure]
	[NotNull]
	IReadOnlyList<RowRange<T>> GetRanges();
#nullable restore
	/// <summary>
	/// Returns a writable object for the <see cref="INeedleDataBase"/>. This will create a clone of the data.
	/// </summary>
	INeedleDataBaseRw<T> GetWriteable();
	#endregion
}
