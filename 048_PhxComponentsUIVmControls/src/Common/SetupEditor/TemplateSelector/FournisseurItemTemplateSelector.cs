/*
 * Maps each Fournisseur sub-tab view model (Sfo, SfoInit or group relation) to its template by
 * type alone, with no mode check. A null item or any other type falls through to the base
 * selector, which returns null.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.TemplateSelector;

public class FournisseurItemTemplateSelector : DataTemplateSelector
{
    public DataTemplate SfoDataTemplate
    {
        get;
        set;
    }

    public DataTemplate SfoInitDataTemplate
    {
        get;
        set;
    }

    public DataTemplate GroupRelationDataTemplate
    {
        get;
        set;
    }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is SfoSubContainerViewModel)
        {
            return SfoDataTemplate;
        }
        if (item is SfoInitSubContainerViewModel)
        {
            return SfoInitDataTemplate;
        }
        if (item is GroupRelationSubContainerViewModel)
        {
            return GroupRelationDataTemplate;
        }
        return base.SelectTemplate(item, container);
    }
}
