/*
 * Chooses the WPF data template for a document window item from the run-time type of its view
 * model, so each kind of document is drawn with its own template. Those kinds include fabric,
 * stitch notation, grading, line shape, the raster view states, syntax editor and others. The
 * templates are supplied from outside through the settable properties. SelectTemplate maps each
 * view model type to one of them, and WPF calls it with the bound item whenever it needs a
 * template. Items of no listed type get null.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.FabricView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.FabricView2;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.LineShapeView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.StitchNotation;

namespace Phx.Components.UI.MainWindow.View.Common
{
    public class DocumentItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Each property holds the template for one view model kind and stays null until assigned,
        /// so an unassigned property makes SelectTemplate return null for its kind, just as for an
        /// unknown item. Property and view model names don't always line up:
        /// DocumentWindowFabricView2Template serves DocumentWindowFabricView2ExpandedViewModel, and
        /// DocumentWindowYcViewNativeTemplate serves DocumentWindowYcViewViewModel.
        /// </summary>
        public DataTemplate DocumentWindowFabricViewTemplate { get; set; }
        public DataTemplate DocumentWindowFabricView2Template { get; set; }
        public DataTemplate DocumentWindowFabricViewPredefinedDistortionTemplate { get; set; }
        public DataTemplate DocumentWindowFabricView2TechnicTemplate { get; set; }
        public DataTemplate DocumentWindowGradingViewTemplate { get; set; }
        public DataTemplate DocumentWindowLineShapeTemplate { get; set; }
        public DataTemplate DocumentWindowRasterViewDesignStateTemplate { get; set; }
        public DataTemplate DocumentWindowRasterViewDesignKwStateTemplate { get; set; }
        public DataTemplate DocumentWindowRasterViewExpandedStateTemplate { get; set; }
        public DataTemplate DocumentWindowRasterViewPartlyExpandedStateTemplate { get; set; }
        public DataTemplate DocumentWindowRasterViewTechnicStateTemplate { get; set; }
        public DataTemplate DocumentWindowStitchNotationViewTemplate { get; set; }
        public DataTemplate DocumentWindowSyntaxEditorViewTemplate { get; set; }
        public DataTemplate DocumentWindowYcDebugViewTemplate { get; set; }
        public DataTemplate DocumentWindowYcViewNativeTemplate { get; set; }
        public DataTemplate DocumentWindowTestFabricViewTemplate { get; set; }
        public DataTemplate DocumentWindowRasterViewCaTemplate { get; set; }
        public DataTemplate DocumentWindowRasterViewMaTemplate { get; set; }
        public DataTemplate DocumentWindowRasterViewModuleTemplate { get; set; }
        public DataTemplate DocumentWindowRasterViewPatternElementTemplate { get; set; }
        public DataTemplate DocumentWindowRasterViewPatternElementRasterformTemplate { get; set; }
        public DataTemplate DocumentWindowRasterViewSearchAndReplacePatternElementTemplate { get; set; }
        public DataTemplate DocumentWindowRasterViewPatternElementJacquardTemplate { get; set; }
        public DataTemplate DocumentWindowRasterViewRasterformPreviewTemplate { get; set; }

        /// <summary>
        /// WPF calls this with the bound item and the element that will show it; container is not
        /// read, so the choice rests on the item's type alone.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The arms are type patterns tested top to bottom, and the first match wins, so a base
            // type catches every type derived from it. DocumentWindowFabricViewViewModelBase and
            // DocumentWindowStitchNotationViewViewModelBase are listed early, so any view model
            // deriving from either gets their template even if a later arm names it. A new view
            // model that needs its own template must sit above any base type it derives from. A
            // null item matches no type pattern and, like any unknown type, falls to the discard
            // arm, which returns null instead of calling the base selector.
            return item switch
            {
                DocumentWindowFabricViewViewModelBase => DocumentWindowFabricViewTemplate,
                DocumentWindowFabricView2ExpandedViewModel => DocumentWindowFabricView2Template,
                DocumentWindowFabricView2TechnicViewModel => DocumentWindowFabricView2TechnicTemplate,
                DocumentWindowFabricViewPredefinedDistortionViewModel => DocumentWindowFabricViewPredefinedDistortionTemplate,
                DocumentWindowStitchNotationViewViewModelBase => DocumentWindowStitchNotationViewTemplate,
                DocumentWindowGradingViewViewModel => DocumentWindowGradingViewTemplate,
                DocumentWindowLineShapeViewViewModel => DocumentWindowLineShapeTemplate,
                DocumentWindowExpandedViewViewModel => DocumentWindowRasterViewExpandedStateTemplate,
                DocumentWindowPartlyExpandedViewViewModel => DocumentWindowRasterViewPartlyExpandedStateTemplate,
                DocumentWindowTechnicViewViewModel => DocumentWindowRasterViewTechnicStateTemplate,
                DocumentWindowDesignViewViewModel => DocumentWindowRasterViewDesignStateTemplate,
                DocumentWindowDesignKwViewViewModel => DocumentWindowRasterViewDesignKwStateTemplate,
                DocumentWindowCaViewViewModel => DocumentWindowRasterViewCaTemplate,
                DocumentWindowMaViewViewModel => DocumentWindowRasterViewMaTemplate,
                DocumentWindowModuleViewViewModel => DocumentWindowRasterViewModuleTemplate,
                DocumentWindowPatternElementViewViewModel => DocumentWindowRasterViewPatternElementTemplate,
                DocumentWindowPatternElementRasterformViewViewModel => DocumentWindowRasterViewPatternElementRasterformTemplate,
                DocumentWindowSearchAndReplacePatternElementViewViewModel => DocumentWindowRasterViewSearchAndReplacePatternElementTemplate,
                DocumentWindowJacquardViewViewModel => DocumentWindowRasterViewPatternElementJacquardTemplate,
                DocumentWindowSingleShapeRasterformPreviewViewModel => DocumentWindowRasterViewRasterformPreviewTemplate,
                DocumentWindowSyntaxEditorViewModel => DocumentWindowSyntaxEditorViewTemplate,
                DocumentWindowYcDebugViewViewModel => DocumentWindowYcDebugViewTemplate,
                DocumentWindowYcViewViewModel => DocumentWindowYcViewNativeTemplate,
                DocumentWindowTestFabricViewViewModel => DocumentWindowTestFabricViewTemplate,
                _ => null,
            };
        }
    }
}
