/*
 * Section-level counterpart of the group view model. It pairs a ConfigurationSection with the
 * shared RegionizedConfigurations and exposes a translated description, a regionized-values flag
 * and a reset command that calls ResetSectionValues for the section.
 */
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration
{
    public class ConfigurationSectionInfoViewModel : ViewModelBase
    {
        #region | private fields  |

        bool hasRegionizedValues;

        #endregion

        #region | ctor  |

        public ConfigurationSectionInfoViewModel(ConfigurationSection section, RegionizedConfigurations regionizedConfigurations)
        {
            ConfigurationSection = section;
            RegionizedConfigurations = regionizedConfigurations;
        }

        #endregion

        #region | Properties |

        public ConfigurationSection ConfigurationSection { get; set; }
        public RegionizedConfigurations RegionizedConfigurations { get; private set; }
        public string TranslationKey { get; set; }
        public string SectionDescription
        {
            get
            {
                // The constructor leaves TranslationKey null, so it must be set before this is
                // read. Being computed on read, it only needs a notification to follow a language
                // switch.
                return Translation[TranslationKey].ToString();
            }
        }
        public bool HasRegionizedValues
        {
            get
            {
                return hasRegionizedValues;
            }
            set
            {
                if (hasRegionizedValues != value)
                {
                    hasRegionizedValues = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsEqual { get { return false; } }

        public ActionCommand ResetSectionConfigurationData {
            get {
                // Each read builds a new command. The section and configuration references are
                // read only when the command runs.
                return new ActionCommand(() => RegionizedConfigurations.ResetSectionValues(ConfigurationSection), null, true);
            }
        }
        #endregion


        public override void Cleanup()
        {
            base.Cleanup();
            // Base cleanup runs first, then the shared configuration reference is released.
            RegionizedConfigurations = null;
        }

        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            // Without this, bound section text would keep the previous language.
            OnPropertyChanged(() => SectionDescription);
        }
    }
}
