/*
 * Chooses templates for the three Sintral sub-tabs: function call, print and global function call.
 * Each one has a normal template and an editor template. Which one is used depends on
 * IsUserTemplateEditor on that sub-tab's own table control, so each tab switches on its own. Any
 * other item falls back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;
using Phx.Components.UI.VmControls.Common.Tables.Sintral;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.TemplateSelector;

public class SintralItemTemplateSelector : DataTemplateSelector
{
    public DataTemplate SintralFunctionCallDataTemplate
    {
        get;
        set;
    }

    public DataTemplate SintralPrintDataTemplate
    {
        get;
        set;
    }

    public DataTemplate SintralGlobalFunctionCallDataTemplate
    {
        get;
        set;
    }

    public DataTemplate SintralGlobalFunctionCallDataTemplateEditorTemplate
    {
        get;
        set;
    }

    public DataTemplate SintralFunctionCallDataTemplateEditorTemplate
    {
        get;
        set;
    }

    public DataTemplate SintralPrintDataTemplateEditorTemplate
    {
        get;
        set;
    }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is SintralFunctionCallSubContainerViewModel sintralFunctionCallViewModel)
        {
            // The flag is read from the row-level function call control each time a template is
            // chosen, so a mode change shows up only when the template is selected again.
            if (sintralFunctionCallViewModel.TableRowSintralFunctionCallControlViewModel.IsUserTemplateEditor)
            {
                return SintralFunctionCallDataTemplateEditorTemplate;
            }
            return SintralFunctionCallDataTemplate;
        }
        if (item is SintralPrintSubContainerViewModel sintralPrintViewModel)
        {
            // The print tab reads the flag from its print table control, so it can be in editor
            // mode while the other Sintral tabs are not.
            if (sintralPrintViewModel.TableSintralPrintControlViewModel.IsUserTemplateEditor)
            {
                return SintralPrintDataTemplateEditorTemplate;
            }
            return SintralPrintDataTemplate;
        }
        if (item is SintralGlobalFunctionSubContainerViewModel sintralGlobalFunctionCallViewModel)
        {
            // The global tab checks the global function call control, separate from the local
            // function call control checked above.
            if (sintralGlobalFunctionCallViewModel.TableGlobalSintralFunctionCallControlViewModel.IsUserTemplateEditor)
            {
                return SintralGlobalFunctionCallDataTemplateEditorTemplate;
            }
            return SintralGlobalFunctionCallDataTemplate;
        }
        // A null item or any other type gets the base result, which is null.
        return base.SelectTemplate(item, container);
    }
}
