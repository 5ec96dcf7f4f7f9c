/*
 * Selects the take-down template by runtime type, mapping the main and auxiliary sub-container
 * view models each to their own template property. Any other item goes to the base
 * DataTemplateSelector and gets null, and so does an item whose template property was left unset.
 */
using Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.TemplateSelector
{
    public class StatisticsTakeDownItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is TakeDownMainSubContainerViewModel)
            {
                return TakeDownMainDataTemplate;
            }

            if (item is TakeDownAuxiliarySubContainerViewModel)
            {
                return TakeDownAuxiliaryDataTemplate;
            }

            return base.SelectTemplate(item, container);
        }

        public DataTemplate TakeDownMainDataTemplate { get; set; }
        public DataTemplate TakeDownAuxiliaryDataTemplate { get; set; }
    }
}
