/*
 * Two string extensions reduce a file name to allowed characters.
 * MakeWindowsFileSystemCompatibleFilename drops control characters and nine reserved characters in
 * one LINQ pass, keeping everything else, including non-ASCII letters.
 * MakeMachineCompatibleFilename is stricter and runs three stages in order. First a regex deletes
 * a fixed set of symbols, then German umlauts, ß and three accented e forms are spelled out in
 * ASCII. Finally a per-character pass keeps only ASCII letters, decimal digits, dashes,
 * connectors, '.' and '+', and deletes or replaces the rest.
 */
using System.Linq;
using System.Text.RegularExpressions;
// ReSharper disable once CheckNamespace
namespace System;

public static class StringExtensions
{
    /// <summary>
    /// Searched with Contains for every input character; the order of the entries has no effect on
    /// the result.
    /// </summary>
    private static readonly char[] windowsInvalidFileNameChars =
        { '"', '<', '>', '|', ':', '*', '?', '\\', '/' };

    /// <summary>
    /// The name without the characters a Windows file name may not hold (control characters and
    /// <c>" &lt; &gt; | : * ? \ /</c>); a name of only such characters gives an empty string.
    /// </summary>
    public static string MakeWindowsFileSystemCompatibleFilename(this string filename)
    {
        // The test c >= ' ' removes U+0000 to U+001F, so "a:b?\tc.txt" becomes "abc.txt". A null
        // filename throws ArgumentNullException from Where.
        return new string(filename.Where(c => c >= ' ' && !windowsInvalidFileNameChars.Contains(c)).ToArray());
    }

    // Moved here from the SinglePatternSelection program (025 CheckFileExisting) so the core
    // and the program call one method; its lines are kept as they stood.
        public static string MakeMachineCompatibleFilename(this string filename, bool fillWithQuestionMark = false)
        {
            #region [Clean up filesystem incompatible chars]

            // The character class deletes \ / : $ & , ; [ ] ^ ' { } @ space * ? " < > |, so "Größe
            // 1/2.txt" becomes "Größe12.txt" here and "Groesse12.txt" after the next stage. A null
            // filename throws ArgumentNullException from Regex.Replace.
            string result = Regex.Replace(filename, @"[\\/:$&,;\[\]^'{}@ *?""<>|]", string.Empty);


            #endregion


            #region [Clean up german characters]

            // These replacements run before the per-character pass, so the spelled-out letters are
            // plain ASCII and survive it. Any other accented letter, such as 'à', is left for that
            // pass to delete or replace.
            result = result.Replace("ä", "ae");
            result = result.Replace("ö", "oe");
            result = result.Replace("ü", "ue");
            result = result.Replace("ß", "ss");
            result = result.Replace("Ä", "Ae");
            result = result.Replace("Ö", "Oe");
            result = result.Replace("Ü", "Ue");
            result = result.Replace("ê", "e");
            result = result.Replace("é", "e");
            result = result.Replace("è", "e");

            #endregion


            #region [Clean up Unicode characters - for details see http://www.fileformat.info/info/charset/UTF-16/list/by_index_order.htm]

            // result is reassigned inside the loop, so its length is re-read on each test. After a
            // deletion, i-- makes the next iteration look at the character that slid into position
            // i; a replacement keeps the length and moves on.
            for (var i = 0; i < result.Length; i++)
            {
                switch (char.GetUnicodeCategory(result, i))
                {
                    // This category covers all Unicode decimal digits, so non-ASCII digits such as
                    // Arabic-Indic ones stay in the result.
                    case System.Globalization.UnicodeCategory.DecimalDigitNumber:
                        break;

                    //lower
                    case System.Globalization.UnicodeCategory.LowercaseLetter:
                        // 0x61 to 0x7a is ASCII 'a' to 'z'. For example, "Muellerà.txt" becomes
                        // "Mueller.txt", or "Mueller1.txt" when fillWithQuestionMark is true,
                        // because that branch inserts the digit 1 in place of the character.
                        if (!(result[i] >= (char)0x61 && result[i] <= (char)0x7a))
                        {  
                            if (fillWithQuestionMark)
                            {
                                result = result.Remove(i, 1);
                                result = result.Insert(i, "1");
                            }
                            else
                            {
                                result = result.Remove(i, 1);
                                i--;
                            }

                        }
                        break;
                    //upper
                    case System.Globalization.UnicodeCategory.UppercaseLetter:
                        // 0x41 to 0x5a is ASCII 'A' to 'Z'; capitals such as 'É' take the same
                        // delete-or-replace path as other letters.
                        if (!(result[i] >= (char)0x41 && result[i] <= (char)0x5a))
                        {
                            if (fillWithQuestionMark)
                            {
                                result = result.Remove(i, 1);
                                result = result.Insert(i, "1");
                            }
                            else
                            {
                                result = result.Remove(i, 1);
                                i--;
                            }

                        }
                        break;

                    // Only '.' survives this category, so an extension dot stays, while '!', '#',
                    // '%' and similar marks are removed or replaced.
                    case System.Globalization.UnicodeCategory.OtherPunctuation:
                        // Sonderzeichen
                        // !"#%&'()*,./:;?@\
                        if (result[i] != '.')
                        {
                            if (fillWithQuestionMark)
                            {
                                result = result.Remove(i, 1);
                                result = result.Insert(i, "1");
                            }
                            else
                            {
                                result = result.Remove(i, 1);
                                i--;
                            }
                        }
                        break;

                    // Every character of these two categories is kept, not only '_' and '-', so
                    // dashes such as U+2013 pass through unchanged.
                    case System.Globalization.UnicodeCategory.ConnectorPunctuation:
                    case System.Globalization.UnicodeCategory.DashPunctuation:
                        // Bindestriche, Unterstriche
                        break; // is ok

                    // '+' is the only MathSymbol kept; '=' and '~', and letters without case such
                    // as CJK characters, are dropped or replaced.
                    case System.Globalization.UnicodeCategory.OtherLetter:
                    case System.Globalization.UnicodeCategory.MathSymbol:
                        // Alles andere: Robotik2_Spultest ({0})
                        if (result[i] != '+')
                        {
                            if (fillWithQuestionMark)
                            {
                                result = result.Remove(i, 1);
                                result = result.Insert(i, "1");
                            }
                            else
                            {
                                result = result.Remove(i, 1);
                                i--;
                            }

                        }
                        break;

                    // Categories not listed, such as brackets, currency signs, other kinds of
                    // space and modifier symbols, are removed or replaced here.
                    default:
                        if (fillWithQuestionMark)
                        {
                            result = result.Remove(i, 1);
                            result = result.Insert(i, "1");
                        }
                        else
                        {
                            result = result.Remove(i, 1);
                            i--;
                        }

                        break;
                }
            }

            #endregion
            

            // An input made only of rejected characters yields an empty string when
            // fillWithQuestionMark is false.
            return result;
        }
}
