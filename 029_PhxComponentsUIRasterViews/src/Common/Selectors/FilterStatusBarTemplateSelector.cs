/*
 * Chooses the filter status bar template. Only a KnittingElementViewOptionsViewModel item gets
 * KnittingElementFilterStatusBarDataTemplate; every other item, null included, is handed to the
 * base selector.
 */
#region Using

using System.Windows;
using System.Windows.Controls;

using Phx.Components.UI.RasterViews.ViewModels.Options;

#endregion

namespace Phx.Components.UI.RasterViews.Common.Selectors
{
    /// <summary>
    ///     Klasse zur Klasse zur Ermittlung der zu verwendenden Statusleisten-DataTemplates für Filter.
    /// </summary>
    public class FilterStatusBarTemplateSelector : DataTemplateSelector
    {
        #region Overrides of DataTemplateSelector

        /// <inheritdoc />
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is KnittingElementViewOptionsViewModel)
            {
                return KnittingElementFilterStatusBarDataTemplate;
            }

            // The base DataTemplateSelector returns null, so any other item gets no template from
            // this selector.
            return base.SelectTemplate(item, container);
        }

        #endregion

        #region Public Properties

        public DataTemplate KnittingElementFilterStatusBarDataTemplate { get; set; }

        #endregion
    }
}
