/*
 * Compares two description ids by the text they translate to, treating two nulls as equal and a
 * single null as different.
 */
#region Usings

using System;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Translation;

#endregion Usings

namespace Phx.Components.Data.PatternData.Tables.TableExtensions
{
  public static class TableItemCompareExtension
  {
    public static bool CompareDescriptions(this String descriptionOne, String descriptionTwo)
    {
      if (descriptionOne == null && descriptionTwo == null)
        return true;
      if (descriptionOne == null)
        return false;
      if (descriptionTwo == null)
        return false;
      // Ordinal, so case counts; distinct ids with the same translated text compare equal.
      return String.CompareOrdinal(TranslationManager.GetTextByGID(descriptionOne), TranslationManager.GetTextByGID(descriptionTwo)) == 0;
    }
  }
}
