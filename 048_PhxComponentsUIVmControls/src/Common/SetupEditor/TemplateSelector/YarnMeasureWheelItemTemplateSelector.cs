/*
 * Maps the settings, correction and yarn data sub-tabs of the yarn measure wheel container to
 * their templates by type. Any other item or null falls back to the base selector, which returns
 * null.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.TemplateSelector;

public class YarnMeasureWheelItemTemplateSelector : DataTemplateSelector
{
    public DataTemplate SettingsDataTemplate
    {
        get;
        set;
    }

    public DataTemplate CorrectionDataTemplate
    {
        get;
        set;
    }

    public DataTemplate YarnDataDataTemplate
    {
        get;
        set;
    }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is YarnMeasureWheelSettingsSubContainerViewModel)
        {
            return SettingsDataTemplate;
        }
        if (item is YarnMeasureWheelCorrectionSubContainerViewModel)
        {
            return CorrectionDataTemplate;
        }
        if (item is YarnMeasureWheelYarnDataSubContainerViewModel)
        {
            return YarnDataDataTemplate;
        }
        // A template property left unset makes its branch return null as well.
        return base.SelectTemplate(item, container);
    }
}
