using System;
using System.Globalization;
using System.Windows.Data;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.UI.RasterViews.Common.Converters
{
   /// <summary>
   /// Converts a <see cref="DirectionType"/> value to a display text.
   /// </summary>
   internal class VciDirectionTypeToDisplayTextConverter : IValueConverter
   {
      /// <inheritdoc/>
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         // Null, unparsable input and unlisted members all give an empty string, never null.
         if (value != null)
         {
            if (Enum.TryParse(value.ToString(), out DirectionType sourceValue))
            {
               switch (sourceValue)
               {
                  // other version: case DirectionType.AwayFromPatternBelow: (no such kind here)
                     // return "<";
                  // other version: case DirectionType.TowardPatternBelow: (no such kind here)
                     // return ">";
                  // other version: case DirectionType.StitchingSenseOnly: (no such kind here)
                     // return "?";
               }
            }
         }

         return string.Empty;
      }

      /// <inheritdoc/>
      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
   }
}
