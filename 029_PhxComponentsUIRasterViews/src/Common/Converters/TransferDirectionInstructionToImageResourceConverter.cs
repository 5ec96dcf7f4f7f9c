/*
 * Maps a transfer direction instruction to a drawing brush loaded by name from the image library.
 * It returns null for a null input, for text that does not parse as the enum, and for any member
 * without a case below.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.UI.RasterViews.Common.Converters;

/// <summary>
/// Converts the <see cref="IControlDataEnums.TransferDirectionInstruction"/> to an image resource.
/// </summary>
internal class TransferDirectionInstructionToImageResourceConverter : IValueConverter
{
   /// <inheritdoc/>
   public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
   {
      if (value == null)
      {
         return null;
      }

      // Parsing the value's ToString accepts both enum values and their names as strings. A
      // numeric string parses too, even one outside the defined members, and then ends at the
      // final null.
      if (Enum.TryParse(value.ToString(), out IControlDataEnums.TransferDirectionInstruction sourceValue))
      {
         switch (sourceValue)
         {
            case IControlDataEnums.TransferDirectionInstruction.ToFrontAndToRear:
               // The combined front-and-rear instruction uses the separate-layers image.
               return Phx.ImageLibrary.LoadDrawingBrush("TransferSurroundSeparateLayersCd16");
            case IControlDataEnums.TransferDirectionInstruction.ToFront:
               return Phx.ImageLibrary.LoadDrawingBrush("TransferSurroundToFrontCd16");
            case IControlDataEnums.TransferDirectionInstruction.ToRear:
               return Phx.ImageLibrary.LoadDrawingBrush("TransferSurroundToRearCd16");
         }
      }

      return null;
   }

   /// <inheritdoc/>
   public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
