using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using System;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	///	This class defines extension methods for creating, decomposing and interpretating keys of the global sintral function call table.
	/// </summary>
	/// <remarks>
	///	<para>
	///		This extension class contains methods to create and decompose keys consisting of
	///		a main number and a sub-number of the global sintral function call table for the class <see cref="Key16" />
	///		which contains the <see cref="Key16.Key" /> values of all types of PHX-XD tables.
	///		Main numbers range from 0 to 100 (0 for future use). Sub-numbers are from 0 to 99. As yet, the sub-numbers are undefined.
	///	</para>
	///	<para>
	///		The <see cref="Key16.Key" /> calculation: <c>GlobalSintralFunctionCallKey = subnr * 100 + mainnr</c>
	///	</para>
	///	<para>
	///		The <see cref="Key16.Key" /> references in the classes are calculated using the <see cref="CreateGlobalSintralFunctionCallKey" /> method.
	///	</para>
	///	<para>
	///		This class represents part of the <c>SL_SintralCall</c> class of the <i>TCX</i> file.
	///	</para>
	/// </remarks>
	public static class GlobalSintralFunctionCallTableKeyExtension
	{
		private const ushort MaxMainNumber = 100;
		private const ushort MaxSubNumber = 99;

		/// <summary>
		///	Creates a global sintral function call table key from the given main number and sub-number.
		///	</summary>
		///	<param name="key">Key to use for creating the composed key.</param>
		/// <param name="mainNumber">The main number of the global sintral function call table. Hint: See the <see href="INTERNAL_USAGE.aml#global-sintral-function-call-table">document</see> for the right main number range.</param>
		///	<param name="subNumber">The sub-number of the global sintral function call table.</param>
		///	<returns>A global sintral function call table key in the form of <c><i>subNumber</i> * 100 + <i>mainNumber</i></c>.</returns>
		/// <remarks>
		///		<para>
		///			Main number range: 1 - 100 (0 for future use).
		///		</para>
		///		<para>
		///			Sub-number range: 0 - 99.
		///		</para>
		/// </remarks>
		public static Key16 CreateGlobalSintralFunctionCallKey(this Key16 key, ushort mainNumber, ushort subNumber = 0)
		{
			// Main number 0 is accepted as well; only values above 100 throw.
			if (mainNumber > MaxMainNumber)
			{
				throw new ArgumentOutOfRangeException($"Key main number for {TableKind.GlobalSintralFunctionCall} must be in range from 1 to {MaxMainNumber}.");
			}

			if (subNumber > MaxSubNumber)
			{
				throw new ArgumentOutOfRangeException($"subNumber must be in range from 0 to {MaxSubNumber}.");
			}

			// The main number is multiplied by 100 and the sub-number is added. Example: main 5
			// with sub 7 gives 507. The largest key, 100 * 100 + 99 = 10099, fits into a ushort.
			key.Key = (ushort)(mainNumber * 100 + subNumber);
			return key;
		}

		/// <summary>
		///	Gets the optional sub-number and the main number from the global sintral function call table key.
		/// </summary>
		/// <param name="key">The table key with combined Sub-number and main number.</param>
		/// <param name="mainNumber">This parameter receives the global sintral function call table's main number.</param>
		/// <param name="subNumber">This parameter receives the global sintral function call table's sub-number.</param>
		/// <returns><see langword="true" /> if the key was successfully decomposed; <see langword="false" /> otherwise.</returns>
		public static bool GetGlobalSintralFunctionCallMainAndSubNumber(this Key16 key, out ushort mainNumber, out ushort subNumber)
		{
			// This is the inverse of the creation above. Example: 507 gives sub 7 and main 5. The
			// method always returns true.
			subNumber = (ushort)(key.Key % 100);
			mainNumber = (ushort)(key.Key / 100);

			return true;
		}

		/// <summary>
		///	Gets the main number from the table key.
		/// </summary>
		/// <param name="key">The table key with combined Sub-number and main number.</param>
		/// <returns>This parameter represents the global sintral function call table's main number.</returns>
		public static ushort GetGlobalSintralFunctionCallMainNumber(this Key16 key)
		{
			// The sub-number is discarded.
			key.GetGlobalSintralFunctionCallMainAndSubNumber(out ushort mainNumber, out ushort subNumber);

			return mainNumber;
		}
	}
}
