/*
 * Maps yarn carrier names between text forms, numeric codes and Key16 keys. BuildName fills the
 * static YarnCarrierNames map from the first order's yarn carrier table, numbering the carriers of
 * each track in slot order. The map keeps its content until the next BuildName call.
 * GetYarnCarrierNumber turns a name such as "Y2C" into a number. The two Sintral lookups share one
 * routine that parses a name like "3B" against a ground position row to derive both a Key16 and a
 * side name such as "3L".
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data;
using Carriername = Phx.Components.Data.PatternData.Tables.YarnCarrierNames;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Importers;

internal static class YarnCarrierNameProvider
{
	/// <summary>
	/// Values come in runs of four, A to D, per number, with separate blocks for the plain, L and R
	/// forms and for numbers 9 to 16. The Sintral routine counts upward from Y1AR.
	/// </summary>
	internal enum AsconYarnCarrier : byte
	{
		Undefined = 0,
		Y1A = 0x01,
		Y1B = 0x02,
		Y1C = 0x03,
		Y1D = 0x04,
		Y2A = 0x05,
		Y2B = 0x06,
		Y2C = 0x07,
		Y2D = 0x08,
		Y3A = 0x09,
		Y3B = 0x0A,
		Y3C = 0x0B,
		Y3D = 0x0C,
		Y4A = 0x0D,
		Y4B = 0x0E,
		Y4C = 0x0F,
		Y4D = 0x10,
		Y5A = 0x11,
		Y5B = 0x12,
		Y5C = 0x13,
		Y5D = 0x14,
		Y6A = 0x15,
		Y6B = 0x16,
		Y6C = 0x17,
		Y6D = 0x18,
		Y7A = 0x19,
		Y7B = 0x1A,
		Y7C = 0x1B,
		Y7D = 0x1C,
		Y8A = 0x1D,
		Y8B = 0x1E,
		Y8C = 0x1F,
		Y8D = 0x20,
		Y1AL = 0x21,
		Y1BL = 0x22,
		Y1CL = 0x23,
		Y1DL = 0x24,
		Y2AL = 0x25,
		Y2BL = 0x26,
		Y2CL = 0x27,
		Y2DL = 0x28,
		Y3AL = 0x29,
		Y3BL = 0x2A,
		Y3CL = 0x2B,
		Y3DL = 0x2C,
		Y4AL = 0x2D,
		Y4BL = 0x2E,
		Y4CL = 0x2F,
		Y4DL = 0x30,
		Y5AL = 0x31,
		Y5BL = 0x32,
		Y5CL = 0x33,
		Y5DL = 0x34,
		Y6AL = 0x35,
		Y6BL = 0x36,
		Y6CL = 0x37,
		Y6DL = 0x38,
		Y7AL = 0x39,
		Y7BL = 0x3A,
		Y7CL = 0x3B,
		Y7DL = 0x3C,
		Y8AL = 0x3D,
		Y8BL = 0x3E,
		Y8CL = 0x3F,
		Y8DL = 0x40,
		Y1AR = 0x41,
		Y1BR = 0x42,
		Y1CR = 0x43,
		Y1DR = 0x44,
		Y2AR = 0x45,
		Y2BR = 0x46,
		Y2CR = 0x47,
		Y2DR = 0x48,
		Y3AR = 0x49,
		Y3BR = 0x4A,
		Y3CR = 0x4B,
		Y3DR = 0x4C,
		Y4AR = 0x4D,
		Y4BR = 0x4E,
		Y4CR = 0x4F,
		Y4DR = 0x50,
		Y5AR = 0x51,
		Y5BR = 0x52,
		Y5CR = 0x53,
		Y5DR = 0x54,
		Y6AR = 0x55,
		Y6BR = 0x56,
		Y6CR = 0x57,
		Y6DR = 0x58,
		Y7AR = 0x59,
		Y7BR = 0x5A,
		Y7CR = 0x5B,
		Y7DR = 0x5C,
		Y8AR = 0x5D,
		Y8BR = 0x5E,
		Y8CR = 0x5F,
		Y8DR = 0x60,
		Y9A = 0x71,
		Y9B = 0x72,
		Y9C = 0x73,
		Y9D = 0x74,
		Y10A = 0x75,
		Y10B = 0x76,
		Y10C = 0x77,
		Y10D = 0x78,
		Y11A = 0x79,
		Y11B = 0x7A,
		Y11C = 0x7B,
		Y11D = 0x7C,
		Y12A = 0x7D,
		Y12B = 0x7E,
		Y12C = 0x7F,
		Y12D = 0x80,
		Y13A = 0x81,
		Y13B = 0x82,
		Y13C = 0x83,
		Y13D = 0x84,
		Y14A = 0x85,
		Y14B = 0x86,
		Y14C = 0x87,
		Y14D = 0x88,
		Y15A = 0x89,
		Y15B = 0x8A,
		Y15C = 0x8B,
		Y15D = 0x8C,
		Y16A = 0x8D,
		Y16B = 0x8E,
		Y16C = 0x8F,
		Y16D = 0x90
	}

	public static void BuildName(IPatternCollection patternCollection)
	{
		CreateYarnCarrierNames(patternCollection);
	}

	/// <summary>
	/// Up to one leading '-', then 'Y', then '-' are removed in that order. The rest is split into
	/// leading digits and a final letter, giving (n - 1) * 4 plus 1 to 4 for A to D. For example,
	/// "-Y-12B" becomes "12B", so 11 * 4 + 2 = 46. Any other letter, including lowercase, throws
	/// NotSupportedException.
	/// </summary>
	public static byte GetYarnCarrierNumber(string yarnCarriername)
	{
		if (yarnCarriername.StartsWith('-')) yarnCarriername = yarnCarriername[1..];
		if (yarnCarriername.StartsWith('Y')) yarnCarriername = yarnCarriername[1..];
		if (yarnCarriername.StartsWith('-')) yarnCarriername = yarnCarriername[1..];

		string digits = yarnCarriername[..^1];
		char letter = yarnCarriername[^1];
		var zero = (int.Parse(digits) - 1) * 4;
		switch (letter)
		{
			case 'A': return (byte)(zero + 1);
			case 'B': return (byte)(zero + 2);
			case 'C': return (byte)(zero + 3);
			case 'D': return (byte)(zero + 4);
			default: throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Reads only the first order, so an empty Orders collection throws here.
	/// </summary>
	private static void CreateYarnCarrierNames([NotNull] IPatternCollection patternCollection)
	{
		var tableRefYc = patternCollection.Orders.First().TableYc;
		// Clearing first means each call rebuilds the shared map from scratch.
		YarnCarrierNames.Clear();
		for (int track = 1; track <= patternCollection.MachineData.Attrib.TrackYcConfig.TrackCount; track++)
		{
			ITableItemRefYc?[] allYarnCarriersLeft = new ITableItemRefYc[4];
			ITableItemRefYc?[] allYarnCarriersRight = new ITableItemRefYc[4];

			var usedTrack = track;
			foreach (var yarnCarrier in tableRefYc)
			{
				// A carrier qualifies only if the first TechnicColor entry assigned to its own key
				// is marked IsFromSintralFunction. A carrier with no such entry is skipped.
				var yc = yarnCarrier.TableTechnicColor.FirstOrDefault(item => item.AssignedYarnCarrierKey.Key == yarnCarrier.Key.Key);
				if (yarnCarrier.Track == usedTrack && yc is { IsFromSintralFunction: true })
				{
					// Left slots 0 to 3 hold LLLL to L, and right slots 0 to 3 hold R to RRRR. A
					// second carrier with the same position on this track overwrites the first.
					switch (yarnCarrier.BasePosition)
					{
						case BasePosition.LLLL:
							allYarnCarriersLeft[0] = yarnCarrier;
							break;
						case BasePosition.LLL:
							allYarnCarriersLeft[1] = yarnCarrier;
							break;
						case BasePosition.LL:
							allYarnCarriersLeft[2] = yarnCarrier;
							break;
						case BasePosition.L:
							allYarnCarriersLeft[3] = yarnCarrier;
							break;
						case BasePosition.R:
							allYarnCarriersRight[0] = yarnCarrier;
							break;
						case BasePosition.RR:
							allYarnCarriersRight[1] = yarnCarrier;
							break;
						case BasePosition.RRR:
							allYarnCarriersRight[2] = yarnCarrier;
							break;
						case BasePosition.RRRR:
							allYarnCarriersRight[3] = yarnCarrier;
							break;
					}
				}
			}

			// carrierNumber is not reset between the two loops, so numbering runs on from left to
			// right and empty slots take no number. For example, track 2 with LL, L and R filled
			// gives 4, 5 and 6.
			var carrierNumber = 0;
			for (int j = 0; j < 4; j++)
			{
				if (allYarnCarriersLeft[j] != null)
				{
					int name = 4 * (allYarnCarriersLeft[j]!.Track - 1) + carrierNumber;
					YarnCarrierNames[allYarnCarriersLeft[j]!.Key] = (Carriername)name;
					carrierNumber++;
				}
			}
			for (int j = 0; j < 4; j++)
			{
				if (allYarnCarriersRight[j] != null)
				{
					int name = 4 * (allYarnCarriersRight[j]!.Track - 1) + carrierNumber;
					YarnCarrierNames[allYarnCarriersRight[j]!.Key] = (Carriername)name;
					carrierNumber++;
				}
			}
		}
	}

	/// <summary>
	/// Static state shared by all callers and filled only through BuildName.
	/// </summary>
	public static Dictionary<Key16, Carriername> YarnCarrierNames { get; } = new();

	public static Key16 GetYcKeyFromSintralName(string sintralName, string sintralYcGroundPositionRow)
	{
		GetYcNameFromSintralNameInternal(sintralName, sintralYcGroundPositionRow, out var ycKey);
		return ycKey;
	}

	public static string? GetYcNameFromSintralName(string sintralName, string sintralYcGroundPositionRow)
	{
		string? ycSintralName = GetYcNameFromSintralNameInternal(sintralName, sintralYcGroundPositionRow, out _);
		return ycSintralName;
	}

	/// <summary>
	/// Returns null, leaving ycKey as Key16.Empty, when the name has no number of at least 1, no A
	/// to D letter, or the row lacks "YG".
	/// </summary>
	private static string? GetYcNameFromSintralNameInternal(string sintralName, string sintralYcGroundPositionRowOrigin, out Key16 ycKey)
	{
		string sintralYcGroundPositionRow = "";
		// Drops each 'F' that directly precedes '=', so "F=" becomes "=" before counting.
		for (int i = 0; i < sintralYcGroundPositionRowOrigin.Length; i++)
		{
			if (sintralYcGroundPositionRowOrigin[i] != 'F' || i >= sintralYcGroundPositionRowOrigin.Length-1 || sintralYcGroundPositionRowOrigin[i+1] != '=')
			{
				sintralYcGroundPositionRow += sintralYcGroundPositionRowOrigin[i];
			}
		}
		
		ycKey = Key16.Empty;
		// Letters are trimmed from both ends only, so "3B" gives 3, while "3X" fails to parse.
		var source = sintralName.Trim('A', 'B', 'C', 'D');
		bool isStarted = int.TryParse(source, out var currentNumber);
		if (currentNumber < 1 || isStarted == false)
		{
			return null;
		}
		
		int positionInColor;
		// The first letter found in the order A, B, C, D decides, even if the name contains
		// several.
		if (sintralName.Contains('A')) positionInColor = 1;
		else if (sintralName.Contains('B')) positionInColor = 2;
		else if (sintralName.Contains('C')) positionInColor = 3;
		else if (sintralName.Contains('D')) positionInColor = 4;
		else return null;

		if (sintralYcGroundPositionRow.Contains("YG") == false)
		{
			return null;
		}
		
		string pattern = currentNumber + "=";  // example result: "1=";
		var splitRows = sintralYcGroundPositionRow.Split('/');
		int middleCount=0;
		int row = 0;
		// Occurrences are counted in every '/' segment, but only the first segment's count becomes
		// middleCount.
		foreach (var splitRow in splitRows)
		{
			List<int> indexes = [];
			int index = 0;

			while ((index = splitRow.IndexOf(pattern, index, StringComparison.Ordinal)) != -1)
			{
				indexes.Add(index);
				index += pattern.Length;
			}

			if (row == 0)
			{
				middleCount = indexes.Count;
			}
			row++;
		}

		// Letters up to middleCount are left and later ones right. For n = 3 and middleCount = 2,
		// the base is 0x41 + 8 = 0x49. B is left with offset 1, giving 0x4A. C is right with
		// offset 2, giving 0x4B. With middleCount 0, every letter is right.
		bool yarnCarrierIsLeft = positionInColor <= middleCount;
		var yc = (ushort)((ushort)AsconYarnCarrier.Y1AR + (ushort)((currentNumber - 1) * 4));
		ushort position;
		if (yarnCarrierIsLeft)
		{
			position = (ushort)(1 - (middleCount - positionInColor));
		}
		else
			position = (ushort)(2 + positionInColor - middleCount - 1);
		// A negative left offset wraps through ushort, so adding it subtracts. With middleCount 4
		// and A, the offset 1 - 3 = -2 lowers yc by 2.
		yc += position;
		ycKey = (Key16)yc;

		// Left names get middleCount - positionInColor + 1 'L's and right names get
		// positionInColor - middleCount 'R's. For n = 3 and middleCount 2, A gives "3LL", B gives
		// "3L" and C gives "3R".
		string YcSintralName = "";
		if (yarnCarrierIsLeft)
		{
			for (int k = 0; k < middleCount - positionInColor+1; k++)
			{
				YcSintralName += "L";
			}
		}
		else
			for (int k = 0; k < positionInColor - middleCount; k++)
			{
				YcSintralName += "R";
			}
		
		return currentNumber + YcSintralName;
	}
}
