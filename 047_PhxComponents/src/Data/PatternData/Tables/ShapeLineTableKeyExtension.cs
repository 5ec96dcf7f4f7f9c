using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using System;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	///	This class defines extension methods for creating, decomposing and interpretating keys of the shape line table.
	/// </summary>
	/// <remarks>
	///	<para>
	///		This extension class contains methods to create and decompose keys consisting of
	///		a main number and a sub-number of the shape line table for the class <see cref="Key16" />
	///		which contains the <see cref="Key16.Key" /> values of all types of PHX-XD tables.
	///		The main numbers are reserved for internal usage. Therefore, the main numbers 655 to 799
	///		are free for use. Sub-numbers range from 0 to 99 to sum up a collection of lines.
	///	</para>
	///	<para>
	///		Number range and usage of the ShapeLine table:<br />
	///		UN #     Range   Description
	///		===      =====   ============
	///		1 - 654  1-99    <see href="INTERNAL_USAGE.aml#shape-line-table">Reserved</see>
	///		<br />
	///		The main numbers 1 to 654 of this table are predefined and are contained in the default <see href="INTERNAL_USAGE.aml#shape-line-table">table</see> and cannot be reused for defining other colors.
	///		Only main numbers from 655 to 799 are free for use.
	///	</para>
	///	<para>
	///		The <see cref="Key16.Key" /> calculation is trivial: <c>ShapeLineKey = subnr * 100 + mainnr</c>
	///	</para>
	///	<para>
	///		The <see cref="Key16.Key" /> references in the shape classes are calculated using the <see cref="CreateShapeLineKey" /> method.
	///	</para>
	///	<para>
	///		This class represents part of the <c>SL_Shapeline</c> class of the <i>TCX</i> file.
	///	</para>
	/// </remarks>
	public static class ShapeLineTableKeyExtension
	{
		private const ushort MaxMainNumber = 654;
		private const ushort MaxSubNumber = 99;

		/// <summary>
		///	Creates a shape line table key from the given main number and sub-number.
		///	</summary>
		///	<param name="key">Key to use for creating the composed key.</param>
		/// <param name="mainNumber">The main number of the shape line table. Hint: See the <see href="INTERNAL_USAGE.aml#shape-line-table">document</see> for the right main number range.</param>
		///	<param name="subNumber">The sub-number of the shape line table.</param>
		///	<returns>A table key in the form of <c><i>subNumber</i> * 100 + <i>mainNumber</i></c>.</returns> 
		/// <remarks>
		///		<para>
		///			Main number range: 1..654. Only main numbers from 655 to 999 are free for use.
		///		</para 
		///>		<para>
		///			Sub-number range: 0..99.
		///		</para>
		///	</remarks>
		public static Key16 CreateShapeLineKey(this Key16 key, ushort mainNumber, ushort subNumber = 0)
		{
			// Main numbers 0 to 654 are accepted; anything above 654 throws here.
			if (mainNumber > MaxMainNumber)
			{
				throw new ArgumentOutOfRangeException($"Key main number for {TableKind.ShapeLine} must be in range from 1 to {MaxMainNumber}.");
			}

			if (subNumber > MaxSubNumber)
			{
				throw new ArgumentOutOfRangeException($"subNumber must be in range from 0 to {MaxSubNumber}.");
			}

			// The key is main * 100 + sub. The largest accepted key is 654 * 100 + 99 = 65499,
			// which fits into a ushort. Example: main 12 with sub 5 gives 1205.
			key.Key = (ushort)(mainNumber * 100 + subNumber);
			return key;
		}

		/// <summary>
		///	Gets the optional sub-number and the main number from the shape line table key.
		/// </summary>
		/// <param name="key">The table key with combined Sub-number and main number.</param>
		/// <param name="mainNumber">This parameter receives the shape line table's main number.</param>
		/// <param name="subNumber">This parameter receives the shape line table's sub-number.</param>
		/// <returns><see langword="true" /> if the key was successfully decomposed; <see langword="false" /> otherwise.</returns>
		public static bool GetShapeLineMainAndSubNumber(this Key16 key, out ushort mainNumber, out ushort subNumber)
		{
			// Example: 1205 gives sub 5 and main 12. The method always returns true.
			subNumber = (ushort)(key.Key % 100);
			mainNumber = (ushort)(key.Key / 100);

			return true;
		}

		/// <summary>
		///	Gets the main number from the shape line table key.
		/// </summary>
		/// <param name="key">The table key with combined Sub-number and main number.</param>
		/// <returns>This parameter represents the shape line table's main number.</returns>
		public static ushort GetShapeLineMainNumber(this Key16 key)
		{
			// The sub-number is discarded.
			key.GetShapeLineMainAndSubNumber(out ushort mainNumber, out ushort subNumber);

			return mainNumber;
		}

		/// <summary>
		///	Increment the shape line table's main key by one.
		/// </summary>
		/// <param name="key">The table key with combined Sub-number and main number.</param>
		public static Data.Key16 IncrementShapeLineMainKey(this Key16 key)
		{
			// The sub-number is kept and only the main number advances. Example: 1205 becomes
			// 1305.
			key.GetShapeLineMainAndSubNumber(out ushort mainNumber, out ushort subNumber);
			mainNumber++;

			// Starting from main number 654, the new main number 655 exceeds MaxMainNumber, so
			// CreateShapeLineKey throws.
			return key.CreateShapeLineKey(mainNumber, subNumber);
		}
	}
}
