using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using System;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	///	This class defines extension methods for creating, decomposing and interpretating keys of the knitting range table.
	/// </summary>
	/// <remarks>
	///	<para>
	///		This extension class contains methods to create and decompose keys consisting of
	///		a main number and a sub-number of the knitting range table for the class <see cref="Key16" />
	///		which contains the <see cref="Key16.Key" /> values of all types of PHX-XD tables.
	///		Sub-numbers are used to create knitting range groups.
	///	</para>
	///	<para>
	///		The knitting range main numbers are reserved for internal usage. Therefore, the main numbers from 1 to 65535.
	///		The knitting range sub-numbers are reserved for internal usage. Therefore, the sub-numbers from 0 to 99.
	///	</para>
	///	<para>
	///		The <see cref="Key16.Key" /> calculation: <c>KnittingRangeKey = subnr * 100 + mainnr</c>
	///	</para>
	///	<para>
	///		The <see cref="Key16.Key" /> references in the classes are calculated using the <see cref="CreateKnittingRangeKey" /> method.
	///	</para>
	///	<para>
	///		This class represents part of the <c>SL_KnittingRange</c> class of the <i>TCX</i> file.
	///	</para>
	/// </remarks>
	public static class KnittingRangeTableKeyExtension
	{
		private const ushort MaxMainNumber = 65535;
		private const ushort MaxSubNumber = 99;

		/// <summary>
		///	Creates a knitting range table key from the given main number and sub-number.
		///	</summary>
		///	<param name="key">Key to use for creating the composed key.</param>
		/// <param name="mainNumber">The main number of the knitting range table. Hint: See the <see href="INTERNAL_USAGE.aml#knitting-range-table">document</see> for the right main number range.</param>
		///	<param name="subNumber">The sub-number of the knitting range table.</param>
		///	<returns>A table key in the form of <c><i>subNumber</i> * 100 + <i>mainNumber</i></c>.</returns> 
		///	<remarks>
		///		<para>
		///			Main number range: 1..65535.
		///		</para 
		///>		<para>
		///			Sub-number range: 0..99.
		///		</para>
		///	</remarks>
		public static Key16 CreateKnittingRangeKey(this Key16 key, ushort mainNumber, ushort subNumber = 0)
		{
			// MaxMainNumber is the largest ushort value, so this check accepts every main number.
			if (mainNumber > MaxMainNumber)
			{
				throw new ArgumentOutOfRangeException($"mainNumber must be in range from 0 to {MaxMainNumber}.");
			}

			// Sub-numbers 0 to 99 keep the last two decimal digits free for the sub-number.
			if (subNumber > MaxSubNumber)
			{
				throw new ArgumentOutOfRangeException($"subNumber must be in range from 0 to {MaxSubNumber}.");
			}

			if (mainNumber * 100 + subNumber > ushort.MaxValue)
			{
				throw new ArgumentOutOfRangeException($"mainNumber * 100 + subNumber must not exceed {ushort.MaxValue}.");
			}

			// The key is main * 100 + sub, cast to ushort. It round-trips only while the result is
			// at most 65535, which means main numbers up to 655. Example: main 12 with sub 4 gives
			// 1204.
			key.Key = (ushort)(mainNumber * 100 + subNumber);
			return key;
		}

		/// <summary>
		///	Gets the optional sub-number and the main number from the knitting range table key.
		/// </summary>
		/// <param name="key">The table key with combined Sub-number and main number.</param>
		/// <param name="mainNumber">This parameter receives the knitting range table's main number.</param>
		/// <param name="subNumber">This parameter receives the knitting range table's sub-number.</param>
		/// <returns><see langword="true" /> if the key was successfully decomposed; <see langword="false" /> otherwise.</returns>
		public static bool GetKnittingRangeTypeMainAndSubNumber(this Key16 key, out ushort mainNumber, out ushort subNumber)
		{
			// Example: 1204 gives sub 4 and main 12. The method always returns true.
			subNumber = (ushort)(key.Key % 100);
			mainNumber = (ushort)(key.Key / 100);

			return true;
		}

		/// <summary>
		///	Gets the main number from the knitting range table key.
		/// </summary>
		/// <param name="key">The table key with combined Sub-number and main number.</param>
		/// <returns>This parameter represents the knitting range table's main number.</returns>
		public static ushort GetKnittingRangeTypeMainNumber(this Key16 key)
		{
			// The sub-number is discarded.
			key.GetKnittingRangeTypeMainAndSubNumber(out ushort mainNumber, out ushort subNumber);

			return mainNumber;
		}
	}
}
