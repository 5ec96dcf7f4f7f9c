/*
 * Maps each document window view model to the Style its container should use, so one items host
 * can show every document window kind. SelectStyle checks the item against a fixed list of view
 * model types and returns the Style property for the first match. Several fabric view models share
 * one style, and an item that matches nothing gets BaseStyle. The styles are plain settable
 * properties filled by whoever creates the selector.
 */
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.FabricView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.FabricView2;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.JacquardView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.LineShapeView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.StitchNotation;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.MainWindow.View.Common
{
    /// <summary>
    /// The selector keeps no state besides the Style references below and reads them on each call,
    /// so changing a property only affects later selections.
    /// </summary>
    public class DocumentItemStyleSelector : StyleSelector
    {
        #region Properties

        /// <summary>
        /// Fallback for any item that matches no arm, including a null item, because type patterns
        /// never match null.
        /// </summary>
        public Style BaseStyle { get; set; }

        /// <summary>
        /// Three arms return this one style: the fabric view base type and both fabric view 2 view
        /// models.
        /// </summary>
        public Style DocumentWindowFabricViewStyle { get; set; }
        public Style DocumentWindowTestFabricViewStyle { get; set; }
        public Style DocumentWindowGradingViewStyle { get; set; }
        public Style DocumentWindowSyntaxEditorViewStyle { get; set; }
        public Style DocumentWindowLineShapeStyle { get; set; }
        public Style DocumentWindowStitchNotationViewStyle { get; set; }
        public Style DocumentWindowYcDebugViewStyle { get; set; }
        public Style DocumentWindowYcNativeViewStyle { get; set; }

        /// <summary>
        /// Raster view styles, one per raster view model kind. Property names do not always mirror
        /// the view model names; for example, the module view model maps to the knitting element
        /// style, so check SelectStyle rather than the name.
        /// </summary>
        public Style DocumentWindowRasterViewExpandedStateStyle { get; set; }
        public Style DocumentWindowRasterViewPartlyExpandedStateStyle { get; set; }
        public Style DocumentWindowRasterViewDesignStateStyle { get; set; }
        public Style DocumentWindowRasterViewDesignKwStateStyle { get; set; }
        public Style DocumentWindowRasterViewTechnicStateStyle { get; set; }
        public Style DocumentWindowRasterViewCaStyle { get; set; }
        public Style DocumentWindowRasterViewMaStyle { get; set; }
        public Style DocumentWindowRasterViewKnittingElementStyle { get; set; }
        public Style DocumentWindowRasterViewPatternElementStyle { get; set; }
        public Style DocumentWindowRasterViewPatternElementRasterformStyle { get; set; }
        public Style DocumentWindowSearchAndReplacePatternElementStyle { get; set; }
        public Style DocumentWindowRasterViewRasterformPreviewStyle { get; set; }
        public Style DocumentWindowRasterViewPatternElementJacquardStyle { get; set; }

        #endregion Properties

        #region overrrides

        /// <summary>
        /// Returns null for a mapped type whose property was never set. BaseStyle only catches
        /// unmatched types, not unset styles.
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            
            // Arms are tried from top to bottom and the first matching type pattern wins, so an
            // item that fits several listed types gets the earliest one. The compiler rejects an
            // arm already covered by an earlier base type, so a more specific type must go above
            // its base.
            return item switch
            {
                DocumentWindowFabricViewViewModelBase => DocumentWindowFabricViewStyle,
                DocumentWindowFabricView2ExpandedViewModel => DocumentWindowFabricViewStyle,
                DocumentWindowFabricView2TechnicViewModel => DocumentWindowFabricViewStyle,
                DocumentWindowStitchNotationViewViewModelBase => DocumentWindowStitchNotationViewStyle,
                DocumentWindowGradingViewViewModel => DocumentWindowGradingViewStyle,
                DocumentWindowLineShapeViewViewModel => DocumentWindowLineShapeStyle,
                DocumentWindowExpandedViewViewModel => DocumentWindowRasterViewExpandedStateStyle,
                DocumentWindowPartlyExpandedViewViewModel => DocumentWindowRasterViewPartlyExpandedStateStyle,
                DocumentWindowTechnicViewViewModel => DocumentWindowRasterViewTechnicStateStyle,
                DocumentWindowDesignViewViewModel => DocumentWindowRasterViewDesignStateStyle,
                DocumentWindowDesignKwViewViewModel => DocumentWindowRasterViewDesignKwStateStyle,
                DocumentWindowCaViewViewModel => DocumentWindowRasterViewCaStyle,
                DocumentWindowMaViewViewModel => DocumentWindowRasterViewMaStyle,
                DocumentWindowModuleViewViewModel => DocumentWindowRasterViewKnittingElementStyle,
                DocumentWindowPatternElementViewViewModel => DocumentWindowRasterViewPatternElementStyle,
                DocumentWindowPatternElementRasterformViewViewModel => DocumentWindowRasterViewPatternElementRasterformStyle,
                DocumentWindowSearchAndReplacePatternElementViewViewModel => DocumentWindowSearchAndReplacePatternElementStyle,
                DocumentWindowJacquardViewViewModel => DocumentWindowRasterViewPatternElementJacquardStyle,
                DocumentWindowSingleShapeRasterformPreviewViewModel => DocumentWindowRasterViewRasterformPreviewStyle,
                DocumentWindowSyntaxEditorViewModel => DocumentWindowSyntaxEditorViewStyle,
                DocumentWindowYcDebugViewViewModel => DocumentWindowYcDebugViewStyle,
                DocumentWindowYcViewViewModel => DocumentWindowYcNativeViewStyle,
                DocumentWindowTestFabricViewViewModel => DocumentWindowTestFabricViewStyle,
                _ => BaseStyle,
            };

        }

        #endregion
    }
}
