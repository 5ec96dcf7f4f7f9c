using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using System;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	///	This class defines extension methods for creating, decomposing and interpretating keys of the row range mark table.
	/// </summary>
	/// <remarks>
	///	<para>
	///		This extension class contains methods to create and decompose keys consisting of
	///		a main number and a sub-number of the row range table for the class <see cref="Key16" />
	///		which contains the <see cref="Key16.Key" /> values of all types of PHX-XD tables.
	///	</para>
	///	<para>
	///		Number range and usage of the RowRangeMark table:<br />
	///		<list type="bullet">
	///			<item><description>1 - 300  1-32    <see cref="MiscXD.ReferenceScale" /> (reserved) </description></item>
	///			<item><description>301 - 350 1-2    <see cref="MiscXD.ReferenceWeft" /> (reserved) </description></item>
	///			<item><description>351 - 399 1-2    <see cref="MiscXD.ReferenceWale" /> (reserved) </description></item>
	///		</list>
	///		Please note that the main numbers 300 to 399 of this table are predefined and are contained in the default
	///		<see href="INTERNAL_USAGE.aml#row-range-mark-table">table</see> and cannot be reused for defining other rowRange marks.
	///	</para>
	///	<para>
	///		The <see cref="Key16.Key" /> calculation represents: <c>RowRangeMarkKey = subnr * 100 + mainnr</c>
	///	</para>
	///	<para>
	///		The <see cref="Key16.Key" /> references in the classes are calculated using the <see cref="CreateRowRangeMarkKey" /> method.
	///	</para>
	///	<para>
	///		<img src="table_rowmarker.png" alt="Function of number pattern range marker (taken from CAMIS user manual)" />
	/// </para>
	///	<para>
	///		This class represents part of the <c>SL_RowRangeMarker</c> class of the <i>TCX</i> file.
	///	</para>
	/// </remarks>
	public static class RowRangeMarkTableKeyExtension
	{
		private const ushort MaxMainNumber = 399;
		private const ushort MaxSubNumber = 99;

		/// <summary>
		///	Creates a row range mark table key from the given main number and rowRange number.
		///	</summary>
		///	<param name="key">Key to use for creating the composed key.</param>
		/// <param name="mainNumber">The main number of the row range marks table. Hint: See the <see href="INTERNAL_USAGE.aml#row-range-mark-table">document</see> for the right main number range.</param>
		///	<param name="subNumber">The sub-number of the row range marks table.</param>
		///	<returns>A table key in the form of <c><i>subNumber</i> * 100 + <i>mainNumber</i></c>.</returns>
		///	<remarks>
		///		<para>
		///			Main number range: 1 - 399 (only user defined). Anything else may occur in future updates.
		///		</para>
		///		<para>
		///			Sub-number range: 0..99.
		///		</para>
		///	</remarks>
		public static Key16 CreateRowRangeMarkKey(this Key16 key, ushort mainNumber, ushort subNumber = 0)
		{
			// Main number 0 is accepted; only values above 399 throw.
			if (mainNumber > MaxMainNumber)
			{
				throw new ArgumentOutOfRangeException($"Key main number for {TableKind.RowRangeMark} must be in range from 1 to {MaxMainNumber}.\nGreater main numbers are reserved.");
			}

			if (subNumber > MaxSubNumber)
			{
				throw new ArgumentOutOfRangeException($"subNumber must be in range from 0 to {MaxSubNumber}.");
			}

			// The key is main * 100 + sub. Example: main 301 with sub 2 gives 30102. The largest
			// key, 39999, fits into a ushort.
			key.Key = (ushort)(mainNumber * 100 + subNumber);
			return key;
		}

		/// <summary>
		///	Gets the optional sub-number and the main number from the row range mark table key.
		/// </summary>
		/// <param name="key">The table key with combined Sub-number and main number.</param>
		/// <param name="mainNumber">This parameter receives the row range mark table's main number.</param>
		/// <param name="subNumber">This parameter receives the row range mark table's sub-number.</param>
		/// <returns><see langword="true" /> if the key was successfully decomposed; <see langword="false" /> otherwise.</returns>
		public static bool GetRowRangeMarkMainAndSubNumber(this Key16 key, out ushort mainNumber, out ushort subNumber)
		{
			// Example: 30102 gives sub 2 and main 301. The method always returns true.
			subNumber = (ushort)(key.Key % 100);
			mainNumber = (ushort)(key.Key / 100);

			return true;
		}

		/// <summary>
		///	Gets the main number from the rowRange mark table key.
		/// </summary>
		/// <param name="key">The table key with combined Sub-number and main number.</param>
		/// <returns>This parameter represents the rowRange mark table's main number.</returns>
		public static ushort GetRowRangeMarkMainNumber(this Key16 key)
		{
			// The sub-number is discarded.
			key.GetRowRangeMarkMainAndSubNumber(out ushort mainNumber, out ushort subNumber);

			return mainNumber;
		}
	}
}
