/*
 * Lets hashed collections treat KeKey16 keys as equal when their low 13 value bits match, ignoring
 * region bits; the hash uses those bits too.
 */
namespace Phx.Components.Data;

using System.Collections.Generic;

using PatternData.KnittingElements;

/// <summary>
/// ModuleKeyComparer
/// </summary>
public class ModuleKeyComparer : IEqualityComparer<KeKey16>
{
	/// <inheritdoc />
	public bool Equals(KeKey16 b1, KeKey16 b2)
	{
		// Keys holding value 5 in different regions compare equal here.
		if ((b1.Key & 0x1FFF) != (b2.Key & 0x1FFF))
			return false;
		else
			return true;
	}

	/// <inheritdoc />
	public int GetHashCode(KeKey16 bx) => bx.Key & 0x1FFF;
}
