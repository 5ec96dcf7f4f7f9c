using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;
using Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Pattern.Configuration
{
    /// <summary>
    /// Chooses the region template by item type: global settings versus per-pattern settings.
    /// </summary>
    internal class ConfigurationRegionTemplateSelector : DataTemplateSelector
    {
        public DataTemplate GlobalConfigurationDataTemplate { get; set; }
        public DataTemplate PatternConfigurationDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ConfigurationRegionInfoViewModel vm)
            {
                switch (vm.ItemType)
                {
                    case ConfigurationItemType.Global:
                        return GlobalConfigurationDataTemplate;
                    // All comb-related item types share the per-pattern template; a new pattern
                    // item type must be added here to get it.
                    // case ConfigurationItemType.CombClampingConfig: (other version)
                    // case ConfigurationItemType.CombConfig: (other version)
                    // case ConfigurationItemType.CombClampingAssemblyConfig: (other version)
                    //     return PatternConfigurationDataTemplate;
                }
            }

            // Any other item, or an item type not listed above, falls back to the base selector,
            // so no template is chosen by this selector.
            return base.SelectTemplate(item, container);
        }
    }
}
