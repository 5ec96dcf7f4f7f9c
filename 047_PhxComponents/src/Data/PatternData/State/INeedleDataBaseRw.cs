using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface for direct read/write access to the data base.
/// Attention: This creates a complete copy of the data. If suitable, try to use the <see cref="IDangerousTryGetInternalNeedleDataBuffer{T}"/> interface instead.
/// </summary>
/// <typeparam name="T">Type of the data base.</typeparam>
public interface INeedleDataBaseRw<T> : IEnumerable<T>, INeedleDataBaseRw, IEnumerable where T : struct {
	#region Properties

	/// <summary>
	/// Gets all available types.
	/// </summary>
	IReadOnlyCollection<T> Occurrences { get; }

	#endregion

	#region Indexer

	/// <summary>
	/// Gets or sets the data at the specified index.
	/// </summary>
	/// <param name="index">The index.</param>
	T this[int index] { get; set; }

	#endregion

	#region Methods

	/// <summary>
	/// Returns an independent writable copy of this data base. Changes to the clone do not reach
	/// this instance, and changes here do not reach the clone. The read-only INeedleDataBase
	/// declares the same method as the way to get a writable object, so callers on either side can
	/// obtain a separate editable copy the same way. Because the whole data block is copied, avoid
	/// calling it inside loops over large patterns; reuse one clone for a batch of edits instead.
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
	int LastIndexOf([NotNull] Func<T, bool> predicate);

	/// <summary>
	/// Returns the index of the last matching sequence.
	/// </summary>
	/// <param name="value">The value.</param>
	[Pure]
	int LastIndexOf([NotNull] IEnumerable<T> value);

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
	/// Returns a copy of the data block as an array.
	/// </summary>
	[Pure]
	T[] CopyToArray();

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
	/// Ersetzt alle gefundenen Werten.
	/// </summary>
	/// <param name="value">The value to be replaced.</param>
	/// <param name="changeValue">The new value.</param>
	void Replace(T value, T changeValue);

	/// <summary>
	/// Returns the value of the cell at the specified position.
	/// </summary>
	/// <param name="pos">The position.</param>
	[Pure]
	T GetAt(int pos);

	/// <summary>
	/// Returns the value of the cells at the specified position.
	/// </summary>
	/// <param name="pos">The start position.</param>
	/// <param name="length">The number of cells to read.</param>
	[Pure]
	T[] GetAt(int pos, int length);

	/// <summary>
	/// Gets a direct copy of the data array (<see cref="CopyToArray"/> is faster).
	/// </summary>
	[Pure]
	T[] OpenDirectData();

	/// <summary>
	/// Closes the direct copy of the data array.
	/// Attention: This method must be called if <see cref="OpenDirectData"/> is called!
	/// </summary>
	/// <param name="wasModified">Specifies whether or not the values ​​were changed.</param>
	void CloseDirectData(bool wasModified);

	/// <summary>
	/// Set range to specified value.
	/// </summary>
	/// <param name="pos">Start position.</param>
	/// <param name="count">Number of elements to change.</param>
	/// <param name="value">Value to apply..</param>
	void Fill(int pos, int count, T value);

	/// <summary>
	/// Returns a read-only list of all ranges with the same index.
	/// </summary>
	[Pure]
	[NotNull]
	IReadOnlyList<RowRange<T>> GetRanges();
	#endregion
}
