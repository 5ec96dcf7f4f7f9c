/*
 * Finds the brush for a jacquard symbol module in a status row. A knitting action view model that
 * is a local or repository module gives its Guid; the Guid is mapped to a symbol id, and that id
 * is looked up among the symbol view model's items. Every miss along the way returns null, so the
 * bound element shows no brush.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.StaticRepositories.Symbol;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.UserControls.GlobalStatusVisualizer.Converter
{
    public class KnittingElementBaseItemViewModelToMcJacquardSymbolIdBrushConverter : System.Windows.Markup.MarkupExtension, System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Returning the instance lets XAML use the converter inline as a markup extension, with no
        /// resource entry.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any other value, including null, gets no brush.
            if (value is not IKnittingActionViewModelBase)
                return null;

            var Id = Guid.Empty;

            // IMPORTANT!: reihenfolge Derived Classes vor Base Classes prüfen in Pattern Projekt Statuszeile
            if (value is IModuleLocalViewModel)
            {
                Id = ((IModuleLocalViewModel)value).Id;
            }

            else if (value is IModuleRepositoryViewModel)
            {
                Id = ((IModuleRepositoryViewModel)value).Id;
            }

            // The Id is still empty when the value is neither module kind, so the map and symbol
            // lookup are skipped.
            if (Id != Guid.Empty)
            {
                var mcJacquardSymbolId = McJacquardSymbolModuleGuidToSymbolIdMap.GetMcJacSymbolId(Id);
                // The first symbol item whose Value equals the mapped id wins; if none matches,
                // the result falls through to null.
                var drawingBrushViewModel = ViewModelFactory.ViewModel.Factory.GetSymbolViewModel().Items.FirstOrDefault(itm => itm.Value == mcJacquardSymbolId);
                if (drawingBrushViewModel != null)
                    return drawingBrushViewModel.SymbolBrush;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion IValueConverter Members
    }
}
