/*
 * Works out the text drawn for a SymbolId, along with the font size and font family to draw it in.
 * Several numeric ranges of ids build the text by arithmetic: either a single character taken from
 * a code point, or a decimal number with a size picked by its digit count. Every other id goes
 * through a fixed switch table, and the shape of the resulting text then sets the size and font.
 * The method is static and keeps no state, so callers only depend on its return value and its two
 * out parameters.
 */
using Phx.Components.Data.PatternData.State;
using System;

namespace Phx.Components.Data.Vectors;

internal partial class KnitVectorCache2 : IKnitVectorCache2
{
    /// <summary>
    /// Returns the symbol text, and sets fontSize and symbolFont as out values. An id that matches
    /// no range and no switch case returns an empty string with the defaults of 30 and Consolas.
    /// </summary>
    private static string GetStringForSymbol(SymbolId symbolId, out double fontSize, out string symbolFont)
    {
        // Used only when the switch text holds a CRLF line break, where it replaces the Consolas
        // default.
        string multiLineFont = "Arial";
        // Both out values get their defaults before any branch, so every path leaves them
        // assigned. Branches that change nothing, such as the code-point ranges, return 30 and
        // Consolas.
        symbolFont = "Consolas";
        string str = string.Empty;
        fontSize = 30.0;
        // All of the ranges tested here are disjoint, so the order of the tests does not change
        // the result. Each test casts to ushort first. In this range the id minus 1500 is used as
        // a code point from 0 to 255, for example 1565 gives 65, which is "A".
        if ((ushort)symbolId >= (ushort)1500 && (ushort)symbolId <= (ushort)1755)
            str = char.ConvertFromUtf32((int)symbolId - 1500);
        else if ((ushort)symbolId >= (ushort)2800 && (ushort)symbolId <= (ushort)2999)
            str = char.ConvertFromUtf32((int)symbolId - 2800);
        else if ((ushort)symbolId >= (ushort)3000 && (ushort)symbolId <= (ushort)3999 || (ushort)symbolId >= (ushort)5000 && (ushort)symbolId <= (ushort)7999 || (ushort)symbolId >= (ushort)9000 && (ushort)symbolId <= (ushort)10999)
        {
            // Integer division truncates. For example, 5042 / 1000 gives 5, and 10150 / 1000 gives
            // 10.
            ushort thousands = (ushort)((uint)(ushort)symbolId / 1000U);
            ushort rangeStart = (ushort)((uint)thousands * 1000U);
            // Subtracting the start of the thousand leaves a number from 0 to 999. For example,
            // 5042 - 5000 gives 42, and 10150 - 10000 gives 150.
            ushort number = (ushort)((uint)symbolId - (uint)rangeStart);
            str = number.ToString();
            // Numbers with three digits get 20 and numbers with up to two digits get 25. So 42
            // draws at 25 and 150 draws at 20, while the font stays Consolas.
            fontSize = number > (ushort)99 ? 20.0 : 25.0;
        }
        else if ((ushort)symbolId >= (ushort)2601 && (ushort)symbolId <= (ushort)2699)
        {
            // The number shown is one-based. For example, 2601 gives "1" and 2699 gives "99".
            str = ((int)(ushort)((uint)(ushort)symbolId - 2601U) + 1).ToString();
            fontSize = 25.0;
        }
        else if ((ushort)symbolId >= (ushort)2701 && (ushort)symbolId <= (ushort)2799)
        {
            // This uses the same one-based offset as the 2601 range, so 2750 and 2650 both produce
            // "50", and only the id tells them apart.
            str = ((int)(ushort)((uint)(ushort)symbolId - 2701U) + 1).ToString();
            fontSize = 25.0;
        }
        else if ((ushort)symbolId >= (ushort)4200 && (ushort)symbolId <= (ushort)4231)
        {
            // The number shown is zero-based, unlike the two ranges above. For example, 4200 gives
            // "0" and 4231 gives "31".
            str = ((int)(ushort)symbolId - 4200).ToString();
            fontSize = 25.0;
        }
        else
        {
            // Any id not listed in this switch leaves str empty. The length check after the switch
            // then keeps the defaults of 30 and Consolas.
            switch (symbolId)
            {
                case SymbolId.Eelet_2_5:
                    // Multi-line labels use CRLF. The check after the switch looks for exactly
                    // "\r\n", so a bare "\n" would not switch to the smaller multi-line font. Any
                    // leading spaces are part of the returned text.
                    str = " E\r\n2,5";
                    break;
                case SymbolId.Eelet_3:
                    str = "E\r\n3";
                    break;
                case SymbolId.Eelet_3_5:
                    str = " E\r\n3,5";
                    break;
                case SymbolId.Eelet_4:
                    str = "E\r\n4";
                    break;
                case SymbolId.Eelet_5:
                    str = "E\r\n5";
                    break;
                case SymbolId.Eelet_6:
                    str = "E\r\n6";
                    break;
                case SymbolId.Eelet_7:
                    str = "E\r\n7";
                    break;
                case SymbolId.Eelet_8:
                    str = "E\r\n8";
                    break;
                case SymbolId.Eelet_10:
                    str = " E\r\n10";
                    break;
                case SymbolId.Eelet_12:
                    str = " E\r\n12";
                    break;
                case SymbolId.Eelet_14:
                    str = " E\r\n14";
                    break;
                case SymbolId.Eelet_16:
                    str = " E\r\n16";
                    break;
                case SymbolId.Eelet_18:
                    str = " E\r\n18";
                    break;
                case SymbolId.Eelet_20:
                    str = " E\r\n20";
                    break;
                case SymbolId.Eclet_2_5:
                    // Like every case from Eelet_2_5 to Emehrgang_10, this text holds a line
                    // break, so it ends up at 15 with Arial.
                    str = "  E\r\n2,5.2";
                    break;
                case SymbolId.Eclet_3_5:
                    str = "  E\r\n3,5.2";
                    break;
                case SymbolId.Eclet_5:
                    str = " E\r\n5.2";
                    break;
                case SymbolId.Eclet_6:
                    str = " E\r\n6.2";
                    break;
                case SymbolId.Eclet_7:
                    str = " E\r\n7.2";
                    break;
                case SymbolId.Eclet_8:
                    str = " E\r\n8.2";
                    break;
                case SymbolId.Eclet_9:
                    str = " E\r\n9.2";
                    break;
                case SymbolId.E1welle_2_5:
                    str = " kw\r\n2,5.2";
                    break;
                case SymbolId.E1welle_3_5:
                    str = " kw\r\n3,5.2";
                    break;
                case SymbolId.E1welle_5:
                    str = " kw\r\n5.2";
                    break;
                case SymbolId.E1welle_6:
                    str = " kw\r\n6.2";
                    break;
                case SymbolId.E1welle_7:
                    str = " kw\r\n7.2";
                    break;
                case SymbolId.E1welle_8:
                    str = " kw\r\n8.2";
                    break;
                case SymbolId.E1welle_9:
                    str = " kw\r\n9.2";
                    break;
                case SymbolId.Emehrgang_2_5:
                    str = " MG\r\n2,5.2";
                    break;
                case SymbolId.Emehrgang_3_5:
                    str = " MG\r\n3,5.2";
                    break;
                case SymbolId.Emehrgang_5:
                    str = "MG\r\n5.2";
                    break;
                case SymbolId.Emehrgang_6:
                    str = "MG\r\n6.2";
                    break;
                case SymbolId.Emehrgang_7:
                    str = "MG\r\n7.2";
                    break;
                case SymbolId.Emehrgang_8:
                    str = "MG\r\n8.2";
                    break;
                case SymbolId.Emehrgang_9:
                    str = "MG\r\n9.2";
                    break;
                case SymbolId.Eclet_1_5:
                    str = "  E\r\n1,5.2";
                    break;
                case SymbolId.Eclet_2:
                    str = " E\r\n2.2";
                    break;
                case SymbolId.Eclet_10:
                    str = "  E\r\n10.2";
                    break;
                case SymbolId.E1welle_1_5:
                    str = " kw\r\n1,5.2";
                    break;
                case SymbolId.E1welle_2:
                    str = " kw\r\n2.2";
                    break;
                case SymbolId.E1welle_10:
                    str = " kw\r\n10.2";
                    break;
                case SymbolId.Emehrgang_1_5:
                    str = "MG\r\n1,5.2";
                    break;
                case SymbolId.Emehrgang_2:
                    str = "MG\r\n2.2";
                    break;
                case SymbolId.Emehrgang_10:
                    str = "MG\r\n10.2";
                    break;
                // Two-character labels such as this one have a length greater than 1, so they are
                // drawn at 21 in Consolas.
                case SymbolId.Lx:
                    str = "LX";
                    break;
                case SymbolId.L0:
                    str = "L0";
                    break;
                case SymbolId.L1:
                    str = "L1";
                    break;
                case SymbolId.G1:
                    str = "G1";
                    break;
                case SymbolId.G2:
                    str = "G2";
                    break;
                case SymbolId.C1:
                    str = "C1";
                    break;
                case SymbolId.C2:
                    str = "C2";
                    break;
                case SymbolId.C3:
                    str = "C3";
                    break;
                case SymbolId.C4:
                    str = "C4";
                    break;
                case SymbolId.C5:
                    str = "C5";
                    break;
                case SymbolId.C6:
                    str = "C6";
                    break;
                case SymbolId.C7:
                    str = "C7";
                    break;
                case SymbolId.C8:
                    str = "C8";
                    break;
                case SymbolId.C9:
                    str = "C9";
                    break;
                case SymbolId.C10:
                    str = "C10";
                    break;
                case SymbolId.C11:
                    str = "C11";
                    break;
                case SymbolId.C12:
                    str = "C12";
                    break;
                case SymbolId.Cadd:
                    str = "Cn";
                    break;
                // Single-character labels keep the default size of 30.
                case SymbolId.UeA:
                    str = "A";
                    break;
                case SymbolId.UeRechts:
                    str = "R";
                    break;
                case SymbolId.UeLinks:
                    str = "&";
                    break;
                case SymbolId.UeHand:
                    str = "H";
                    break;
                case SymbolId.UeSystem:
                    str = "S";
                    break;
                // Each MShift label is two characters, so each gets size 21.
                case SymbolId.MShiftNormal:
                    str = ":n";
                    break;
                case SymbolId.MShift1:
                    str = ":1";
                    break;
                case SymbolId.MShift2:
                    str = ":2";
                    break;
                case SymbolId.MShift3:
                    str = ":3";
                    break;
                case SymbolId.MShift4:
                    str = ":4";
                    break;
                case SymbolId.MShift5:
                    str = ":5";
                    break;
                case SymbolId.MShift6:
                    str = ":6";
                    break;
                case SymbolId.MShift7:
                    str = ":7";
                    break;
                case SymbolId.MShift8:
                    str = ":8";
                    break;
                case SymbolId.MShift9:
                    str = ":9";
                    break;
                case SymbolId.MRaupen_Keil:
                    str = "Jq";
                    break;
                case SymbolId.MRaupen_Doppelkeil:
                    str = "Jv";
                    break;
                case SymbolId.MRaupen_RechtsKeil:
                    str = "J^";
                    break;
                case SymbolId.MRaupen_LinksKeil:
                    str = "Jv^";
                    break;
                case SymbolId.MRaupenRauten:
                    str = "JR";
                    break;
                case SymbolId.MRaupen_Uebersicht:
                    str = "All";
                    break;
                case SymbolId.MRaupen_blank1x1:
                    str = "1x1";
                    break;
                case SymbolId.MRaupen_blank1x2:
                    str = "1x2";
                    break;
                case SymbolId.MRaupen_blank1x3:
                    str = "1x3";
                    break;
                case SymbolId.MRaupen_blank1x4:
                    str = "1x4";
                    break;
                // These three ids share the same text "n", so they are drawn the same way and
                // cannot be told apart from the text alone.
                case SymbolId.MModellReset:
                case SymbolId.MZählen_Zählen_Add:
                case SymbolId.MZählen_Endlos:
                    str = "n";
                    break;
                case SymbolId.MZählen_Reset:
                    str = "12";
                    break;
                case SymbolId.MRappViehen:
                    str = "#";
                    break;
                // These six ids produce a single space. Its length is 1, so the size stays at 30.
                case SymbolId.PfeilNormal:
                case SymbolId.PfeilDblStartPoint:
                case SymbolId.PfeilRepeatStartPoint:
                case SymbolId.PfeilDblEndPoint:
                case SymbolId.PfeilRepeatEndPoint:
                case SymbolId.PfeilStartPoint:
                    str = " ";
                    break;
                case SymbolId.PfeilPlus1Step:
                case SymbolId.PfeilDbl1Step:
                case SymbolId.PfeilDblStitch1Step:
                case SymbolId.PfeilRepeat1Step:
                case SymbolId.PfeilRepeatStitch1Step:
                case SymbolId.Pfeil1Step:
                    str = "+1";
                    break;
                case SymbolId.PfeilPlus2Step:
                case SymbolId.PfeilDbl2Step:
                case SymbolId.PfeilDblStitch2Step:
                case SymbolId.PfeilRepeat2Step:
                case SymbolId.PfeilRepeatStitch2Step:
                case SymbolId.Pfeil2Step:
                    str = "+2";
                    break;
                // The L and R ids, along with the two LStep ids, all produce the same "+L" text.
                case SymbolId.PfeilDblStitchLStep:
                case SymbolId.PfeilRepeatStitchLStep:
                case SymbolId.PfeilL:
                case SymbolId.PfeilR:
                    str = "+L";
                    break;
                // Three-character labels in this group are drawn at 21.
                case SymbolId.Mag_1wMg:
                    str = "|*|";
                    break;
                case SymbolId.Mag_1wMg1:
                    str = "|1|";
                    break;
                case SymbolId.Mag_1wMg2:
                    str = "|2|";
                    break;
                case SymbolId.Mag_1wMg3:
                    str = "|3|";
                    break;
                case SymbolId.Mag_1wMg4:
                    str = "|4|";
                    break;
                case SymbolId.Mag_1wMg5:
                    str = "|5|";
                    break;
                case SymbolId.Mag_1wMg6:
                    str = "|6|";
                    break;
                case SymbolId.Mag_1wMg7:
                    str = "|7|";
                    break;
                case SymbolId.Mag_1wMg8:
                    str = "|8|";
                    break;
                case SymbolId.Mag_1wMg9:
                    str = "|9|";
                    break;
            }
            // This sizing applies only to text from the switch, because the range branches set
            // their own size earlier. Text with a line break gets 15 and Arial, any other text
            // longer than one character gets 21, and single characters or empty text keep 30.
            if (str.Contains("\r\n"))
            {
                fontSize = 15.0;
                symbolFont = multiLineFont;
            }
            else if (str.Length > 1)
                fontSize = 21.0;
        }
        // An empty result means nothing matched the id.
        return str;
    }
}
