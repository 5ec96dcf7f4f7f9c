/*
 * Exposes data template selectors kept in a XAML resource dictionary as static properties, each
 * one looked up by its own property name.
 */
using Phx.Components.UI.BasicControls.Helpers;
using System.Runtime.CompilerServices;

namespace Phx.Components.Tools.ImageImport.Resources
{
    public class ComboBoxSelectorResource
    {
        private static readonly ResourceDictionaryWrapper<ComboBoxSelectorResource> ResourceDictionaryWrapper = new ResourceDictionaryWrapper<ComboBoxSelectorResource>("/ImageImport;component/Resources/ComboBoxSelectorResource.xaml");

        public static ComboBoxDataTemplateSelector TargetColorComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();
        public static ComboBoxDataTemplateSelector NeedleAssignmentComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();



        /// <summary>
        /// CallerMemberName makes the calling property's name the key, so
        /// TargetColorComboBoxDataTemplateSelector reads the entry keyed by exactly that name;
        /// renaming a property without renaming its resource key breaks the lookup.
        /// </summary>
        private static T GetFromDictionary<T>([CallerMemberName] string key = "")
        {
            return (T)ResourceDictionaryWrapper.GetValue(key);
        }
    }

}
