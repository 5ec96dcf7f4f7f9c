using System;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	///	This class defines extension methods for creating, decomposing and interpretating keys of the color table.
	/// </summary>
	/// <remarks>
	///	<para>
	///		This extension class contains methods to create and decompose keys consisting of
	///		a main number and a sub-number of the color table for the class <see cref="Key16" />
	///		which contains the <see cref="Key16.Key" /> values of all types of PHX-XD tables.
	///	</para>
	///	<para>
	///		Number range and usage of the TabColor table:<br />
	///		UN #     Range   Description
	///		===      =====   ============
	///		 1 -  64  1-64    Colors of <see cref="TableColorTypes.YarnColor" /> used for <see cref="YarnXD.YarnColor" />.
	///		65 - 128 1-64    Colors of <see cref="TableColorTypes.YarnCarrierColor" /> used for <see cref="YarnXD.YarnCarrier" />.
	///		129-168  1-40    Colors of <see cref="TableColorTypes.MagazinColor" /> used for <see cref="MiscDeviceXD.Magazine" />
	///		169-188  1-20    Colors of <see cref="TableColorTypes.PlatingYcColor" /> (Reference to a Yarn Color) used for <see cref="KnittingTechnicXD.PlatingYCGroup" />.
	///		189-190  1-2     Colors of <see cref="TableColorTypes.JacquardColor" /> used for <see cref="PictureXD.JacquardPicture" /> and <see cref="PictureXD.SledgePicture" />.
	///		191-200	 1		 Colors <see cref="TableColorTypes.PlaceHolderColor" /> for placeholders.
	///		201-216  1-16    Colors of <see cref="TableColorTypes.TechnicColor" /> used for the TechnicColor classes.
	///		217-236  1-20    Colors of <see cref="TableColorTypes.PlatingColor" /> (Technological definition color of Plating) used for <see cref="KnittingTechnicXD.PlatingYCGroup" />.
	///		237 - 245  1-9     Colors of <see cref="TableColorTypes.MultiSystemColor" /> (Technological definition color of MultiSystem) used for <see cref="KnittingTechnicXD.MultisystemYCGroup" />.
	///		246 - 254  1-9     Colors of <see cref="TableColorTypes.MultiSystemYcColor" /> (Reference to a Yarn Color) used for <see cref="KnittingTechnicXD.MultisystemYCGroup" />.
	///		255      1-X     Colors of <see cref="TableColorTypes.DefinitionColor" /> used for 32 generic shape classes.
	///		255      1-79    <see href="INTERNAL_USAGE.aml">Colors of <see cref="TableColorTypes.SpecialColor" /> (reserved)</see>.
	///		<br />
	///		Please note that the number range of each main number is defined by the values given above.
	///		Additionally, the numbers are reserved for internal usage. Therefore, they cannot be reused
	///		to store a correct color number within the <see cref="ColorTable" />.
	///	</para>
	///	<para>
	///		Please note that the main color numbers of the generic shape classes 91 to 122 are predefined and are
	///		contained in the default color table and cannot be reused for defining other colors.
	///		Note that the main color numbers 123(ShapeAndClass 0) to 128 are static definition colors and are set automatically.
	///		<see href="INTERNAL_USAGE.aml">Please do not use shape and shape class definition colors for yarn colors, system effect colors, etc.</see>.
	///		For a list of background colors of each shape class see <see href="COMMON">Appendix F</see>.
	///	</para>
	///	<para>
	///		ColorKey Calculation:
	///		<list type="bullet">
	///			<item><description>ColorKey = TableKeySubnr * 256 + TableKeyMainnr</description></item>
	///			<item><description>Subnr = ColorKey / 256</description></item>
	///			<item><description>Mainnr = ColorKey % 256</description></item>
	///		</list>
	///	</para>
	///	<para>
	///		This class represents part of the <c>SL_Colour</c> and <c>SL_Technic</c> class of the <i>TCX</i> file.
	///	</para>
	///	<para>
	///		<img src="table_color_table_index.png" alt="Number range and usage of the color table" />
	/// </para>
	/// </remarks>
	public static class ColorTableKeyExtension
	{
		/// <summary>
		///		Creates a color table key from the given main number and sub-number.
		///	</summary>
		///	<param name="key">Key to use for creating the composed key.</param>
		/// <param name="mainNumber">The main number of the color table. Hint: See the <see href="INTERNAL_USAGE.aml#color-table">document</see> for the right main number range.</param>
		///	<param name="subNumber">The sub-number of the color table.</param>
		///	<returns>A table key in the form of <c><i>subNumber</i> * 256 + <i>mainNumber</i></c>.</returns>
		public static Key16 CreateColorKey(this Key16 key, ushort mainNumber, ushort subNumber = 0)
		{
			// The sub-number occupies the high byte and the main number the low byte. Example:
			// main 189, sub 2 gives 2 * 256 + 189 = 701. A main number above 255 is ORed into the
			// high byte.
			key.Key = (ushort)(subNumber << 8 | mainNumber);
			return key;
		}

		/// <summary>
		///		Creates a color table key from the given main number and sub-number.
		///	</summary>
		/// <param name="mainNumber">The main number of the color table. Hint: See the <see href="INTERNAL_USAGE.aml#color-table">document</see> for the right main number range.</param>
		///	<param name="subNumber">The sub-number of the color table.</param>
		///	<returns>A table key in the form of <c><i>subNumber</i> * 256 + <i>mainNumber</i></c>.</returns>
		public static Key16 CreateColorKey(ushort mainNumber, ushort subNumber = 0)
		{
			// Uses the same layout as the overload above, but creates a new key instead of
			// overwriting an existing one.
			return (Key16)(ushort)(subNumber << 8 | mainNumber);
		}

		/// <summary>
		///	Gets the optional sub-number and the main number from the table key.
		/// </summary>
		/// <param name="key">The table key with combined Sub-number and main number.</param>
		/// <param name="mainNumber">This parameter receives the color table's main number.</param>
		/// <param name="subNumber">This parameter receives the color table's sub-number.</param>
		/// <returns><see langword="true" /> if the key was successfully decomposed; <see langword="false" /> otherwise.</returns>
		public static bool GetColorKeyMainAndSubNumber(this Key16 key, out ushort mainNumber, out ushort subNumber)
		{
			// Plating, multi system and their YC types are not split; mainNumber receives the
			// whole key and subNumber stays 0.
			TableColorTypes result = key.GetTableColorType();
			subNumber = 0;
			if (TableColorTypes.PlatingColor == result || TableColorTypes.MultiSystemColor == result || TableColorTypes.PlatingYcColor == result || TableColorTypes.MultiSystemYcColor == result)
			{
				mainNumber = key.Key;
				return true;
			}

			// Hint: Code requires cast to byte for the result to be byte.
			mainNumber = (byte)key.Key;
			// The high byte holds the sub-number. Example: 701 gives main 189 and sub 2.
			byte subnr = (byte)(key.Key >> 8);
			subNumber = subnr;

			// Every key decomposes, so the result is always true.
			return true;
		}

		/// <summary>
		///	Gets the main number from the table key.
		/// </summary>
		/// <param name="key">The table key with combined Sub-number and main number.</param>
		/// <returns>This parameter represents the color table's main number.</returns>
		public static ushort GetColorKeyMainNumber(this Key16 key)
		{
			// Because of the special case above, a plating or multi system key returns its whole
			// key value here instead of its low byte.
			GetColorKeyMainAndSubNumber(key, out ushort mainNumber, out ushort subNumber);

			return mainNumber;
		}

		/// <summary>
		///	Gets the plating color number of the specified color key.
		/// </summary>
		/// <param name="key">Color key of plating color.</param>
		/// <returns>Returns the plating color number of a given color key.</returns>
		/// <exception cref="ArgumentOutOfRangeException">Is raised when given color key is not a plating color key.</exception>
		public static ushort GetPlatingColorNumber(this Key16 key)
		{
			ushort result;
			// Hint: Code requires cast to ushort for the result to be ushort.
			ushort mainnr = (byte)key.Key;
			ushort subnr = (byte)(key.Key >> 8);

			// Only keys with a main number from 217 to 236 are accepted; every other key throws.
			if (key.GetTableColorType() == TableColorTypes.PlatingColor)
			{
				// mainnr - (last reserved main key number) - 1; 217 is the last reserved main key number
				result = (ushort)((mainnr - 217) * 256 + subnr + 1);
			}
			else
			{
				throw new ArgumentOutOfRangeException("key", "Method is only valid for plating colors");
			}

			return result;
		}

		/// <summary>
		///	Gets the plating YC number of the specified color key.
		/// </summary>
		/// <param name="key">Color key of plating YC.</param>
		/// <returns>Returns the plating YC number of given color key</returns>
		/// <exception cref="ArgumentOutOfRangeException">Is only valid for plating YC</exception>
		public static ushort GetPlatingYcNumber(this Key16 key)
		{
			// Hint: Code requires cast to ushort for the result to be ushort.
			ushort mainnr = (byte)key.Key; // The lower byte
			// The colour type is not checked here.
			ushort subnr = (byte)(key.Key >> 8); // The upper byte
			// mainnr - (last reserved main key number) - 1; 169 is the last reserved main key number
			return (ushort)((mainnr - 169) * 256 + subnr + 1);
		}

		/// <summary>
		///	Gets the plating color name of the specified color key.
		/// </summary>
		/// <param name="key">Color key of plating color.</param>
		/// <returns>Returns the plating color name of given color key.</returns>
		/// <exception cref="ArgumentOutOfRangeException">Is only valid for plating colors.</exception>
		public static string GetPlatingColorName(this Key16 key)
		{
			// Throws when the key is not a plating colour, because GetPlatingColorNumber checks
			// the type.
			return $"P{GetPlatingColorNumber(key)}";
		}

		/// <summary>
		///	Gets the name of the specified plating YC color key.
		/// </summary>
		/// <param name="key">Color key of plating YC.</param>
		/// <returns>Returns name of given color key.</returns>
		/// <exception cref="ArgumentOutOfRangeException">Is raised when given color key is not a plating YC color key.</exception>
		public static string GetPlatingYcName(this Key16 key)
		{
			return $"P-Y{GetPlatingYcNumber(key)}";
		}

		/// <summary>
		///	Gets the multi system color number of the specified color key.
		/// </summary>
		/// <param name="key">Color key of multi system color.</param>
		/// <returns>Returns the multi system color number of a given color key.</returns>
		/// <exception cref="ArgumentOutOfRangeException">Is raised when given color key is not a multi system color key.</exception>
		public static ushort GetMultiSystemColorNumber(this Key16 key)
		{
			// Hint: Code requires cast to ushort for the result to be ushort.
			ushort mainnr = (byte)key.Key;
			ushort subnr = (byte)(key.Key >> 8);
			// mainnr - (last reserved main key number) - 1; 237 is the last reserved main key
			return (ushort)((mainnr - 237) * 256 + subnr + 1);
		}

		/// <summary>
		///	Gets the multi system YC number of the specified color key.
		/// </summary>
		/// <param name="key">Color key of multi system YC.</param>
		/// <returns>Returns the multi system YC number of given color key.</returns>
		/// <exception cref="ArgumentOutOfRangeException">Is raised when given color key is not a multi system YC color key.</exception>
		public static ushort GetMultiSystemYcNumber(this Key16 key)
		{
			// Hint: Code requires cast to ushort for the result to be ushort.
			ushort mainnr = (byte)key.Key;
			ushort subnr = (byte)(key.Key >> 8);
			//mainnr - (last reserved main key number) - 1; 246 is the last reserved main key
			return (ushort)((mainnr - 246) * 256 + subnr + 1);
		}

		/// <summary>
		///	Gets for the specified color key the name of multi system color.
		/// </summary>
		/// <param name="key">Color key of multi system color.</param>
		/// <returns>Returns multi system color name.</returns>
		/// <exception cref="ArgumentOutOfRangeException">Is raised when given color key is not a multi system color key.</exception>
		public static string GetMultiSystemColorName(this Key16 key)
		{
			return $"M{GetMultiSystemColorNumber(key)}";
		}

		/// <summary>
		///	Gets the name of the specified multi system YC color key.
		/// </summary>
		/// <param name="key">Color key of multi system YC.</param>
		/// <returns>Returns name of given color key.</returns>
		/// <exception cref="ArgumentOutOfRangeException">Is raised when given color key is not a multi system YC color key.</exception>
		public static string GetMultiSystemYcName(this Key16 key)
		{
			return $"M-Y{GetMultiSystemYcNumber(key)}";
		}

		/// <summary>
		///	Retrieves the color type of the color key.
		/// </summary>
		/// <returns>The color type of the color key.</returns>
		public static TableColorTypes GetTableColorType(this Key16 key)
		{
			TableColorTypes result = TableColorTypes.None;
			// Only the low byte decides the type, except for main number 255, where the high byte
			// is examined as well.
			ushort mainnr = (byte)key.Key;
			if (mainnr >= 1 && mainnr <= 64) // (1-64)
			{
				result = TableColorTypes.YarnColor; // (Colors of YARN_COLOR)
			}
			else if (mainnr >= 65 && mainnr <= 128) // (65-128)
			{
				result = TableColorTypes.YarnCarrierColor; // (Colors of YARN_CARRIER)
			}
			else if (mainnr >= 129 && mainnr <= 168)// (129-168)
			{
				result = TableColorTypes.MagazinColor; // (Colors of MAGAZIN)
			}
			else if (mainnr >= 169 && mainnr <= 188) // (169-188)
			{
				result = TableColorTypes.PlatingYcColor; // (Colors of PLATING_YC_GROUP)
			}
			else if (mainnr >= 189 && mainnr <= 190) // (189-190)
			{
				result = TableColorTypes.JacquardColor; // (Colors of SLEDGE or JACQUARD)
			}
			else if (mainnr >= 201 && mainnr <= 216) // (201-216)
			{
				result = TableColorTypes.TechnicColor; // (Colors of TechnicColor)
			}
			else if (mainnr >= 217 && mainnr <= 236) // (217-236)
			{
				result = TableColorTypes.PlatingColor; // (Colors of PLATING_GROUP)
			}
			else if (mainnr >= 237 && mainnr <= 245) // (237-245)
			{
				result = TableColorTypes.MultiSystemColor; // (Colors of MULTISYSTEM_GROUP)
			}
			else if (mainnr >= 246 && mainnr <= 254) // (246-254)
			{
				result = TableColorTypes.MultiSystemYcColor; // (Colors of MULTISYSTEM_YC_GROUP)
			}
			else if (mainnr == 255) // user defined non knitting colors
			{
				byte subnr = (byte)(key.Key >> 8);

				// user defined shape colors 201 - 210
				if (subnr >= 201 && subnr <= 210)
				{
					result = TableColorTypes.DefinitionColor; // (Colors of 32 generic shape classes)
				}
				else
				{
					result = TableColorTypes.SpecialColor; // (Colors of special colors)
				}
			}
			else if (mainnr == 191)
			{
				result = TableColorTypes.PlaceHolderColor; // Reserved colors for placeholders(191-200)
			}

			return result;
		}

		/// <summary>
		/// Checks that the KeyColor is a special colour.
		/// </summary>
		/// <param name="key">The yarn color key</param>
		/// <returns>True, if it is a special yarn color</returns>
		public static bool IsSpecialColor(this Key16 key)
		{
			// For a special colour the low byte is 255, which is the value this check compares
			// against.
			return key.GetColorKeyMainNumber() == 255;
		}

		/// <summary>
		/// Checks that the KeyColor is a knitting colour.
		/// </summary>
		/// <param name="key">The yarn color key</param>
		/// <returns>True, if it is a knitting yarn color</returns>
		public static bool IsKnittingColor(this Key16 key)
		{
			ushort mainnr = (byte)key.Key;
			// Main numbers 0 and 255 are the only ones excluded; the high byte is not considered.
			return mainnr > 0 && mainnr < 255; // 1..254
		}

		/// <summary>
		/// Get the Jacquard color key of a jacquard key.
		/// </summary>
		/// <param name="jacquardKey">The jacquard key</param>
		/// <returns>The jacquard color key</returns>
		public static Key16 GetJacquardColorKey(this Key16 jacquardKey)
		{
			ushort mainNumber = jacquardKey.GetJacquardMainNumber();
			// Only jacquard main numbers 1 to 512 fit into the two jacquard colour main numbers,
			// 189 and 190.
			if (mainNumber < 1 || mainNumber > 512)
			{
				throw new ArgumentOutOfRangeException("mainNumber must be in range 1..512.");
			}

			// Example: jacquard main 1 gives colour 189 with sub 0; main 256 gives 189 with sub
			// 255; main 257 gives 190 with sub 0.
			ushort colorNumber = (ushort)(189 + ((mainNumber - 1) / 256));
			ushort subColorNumber = (ushort)((mainNumber - 1) % 256);
			// The value of jacquardKey is replaced by the colour key, so the returned key does not
			// carry the jacquard number.
			Key16 jacquardColorKey = ColorTableKeyExtension.CreateColorKey(jacquardKey, colorNumber, subColorNumber);
			// This guards the mapping above, which must always land on main number 189 or 190.
			if ((jacquardColorKey.GetTableColorType()) != TableColorTypes.JacquardColor)
			{
				throw new ArgumentOutOfRangeException("jacquardColorKey", "Could not created a jacquard color key");
			}

			return jacquardColorKey;
		}

		/// <summary>
		///	Gets the place holder color number of the specified color key.
		/// </summary>
		/// <param name="key">Color key of place holder.</param>
		/// <returns>Returns the place holder color number of given color key.</returns>
		/// <exception cref="ArgumentOutOfRangeException">Is raised when given color key is not a place holder color key.</exception>
		public static ushort GetPlaceHolderColorNumber(this Key16 key)
		{
			ushort result;
			// Hint: Code requires cast to ushort for the result to be ushort.
			//mainnr is always 191
			ushort subnr = (byte)(key.Key >> 8);

			if (key.GetTableColorType() == TableColorTypes.PlaceHolderColor)
			{
				// subnr + 1
				result = (ushort)(subnr + 1);
			}
			else
			{
				throw new ArgumentOutOfRangeException("key", "Method is only valid for plating colors");
			}

			return result;
		}
	}
}
