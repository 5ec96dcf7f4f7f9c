using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	///	This class defines extension methods for creating, decomposing and interpretating keys of the jacquard table.
	/// </summary>
	/// <remarks>
	///	<para>
	///		This extension class contains methods to create and decompose keys consisting of
	///		a main number and a sub-number of the jacquard table for the class <see cref="Key16" />
	///		which contains the <see cref="Key16.Key" /> values of all types of PHX-XD tables.
	///		The main numbers are reserved for internal usage. Therefore, the main numbers start with 1.
	///		Sub-numbers can range from 0 to 9.
	///	</para>
	///	<para>
	///		Given the main number, possible jacquard colors of this jacquard are represented continuously 
	///		by the sub-number. To make the relation between jacquard colors and the corresponding moving 
	///		pattern, the sub-number must equal in both jacquard colors and patternGenerators/needlebed 
	///		parameters belonging to one pattern.<br />
	///		Furthermore, to ensure proper working the following rules shall be considered:
	///		<list type="bullet">
	///			<item><description>All moving patterns referring to one jacquard must have the same sub-number.</description></item>
	///			<item><description>The corresponding jacquard color to one moving pattern must have the same sub-number.</description></item>
	///			<item><description>The same jacquard color or moving pattern parameters (sub-number) is only valid for one particular jacquard.</description></item>
	///		</list>
	///	</para>
	///	<para>
	///		The <see cref="Key16.Key" /> calculation: <c>JacquardKey = subnr * 10 + mainnr</c>
	///	</para>
	///	<para>
	///		The <see cref="Key16.Key" /> references in the classes are calculated using the <see cref="CreateJacquardKey" /> method.
	///	</para>
	///	<para>
	///		This class represents part of the <c>SL_JacquardInfo</c> and <c>SL_JacquardColour</c> classes of the <i>TCX</i> file.
	///	</para>
	///	<para>
	///		The upper image shows the max possible jump lengths (2.25 is the definition needle gauge for gauge 18) when using jacquard keys.
	///		However, in lower image the max 2.25 jacquard jump lengths combine to a 2.25*9=15.25 E jump.
	///		Whether this exceeds physical capabilities, needs to be checked.
	///		<para>
	///			<img src="table_jaq_1.gif" alt="Jacquard yarn feeding change jump lengths" />
	///			<img src="table_jaq_2.gif" alt="Jacquard yarn feeding change jump lengths" />
	///		</para>
	///	</para>
	///	<para>
	///		<img src="table_jaq_color_table_index.png" alt="Number range and usage of the jacquard table" />
	/// </para>
	/// </remarks>
	public static class JacquardTableKeyExtension
	{
		private const ushort MaxSubNumber = 9;

		/// <summary>
		///		Creates a jacquard table key from the given main number and jacquard sub-number.
		///	</summary>
		///	<param name="key">Key to use for creating the composed key.</param>
		/// <param name="mainNumber">The main number of the jacquard table. Hint: See the <see href="INTERNAL_USAGE.aml#jacquard-table">document</see> for the right main number range.</param>
		///	<param name="subNumber">The jacquard sub-number of the jacquard table.</param>
		///	<returns>A table key in the form of <c><i>subNumber</i> * 10 + <i>mainNumber</i></c>.</returns>
		public static Key16 CreateJacquardKey(this Key16 key, ushort mainNumber, ushort subNumber = 0)
		{
			// Neither number is range-checked here. The key is main * 10 + sub; example: main 12
			// with sub 3 gives 123.
			key.Key = (ushort)(mainNumber * 10 + subNumber);
			return key;
		}

		/// <summary>
		///	Gets the sub-number and the main number from a jacquard table key.
		/// </summary>
		/// <param name="key">The table key with combined Sub-number and main number.</param>
		/// <param name="mainNumber">This parameter receives the jacquard table's main number.</param>
		/// <param name="subNumber">This parameter receives the jacquard sub-number.</param>
		/// <returns><see langword="true" /> if the key was successfully decomposed; <see langword="false" /> otherwise.</returns>
		public static bool GetJacquardMainAndSubNumber(this Key16 key, out ushort mainNumber, out ushort subNumber)
		{
			// This round-trips only when the sub-number was 0 to 9. Example: 123 gives sub 3 and
			// main 12, but main 12 with sub 13 would be stored as 133 and read back as main 13,
			// sub 3.
			subNumber = (ushort)(key.Key % 10);
			mainNumber = (ushort)(key.Key / 10);

			return true;
		}

		/// <summary>
		///	Gets the jacquard table's main number from a jacquard table key.
		/// </summary>
		/// <param name="key">The table key with combined Sub-number and main number.</param>
		/// <returns>This parameter represents the jacquard table's main number.</returns>
		public static ushort GetJacquardMainNumber(this Key16 key)
		{
			// The sub-number is discarded.
			key.GetJacquardMainAndSubNumber(out ushort mainNumber, out ushort subNumber);

			return mainNumber;
		}
	}
}
