/*
 * Packs the two values of a multi-binding into a single CreateSinglePatternValue, so they can
 * travel together as one object. The converter doubles as a XAML markup extension. The first bound
 * value becomes the single pattern data view model and the second becomes the item list. Any other
 * count of values yields null.
 */
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Markup;

namespace Phx.Components.UI.VmControls.Common.Tables.Base
{
    public class CreateSinglePatternValue
    {
        #region Properties
        public ISinglePatternDataViewModel SinglePatternDataViewModel { get; set; }

        public IList Items { get; set; }
        #endregion
    }

    public class CreateSinglePatternValueConverter : MarkupExtension, IMultiValueConverter
    {
        #region Methods
        public object Convert(object[] values, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if(values.Length == 2)
                return new CreateSinglePatternValue
                {
                    SinglePatternDataViewModel = values[0] as ISinglePatternDataViewModel,
                    Items = values[1] as IList,
                };
            return null;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Converting back yields an empty array, so no source values are produced.
            return new object[0];

        }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            // Returning the instance itself lets XAML use the converter inline through markup
            // extension syntax.
            return this;
        }
        #endregion
    }
}
