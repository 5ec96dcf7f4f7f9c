/*
 * Chooses the stitch-length sub-container template by runtime type, with a separate template for
 * the view model that combines stitch length with needle actions. Other items fall back to the
 * base DataTemplateSelector, which returns null, and an unset template property also yields null.
 */
using Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.TemplateSelector
{
    public class StatisticsStitchLengthItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is StitchLengthSubContainerViewModel)
            {
                return StitchLengthDataTemplate;
            }

            if (item is StitchLengthWithNeedleActionSubContainerViewModel)
            {
                return StitchLengthWithNeedleActionDataTemplate;
            }

            return base.SelectTemplate(item, container);
        }

        public DataTemplate StitchLengthDataTemplate { get; set; }
        public DataTemplate StitchLengthWithNeedleActionDataTemplate { get; set; }
    }
}
