/*
 * Provides static access to templates and selectors used to show knitting elements in grids, combo
 * boxes, popups and tooltips. Every property reads one shared resource dictionary wrapper, using
 * its own name as the key through CallerMemberName. The returned object is cast to the declared
 * type, so XAML keys and types must match these properties exactly.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;

namespace Phx.Components.UI.VmControls.Resources;

public class DataGridKnittingElementResource
{
    /// <summary>
    /// Single static wrapper for the type; all properties read from the XAML file at this path.
    /// </summary>
    private static readonly ResourceDictionaryWrapper<DataGridKnittingElementResource> ResourceDictionaryWrapper = new("/Dalranix.Cps.Vision;component/048_PhxComponentsUIVmControls/src/Resources/DataGridKnittingElementResourceDictionary.xaml");

    public static DataTemplate KnittingElementListBoxPopupDataTemplate => GetFromDictionary<DataTemplate>();
    

    public static DataTemplate DisplayKnittingElementInDataGridDataTemplate => GetFromDictionary<DataTemplate>();


    /// <summary>
    /// Plain and with-selected-info selectors are distinct keys. Both must be
    /// KnittingActionComboBoxDataTemplateSelector entries.
    /// </summary>
    public static KnittingActionComboBoxDataTemplateSelector KnittingElementComboBoxDataTemplateSelector =>
        GetFromDictionary<KnittingActionComboBoxDataTemplateSelector>();


    public static KnittingActionComboBoxDataTemplateSelector KnittingElementComboBoxWithSelectedInfoDataTemplateSelector =>
       GetFromDictionary<KnittingActionComboBoxDataTemplateSelector>();

    public static DataTemplate KnittingElementToolTipDataTemplate => GetFromDictionary<DataTemplate>();

    public static DataTemplate DisplayKnittingElementWithTechnologyDataTemplate => GetFromDictionary<DataTemplate>();


    /// <summary>
    /// Unlike the others, this is a container template selector, so the dictionary entry must be of
    /// that type.
    /// </summary>
    public static KnittingActionContainerTemplateSelector KnittingElementContainerTemplateSelector =>
        GetFromDictionary<KnittingActionContainerTemplateSelector>();

    /// <summary>
    /// The key is the caller's member name unless passed explicitly.
    /// </summary>
    private static T GetFromDictionary<T>([CallerMemberName] string key = "")
    {
        return (T)ResourceDictionaryWrapper.GetValue(key);
    }
}
