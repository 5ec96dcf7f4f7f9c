/*
 * Packs a 13-bit value and a module region into one 16-bit Key. The low 13 bits (mask 0x1FFF, 0 to
 * 8191) hold the value, and the top three bits (mask 0xE000) hold the ModuleRegionKind. The
 * constructors turn a knitting technology or knitting layer plus a mirror kind into a region
 * through CreateSourceRegion, mask the value and OR the region in. The KnittingTechnology,
 * KnittingLayer and MirrorKind properties decode the region again. Equality, hashing and ordering
 * use the whole 16-bit Key.
 */
namespace Phx.Components.Data;

using PatternData;
using PatternData.KnittingElements;
using PatternData.State;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;

/// <summary>
/// KeKey16 = Flat Netneedle Key
/// </summary>
public class KeKey16Comparer : IEqualityComparer<KeKey16>
{
	/// <inheritdoc />
	public bool Equals(KeKey16 b1, KeKey16 b2)
	{
		// Compares the full Key, so equal values in different regions are unequal.
		if (b1.Key == b2.Key)
			return true;
		else
			return false;
	}

	/// <inheritdoc />
	public int GetHashCode(KeKey16 bx) => bx.GetHashCode();
}

/// <summary>
/// KeKey16
/// </summary>
[DebuggerDisplay("(KeKey = {" + nameof(UnFlaggedKey) + "}, Region = {" + nameof(ModuleRegionKind) + "})")]
public struct KeKey16 : IComparable<KeKey16>, IEquatable<KeKey16>
{
	/// <summary>
	/// Writing this field directly skips the masking the constructors apply, so the top three bits
	/// of whatever is written become the region.
	/// </summary>
	public ushort Key;

	public static readonly KeKey16Comparer Comparer = new KeKey16Comparer();

	#region Statics

	static readonly KeKey16 empty = new KeKey16();

	public static KeKey16 Empty => empty;

	#endregion

	#region Constructors

	public KeKey16(ushort value, KnittingTechnology technology, MirrorKind mirror) : this()
	{
		var region = CreateSourceRegion(technology, mirror);

		// Masking to 13 bits keeps the value out of the region bits; for example 8193 (0x2001)
		// loses bit 13 and becomes 1 before the region is added.
		this.Key = (ushort)(value & 0x1FFF);
		// Assumes the region value lies only in bits 13 to 15, since GetSourceRegion reads back
		// just those bits.
		this.Key |= (ushort)region;
	}
	public KeKey16(Key16 value, KnittingTechnology technology, MirrorKind mirror) : this()
	{
		var region = CreateSourceRegion(technology, mirror);
		// Same packing, taking the value from a Key16 and dropping its top three bits.
		this.Key = (ushort)(value.Key & 0x1FFF);
		this.Key |= (ushort)region;
	}

	public KeKey16(ushort value, KwLayer knittingLayer, MirrorKind mirror) : this()
	{
		// Uses the layer overload of CreateSourceRegion, so the key gets one of the KwL regions.
		var region = CreateSourceRegion(knittingLayer, mirror);

		this.Key = (ushort)(value & 0x1FFF);
		this.Key |= (ushort)region;
	}
	public KeKey16(Key16 value, KwLayer knittingLayer, MirrorKind mirror) : this()
	{
		var region = CreateSourceRegion(knittingLayer, mirror);
		this.Key = (ushort)(value.Key & 0x1FFF);
		this.Key |= (ushort)region;
	}

	public KeKey16(Key16 value, ModuleRegionKind moduleRegion) : this()
	{
		this.Key = (ushort)(value.Key & 0x1FFF);
		// The region is ORed in unchanged; only region values within the top three bits come back
		// intact through ModuleRegionKind.
		this.Key |= (ushort)moduleRegion;
	}
	/// <summary>
	/// Copy Constructor
	/// </summary>
	public KeKey16(KeKey16 value) : this()
	{
		this.Key = value.Key;
	}

	#endregion

	/// <summary>
	/// ApplicCode
	/// </summary>
	public Key16 UnFlaggedKey => (Key16)(this.Key & 0x1FFF);


	public KnittingTechnology KnittingTechnology
	{
		get
		{
			// Only the two 1x1 regions report OneXOne, and every other region reports AllNeedles,
			// the KwL ones included. A key built from any technology other than OneXOne therefore
			// reads back as AllNeedles.
			return ModuleRegionKind == ModuleRegionKind.Region1x1L1Left ||
				   ModuleRegionKind == ModuleRegionKind.Region1x1L1Right
				? KnittingTechnology.OneXOne : KnittingTechnology.AllNeedles;
		}
	}

	public KwLayer KnittingLayer
	{
		get
		{
			// Only the two KwL1 regions report L1; the KwL0, standard and 1x1 regions all read as
			// L0.
			return ModuleRegionKind == ModuleRegionKind.RegionKwL1Left ||
				   ModuleRegionKind == ModuleRegionKind.RegionKwL1Right
				? KwLayer.L1 : KwLayer.L0;
		}
	}

	public MirrorKind MirrorKind
	{
		get
		{
			// The four Right regions are the mirrored ones, matching the Right regions
			// CreateSourceRegion picks for MirrorKind.Mirrored.
			return ModuleRegionKind is
				ModuleRegionKind.RegionStandardRight or
				ModuleRegionKind.Region1x1L1Right or
				ModuleRegionKind.RegionKwL0Right or
				ModuleRegionKind.RegionKwL1Right

				? MirrorKind.Mirrored : MirrorKind.NotMirrored;
		}
	}


	/// <summary>
	/// Decoded from the top three bits on every access.
	/// </summary>
	public ModuleRegionKind ModuleRegionKind => GetSourceRegion(this);

	public bool IsMirrored => MirrorKind == MirrorKind.Mirrored;


	/// <summary>
	/// Parses the key string.
	/// </summary>
	/// <param name="source">Key-String</param>
	public static KeKey16 Parse(string source)
	{
		// The parsed number is stored unmasked, so its top three bits become the region;
		// ushort.Parse throws on null, non-numeric text or values over 65535.
		return new KeKey16 { Key = ushort.Parse(source) };
	}

	/// <summary>
	/// Tries the parsing a string to a key.
	/// </summary>
	/// <param name="source">key-string</param>
	public static bool TryParse(string source, out KeKey16 key)
	{
		if (ushort.TryParse(source, out ushort parsedKey))
		{
			key.Key = parsedKey;
			return true;
		}
		else
		{
			// On failure the key is 0, equal to Empty.
			key.Key = 0;
			return false;
		}
	}

	#region Operators

	/// <summary>
	/// Converts to ushort.
	/// </summary>
	[Obsolete("Inefficient - use public Key variable to assign Key")]
	public static implicit operator ushort(KeKey16 value) => value.Key;
	/// <summary>
	/// Compares the raw 16 bits, region included.
	/// </summary>
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator ==(KeKey16 first, KeKey16 second) => first.Key == second.Key;
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator ==(KeKey16 first, ushort second) => first.Key == second;
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator ==(KeKey16 first, int second) => first.Key == second;
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator !=(KeKey16 first, KeKey16 second) => first.Key != second.Key;
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator !=(KeKey16 first, ushort second) => first.Key != second;
	[Obsolete("Inefficient - use public Key property to compare")]
	public static bool operator !=(KeKey16 first, int second) => first.Key != second;

	/// <summary>
	/// Converts to string.
	/// </summary>
	public override string ToString() => this.Key.ToString();

	#endregion

	#region interfaces

	#region IComparable<KeKey16> member

	public int CompareTo(KeKey16 other)
	{
		// Because the region sits in the top bits, keys order first by region bits and then by the
		// 13-bit value.
		return this.Key < other.Key ? -1 : this.Key > other.Key ? 1 : 0;
	}

	#endregion

	#region IEquatable<KeKey16> member

	public override bool Equals(object obj)
	{
		KeKey16 objKey;
		// Null, UnsetValue and objects of other types yield false.
		if ((obj != DependencyProperty.UnsetValue) && (obj is KeKey16))
		{
			objKey = (KeKey16)obj;
		}
		else return false;
		return Key == objKey.Key;
	}

	/// <summary>
	/// Keys with the same value but different regions are unequal here, while ModuleKeyComparer
	/// ignores the region.
	/// </summary>
	public bool Equals(KeKey16 value) => Key == value.Key;

	public override int GetHashCode()
	{
		return this.Key;
	}

	/// <summary>
	/// Starts from RegionStandardLeft, and OneXOne switches it to Region1x1L1Left; any other or
	/// missing technology stays standard. Mirrored then moves the result to its Right counterpart,
	/// while a null mirror or NotMirrored keeps the Left region.
	/// </summary>
	public static ModuleRegionKind CreateSourceRegion(KnittingTechnology? technology = null, MirrorKind? mirror = null)
	{
		var region = ModuleRegionKind.RegionStandardLeft;

		if (technology is not null)
		{
			if (technology == KnittingTechnology.OneXOne)
			{
				region = ModuleRegionKind.Region1x1L1Left;
			}
		}
		if (mirror is not null)
		{
			if (mirror == MirrorKind.Mirrored)
			{
				region = region == ModuleRegionKind.RegionStandardLeft ? ModuleRegionKind.RegionStandardRight : ModuleRegionKind.Region1x1L1Right;
			}
		}

		return region;
	}
	/// <summary>
	/// Starts at RegionKwL0Left and moves to RegionKwL1Left for L1; any other or missing layer
	/// stays L0. Mirrored swaps to the matching Right region.
	/// </summary>
	public static ModuleRegionKind CreateSourceRegion(KwLayer? knittingLayer = null, MirrorKind? mirror = null)
	{
		var region = ModuleRegionKind.RegionKwL0Left;

		if (knittingLayer is not null)
		{
			switch (knittingLayer)
			{
			case KwLayer.L1:
				region = ModuleRegionKind.RegionKwL1Left;
				break;
			}
		}
		if (mirror is not null)
		{
			if (mirror == MirrorKind.Mirrored)
			{
				region = region == ModuleRegionKind.RegionKwL0Left ? ModuleRegionKind.RegionKwL0Right : ModuleRegionKind.RegionKwL1Right;
			}
		}

		return region;
	}

	static ModuleRegionKind GetSourceRegion(KeKey16 key)
	{
		// The key arrives as a by-value copy, so the compound assignment changes only the
		// parameter and the caller's value bits stay intact; the mask leaves bits 13 to 15.
		return (ModuleRegionKind)(key.Key &= 0xE000);
	}

	#endregion

	#region IComparable<ushort> member

	/// <summary>
	/// The relational operators all defer to CompareTo and follow its region-first order.
	/// </summary>
	public static bool operator <(KeKey16 left, KeKey16 right)
	{
		return left.CompareTo(right) < 0;
	}

	public static bool operator <=(KeKey16 left, KeKey16 right)
	{
		return left.CompareTo(right) <= 0;
	}

	public static bool operator >(KeKey16 left, KeKey16 right)
	{
		return left.CompareTo(right) > 0;
	}

	public static bool operator >=(KeKey16 left, KeKey16 right)
	{
		return left.CompareTo(right) >= 0;
	}

	#endregion

	#endregion
}
