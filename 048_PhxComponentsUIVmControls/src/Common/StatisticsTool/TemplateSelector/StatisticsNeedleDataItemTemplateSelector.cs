/*
 * Chooses between the color and needle-action templates for needle-data sub-containers by runtime
 * type. Any other item falls through to the base DataTemplateSelector, which returns null.
 */
using Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.TemplateSelector
{
    public class StatisticsNeedleDataItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ColorSubContainerViewModel)
            {
                return ColorDataTemplate;
            }

            if (item is NeedleActionsSubContainerViewModel)
            {
                return NeedleActionDataTemplate;
            }

            return base.SelectTemplate(item, container);
        }

        /// <summary>
        /// Both templates are assigned from outside through these properties, and an unset one
        /// yields null for its type.
        /// </summary>
        public DataTemplate ColorDataTemplate { get; set; }

        public DataTemplate NeedleActionDataTemplate { get; set; }


    }
}
