/*
 * Selects the yarn-carrier sub-container template by runtime type. It maps the Yd, Yc, Ypi and Ycs
 * view models to the template property with the same prefix, testing them in that order. Other
 * items go to the base DataTemplateSelector, which returns null. Each template comes in through
 * its public property, so one left unset leaves its view model type without a template.
 */
using Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.TemplateSelector
{
    public class StatisticsYarnCarrierItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is YarnCarrierYdSubContainerViewModel)
            {
                return YdDataTemplate;
            }

            if (item is YarnCarrierYcSubContainerViewModel)
            {
                return YcDataTemplate;
            }

            if (item is YarnCarrierYpiSubContainerViewModel)
            {
                return YpiDataTemplate;
            }

            if (item is YarnCarrierYcsSubContainerViewModel)
            {
                return YcsDataTemplate;
            }

            return base.SelectTemplate(item, container);
        }

        public DataTemplate YdDataTemplate { get; set; }
        public DataTemplate YcDataTemplate { get; set; }
        public DataTemplate YpiDataTemplate { get; set; }
        public DataTemplate YcsDataTemplate { get; set; }
    }
}
