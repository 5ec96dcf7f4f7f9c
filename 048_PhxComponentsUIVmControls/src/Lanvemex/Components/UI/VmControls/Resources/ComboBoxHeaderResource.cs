/*
 * Exposes ComboBox header DataTemplates from one XAML resource dictionary as static properties.
 * Each property getter calls GetFromDictionary, which looks up the template by the property's own
 * name through the shared wrapper that the static constructor builds once.
 */
using Phx.Components.UI.BasicControls.Helpers;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Phx.Components.UI.VmControls.Resources;

/// <summary>
/// ComboBox头模板字典
/// </summary>
public class ComboBoxHeaderResource
{
    /// <summary>
    /// Shared by every property below; the static constructor creates it before any property is
    /// first read.
    /// </summary>
    private static readonly ResourceDictionaryWrapper<ComboBoxHeaderResource> ResourceDictionaryWrapper;

    static ComboBoxHeaderResource()
    {
        // Points the wrapper at the component XAML dictionary, whose keys must equal the property
        // names in this class.
        ResourceDictionaryWrapper = new ResourceDictionaryWrapper<ComboBoxHeaderResource>("/Dalranix.Cps.Vision;component/048_PhxComponentsUIVmControls/src/Resources/ComboBoxHeaderResourceDictionary.xaml");
    }
    
    /// <summary>
    /// 针速DataTemplate
    /// </summary>
    public static DataTemplate CarriageSpeedHeaderDataTemplate => GetFromDictionary<DataTemplate>();

    /// <summary>
    /// 机械慢速DataTemplate
    /// </summary>
    public static DataTemplate MachineSlowHeaderDataTemplate => GetFromDictionary<DataTemplate>();

    /// <summary>
    /// X的线迹长度节DataTemplate
    /// </summary>
    public static DataTemplate StitchLengthHeadLineDataTemplate => GetFromDictionary<DataTemplate>();

    /// <summary>
    /// 牵拉算法类型DataTemplate
    /// </summary>
    public static DataTemplate TakeDownMainHeaderDataTemplate => GetFromDictionary<DataTemplate>();

    /// <summary>
    /// 副牵拉算法类型DataTemplate
    /// </summary>
    public static DataTemplate TakeDownAuxiliaryHeaderDataTemplate => GetFromDictionary<DataTemplate>();

    /// <summary>
    /// 测量数值DataTemplate
    /// </summary>
    public static DataTemplate MeasurementHeadLineDataTemplate => GetFromDictionary<DataTemplate>();

    /// <summary>
    /// 针距行数DataTemplate
    /// </summary>
    public static DataTemplate StitchDensityHeadLineDataTemplate => GetFromDictionary<DataTemplate>();
    
    /// <summary>
    /// CallerMemberName fills key with the calling property's name, so reading
    /// CarriageSpeedHeaderDataTemplate looks up the key "CarriageSpeedHeaderDataTemplate". Renaming
    /// a property without renaming its XAML key breaks the lookup. The cast throws
    /// InvalidCastException if the stored value is of another type.
    /// </summary>
    private static T GetFromDictionary<T>([CallerMemberName] string key = "") => (T)ResourceDictionaryWrapper.GetValue(key);
}
