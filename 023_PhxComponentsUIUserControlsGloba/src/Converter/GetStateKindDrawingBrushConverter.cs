using System;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Injection.Abstract;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Repositories;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.Settings;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.StaticRepositories.Symbol;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.UserControls.GlobalStatusVisualizer.Converter
{
    /// <summary>
    /// Maps a StateKind to a 16 pixel drawing brush. It is also a markup extension, so XAML can use
    /// it inline without declaring it as a resource.
    /// </summary>
    public class GetStateKindDrawingBrushConverter : System.Windows.Markup.MarkupExtension, System.Windows.Data.IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is StateKind state)
            {
                var imageKey = "";
                switch (state)
                {
                    // other version: case StateKind.Base: (no such kind here)
                        // imageKey = "BaseState16";
                        // break;
                    // other version: case StateKind.SymbolExp: (no such kind here)
                        // imageKey = "SymbolViewExp16";
                        // break;
                    // other version: case StateKind.SymbolTech: (no such kind here)
                        // imageKey = "SymbolViewTech16";
                        // break;
                    case StateKind.KnittingElement:
                        imageKey = "KnittingElementBlue16";
                        break;
                    // SymbolAAC and any unlisted state leave the key empty, so no image is loaded
                    // and the converter returns null.
                    // other version: case StateKind.SymbolAAC: (no such kind here)
                    default:
                        break;
                }

                if (!string.IsNullOrEmpty(imageKey))
                {
                    return ImageLibrary.LoadDrawingBrush(imageKey, false);
                }
            }

            return null;
        }

        /// <summary>
        /// One-way only; a two-way binding that writes back will throw.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
