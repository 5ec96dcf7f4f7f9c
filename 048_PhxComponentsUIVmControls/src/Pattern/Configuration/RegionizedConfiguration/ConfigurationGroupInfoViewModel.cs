/*
 * View model for one configuration group in the regionized configuration view. It pairs a
 * ConfigurationGroup with the shared RegionizedConfigurations object and adds three things for the
 * UI: a translated description, a flag that tells whether the group holds regionized data, and a
 * reset command. The reset command hands the group to RegionizedConfigurations.ResetGroupValues.
 * Cleanup drops the shared RegionizedConfigurations reference, and a language change re-raises the
 * description so bindings read it again.
 */
using System;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using Phx.Components.UI.VmControls.Pattern.Configuration.Sections;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration
{
    /// <summary>
    /// Repräsentiert Konfigurationsinformationen für eine Gruppe von Konfigurationswerten und des zugehörigen UI-Status.
    /// </summary>
    public class ConfigurationGroupInfoViewModel : ViewModelBase, IRegionizedConfigurationInfo
    {
        #region | Private fields |

        /// <summary>
        /// Private backing field, written only through the SectionViewModelBase setter so that
        /// every change raises a notification.
        /// </summary>
        private SectionViewModelBase sectionViewModelBase;
        private bool hasRegionizedData;

        #endregion


        #region | ctor |

        /// <summary>
        /// TranslationKey is not set here and stays null until the creator assigns it, which must
        /// happen before GroupDescription is read or bound.
        /// </summary>
        public ConfigurationGroupInfoViewModel (ConfigurationGroup group, RegionizedConfigurations regionizedConfigurations)
        {
            ConfigurationGroup = group;
            RegionizedConfigurations = regionizedConfigurations;
        }


        #endregion


        #region | Properties |

        public SectionViewModelBase SectionViewModelBase {
            get {
                return sectionViewModelBase;
            }

            set {
                if (sectionViewModelBase != value) {
                    sectionViewModelBase = value;
                    OnAutoPropertyChanged ();
                }
            }
        }

        public ConfigurationGroup ConfigurationGroup { get; set; }
        public RegionizedConfigurations RegionizedConfigurations { get; private set; }
        public string TranslationKey { get; set; }
        public string GroupDescription {
            get {
                // GroupDescription has no backing field and looks up the current translation on
                // every read, so a language switch only needs a change notification to update it.
                return Translation [TranslationKey].ToString ();
            }
        }
        public bool HasRegionizedData {
            get {
                return hasRegionizedData;
            }
            set {
                // Notifies only on a real change, so setting the same value twice raises nothing.
                if (hasRegionizedData != value) {
                    hasRegionizedData = value;
                    OnAutoPropertyChanged ();
                }
            }
        }
        public ActionCommand ResetRegionizedConfigurationDataCommand
        {
            get
            {
                // Each read builds a new command. The lambda reads RegionizedConfigurations and
                // ConfigurationGroup only when it runs, so a group assigned later through the
                // public setter is the one that gets reset.
                return new ActionCommand(() => RegionizedConfigurations.ResetGroupValues(ConfigurationGroup), null, true);
            }
        }
        public ToolTipInfo ToolTipInfo {
            get {
                return null;
            }
        }

        public bool IsEqual { 
            get
            {
                return false;
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Explicit interface implementation: callers that use IRegionizedConfigurationInfo reach
        /// this member and not the public ToolTipInfo above; both getters return null.
        /// </summary>
        ToolTipInfo IRegionizedConfigurationInfo.ToolTipInfo {
            get {
                return null;
            }

            set {
                throw new NotImplementedException ();
            }
        }


        #endregion


        #region | Methods |

        /// <summary>
        /// Base cleanup runs first, then the shared configuration reference is released.
        /// </summary>
        public override void Cleanup ()
        {
            base.Cleanup ();
            RegionizedConfigurations = null;
        }

        public override void OnLanguageChanged ()
        {
            base.OnLanguageChanged ();
            // Needed because GroupDescription is computed on read. Without this notification,
            // bound text would keep the previous language.
            OnPropertyChanged (() => GroupDescription);
        }

        #endregion
    }
}
