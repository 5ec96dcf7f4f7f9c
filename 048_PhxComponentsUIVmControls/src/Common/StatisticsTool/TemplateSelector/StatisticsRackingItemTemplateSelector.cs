/*
 * Selects the racking sub-container template by runtime type: correction view models get
 * RackingCorrectionDataTemplate and value view models get RackingValueDataTemplate. Everything
 * else goes to the base DataTemplateSelector, whose result is null.
 */
using Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.TemplateSelector
{
    public class StatisticsRackingItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is RackingCorrectionSubContainerViewModel)
            {
                return RackingCorrectionDataTemplate;
            }

            if (item is RackingValueSubContainerViewModel)
            {
                return RackingValueDataTemplate;
            }

            return base.SelectTemplate(item, container);
        }

        /// <summary>
        /// These are set from outside; if one is left unset, the matching item gets null.
        /// </summary>
        public DataTemplate RackingCorrectionDataTemplate { get; set; }
        public DataTemplate RackingValueDataTemplate { get; set; }

        
    }
}
