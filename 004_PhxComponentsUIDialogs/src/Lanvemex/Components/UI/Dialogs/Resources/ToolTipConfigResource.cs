/*
 * Exposes data templates as static properties. Each getter passes its own property name, through
 * CallerMemberName, as the lookup key into one shared wrapper, so a property's name has to match
 * its resource key.
 */
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.Dialogs.Resources 
{
    public class ToolTipConfigResource
    {
        private static readonly ResourceDictionaryWrapper<ToolTipConfigResource> ResourceDictionaryWrapper;

        /// <summary>
        /// Creates the shared wrapper once, before any template property can be read.
        /// </summary>
        static ToolTipConfigResource()
        {
            ResourceDictionaryWrapper = new ResourceDictionaryWrapper<ToolTipConfigResource>();
        }

        public static System.Windows.DataTemplate TypeViewModelDataTemplate => GetFromDictionary<System.Windows.DataTemplate>();
        public static System.Windows.DataTemplate CategoryViewModelTemplate => GetFromDictionary<System.Windows.DataTemplate>();
        public static System.Windows.DataTemplate RemoveToolTipItemDataTemplate => GetFromDictionary<System.Windows.DataTemplate>();

        /// <summary>
        /// The cast throws if the value found under the key is not of type T.
        /// </summary>
        private static T GetFromDictionary<T>([System.Runtime.CompilerServices.CallerMemberName] string key = "")
        {
            return (T)ResourceDictionaryWrapper.GetValue(key);
        }
    }
}
