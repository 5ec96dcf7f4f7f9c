/*
 * Converts a raster image design view mode into the DisplayOptions flags that choose which layers
 * are shown. It starts from None, adds design, form and finishing layers according to the mode,
 * then adds form symbols if asked. Each case lists two modes that give exactly the same flags.
 */
using Phx.Components.Native;

namespace Phx.Components.Business
{
    internal static class RasterImageDesignViewModeExtensions
    {
        /// <summary>
        /// The result is built only by OR-ing flags onto None. For example,
        /// DesignStateWithFormAndOverlay with showFormSymbols true gives DesignLayer | FormLayer |
        /// FinishingLayer | FormSymbols.
        /// </summary>
        public static DisplayOptions ConvertToDisplayOption(this RasterImageDesignViewMode value, bool showFormSymbols)
        {
            // Starting at None means each layer must be switched on by a case, so a layer never
            // shows up unless a case adds it.
            DisplayOptions displayOptions = DisplayOptions.None;

            // There is no default branch, so a mode not listed here leaves the value at None, and
            // only FormSymbols can still be added below.
            switch (value)
            {
                case RasterImageDesignViewMode.DesignStateOnly:
                case RasterImageDesignViewMode.BaseLayer:
                {
                    displayOptions |= DisplayOptions.DesignLayer;
                    break;
                }
                case RasterImageDesignViewMode.DesignStateWithForm:
                case RasterImageDesignViewMode.BaseAndControlLayer:
                {
                    displayOptions |= DisplayOptions.DesignLayer;
                    displayOptions |= DisplayOptions.FormLayer;
                    break;
                }
                case RasterImageDesignViewMode.DesignStateWithTransparentFormAndOverlay:
                case RasterImageDesignViewMode.BaseAndFinishingLayer:
                {
                    displayOptions |= DisplayOptions.DesignLayer;
                    displayOptions |= DisplayOptions.FinishingLayer;
                    break;
                }
                case RasterImageDesignViewMode.DesignStateWithFormAndOverlay:
                case RasterImageDesignViewMode.BaseAndControlAndFinishingLayer:
                {
                    displayOptions |= DisplayOptions.DesignLayer;
                    displayOptions |= DisplayOptions.FormLayer;
                    displayOptions |= DisplayOptions.FinishingLayer;
                    break;
                }
                case RasterImageDesignViewMode.OnlyForms:
                case RasterImageDesignViewMode.ControlLayer:
                {
                    displayOptions |= DisplayOptions.FormLayer;
                    break;
                }
                case RasterImageDesignViewMode.OnlyOverlay:
                case RasterImageDesignViewMode.FinishingLayer:
                {
                    displayOptions |= DisplayOptions.FinishingLayer;
                    break;
                }
                case RasterImageDesignViewMode.OnlyFormsAndOverlay:
                case RasterImageDesignViewMode.ControlAndFinishingLayer:
                {
                    displayOptions |= DisplayOptions.FormLayer;
                    displayOptions |= DisplayOptions.FinishingLayer;
                    break;
                }
            }

            // Form symbols are added whatever the mode is, so an unlisted mode gives FormSymbols
            // alone when this is true.
            if (showFormSymbols)
            {
                displayOptions |= DisplayOptions.FormSymbols;
            }

            return displayOptions;
        }
    }
}
