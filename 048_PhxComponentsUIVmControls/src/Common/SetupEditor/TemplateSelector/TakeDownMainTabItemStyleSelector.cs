/*
 * Gives the take-down main sub-tab's tab item TakeDownMainStyle and gives every other item, null
 * included, DefaultStyle. If a style property is unset, its items get null and no style is set by
 * this selector.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.TemplateSelector;

public class TakeDownMainTabItemStyleSelector : StyleSelector
{
    public Style TakeDownMainStyle
    {
        get;
        set;
    }

    public Style DefaultStyle
    {
        get;
        set;
    }

    public override Style SelectStyle(object item, DependencyObject container)
    {
        if (item is TakeDownMainSubContainerViewModel)
        {
            return TakeDownMainStyle;
        }
        return DefaultStyle;
    }
}
