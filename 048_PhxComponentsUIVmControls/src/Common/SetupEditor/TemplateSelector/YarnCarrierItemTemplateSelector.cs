/*
 * Maps each yarn carrier sub-tab view model to its template by type alone, in a fixed order, with
 * no editor-mode variants. The Yua sub-container is shown with the template named
 * YuabDataTemplate. Any other item or null falls back to the base selector, which returns null.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.TemplateSelector;

public class YarnCarrierItemTemplateSelector : DataTemplateSelector
{
    public DataTemplate YciDataTemplate
    {
        get;
        set;
    }

    public DataTemplate YcliDataTemplate
    {
        get;
        set;
    }

    public DataTemplate YdiDataTemplate
    {
        get;
        set;
    }

    public DataTemplate YuabDataTemplate
    {
        get;
        set;
    }

    public DataTemplate YpiDataTemplate
    {
        get;
        set;
    }

    public DataTemplate YcWidthDataTemplate
    {
        get;
        set;
    }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is YciSubContainerViewModel)
        {
            return YciDataTemplate;
        }
        if (item is YcliSubContainerViewModel)
        {
            return YcliDataTemplate;
        }
        if (item is YdiSubContainerViewModel)
        {
            return YdiDataTemplate;
        }
        if (item is YpiSubContainerViewModel)
        {
            return YpiDataTemplate;
        }
        if (item is YuaSubContainerViewModel)
        {
            // YuaSubContainerViewModel is paired with the YuabDataTemplate property.
            return YuabDataTemplate;
        }
        if (item is YcWidthSubContainerViewModel)
        {
            return YcWidthDataTemplate;
        }
        // Unmatched items, null among them, get the base result, which is null.
        return base.SelectTemplate(item, container);
    }
}
