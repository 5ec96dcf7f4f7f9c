/*
 * Exposes data templates and template selectors stored in one XAML resource dictionary as static
 * properties, so code can reach them without a framework element's resource lookup. Every property
 * body is the same parameterless call to GetFromDictionary, so the compiler passes the property's
 * own name as the resource key. That key goes to one shared static wrapper built from a fixed pack
 * URI path. The result is cast to the property's declared type. Each property name must therefore
 * match an x:Key in the dictionary, and the entry must be of that type.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;

namespace Phx.Components.UI.VmControls.Resources;

/// <summary>
/// Stateless holder; all members are static and all reads go through the single wrapper field.
/// </summary>
public class DataGridColorParameterResource
{
    /// <summary>
    /// Initialized once with the type, before the first property read. The generic argument ties
    /// the wrapper to this class, and the path names the XAML file that holds every key read below.
    /// If the XAML moves, this path must change with it.
    /// </summary>
    private static readonly ResourceDictionaryWrapper<DataGridColorParameterResource>
        ResourceDictionaryWrapper = new("/Dalranix.Cps.Vision;component/048_PhxComponentsUIVmControls/src/Resources/DataGridColorParameterResourceDictionary.xaml");

    /// <summary>
    /// The key comes from the property name through CallerMemberName. Here it is
    /// "ColorParameterColorBindingBeginKnittingElementToolTipDataTemplate". Renaming this property
    /// without renaming the XAML key breaks the lookup.
    /// </summary>
    public static DataTemplate ColorParameterColorBindingBeginKnittingElementToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorBindingEndKnittingElementToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorBindingLeftKnittingElementToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorBindingRightKnittingElementToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorBorderCorrectingLeftKnittingElementToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    /// <summary>
    /// The declaration spans lines, but the key is still the full property name.
    /// </summary>
    public static DataTemplate
        ColorParameterColorBorderCorrectingMultiGaugeKnittingElementToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorBorderCorrectingRightKnittingElementToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorBorderPostionToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    /// <summary>
    /// The non-tooltip brush template shares the same lookup; only the key differs.
    /// </summary>
    public static DataTemplate ColorParameterColorBrushDataTemplate => GetFromDictionary<DataTemplate>();
    public static DataTemplate ColorParameterColorBrushToolTipDataTemplate => GetFromDictionary<DataTemplate>();
    public static DataTemplate ColorParameterColorClampingItemToolTipDataTemplate => GetFromDictionary<DataTemplate>();
    public static DataTemplate ColorParameterColorClampOpenToolTipDataTemplate => GetFromDictionary<DataTemplate>();
    public static DataTemplate ColorParameterColorClampRowItemToolTipDataTemplate => GetFromDictionary<DataTemplate>();
    public static DataTemplate ColorParameterColorColumnCountForKnitInToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorCountRowsNotUsedForKnitOutToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorKnitInDirectionToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorKnitInKnittingElementToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorKnitInMoveRowOffsetToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorKnitInRepetitionWidthToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorKnitInRowPlacementToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorKnitOutDirectionToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorKnitOutKnittingElementToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorKnitOutMoveRowOffsetToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorKnitOutRepetitionWidthToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorKnitOutRowPlacementToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorKnotColumnOffsetKnitInToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorKnotColumnOffsetKnitOutToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorLeftBindingDirectionToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorLeftBindingTypeToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorMultiSystemColorItemUsagesToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorPlatingColorItemUsagesToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorRightBindingDirectionToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorRightBindingTypeToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorStepBorderLeftToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorStepBorderRightToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorStepMultiGaugeToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorSwingYcToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();

    public static DataTemplate ColorParameterColorYcInSystemToolTipDataTemplate
        => GetFromDictionary<DataTemplate>();


    /// <summary>
    /// Same lookup, but the stored object must be a ComboBoxDataTemplateSelector, or the cast
    /// fails.
    /// </summary>
    public static ComboBoxDataTemplateSelector ColorParameterDummyDataTemplateSelector
        => GetFromDictionary<ComboBoxDataTemplateSelector>();

    public static ComboBoxDataTemplateSelector ColorParameterYcInSystemDataTemplateSelector
        => GetFromDictionary<ComboBoxDataTemplateSelector>();

    /// <summary>
    /// The dictionary entry must be the more specific KnittingActionComboBoxDataTemplateSelector
    /// for this cast to succeed.
    /// </summary>
    public static KnittingActionComboBoxDataTemplateSelector ColorParameterKnittingElementComboBoxDataTemplateSelector
        => GetFromDictionary<KnittingActionComboBoxDataTemplateSelector>();





    /// <summary>
    /// The with-inheritance and plain variants below are separate keys, so each needs its own
    /// dictionary entry.
    /// </summary>
    public static DataTemplate KnittingElementWithInheritanceDataGridDataTemplate
        => GetFromDictionary<DataTemplate>();


    public static DataTemplate KnittingElementDataGridDataTemplate => GetFromDictionary<DataTemplate>();

    public static ComboBoxDataTemplateSelector KnittingElementKnitInOutRepetitionWidthDataTemplateSelector
        => GetFromDictionary<ComboBoxDataTemplateSelector>();

    /// <summary>
    /// When a property calls this with no argument, CallerMemberName fills key with the calling
    /// property's name. Passing a string explicitly would override that and look up a different
    /// entry.
    /// </summary>
    private static T GetFromDictionary<T>([CallerMemberName] string key = "")
    {
        // The cast is unchecked at compile time. If the stored object is not a T, it throws
        // InvalidCastException at the property read.
        return (T)ResourceDictionaryWrapper.GetValue(key);
    }
}
