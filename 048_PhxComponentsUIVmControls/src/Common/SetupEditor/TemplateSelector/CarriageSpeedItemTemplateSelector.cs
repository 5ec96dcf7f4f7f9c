/*
 * Chooses the view for items in the carriage speed setup tabs. The table sub-tab gets either its
 * normal template or its editor template, depending on whether its table control is in user
 * template editor mode. The Behavior sub-tab gets its own template.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.TemplateSelector;

public class CarriageSpeedItemTemplateSelector : DataTemplateSelector
{
    public DataTemplate CarriageSpeedDataTemplate
    {
        get;
        set;
    }

    public DataTemplate CarriageSpeedDataTemplateEditorTemplate
    {
        get;
        set;
    }

    public DataTemplate CarriageSpeedBehaviorDataTemplate
    {
        get;
        set;
    }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is CarriageSpeedSubContainerViewModel carriageSpeedViewModel)
        {
            // Checked each time a template is chosen, so the two modes show different layouts for
            // the same view model.
            if (carriageSpeedViewModel.TableCarriageSpeedControlViewModel.IsUserTemplateEditor)
            {
                return CarriageSpeedDataTemplateEditorTemplate;
            }
            return CarriageSpeedDataTemplate;
        }
        if (item is CarriageSpeedBehaviorSubContainerViewModel)
        {
            return CarriageSpeedBehaviorDataTemplate;
        }
        // A null item or any other type falls through to the base selector, which returns null.
        return base.SelectTemplate(item, container);
    }
}
