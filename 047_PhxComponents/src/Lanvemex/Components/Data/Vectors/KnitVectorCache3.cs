/*
 * Turns knit symbol ids into drawable content: either a short text label with its font and size,
 * or the vector path text read from an embedded data stream. GetStringForSymbol first checks
 * contiguous id ranges and derives the label by offset arithmetic from each range's first id.
 * Other ids go through an explicit switch, and the font size is then chosen from the shape of the
 * resulting text. LoadVector2 tries up to three resource names in turn (numeric value, enum name,
 * and, for one id range, the enum name with its last two characters removed) before falling back
 * to a fixed numeric resource. Whichever stream is found first, it returns that stream's first
 * line.
 */
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace Phx.Components.Data.Vectors
{
  /// <summary> 
  /// Cache of "no-size" (vector drawing) knit symbols
  /// </summary>
  public static partial class KnitVectorCache3
  {
    /// <summary>
    /// Returns the label for a symbol and sets fontSize and symbolFont through out parameters.
    /// Range branches set their own sizes, while switch results are sized afterwards. An id that
    /// matches no range and no case yields an empty string with fontSize 30 and the Consolas font.
    /// </summary>
    static string GetStringForSymbol(SymbolId symbolId, out double fontSize, out string symbolFont)
    {
      // mainFont is only used for two-line labels, which replace the Consolas default below.
      string mainFont = "Arial";
      symbolFont = "Consolas";

      // Stays empty for ids not handled anywhere, so callers receive an empty label rather than an
      // exception.
      string outString = string.Empty;
      fontSize = 30;

      // Maps the id's distance from LatchTool directly to a Unicode code point, so LatchTool
      // itself becomes code point 0 and LatchTool+65 becomes "A". A distance inside the surrogate
      // range would make ConvertFromUtf32 throw.
      if (symbolId >= SymbolId.LatchTool && symbolId <= SymbolId.Laenge)
      {
        outString = char.ConvertFromUtf32((int)symbolId - (int)SymbolId.LatchTool);
      }
      else if (symbolId >= SymbolId.DividerTrik && symbolId <= SymbolId.Floatmasche)
      {
        // Same code-point mapping as above, counted from DividerTrik.
        outString = char.ConvertFromUtf32((int)symbolId - (int)SymbolId.DividerTrik);
      }
      else if (symbolId >= SymbolId.FullFashion && symbolId < SymbolId.Anzahl_Transfers
        || symbolId >= SymbolId.LinksMoveToLeftOffset && symbolId < SymbolId.M0254_BeginTransfer
        || symbolId >= SymbolId.FancyLaceChartOffsetLeft && symbolId < SymbolId.FancyLaceChartOffsetEnd)
      {
        // Integer division followed by multiplication rounds the id down to its thousand, so the
        // subtraction leaves id % 1000. For example, 3045 gives tensPlace 3000 and label "45" at
        // size 25, while 3120 gives "120" at size 20. Despite the name, the remainder can have
        // three digits.
        int tensPlace = (int)symbolId / 1000;
        tensPlace *= 1000;
        UInt16 lastTwo = (UInt16)(symbolId - (SymbolId)tensPlace);
        outString = lastTwo.ToString();

        // Three-digit labels use the smaller size 20 so they fit the same cell as two-digit ones
        // at 25.
        fontSize = (lastTwo > 99) ? 20 : 25;
      }
      else if (symbolId >= SymbolId.Single_Bullion_Start && symbolId <= SymbolId.Single_Bullion_End)
      {
        // Numbering here is 1-based: Single_Bullion_Start gives "1" and the next id gives "2".
        outString = ((int)symbolId - (int)SymbolId.Single_Bullion_Start + 1).ToString();
        fontSize = 25;
      }
      else if (symbolId >= SymbolId.Triple_Bullion_Start && symbolId <= SymbolId.Triple_Bullion_End)
      {
        // Also 1-based, counted from Triple_Bullion_Start.
        outString = ((int)symbolId - (int)SymbolId.Triple_Bullion_Start + 1).ToString();
        fontSize = 25;
      }
      else if (symbolId >= SymbolId.Stitch_Size_Start && symbolId <= SymbolId.Stitch_Size_End)
      {
        // Unlike the bullion ranges, this numbering is 0-based, so Stitch_Size_Start itself gives
        // "0".
        outString = ((int)symbolId - (int)SymbolId.Stitch_Size_Start).ToString();
        fontSize = 25;
      }
      else
      {

        // Ids with no matching case leave outString empty, and the sizing rules after the switch
        // then keep fontSize 30.
        switch (symbolId)
        {
          //E2
          case SymbolId.E2_5:
            // The "\r\n" breaks the label into two lines, which makes the code below switch it to
            // the smaller Arial size. The leading space shifts the short first line relative to
            // the longer second one.
            outString = " E\r\n2,5";
            break;

          case SymbolId.E3:
            outString = "E\r\n3";
            break;

          case SymbolId.E3_5:
            outString = " E\r\n3,5";
            break;

          case SymbolId.E4:
            outString = "E\r\n4";
            break;

          case SymbolId.E5:
            outString = "E\r\n5";
            break;

          case SymbolId.E6:
            outString = "E\r\n6";
            break;

          case SymbolId.E7:
            outString = "E\r\n7";
            break;

          case SymbolId.E8:
            outString = "E\r\n8";
            break;

          case SymbolId.E10:
            outString = " E\r\n10";
            break;

          case SymbolId.E12:
            outString = " E\r\n12";
            break;

          case SymbolId.E14:
            outString = " E\r\n14";
            break;

          case SymbolId.E16:
            outString = " E\r\n16";
            break;

          case SymbolId.E18:
            outString = " E\r\n18";
            break;

          case SymbolId.E20:
            outString = " E\r\n20";
            break;

          //E2+S2
          case SymbolId.E2_5_S2:
            // The two leading spaces pad the "E" line further because the second line "2,5.2" is
            // longer than in the plain E cases.
            outString = "  E\r\n2,5.2";
            break;

          case SymbolId.E3_5_S2:
            outString = "  E\r\n3,5.2";
            break;

          case SymbolId.E5_S2:
            outString = " E\r\n5.2";
            break;

          case SymbolId.E6_S2:
            outString = " E\r\n6.2";
            break;

          case SymbolId.E7_S2:
            outString = " E\r\n7.2";
            break;

          case SymbolId.E8_S2:
            outString = " E\r\n8.2";
            break;

          case SymbolId.E9_S2:
            outString = " E\r\n9.2";
            break;

          //kw+s2
          case SymbolId.kw2_5_S2:
            // The kw labels follow the same two-line layout as the E labels, with "kw" on the
            // first line and the value on the second.
            outString = " kw\r\n2,5.2";
            break;

          case SymbolId.kw3_5_S2:
            outString = " kw\r\n3,5.2";
            break;

          case SymbolId.kw5_S2:
            outString = " kw\r\n5.2";
            break;

          case SymbolId.kw6_S2:
            outString = " kw\r\n6.2";
            break;

          case SymbolId.kw7_S2:
            outString = " kw\r\n7.2";
            break;

          case SymbolId.kw8_S2:
            outString = " kw\r\n8.2";
            break;

          case SymbolId.kw9_S2:
            outString = " kw\r\n9.2";
            break;

          //mG+S2
          case SymbolId.MG2_5_S2:
            outString = " MG\r\n2,5.2";
            break;

          case SymbolId.MG3_5_S2:
            outString = " MG\r\n3,5.2";
            break;

          case SymbolId.MG5_S2:
            // Most MG labels here have no leading pad, unlike the two MG entries just above.
            outString = "MG\r\n5.2";
            break;

          case SymbolId.MG6_S2:
            outString = "MG\r\n6.2";
            break;

          case SymbolId.MG7_S2:
            outString = "MG\r\n7.2";
            break;

          case SymbolId.MG8_S2:
            outString = "MG\r\n8.2";
            break;

          case SymbolId.MG9_S2:
            outString = "MG\r\n9.2";
            break;

          // These E, kw and MG entries for 1,5, 2 and 10 sit after the MG block but use the same
          // two-line format.
          case SymbolId.E1_5_S2:
            outString = "  E\r\n1,5.2";
            break;

          case SymbolId.E2_S2:
            outString = " E\r\n2.2";
            break;

          case SymbolId.E10_S2:
            outString = "  E\r\n10.2";
            break;

          case SymbolId.kw1_5_S2:
            outString = " kw\r\n1,5.2";
            break;

          case SymbolId.kw2_S2:
            outString = " kw\r\n2.2";
            break;

          case SymbolId.kw10_S2:
            outString = " kw\r\n10.2";
            break;

          case SymbolId.MG1_5_S2:
            outString = "MG\r\n1,5.2";
            break;

          case SymbolId.MG2_S2:
            outString = "MG\r\n2.2";
            break;

          case SymbolId.MG10_S2:
            outString = "MG\r\n10.2";
            break;

          case SymbolId.L4_SimonDeux:
            // From here on, labels are single-line, so their size depends only on length: one
            // character keeps 30 and longer text gets 21.
            outString = "LX";
            break;

          case SymbolId.L5_Simon:
            outString = "L0";
            break;

          case SymbolId.L6_Simon:
            outString = "L1";
            break;

          case SymbolId.G6_Simon2:
            outString = "G1";
            break;

          case SymbolId.G7_Simon2:
            outString = "G2";
            break;

          case SymbolId.C1:
            outString = "C1";
            break;

          case SymbolId.C2:
            outString = "C2";
            break;

          case SymbolId.C3:
            outString = "C3";
            break;

          case SymbolId.C4:
            outString = "C4";
            break;

          case SymbolId.C5:
            outString = "C5";
            break;

          case SymbolId.C6:
            outString = "C6";
            break;

          case SymbolId.C7:
            outString = "C7";
            break;

          case SymbolId.C8:
            outString = "C8";
            break;

          case SymbolId.C9:
            outString = "C9";
            break;

          case SymbolId.C10:
            outString = "C10";
            break;

          case SymbolId.C11:
            outString = "C11";
            break;

          case SymbolId.C12:
            outString = "C12";
            break;

          case SymbolId.Cn:
            outString = "Cn";
            break;

          case SymbolId.Knop:
            outString = "A";
            break;

          case SymbolId.WLatch:
            outString = "R";
            break;

          case SymbolId.Slider:
            outString = "&";
            break;

          case SymbolId.Einbeziehen:
            outString = "H";
            break;

          case SymbolId.Sinken:
            outString = "S";
            break;

          case SymbolId.A_000n_Grid:
            outString = ":n";
            break;

          case SymbolId.A_001_Grid:
            outString = ":1";
            break;

          case SymbolId.A_002_Grid:
            outString = ":2";
            break;

          case SymbolId.A_003_Grid:
            outString = ":3";
            break;

          case SymbolId.A_004_Grid:
            outString = ":4";
            break;

          case SymbolId.A_005_Grid:
            outString = ":5";
            break;

          case SymbolId.A_006_Grid:
            outString = ":6";
            break;

          case SymbolId.A_007_Grid:
            outString = ":7";
            break;

          case SymbolId.A_008_Grid:
            outString = ":8";
            break;

          case SymbolId.A_009_Grid:
            outString = ":9";
            break;

          case SymbolId.J_Linksdeckend_2x1:
            outString = "Jq";
            break;

          case SymbolId.J_Ohne_Partner:
            outString = "Jv";
            break;

          case SymbolId.J_Spitze:
            outString = "J^";
            break;

          case SymbolId.M0050_JmitLoch:
            outString = "Jv^";
            break;

          case SymbolId.J_Rechsdeckend_2x1:
            outString = "JR";
            break;

          case SymbolId.LinksAllKarten247:
            outString = "All";
            break;

          case SymbolId.Loch_1x1:
            outString = "1x1";
            break;

          case SymbolId.Loch_1x2:
            outString = "1x2";
            break;

          case SymbolId.Loch_1x3:
            outString = "1x3";
            break;

          case SymbolId.Loch_1x4:
            outString = "1x4";
            break;

          case SymbolId.J_Linksdeckend_1x1:
          // Three different ids share the single label "n".
          case SymbolId.N001_Dreifach_rechtsdeckend_mit_N1:
          case SymbolId.N002_Dreifach_rechtsdeckend_mit_N2:

            outString = "n";
            break;

          case SymbolId.RechtsAllKarten196:
            outString = "12";
            break;

          case SymbolId.NadelError:
            outString = "#";
            break;

          case SymbolId.CrossMark_L1_LeerRechts_Braun:
          case SymbolId.CrossMark_L2_LeerRechts_Braun:
          case SymbolId.CrossMark_O1_OffsetLeerRechts_Braun:
          case SymbolId.CrossMark_O2_OffsetLeerRechts_Braun:
          case SymbolId.CrossMark_R1_Empty_Beige:
          case SymbolId.CrossMark_R2_Empty_Beige:

            // A single space is neither empty nor multi-character, so these ids keep fontSize 30
            // and Consolas while drawing nothing visible.
            outString = " ";
            break;

          case SymbolId.CrossMark_L1_Pluseins:
          case SymbolId.CrossMark_L2_Pluseins:
          case SymbolId.CrossMark_O1_OffsetPluseins:
          case SymbolId.CrossMark_O2_OffsetPluseins:
          case SymbolId.CrossMark_R1_Plus1_Beige:
          case SymbolId.CrossMark_R2_Plus1_Beige:
            // Each group of cross-mark ids shares one label across its L, O and R variants.
            outString = "+1";
            break;

          case SymbolId.CrossMark_L1_Plusdrei:
          case SymbolId.CrossMark_L2_Plusdrei:
          case SymbolId.CrossMark_O1_OffsetPlusdrei:
          case SymbolId.CrossMark_O2_OffsetPlusdrei:
          case SymbolId.CrossMark_R1_Plus2_Beige:
          case SymbolId.CrossMark_R2_Plus2_Beige:
            // These ids, including those named Plusdrei, all share the label "+2".
            outString = "+2";
            break;

          case SymbolId.CrossMark_L1_Verlaengern:
          case SymbolId.CrossMark_O1_OffsetVerlaengern:
          case SymbolId.CrossMark_R1_Verlaengern_Beige:
          case SymbolId.CrossMark_R2_Verlaengern_Beige:
            outString = "+L";
            break;

          case SymbolId.A_100_Teilen:
            // These labels are three characters long, so they are drawn at size 21.
            outString = "|*|";
            break;

          case SymbolId.A_101_Teilen:
            outString = "|1|";
            break;

          case SymbolId.A_102_Teilen:
            outString = "|2|";
            break;

          case SymbolId.A_103_Teilen:
            outString = "|3|";
            break;

          case SymbolId.A_104_Teilen:
            outString = "|4|";
            break;

          case SymbolId.A_105_Teilen:
            outString = "|5|";
            break;

          case SymbolId.A_106_Teilen:
            outString = "|6|";
            break;

          case SymbolId.A_107_Teilen:
            outString = "|7|";
            break;

          case SymbolId.A_108_Teilen:
            outString = "|8|";
            break;

          case SymbolId.A_109_Teilen:
            outString = "|9|";
            break;
        }

        // This sizing only applies to switch results. Any label containing a line break, such as
        // "E\r\n3", gets size 15 and Arial.
        if (outString.Contains("\r\n"))
        {
          fontSize = 15;
          symbolFont = mainFont;
        }
        else if (outString.Length > 1)
        {
          fontSize = 21;
        }
      }

      return outString;
    }

    /// <summary>
    /// Returns the first line of the first resource found, trying the numeric-id name first, then
    /// the enum-name resource, then a shortened enum name for one id range, and finally a fixed
    /// fallback. Any further lines in a resource are ignored.
    /// </summary>
    static string LoadVector2(SymbolId symbolId)
    {
      string vec = string.Empty;
      // The resource name uses the id's numeric value, so an id of 1234 looks for
      // "AuxSymbols.1234.dat".
      Stream myStream = FindStream("AuxSymbols." + ((UInt16)symbolId).ToString() + ".dat");

      if (myStream != null)
      {
        // Disposing the reader also closes the underlying stream, and the explicit Close
        // afterwards has no further effect.
        using (StreamReader sr = new StreamReader(myStream))
        {
          vec = sr.ReadLine();
        }
        myStream.Close();
        return vec;
      }

      // The second attempt uses the enum member's name instead of its number, for example
      // "SpecialSymbols.Knop.dat".
      myStream = FindStream("SpecialSymbols." + symbolId.ToString() + ".dat");

      if (myStream != null)
      {
        using (StreamReader sr = new StreamReader(myStream))
        {
          vec = sr.ReadLine();
        }
        myStream.Close();
        return vec;
      }

      // Within this range, ids whose enum names differ only in their last two characters share a
      // single resource. A name such as "XyzAB" is looked up as "SpecialSymbols.Xyz.dat".
      if (symbolId >= SymbolId.FallingSlipAnwaerts && symbolId <= SymbolId.FancyLaneColorB)
      {
        string strTemp = symbolId.ToString();
        // Remove needs the name to have at least two characters, otherwise it throws.
        strTemp = strTemp.Remove(strTemp.Length - 2, 2);

        myStream = FindStream("SpecialSymbols." + strTemp + ".dat");

        if (myStream != null)
        {
          using (StreamReader sr = new StreamReader(myStream))
          {
            vec = sr.ReadLine();
          }
          myStream.Close();
          return vec;
        }
      }


      // This is the final fallback for any id not resolved above. Unlike the earlier lookups, its
      // stream is read without a null check.
      UInt16 emptyBox = 1199;
      myStream = FindStream("AuxSymbols." + emptyBox.ToString() + ".dat");
      using (StreamReader sr = new StreamReader(myStream))
      {
        vec = sr.ReadLine();
      }
      myStream.Close();
      return vec;
    }
  }
}
