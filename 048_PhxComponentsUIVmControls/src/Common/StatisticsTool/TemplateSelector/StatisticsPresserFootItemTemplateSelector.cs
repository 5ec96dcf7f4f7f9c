/*
 * Maps presser-foot sub-container view models to their templates. The correction, W-data and
 * E-data view models each get their own template property and are tested in that order by runtime
 * type. Any other item is passed to the base DataTemplateSelector, which returns null, and an
 * unset property also yields null.
 */
using Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.TemplateSelector
{
    public class StatisticsPresserFootItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is PresserFootCorrectionSubContainerViewModel)
            {
                return PresserFootCorrectionDataTemplate;
            }

            if (item is PresserFootWDataSubContainerViewModel)
            {
                return PresserFootWDataTemplate;
            }

            if (item is PresserFootEDataSubContainerViewModel)
            {
                return PresserFootEDataTemplate;
            }

            return base.SelectTemplate(item, container);
        }

        public DataTemplate PresserFootCorrectionDataTemplate { get; set; }
        public DataTemplate PresserFootWDataTemplate { get; set; }
        public DataTemplate PresserFootEDataTemplate { get; set; }


    }
}
