using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using System;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	///	This class defines extension methods for creating, decomposing and interpretating keys of the dimensioning table.
	/// </summary>
	/// <remarks>
	///	<para>
	///		This extension class contains methods to create and decompose keys consisting of
	///		a main number of the dimensioning table for the class <see cref="Key16" />
	///		which contains the <see cref="Key16.Key" /> values of all types of PHX-XD tables.
	///		The main numbers are reserved for internal usage. Therefore, the numbers range from 1 to 65535.
	///	</para>
	///	<para>
	///		The <see cref="Key16.Key" /> calculation is trivial: <c>key = mainnr</c>
	///	</para>
	///	<para>
	///		The <see cref="Key16.Key" /> references in the classes are calculated using the <see cref="CreateDimensioningKey" /> method.
	///	</para>
	///	<para>
	///		This class represents part of the <c>SL_Gradationsystem</c> class of the <i>TCX</i> file.
	///	</para>
	/// </remarks>
	public static class DimensioningTableKeyExtension
	{
		private const ushort MaxMainNumber = 65535;

		/// <summary>
		///	Creates a dimensioning table key from the given main number.
		///	</summary>
		///	<param name="key">Key to use for creating the composed key.</param>
		/// <param name="mainNumber">Main number. Hint: See the <see href="INTERNAL_USAGE.aml#dimensioning-table">document</see> for the right main number range.</param>
		///	<returns>A table key in the form of <c><i>mainNumber</i></c>.</returns>
		public static Key16 CreateDimensioningKey(this Key16 key, ushort mainNumber)
		{
			// MaxMainNumber is the largest ushort value, so every main number, including 0, is
			// accepted.
			if (mainNumber > MaxMainNumber)
			{
				throw new ArgumentOutOfRangeException($"mainNumber must be in range 0..{MaxMainNumber}.");
			}

			// The key is exactly the main number.
			key.Key = mainNumber;
			return key;
		}
	}
}
