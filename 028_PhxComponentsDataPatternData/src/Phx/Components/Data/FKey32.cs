/*
 * Packs a 16-bit key and a 16-bit stepping index into one 32-bit value, Key, with the index in the
 * upper half and the key in the lower half. UnFlaggedKey and MultiSteppingIndex split that value
 * back apart. Equality, hashing, ordering and the comparison operators all work on the whole
 * 32-bit value, and FKey32Comparer applies the same rule for hashed collections.
 */
namespace Phx.Components.Data;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;

/// <summary>
/// FKey32 = Floating Netneedle Key, aka Key Steppings and Piqueweaving
/// </summary>
public class FKey32Comparer : IEqualityComparer<FKey32>
{
	/// <inheritdoc />
	public bool Equals(FKey32 b1, FKey32 b2)
	{
		// Compares the full 32-bit value, so the same key under two different stepping indexes
		// counts as unequal; GetHashCode delegates to the struct, so equal keys hash alike.
		if (b1.Key == b2.Key)
			return true;
		else
			return false;
	}

	/// <inheritdoc />
	public int GetHashCode(FKey32 bx) => bx.GetHashCode();
}

/// <summary>
/// FKey32
/// </summary>
[DebuggerDisplay("NKey = {" + nameof(UnFlaggedKey) + "}, " + nameof(MultiSteppingIndex) + " = {" + nameof(MultiSteppingIndex) + "}")]
public struct FKey32 : IComparable<FKey32>, IEquatable<FKey32>
{
	public uint Key;

	/// <summary>
	/// Shared comparer instance for dictionaries and sets keyed by FKey32.
	/// </summary>
	public static readonly FKey32Comparer Comparer = new FKey32Comparer();

	#region Statics

	/// <summary>
	/// The default value, Key 0, is key 0 at stepping index 0, equal to new FKey32(0) and new
	/// FKey32(0, 0).
	/// </summary>
	static readonly FKey32 empty = new FKey32();

	public static FKey32 Empty => empty;

	#endregion

	#region Constructors

	/// <summary>
	/// Stepping
	/// </summary>
	public FKey32(UInt16 key,  UInt16 multiSteppingIndex ) : this()
	{
		// The index goes into the upper 16 bits and the key into the lower 16; for example key 5
		// with index 2 gives (2 << 16) | 5 = 131077, which UnFlaggedKey reads back as 5 and
		// MultiSteppingIndex as 2.
		this.Key = (uint)multiSteppingIndex << 16 | key;
	}

	/// <summary>
	/// Had been the Current State
	/// </summary>
	public FKey32(UInt16 key) : this()
	{
		// Leaves the upper half zero, so MultiSteppingIndex reads 0.
		this.Key = key;
	}

	/// <summary>
	/// Had been the Current State
	/// </summary>
	public FKey32(Key16 key, UInt16 steppingIndex) : this()
	{
		// Same layout as the ushort overload, with the lower half taken from the Key16 value.
		this.Key = (uint)steppingIndex << 16 | key.Key;
	}

	/// <summary>
	/// Had been the Current State
	/// </summary>
	public FKey32(Key16 key) : this()
	{
		this.Key = key.Key;
	}

	/// <summary>
	/// Copy Constructor
	/// </summary>
	public FKey32(FKey32 value) : this()
	{
		this.Key = value.Key;
	}

	#endregion

	/// <summary>
	/// ApplicCode
	/// </summary>
	public Key16 UnFlaggedKey
	{
		// Masks off the upper 16 bits, discarding the stepping index.
		get => (Key16)(UInt16)(this.Key & 0xFFFF);
	}

	/// <summary>
	/// 0 for normal key
	/// >0 for Stepping
	/// </summary>
	public UInt16 MultiSteppingIndex
	{
		// The shift drops the lower 16 bits, and only 16 bits remain, so the cast loses nothing.
		get => (UInt16)(this.Key >> 16);
	}

	/// <summary>
	/// Parses the key string.
	/// </summary>
	/// <param name="source">key-string</param>
	public static FKey32 Parse(string source)
	{
		// uint.Parse throws on null, non-numeric or out-of-range text; the number is taken as the
		// whole packed value, so "131077" yields key 5 at index 2.
		return new FKey32 { Key = uint.Parse(source) };
	}

	/// <summary>
	/// Tries the parsing a string to a key.
	/// </summary>
	/// <param name="source">key-string</param>
	public static bool TryParse(string source, out FKey32 key)
	{
		// On failure the key is set to 0, the same value as Empty.
		if (uint.TryParse(source, out uint parsedKey)) { key.Key = parsedKey; return true; }
		else { key.Key = 0; return false; }
	}

	#region Operators

	/// <summary>
	/// Converts to uint.
	/// </summary>
	[Obsolete("Inefficient - use public Key variable to assign Key")]
	public static implicit operator uint(FKey32 value) { return value.Key; }
	/// <summary>
	/// These operators compare the raw 32-bit value, stepping index included.
	/// </summary>
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator ==(FKey32 first, FKey32 second) { return first.Key == second.Key; }
	/// <summary>
	/// A ushort matches only a key whose stepping index is 0, because the whole Key is compared;
	/// key 5 at index 2 is not == 5.
	/// </summary>
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator ==(FKey32 first, ushort second) { return first.Key == second; }
	/// <summary>
	/// uint and int are both widened to long for the comparison, so a negative int never matches.
	/// </summary>
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator ==(FKey32 first, int second) { return first.Key == second; }
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator !=(FKey32 first, FKey32 second) { return first.Key != second.Key; }
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator !=(FKey32 first, ushort second) { return first.Key != second; }
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator !=(FKey32 first, int second) { return first.Key != second; }

	/// <summary>
	/// Converts to string.
	/// </summary>
	public override string ToString() => this.Key.ToString();

	#endregion

	#region interfaces

	#region IComparable<FKey32> member

	public int CompareTo(FKey32 other)
	{
		// Orders by the full value, so the stepping index dominates: every index-0 key sorts
		// before any index-1 key, and keys with the same index sort by their lower half.
		return this.Key < other.Key ? -1 : this.Key > other.Key ? 1 : 0;
	}

	#endregion

	#region IEquatable<FKey32> member

	public override bool Equals(object obj)
	{
		// The WPF DependencyProperty.UnsetValue sentinel, null and any object that is not an
		// FKey32 all compare unequal.
		if ((obj == DependencyProperty.UnsetValue) || !(obj is FKey32))
			return false;

		return this.Key == ((FKey32)obj).Key;
	}

	public bool Equals(FKey32 value)
	{
		return this.Key == value.Key;
	}

	public override int GetHashCode()
	{
		// In the default unchecked context the cast reuses the 32-bit pattern, so values of 2^31
		// and above give negative hashes and distinct keys never share a hash.
		return (int)this.Key;
	}
	#endregion

	#region IComparable<ushort> member

	public static bool operator <(FKey32 left, FKey32 right)
	{
		// The relational operators all defer to CompareTo and follow its full-value order.
		return left.CompareTo(right) < 0;
	}

	public static bool operator <=(FKey32 left, FKey32 right)
	{
		return left.CompareTo(right) <= 0;
	}

	public static bool operator >(FKey32 left, FKey32 right)
	{
		return left.CompareTo(right) > 0;
	}

	public static bool operator >=(FKey32 left, FKey32 right)
	{
		return left.CompareTo(right) >= 0;
	}

	#endregion

	#endregion
}
