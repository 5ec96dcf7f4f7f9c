/*
 * Chooses the status bar template for the active raster view by testing the view model's runtime
 * type against ten view model types, one after another, and returning the matching template
 * property. Expanded and partly expanded views get separate templates here, and the module view
 * model maps to the knitting element status bar template. A template property left unset yields
 * null for its type. Null and any unlisted item fall through to the base selector.
 */
#region Using

using System.Windows;
using System.Windows.Controls;

using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape;

#endregion

namespace Phx.Components.UI.RasterViews.Common.Selectors
{
    /// <summary>
    ///     Klasse zur Klasse zur Ermittlung der zu verwendende Statusleiste basierend auf dem Kontext
    /// </summary>
    public class StatusBarTemplateSelector : DataTemplateSelector
    {
        #region Overrides of DataTemplateSelector

        /// <inheritdoc />
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The first matching type wins. If one listed view model type derives from another
            // listed type, the base type's test must stay below the derived one, or the derived
            // type would be caught by it first.
            if (item is DesignViewViewModel)
            {
                return SinglePatternDesignTemplate;
            }

            if (item is ExpandedViewViewModel)
            {
                return SinglePatternExpandedTemplate;
            }

            if (item is PartlyExpandedViewViewModel)
            {
                return SinglePatternPartlyExpandedTemplate;
            }

            if (item is TechnicViewViewModel)
            {
                return SinglePatternTechnicTemplate;
            }

            // Any subclass of ModuleViewViewModel also matches here and receives the knitting
            // element status bar.
            if (item is ModuleViewViewModel)
            {
                return KnittingElementStatusBarDataTemplate;
            }

            if (item is CaViewViewModel)
            {
                return ColorArrangementStatusBarDataTemplate;
            }

            if (item is PatternElementViewViewModel)
            {
                return PatternElementStatusBarDataTemplate;
            }

            if (item is PatternElementRasterFormViewViewModel)
            {
                return PatternElementRasterformStatusBarDataTemplate;
            }

            if (item is SingleShapeRasterformPreviewViewModel)
            {
                return RasterformPreviewStatusBarDataTemplate;
            }

            if (item is JacquardViewViewModel)
            {
                return JacquardStatusBarDataTemplate;
            }

            // Null and unlisted view models reach the base DataTemplateSelector, which returns
            // null.
            return base.SelectTemplate(item, container);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Each of the four single pattern templates below is returned by exactly one of the first
        /// four type tests above.
        /// </summary>
        public DataTemplate SinglePatternDesignTemplate { get; set; }

        public DataTemplate SinglePatternExpandedTemplate { get; set; }

        public DataTemplate SinglePatternPartlyExpandedTemplate { get; set; }

        public DataTemplate SinglePatternTechnicTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Strickelementstatusleiste des SinglePattern
        /// </summary>
        public DataTemplate KnittingElementStatusBarDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Farbanlegungsstatusleiste des SinglePattern
        /// </summary>
        public DataTemplate ColorArrangementStatusBarDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Statusleiste des PatternElements
        /// </summary>
        public DataTemplate PatternElementStatusBarDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Statusleiste des Rasterformen-Einzelmusters
        /// </summary>
        public DataTemplate PatternElementRasterformStatusBarDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Statusleiste des Jacquards
        /// </summary>
        public DataTemplate JacquardStatusBarDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Statusleiste der Rasterform-Vorschau
        /// </summary>
        public DataTemplate RasterformPreviewStatusBarDataTemplate { get; set; }

        #endregion
    }
}
