/*
 * Chooses templates for the cycle and column cycle overview controls. Each type has a normal
 * template and an editor template. The editor template is picked when the control's inner view
 * model is in user template editor mode.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.VmControls.Common.Tables.ColumnCycles;
using Phx.Components.UI.VmControls.Common.Tables.Cycles;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.TemplateSelector;

public class CycleItemTemplateSelector : DataTemplateSelector
{
    public DataTemplate CycleDataTemplate
    {
        get;
        set;
    }

    public DataTemplate CycleDataTemplateEditorTemplate
    {
        get;
        set;
    }

    public DataTemplate ColumnCycleDataTemplate
    {
        get;
        set;
    }

    public DataTemplate ColumnCycleDataTemplateEditorTemplate
    {
        get;
        set;
    }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is TableCycleOverviewControlViewModel cycleViewModel)
        {
            // For cycles, the flag is read from CounterViewModel, not from the overview control
            // itself.
            if (cycleViewModel.CounterViewModel.IsUserTemplateEditor)
            {
                return CycleDataTemplateEditorTemplate;
            }
            return CycleDataTemplate;
        }
        if (item is TableColumnCycleOverviewControlViewModel columnCycleViewModel)
        {
            // For column cycles, the flag is read from CycleViewModel instead.
            if (columnCycleViewModel.CycleViewModel.IsUserTemplateEditor)
            {
                return ColumnCycleDataTemplateEditorTemplate;
            }
            return ColumnCycleDataTemplate;
        }
        // A null item or any other type gets the base result, which is null. A template property
        // left unset also yields null for its branch.
        return base.SelectTemplate(item, container);
    }
}
