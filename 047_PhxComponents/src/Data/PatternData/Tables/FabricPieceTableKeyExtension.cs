using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using System;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	///	This class defines extension methods for creating, decomposing and interpretating keys of the fabric piece table.
	/// </summary>
	/// <remarks>
	///	<para>
	///		This extension class contains methods to create and decompose keys consisting of
	///		a main number of the fabric piece table for the class <see cref="Key16" />
	///		which contains the <see cref="Key16.Key" /> values of all types of PHX-XD tables.
	///		The main numbers are reserved for internal usage. Therefore, the numbers range from 0 to 100.
	///	</para>
	///	<para>
	///		The <see cref="Key16.Key" /> calculation is trivial: <c>key = mainnr</c>
	///	</para>
	///	<para>
	///		The <see cref="Key16.Key" /> references in the classes are calculated using the <see cref="CreateFabricPieceKey" /> method.
	///	</para>
	///	<para>
	///		This class represents part of the <c>SL_FabricPiece</c> class of the <i>TCX</i> file.
	///	</para>
	/// </remarks>
	public static class FabricPieceTableKeyExtension
	{
		private const ushort MaxMainNumber = 100;

		/// <summary>
		///	Creates a fabric piece table key from the given main number.
		///	</summary>
		///	<param name="key">Key to use for creating the composed key.</param>
		/// <param name="mainNumber">Main number. Hint: See the <see href="INTERNAL_USAGE.aml#fabric-piece-table">document</see> for the right main number range.</param>
		///	<returns>A table key in the form of <c><i>mainNumber</i></c>.</returns>
		public static Key16 CreateFabricPieceKey(this Key16 key, ushort mainNumber)
		{
			// Main numbers 0 to 100 are accepted; 101 and above throw.
			if (mainNumber > MaxMainNumber)
			{
				throw new ArgumentOutOfRangeException($"mainNumber must be in range 0..{MaxMainNumber}.");
			}

			// The key is exactly the main number, so fabric piece keys never exceed 100.
			key.Key = mainNumber;
			return key;
		}
	}
}
