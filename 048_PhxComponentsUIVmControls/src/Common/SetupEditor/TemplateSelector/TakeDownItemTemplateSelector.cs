/*
 * Chooses templates for the take-down sub-tabs. The main and auxiliary tabs switch between a
 * normal template and an editor template, and the correction tab always uses one template. The
 * editor templates are the properties whose names end in TemplateDataTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.TemplateSelector;

public class TakeDownItemTemplateSelector : DataTemplateSelector
{
    public DataTemplate TakeDownMainDataTemplate
    {
        get;
        set;
    }

    public DataTemplate TakeDownMainTemplateDataTemplate
    {
        get;
        set;
    }

    public DataTemplate TakeDownAuxiliaryDataTemplate
    {
        get;
        set;
    }

    public DataTemplate TakeDownAuxiliaryTemplateDataTemplate
    {
        get;
        set;
    }

    public DataTemplate TakeDownCorrectionDataTemplate
    {
        get;
        set;
    }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is TakeDownMainSubContainerViewModel takeDownMainViewModel)
        {
            if (takeDownMainViewModel.TableTakeDownMainControlViewModel.IsUserTemplateEditor)
            {
                // In user template editor mode the main tab shows
                // TakeDownMainTemplateDataTemplate, not TakeDownMainDataTemplate.
                return TakeDownMainTemplateDataTemplate;
            }
            return TakeDownMainDataTemplate;
        }
        if (item is TakeDownAuxiliarySubContainerViewModel takeDownAuxiliaryViewModel)
        {
            if (takeDownAuxiliaryViewModel.TableTakeDownAuxiliaryControlViewModel.IsUserTemplateEditor)
            {
                // The auxiliary tab checks its own table control, so its mode does not depend on
                // the main tab.
                return TakeDownAuxiliaryTemplateDataTemplate;
            }
            return TakeDownAuxiliaryDataTemplate;
        }
        if (item is TakeDownCorrectionSubContainerViewModel)
        {
            return TakeDownCorrectionDataTemplate;
        }
        // A null item or an unknown type gets the base result, which is null.
        return base.SelectTemplate(item, container);
    }
}
