namespace Phx.Components.Data;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;

/// <summary>
/// JKey16 = Jacquard Needle Key
/// </summary>
public class JKey16Comparer : IEqualityComparer<JKey16>
{
	/// <inheritdoc />
	public bool Equals(JKey16 b1, JKey16 b2)
	{
		// Equality looks only at the raw Key, so the net-needle bit takes part.
		if (b1.Key == b2.Key)
			return true;
		else
			return false;
	}

	/// <inheritdoc />
	public int GetHashCode(JKey16 bx) => bx.GetHashCode();
}


/// <summary>
/// JKey16
/// </summary>
[DebuggerDisplay("JKey = {" + nameof(UnFlaggedKey) + "}, " + nameof(IsNetNeedle) + " = {" + nameof(IsNetNeedle) + "}")]
public struct JKey16 : IComparable<JKey16>, IEquatable<JKey16>
{
	/// <summary>
	/// Bit 15 (0x8000) is the net-needle flag and bits 0 to 14 are the key. For example, 5 as a net
	/// needle is 0x8005 = 32773.
	/// </summary>
	public ushort Key;

	public static readonly JKey16Comparer Comparer = new JKey16Comparer();

	#region Statics

	static readonly JKey16 empty = new JKey16();

	public static JKey16 Empty => empty;

	/// <summary>
	/// Key value 1 with the net-needle flag cleared.
	/// </summary>
	static readonly JKey16 specialDontInsertFadeOutJacquardKey = new JKey16(1, false);

	/// <summary>
	/// The current entry on the first jacquard row, the 
	/// corresponding Neddle will then be the fade out pattern.
	/// 0 means the needle will be LOW, not knitting the Element.
	/// 1 means the needle will be HIGH, knitting the Element.
	/// </summary>
	public static JKey16 SpecialDontInsertFadeOutJacquardKey => specialDontInsertFadeOutJacquardKey;

	#endregion

	#region Constructors

	public JKey16(UInt16 value, bool isNetNeedle) : this()
	{
		// If bit 15 is already set in the value, it stays set even when isNetNeedle is false.
		if (isNetNeedle) this.Key = (UInt16)(value | 0x8000);
		else this.Key = value;
	}

	/// <summary>
	/// Copy Constructor
	/// </summary>
	public JKey16(JKey16 value) : this()
	{
		this.Key = value.Key;
	}

	#endregion

	/// <summary>
	/// ApplicCode
	/// </summary>
	public Key16 UnFlaggedKey => (Key16)(this.Key & 0x7FFF);
	/// <summary>
	/// IsNetNeedle and UnFlaggedKey both read the same Key, so one parsed number sets both.
	/// </summary>
	public bool IsNetNeedle => (this.Key & 0x8000) != 0;

	/// <summary>
	/// Parses the key string.
	/// </summary>
	/// <param name="source">key-string</param>
	public static JKey16 Parse(string source)
	{
		// Takes the raw number, flag bit included. It throws on invalid input or on values above
		// 65535.
		return new JKey16 { Key = ushort.Parse(source) };
	}

	/// <summary>
	/// Tries the parsing a string to a key.
	/// </summary>
	/// <param name="source">key-string</param>
	public static bool TryParse(string source, out JKey16 key)
	{
		// On failure the key is set to 0, which equals Empty.
		if (ushort.TryParse(source, out ushort parsedKey)) { key.Key = parsedKey; return true; }
		else { key.Key = 0; return false; }
	}

	#region Operators

	/// <summary>
	/// Converts to ushort.
	/// </summary>
	[Obsolete("Inefficient - use public Key variable to assign Key")]
	public static implicit operator ushort(JKey16 value) { return value.Key; }
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator ==(JKey16 first, JKey16 second) { return first.Key == second.Key; }
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator ==(JKey16 first, ushort second) { return first.Key == second; }
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator ==(JKey16 first, int second) { return first.Key == second; }
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator !=(JKey16 first, JKey16 second) { return first.Key != second.Key; }
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator !=(JKey16 first, ushort second) { return first.Key != second; }
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator !=(JKey16 first, int second) { return first.Key != second; }

	/// <summary>
	/// Converts to string.
	/// </summary>
	public override string ToString() => this.Key.ToString();

	#endregion

	#region interfaces

	#region IComparable<JKey16> member

	public int CompareTo(JKey16 other)
	{
		// The flag bit is the highest bit, so every net-needle key sorts after every plain key.
		return this.Key < other.Key ? -1 : this.Key > other.Key ? 1 : 0;
	}

	#endregion

	#region IEquatable<JKey16> member

	public override bool Equals(object obj)
	{
		if ((obj == DependencyProperty.UnsetValue) || !(obj is JKey16))
			return false;

		return this.Key == ((JKey16)obj).Key;
	}

	public bool Equals(JKey16 value)
	{
		return this.Key == value.Key;
	}

	public override int GetHashCode()
	{
		return this.Key;
	}
	#endregion

	#region IComparable<ushort> member

	public static bool operator <(JKey16 left, JKey16 right)
	{
		return left.CompareTo(right) < 0;
	}

	public static bool operator <=(JKey16 left, JKey16 right)
	{
		return left.CompareTo(right) <= 0;
	}

	public static bool operator >(JKey16 left, JKey16 right)
	{
		return left.CompareTo(right) > 0;
	}

	public static bool operator >=(JKey16 left, JKey16 right)
	{
		return left.CompareTo(right) >= 0;
	}

	#endregion

	#endregion
}
