using System;
using System.Globalization;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using System.Windows.Data;
using System.Diagnostics.CodeAnalysis;
using Phx.Components.ViewModelFactory.StaticRepositories.WeftYarnFlags;

namespace Phx.Components.UI.VmControls.Common.ColorSelection.Plating
{
   /// <summary>
   /// defines the PlatingColorConverter type
   /// </summary>
   [SuppressMessage("CodeCracker", "CC0091:Use static method", Justification = "<Pending>")]
   internal class PlatingColorConverter : IMultiValueConverter
   {

      /// <summary>
      /// Converts a value. 
      /// </summary>
      /// <param name="values">The values originating from the binding sources.</param>
      /// <param name="targetType">The type of the binding target property.</param>
      /// <param name="parameter">The converter parameter to use.</param>
      /// <param name="culture">The culture to use in the converter.</param>
      /// <returns> A converted value. If the method returns null, the valid null value is used.</returns>
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
         // Null is returned unless exactly two binding values arrive, for example while bindings
         // are not yet resolved.
         Tuple<ITableItemYpiViewModel, int> result = null;
         if (values.Length == 2)
         {
            // If the first value is not a yarn program row, the tuple holds null in place of the
            // row rather than failing.
            object yarnProgramItem = values[0];
            // The colour index arrives as any object and is parsed from its text with the current
            // culture. A value of "3" gives 3. A null value or non-numeric text throws instead of
            // returning null.
            int colorIndex = int.Parse(values[1].ToString());
            result = new Tuple<ITableItemYpiViewModel, int>(yarnProgramItem as ITableItemYpiViewModel, colorIndex);
         }
         return result;
      }

      /// <summary>
      /// Converts a value. 
      /// </summary>
      /// <param name="value">The value that is produced by the binding target.</param>
      /// <param name="targetTypes">The types to convert to.</param>
      /// <param name="parameter">The converter parameter to use.</param>
      /// <param name="culture">The culture to use in the converter.</param>
      /// <returns> A converted value. If the method returns null, the valid null value is used.</returns>
      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
         // One-way only; nothing is written back to the sources.
         return null;
      }
   }
}


namespace Phx.Components.UI.VmControls.Common.ColorSelection.Plating
{
   using Phx.Components.ViewModelFactory.StaticRepositories.WeftYarnFlags;
   using System;
   using System.Diagnostics.CodeAnalysis;
   using System.Globalization;
   using System.Windows.Data;
   using System.Windows.Markup;

   /// <summary>
   /// defines the PlatingColorWeftYarnConverter type
   /// </summary>
   /// <seealso cref="System.Windows.Data.IMultiValueConverter" />
   [SuppressMessage("CodeCracker", "CC0091:Use static method", Justification = "<Pending>")]
   internal class PlatingColorWeftYarnConverter : MarkupExtension, IMultiValueConverter
   {
      #region public

      /// <summary>
      /// Converts a value. 
      /// </summary>
      /// <param name="values">The values originating from the binding sources.</param>
      /// <param name="targetType">The type of the binding target property.</param>
      /// <param name="parameter">The converter parameter to use.</param>
      /// <param name="culture">The culture to use in the converter.</param>
      /// <returns> A converted value. If the method returns null, the valid null value is used.</returns>
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
         // Null is returned unless exactly two binding values are supplied.
         Tuple<IWeftYarnFlagsItemViewModel, int> result = null;
         if (values.Length == 2)
         {
            // A value that is not a weft yarn flags item becomes null inside the tuple.
            object weftYarnFlags = values[0];
            // The index is parsed from the value's text. A null value or non-integer text throws.
            int colorIndex = int.Parse(values[1].ToString());
            result = new Tuple<IWeftYarnFlagsItemViewModel, int>(weftYarnFlags as IWeftYarnFlagsItemViewModel, colorIndex);
         }
         return result;
      }

      /// <summary>
      /// Converts a value. 
      /// </summary>
      /// <param name="value">The value that is produced by the binding target.</param>
      /// <param name="targetTypes">The types to convert to.</param>
      /// <param name="parameter">The converter parameter to use.</param>
      /// <param name="culture">The culture to use in the converter.</param>
      /// <returns> A converted value. If the method returns null, the valid null value is used.</returns>
      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
         // One-way only; nothing is written back to the sources.
         return null;
      }

      /// <inheritdoc/>
      public override object ProvideValue(IServiceProvider serviceProvider) => this;
      #endregion public
   }
}
