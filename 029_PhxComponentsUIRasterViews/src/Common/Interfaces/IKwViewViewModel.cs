using System.Windows;

using Phx.Components.UI.RasterViews.ViewModels.KwProperties;

namespace Phx.Components.UI.RasterViews.Common.Interfaces
{
    /// <summary>
    /// Interface for views with 'DrawingKwPropertiesViewModel' 
    /// </summary>
    public interface IKwViewViewModel
    {
        /// <summary>
        /// The drawing kw properties view model of this view; null when the view has none.
        /// </summary>
        DrawingKwPropertiesViewModel? DrawingKwPropertiesViewModel { get; }
    }
}
