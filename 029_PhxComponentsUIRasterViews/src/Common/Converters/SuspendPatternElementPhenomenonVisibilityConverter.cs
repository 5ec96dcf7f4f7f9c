/*
 * Multi-binding converter that returns Visible in one narrow case and Collapsed in every other.
 * For Visible, the parameter must be the DrawingToolKind SuspendPatternElementPhenomenon,
 * values[0] must be an IDrawingNdAreaBaseViewModel with that same tool kind, values[1] must be
 * WorkingModeKind.Analysis, and values[2] must be the bool true, with exactly three values bound.
 * Being a MarkupExtension whose ProvideValue returns the instance itself, it can be written inline
 * in XAML.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.UI.RasterViews.Common.Converters
{
   /// <summary>
   /// Converter to enable or disable the context menu of the SuspendPatternElementPhenomenon.
   /// </summary>
   public class SuspendPatternElementPhenomenonVisibilityConverter : MarkupExtension, IMultiValueConverter
   {
      #region IMultiValueConverter members

      /// <inheritdoc/>
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
         var defaultResult = Visibility.Collapsed;

         DrawingToolKind sourceToolKind;
         if (parameter is DrawingToolKind)
         {
            sourceToolKind = (DrawingToolKind)parameter;
         }
         else
         {
            return defaultResult;
         }

         if (values == null)
         {
            return defaultResult;
         }

         // Two values pass this check, but Visible needs a third bool value further down.
         if (values.Length < 2)
         {
            return defaultResult;
         }

         var drawingNdAreaBase = values[0] as IDrawingNdAreaBaseViewModel;
         if (drawingNdAreaBase == null)
         {
            return defaultResult;
         }

         WorkingModeKind workingMode;
         object value = values[1];
         if (value is WorkingModeKind)
         {
            workingMode = (WorkingModeKind)value;
         }
         else
         {
            return defaultResult;
         }

         // An area whose tool kind differs from the parameter stays collapsed, even in analysis
         // mode.
         if (drawingNdAreaBase.ToolKind != sourceToolKind)
         {
            return defaultResult;
         }

         if (sourceToolKind == DrawingToolKind.SuspendPatternElementPhenomenon)
         {
            // Only exactly three values count, so four or more bound values also fall through to
            // Collapsed.
            if (values.Length == 3)
            {
               bool isMicroDesign;
               if (workingMode == WorkingModeKind.Analysis)
               {
                  value = values[2];
                  // A missing or non-bool third value, such as null or
                  // DependencyProperty.UnsetValue, counts as false.
                  if (value is bool)
                  {
                     isMicroDesign = (bool)value;
                  }
                  else
                  {
                     isMicroDesign = false;
                  }
               }
               else
               {
                  isMicroDesign = false;
               }

               if (isMicroDesign)
               {
                  return Visibility.Visible;
               }
            }
         }

         return defaultResult;
      }

      /// <inheritdoc/>
      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
         // One-way only, so writing back through the binding throws.
         throw new NotSupportedException();
      }

      /// <inheritdoc/>
      public override object ProvideValue(IServiceProvider serviceProvider) => this;
      #endregion
   }
}
