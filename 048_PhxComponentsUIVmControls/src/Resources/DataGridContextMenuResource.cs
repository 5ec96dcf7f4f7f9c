/*
 * Exposes three context menus from one XAML resource dictionary as static properties. Each
 * property name is passed as the lookup key through CallerMemberName and cast to the declared menu
 * type.
 */
using System.Runtime.CompilerServices;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.VmControls.Resources;

public class DataGridContextMenuResource
{
    /// <summary>
    /// Created once for the type; the path names the XAML file holding the three menu keys.
    /// </summary>
    private static readonly ResourceDictionaryWrapper<DataGridContextMenuResource> ResourceDictionaryWrapper = new("/Dalranix.Cps.Vision;component/048_PhxComponentsUIVmControls/src/Resources/DataGridContextMenuResourceDictionary.xaml");

    /// <summary>
    /// ContextMenu here resolves to the Actipro Ribbon type imported above, not the WPF one.
    /// </summary>
    public static ContextMenu ShapeLineContextMenuCellSelection => GetFromDictionary<ContextMenu>();

    public static ContextMenu TakeDownMainResetContextMenuCellSelection => GetFromDictionary<ContextMenu>();

    /// <summary>
    /// Fully qualified because the plain name refers to the Actipro ContextMenu. This entry must be
    /// a standard WPF context menu instead.
    /// </summary>
    public static System.Windows.Controls.ContextMenu PlatingColorContextMenuCellSelection => GetFromDictionary<System.Windows.Controls.ContextMenu>();

   



    /// <summary>
    /// The key defaults to the calling property's name; a type mismatch throws at the cast.
    /// </summary>
    private static T GetFromDictionary<T>([CallerMemberName] string key = "")
    {
        return (T)ResourceDictionaryWrapper.GetValue(key);
    }
}
