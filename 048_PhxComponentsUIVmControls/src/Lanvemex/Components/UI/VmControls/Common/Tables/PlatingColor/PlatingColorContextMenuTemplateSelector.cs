/*
 * Picks the context-menu template for an item by its runtime type: a DefaultTableItemYpiViewModel
 * gets HeaderDataTemplate, any other ITableItemYpiViewModel gets YpiDataTemplate, an
 * IWeftYarnFlagsItemViewModel gets WeftYarnDataTemplate, and anything else falls through to the
 * base selector. The templates are plain settable properties, and an unset one yields null.
 */
using System.Windows;
using System.Windows.Controls;

using Phx.Components.UI.VmControls.Common.Tables.PlatingColor;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using Phx.Components.ViewModelFactory.StaticRepositories.WeftYarnFlags;

namespace Phx.Components.UI.VmControls.Common.Tables.PlatingColor;

public class PlatingColorContextMenuTemplateSelector : DataTemplateSelector
{
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // The default type is tested before the interface, so if it also implements
        // ITableItemYpiViewModel it still gets the header template.
        if (item is DefaultTableItemYpiViewModel) // Default YPI
        {
            return HeaderDataTemplate;
        }
        else if (item is ITableItemYpiViewModel)
        {
            return YpiDataTemplate;
        }
        else if (item is IWeftYarnFlagsItemViewModel)
        {
            return WeftYarnDataTemplate;
        }
        return base.SelectTemplate(item, container);
    }

    public DataTemplate YpiDataTemplate
    {
        get;
        set;
    }
    public DataTemplate WeftYarnDataTemplate
    {
        get;
        set;
    }
    public DataTemplate HeaderDataTemplate
    {
        get;
        set;
    }
}
