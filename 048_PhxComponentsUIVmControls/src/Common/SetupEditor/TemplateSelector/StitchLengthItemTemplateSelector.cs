/*
 * Chooses templates for the stitch length sub-tabs. Only the Np and Npgk tabs have an editor
 * variant, picked when their table control is in user template editor mode. The Nps, Pnp and
 * Correction tabs always get one fixed template. Anything else falls back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.TemplateSelector;

public class StitchLengthItemTemplateSelector : DataTemplateSelector
{
    public DataTemplate NpsDataTemplate
    {
        get;
        set;
    }

    public DataTemplate NpDataTemplate
    {
        get;
        set;
    }

    public DataTemplate NpDataUserTemplateEditorTemplate
    {
        get;
        set;
    }

    public DataTemplate NpgkDataTemplate
    {
        get;
        set;
    }

    public DataTemplate NpgkDataTemplateEditorTemplate
    {
        get;
        set;
    }

    public DataTemplate PnpDataTemplate
    {
        get;
        set;
    }

    public DataTemplate CorrectionDataTemplate
    {
        get;
        set;
    }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is StitchLengthNpSubContainerViewModel stitchLengthNpViewModel)
        {
            // Np reads the mode from its stitch length table control.
            if (stitchLengthNpViewModel.TableStitchLengthControlViewModel.IsUserTemplateEditor)
            {
                return NpDataUserTemplateEditorTemplate;
            }
            return NpDataTemplate;
        }
        if (item is StitchLengthNpsSubContainerViewModel)
        {
            // Nps has no editor variant and gets the same template in either mode.
            return NpsDataTemplate;
        }
        if (item is StitchLengthNpgkSubContainerViewModel stitchLengthNpgkViewModel)
        {
            // Npgk reads the mode from its group table control, not from the Np control.
            if (stitchLengthNpgkViewModel.TableStitchLengthGroupControlViewModel.IsUserTemplateEditor)
            {
                return NpgkDataTemplateEditorTemplate;
            }
            return NpgkDataTemplate;
        }
        if (item is StitchLengthPnpSubContainerViewModel)
        {
            return PnpDataTemplate;
        }
        if (item is StitchLengthCorrectionSubContainerViewModel)
        {
            return CorrectionDataTemplate;
        }
        // A null item or an unknown type gets the base result, which is null.
        return base.SelectTemplate(item, container);
    }
}
