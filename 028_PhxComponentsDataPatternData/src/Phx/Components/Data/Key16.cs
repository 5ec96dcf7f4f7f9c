/*
 * Wraps a raw 16-bit key with parsing, ordering, equality, hashing and a lookup into a fixed color
 * palette, and Key16Comparer applies the same equality for hashed collections. The other key types
 * in this namespace return their stripped value as a Key16 from UnFlaggedKey, using the explicit
 * casts defined here. Every comparison works on the single Key field. The default value, Key 0, is
 * Empty.
 */
namespace Phx.Components.Data;

using PatternData.KnittingElements;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;

using Color = System.Windows.Media.Color;

/// <summary>
/// Key16Comparer
/// </summary>
public class Key16Comparer : IEqualityComparer<Key16>
{
	/// <inheritdoc />
	public bool Equals(Key16 b1, Key16 b2)
	{
		// Compares the raw Key; the hash comes from the struct, so equal keys hash alike.
		if (b1.Key == b2.Key)
			return true;
		else
			return false;
	}

	/// <inheritdoc />
	public int GetHashCode(Key16 bx) => bx.GetHashCode();
}

/// <summary>
/// Key16
/// </summary>
[Serializable]
[DebuggerDisplay("Key16 = {" + nameof(Key) + "}")]
public struct Key16 : IComparable<Key16>, IEquatable<Key16>
{
	/// <summary>
	/// Every member reads only this public, writable field.
	/// </summary>
	public ushort Key;

	/// <summary>
	/// Shared comparer instance for dictionaries and sets keyed by Key16.
	/// </summary>
	public static readonly Key16Comparer Comparer = new Key16Comparer();

	#region Statics

	/// <summary>
	/// Key 0, which Parse also returns when the text cannot be read.
	/// </summary>
	static readonly Key16 empty = new Key16();

	public static Key16 Empty => empty;

	/// <summary>
	/// Palette for ToColor; its 94 entries are the modulus there, so colors repeat every 94 key
	/// values.
	/// </summary>
	public static readonly Color[] keyColors = new Color[]
	{
			Color.FromRgb( 128, 255, 255 ),
			Color.FromRgb( 0, 0, 128 ),
			Color.FromRgb( 0, 0, 128 ),
			Color.FromRgb( 164, 255, 164 ),
			Color.FromRgb( 140, 99, 43 ),
			Color.FromRgb( 192, 130, 255 ),
			Color.FromRgb( 233, 174, 95 ),
			Color.FromRgb( 153, 204, 204 ),
			Color.FromRgb( 0, 128, 0 ),
			Color.FromRgb( 192, 192, 255 ),
			Color.FromRgb( 122, 122, 60 ),
			Color.FromRgb( 92, 0, 185 ),
			Color.FromRgb( 255, 255, 164 ),
			Color.FromRgb( 223, 192, 151 ),
			Color.FromRgb( 92, 92, 255 ),
			Color.FromRgb( 180, 180, 100 ),
			Color.FromRgb( 170, 223, 9 ),
			Color.FromRgb( 75, 152, 152 ),
			Color.FromRgb( 184, 130, 56 ),
			Color.FromRgb( 0, 192, 0 ),
			Color.FromRgb( 132, 132, 255 ),
			Color.FromRgb( 0, 255, 0 ),
			Color.FromRgb( 128, 19, 84 ),
			Color.FromRgb( 115, 185, 185 ),
			Color.FromRgb( 152, 152, 75 ),
			Color.FromRgb( 128, 0, 255 ),
			Color.FromRgb( 64, 255, 64 ),
			Color.FromRgb( 200, 200, 0 ),
			Color.FromRgb( 187, 255, 188 ),
			Color.FromRgb( 0, 150, 150 ),
			Color.FromRgb( 140, 140, 70 ),
			Color.FromRgb( 0, 64, 128 ),
			Color.FromRgb( 160, 114, 50 ),
			Color.FromRgb( 0, 128, 255 ),
			Color.FromRgb( 169, 203, 243 ),
			Color.FromRgb( 0, 128, 128 ),
			Color.FromRgb( 192, 220, 192 ),
			Color.FromRgb( 0, 255, 255 ),
			Color.FromRgb( 255, 0, 0 ),
			Color.FromRgb( 0, 0, 255 ),
			Color.FromRgb( 255, 255, 0 ),
			Color.FromRgb( 255, 0, 255 ),
			Color.FromRgb( 255, 128, 0 ),
			Color.FromRgb( 255, 0, 128 ),
			Color.FromRgb( 128, 255, 0 ),
			Color.FromRgb( 128, 0, 0 ),
			Color.FromRgb( 128, 128, 0 ),
			Color.FromRgb( 128, 0, 128 ),
			Color.FromRgb( 0, 128, 128 ),
			Color.FromRgb( 0, 255, 128 ),
			Color.FromRgb( 128, 128, 128 ),
			Color.FromRgb( 255, 192, 0 ),
			Color.FromRgb( 255, 0, 192 ),
			Color.FromRgb( 192, 255, 0 ),
			Color.FromRgb( 0, 255, 192 ),
			Color.FromRgb( 192, 0, 255 ),
			Color.FromRgb( 0, 192, 255 ),
			Color.FromRgb( 192, 0, 0 ),
			Color.FromRgb( 0, 0, 192 ),
			Color.FromRgb( 192, 192, 0 ),
			Color.FromRgb( 192, 0, 192 ),
			Color.FromRgb( 0, 192, 192 ),
			Color.FromRgb( 160, 160, 224 ),
			Color.FromRgb( 128, 64, 224 ),
			Color.FromRgb( 64, 224, 128 ),
			Color.FromRgb( 224, 224, 128 ),
			Color.FromRgb( 224, 64, 128 ),
			Color.FromRgb( 224, 128, 224 ),
			Color.FromRgb( 64, 64, 224 ),
			Color.FromRgb( 64, 224, 64 ),
			Color.FromRgb( 64, 224, 224 ),
			Color.FromRgb( 224, 64, 224 ),
			Color.FromRgb( 64, 128, 224 ),
			Color.FromRgb( 224, 64, 64 ),
			Color.FromRgb( 64, 128, 128 ),
			Color.FromRgb( 128, 224, 128 ),
			Color.FromRgb( 224, 128, 64 ),
			Color.FromRgb( 192, 0, 128 ),
			Color.FromRgb( 128, 224, 0 ),
			Color.FromRgb( 192, 192, 128 ),
			Color.FromRgb( 128, 192, 192 ),
			Color.FromRgb( 192, 128, 0 ),
			Color.FromRgb( 128, 0, 192 ),
			Color.FromRgb( 192, 128, 192 ),
			Color.FromRgb( 192, 255, 64 ),
			Color.FromRgb( 64, 255, 192 ),
			Color.FromRgb( 255, 64, 192 ),
			Color.FromRgb( 64, 128, 255 ),
			Color.FromRgb( 128, 255, 224 ),
			Color.FromRgb( 255, 192, 255 ),
			Color.FromRgb( 255, 192, 64 ),
			Color.FromRgb( 64, 64, 192 ),
			Color.FromRgb( 192, 64, 0 ),
			Color.FromRgb( 128, 192, 0 )
	};

	#endregion

	#region Constructors

	public Key16(ushort value) : this()
	{
		this.Key = value;
	}

	#endregion

	/// <summary>
	/// Parses the key string.
	/// </summary>
	/// <param name="source">Key-String</param>
	public static Key16 Parse(string source)
	{
		// Unlike the throwing Parse of FKey32 and KeKey16, failure falls back to Empty, so bad
		// text and "0" give the same result; TryParse tells the two apart.
		if (TryParse(source, out Key16 key))
			return key;

		return Key16.Empty;
	}

	/// <summary>
	/// Tries the parsing a string to a key.
	/// </summary>
	/// <param name="source">key-string</param>
	public static bool TryParse(string source, out Key16 key)
	{
		// ushort.TryParse rejects null, non-numeric text, negatives and values over 65535.
		if (ushort.TryParse(source, out ushort parsedKey))
		{
			key.Key = parsedKey;
			return true;
		}
		else
		{
			key.Key = 0;
			return false;
		}
	}

	#region Operators

	/// <summary>
	/// Converts to ushort.
	/// </summary>
	[Obsolete("Inefficient - use public Key variable to assign Key")]
	public static implicit operator ushort(Key16 value) => value.Key;
	/// <summary>
	/// Explicit casts from numbers, used by the other key types to build UnFlaggedKey.
	/// </summary>
	public static explicit operator Key16(ushort value) => new (value);
	/// <summary>
	/// The int is cut to its low 16 bits in the default unchecked context; for example 65537
	/// becomes 1 and -1 becomes 65535.
	/// </summary>
	public static explicit operator Key16(int value) => new ((ushort)value);
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator ==(Key16 first, Key16 second) => first.Key == second.Key;
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator ==(Key16 first, ushort second) => first.Key == second;
	/// <summary>
	/// The ushort and the int are widened before comparing, so a negative int never matches.
	/// </summary>
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator ==(Key16 first, int second) => first.Key == second;
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator !=(Key16 first, Key16 second) => first.Key != second.Key;
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator !=(Key16 first, ushort second) => first.Key != second;
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator !=(Key16 first, int second) => first.Key != second;

	/// <summary>
	/// Converts to string.
	/// </summary>
	public override string ToString() => Key.ToString();

	/// <summary>
	/// Wraps around the palette: with 94 colors, Key 100 gives 100 % 94 = 6, the seventh entry, and
	/// Key 0 gives the first. The index is always in range because Key is unsigned and the palette
	/// is non-empty.
	/// </summary>
	public DataColor ToColor() => new DataColor(keyColors[Key % keyColors.Length]);

	#endregion

	#region interfaces

	#region IComparable<Key16> member

	public int CompareTo(Key16 other)
	{
		// Plain numeric order of the raw value.
		return this.Key < other.Key ? -1 : this.Key > other.Key ? 1 : 0;
	}

	#endregion

	#region IEquatable<Key16> member

	public bool Equals(Key16 value) => Key == value.Key;

	public override bool Equals(object obj)
	{
		// A boxed ushort or int is not a Key16 and compares unequal even with the same number;
		// Equals(ushort) covers that case.
		if ((obj == DependencyProperty.UnsetValue) || !(obj is Key16))
			return false;

		return Key == ((Key16)obj).Key;
	}

	public bool Equals(ushort value) => Key == value;

	/// <summary>
	/// The key itself is the hash, so all 65536 values hash distinctly.
	/// </summary>
	public override int GetHashCode() => Key;

	#endregion

	#region IComparable<ushort> member

	/// <summary>
	/// The relational operators all defer to CompareTo.
	/// </summary>
	public static bool operator <(Key16 left, Key16 right)
	{
		return left.CompareTo(right) < 0;
	}

	public static bool operator <=(Key16 left, Key16 right)
	{
		return left.CompareTo(right) <= 0;
	}

	public static bool operator >(Key16 left, Key16 right)
	{
		return left.CompareTo(right) > 0;
	}

	public static bool operator >=(Key16 left, Key16 right)
	{
		return left.CompareTo(right) >= 0;
	}

	#endregion

	#endregion
}
