/*
 * Picks the DataTemplate for an options control by the runtime type of its view model. Six option
 * view model types are tested in a fixed order, and the template property set for the first match
 * is returned. The template properties are plain settable properties, normally filled where the
 * selector is declared, so a property left unset makes the selector return null for its type.
 * Null, or an item of any other type, falls through to the base selector.
 */
#region Using

using System.Windows;
using System.Windows.Controls;

using Phx.Components.UI.RasterViews.ViewModels.Options.DrawingView;

#endregion

namespace Phx.Components.UI.RasterViews.Common.Selectors
{
    /// <summary>
    ///     Selector für die erforderlichen DataTemplates im OptionsControl in der MainWindowDrawingView
    /// </summary>
    public class DrawingViewOptionsControlContentSelector : DataTemplateSelector
    {
        #region Overrides of DataTemplateSelector

        /// <inheritdoc />
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Type tests run top to bottom and the first match wins, so if one options view model
            // type derives from another, the earlier test decides.
            if (item is KnittingElementViewOptionControlViewModel)
            {
                return KnittingElementViewOptionTemplate;
            }

            if (item is DesignViewOptionControlViewModel)
            {
                return SinglePatternDesignViewOptionTemplate;
            }

            if (item is PatternElementOptionViewOptionControlViewModel)
            {
                return PatternElementOptionViewOptionTemplate;
            }

            if (item is ExpandedViewOptionControlViewModel)
            {
                return SinglePatternExpandedViewOptionTemplate;
            }

            if (item is TechnicViewOptionControlViewModel)
            {
                return SinglePatternTechnicViewOptionTemplate;
            }

            if (item is JacquardOptionViewOptionControlViewModel)
            {
                return JacquardOptionViewOptionTemplate;
            }

            // Reached for null and for unlisted types. The base DataTemplateSelector returns null
            // here, so no template is chosen by this selector.
            return base.SelectTemplate(item, container);
        }

        #endregion

        #region Public Properties

        public DataTemplate JacquardOptionViewOptionTemplate { get; set; }

        public DataTemplate KnittingElementViewOptionTemplate { get; set; }

        public DataTemplate PatternElementOptionViewOptionTemplate { get; set; }

        public DataTemplate SinglePatternDesignViewOptionTemplate { get; set; }

        public DataTemplate SinglePatternExpandedViewOptionTemplate { get; set; }

        public DataTemplate SinglePatternTechnicViewOptionTemplate { get; set; }

        #endregion
    }
}
