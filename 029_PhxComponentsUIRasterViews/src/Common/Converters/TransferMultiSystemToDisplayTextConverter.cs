/*
 * Builds one part of a transfer multi-system menu text. The bound enum value selects the kind, and
 * the converter parameter, parsed as a byte, selects part 1 or 2, which is looked up in the
 * translation manager. Off has only a part 1, and the four "first" kinds return a direction text
 * as part 1 and a needle/row text as part 2. Other part numbers give an empty string. A null value
 * or parameter, unparsable input, or an enum member without a case gives null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Translation;

namespace Phx.Components.UI.RasterViews.Common.Converters;

/// <summary>
/// Converts the <see cref="IControlDataEnums.TransferMultiSystem"/> to a display text.
/// </summary>
internal class TransferMultiSystemToDisplayTextConverter : IValueConverter
{
   /// <inheritdoc/>
   public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
   {
      if (value == null || parameter == null)
      {
         return null;
      }

      // Both parses must succeed. A parameter such as "3" parses and later yields an empty string,
      // while "-1" or "256" fail the byte parse and lead to null.
      if (Enum.TryParse(value.ToString(), out IControlDataEnums.TransferMultiSystem sourceValue) &&
         byte.TryParse(parameter.ToString(), out byte subValue))
      {
         switch (sourceValue)
         {
            case IControlDataEnums.TransferMultiSystem.Off:
               // Off has no second part, so part 2 or any other number yields an empty string.
               return subValue == 1 ? Phx.Translation.TranslationManager.Translation["SymbolView_MenuItem_CdTransferMultiSystemOff"].ToString() : string.Empty;
            case IControlDataEnums.TransferMultiSystem.FirstFromLeftToFirstRow:
               // Part 2 names the first needle and the target row, so the FirstRow and SecondRow
               // kinds differ only in that key.
               switch (subValue)
               {
                  case 2:
                     return Phx.Translation.TranslationManager.Translation["SymbolView_MenuItem_CdTransferMultiSystemTextPartFirstNeedleFirstRow"].ToString();
                  case 1:
                     // Part 1 is the same FromLeft text for both left-only kinds.
                     return Phx.Translation.TranslationManager.Translation["SymbolView_MenuItem_CdTransferMultiSystemTextPartFromLeft"].ToString();
               }

               return string.Empty;
            case IControlDataEnums.TransferMultiSystem.FirstFromLeftToSecondRow:
               switch (subValue)
               {
                  case 2:
                     return Phx.Translation.TranslationManager.Translation["SymbolView_MenuItem_CdTransferMultiSystemTextPartFirstNeedleSecondRow"].ToString();
                  case 1:
                     return Phx.Translation.TranslationManager.Translation["SymbolView_MenuItem_CdTransferMultiSystemTextPartFromLeft"].ToString();
               }

               return string.Empty;
            case IControlDataEnums.TransferMultiSystem.FirstFromLeftOrRightToFirstRow:
               switch (subValue)
               {
                  case 2:
                     return Phx.Translation.TranslationManager.Translation["SymbolView_MenuItem_CdTransferMultiSystemTextPartFirstNeedleFirstRow"].ToString();
                  case 1:
                     // The LeftOrRight kinds reuse the needle/row texts of the left-only kinds and
                     // differ from them only in part 1.
                     return Phx.Translation.TranslationManager.Translation["SymbolView_MenuItem_CdTransferMultiSystemTextPartFromLeftOrRight"].ToString();
               }

               return string.Empty;
            case IControlDataEnums.TransferMultiSystem.FirstFromLeftOrRightToSecondRow:
               switch (subValue)
               {
                  case 2:
                     return Phx.Translation.TranslationManager.Translation["SymbolView_MenuItem_CdTransferMultiSystemTextPartFirstNeedleSecondRow"].ToString();
                  case 1:
                     return Phx.Translation.TranslationManager.Translation["SymbolView_MenuItem_CdTransferMultiSystemTextPartFromLeftOrRight"].ToString();
               }

               return string.Empty;
            // RightOrder shows the left order text as part 1 and the right order text as part 2.
            // other version: case IControlDataEnums.TransferMultiSystem.RightOrder: (no such kind here)
               // switch (subValue)
               // {
                //   case 2:
                //      return Phx.Translation.TranslationManager.Translation["SymbolView_MenuItem_CdTransferMultiSystemTextPartRightOrder"].ToString();
                //   case 1:
                //      return Phx.Translation.TranslationManager.Translation["SymbolView_MenuItem_CdTransferMultiSystemTextPartLeftOrder"].ToString();
               // }

               // return string.Empty;
         }
      }

      // Reached only when a parse fails or the parsed enum member has no case, because every case
      // above returns.
      return null;
   }

   /// <inheritdoc/>
   public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
