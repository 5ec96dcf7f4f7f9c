/*
 * Two item view models for one configuration entry. The non-generic one is keyed by a
 * SubstituteProperty, the generic one by a ConfigurationProperties value with a typed Value.
 * Neither stores the value or the regionized state itself. The owner assigns delegates
 * (GetIsRegionized, ResetValue, GetRegionInfo, and for the generic one GetValue and SetValue), and
 * each property calls them when read. The delegates must therefore be assigned before anything
 * binds. Reload re-raises notifications after the owner's data changes, and Cleanup sets several
 * of the delegates to null.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using Phx.Components.UI.VmControls.Pattern.Configuration.Sections;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration
{
    public class RegionizedConfigurationItemViewModel : ViewModelBase, IRegionizedConfigurationInfo
    {
        #region | private fields |
        SectionViewModelBase sectionViewModelBase;
        ToolTipInfo toolTipInfo;
        bool isEqual;
        /// <summary>
        /// Key passed to both GetIsRegionized and ResetValue.
        /// </summary>
        SubstituteProperty substituteProperty;
        #endregion


        #region | ctor |

        public RegionizedConfigurationItemViewModel (SubstituteProperty substituteProperty)
        {
            this.substituteProperty = substituteProperty;
        }



        #endregion


        #region | Methods |

        /// <summary>
        /// Releases the section reference and the regionized lookup delegate before base cleanup.
        /// </summary>
        public override void Cleanup ()
        {
            sectionViewModelBase = null;
            GetIsRegionized = null;
            base.Cleanup ();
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
        public bool HasRegionizedData {
            get {
                // Calls the delegate on every read with no caching, which is why Reload must raise
                // this property again.
                return GetIsRegionized(substituteProperty);
            }
        }

        public ActionCommand ResetRegionizedConfigurationDataCommand {
            get {
                // Each read builds a new command. ResetValue is looked up only when the command
                // executes.
                return new ActionCommand(() => ResetValue(substituteProperty), null, true);
            }
        }
        public Action<SubstituteProperty> ResetValue { get; set; }
        public Func<SubstituteProperty, bool> GetIsRegionized { get; set; }
        #endregion


        public virtual void Reload()
        {
            // Only HasRegionizedData is raised, because this class has no Value.
            OnPropertyChanged(() => HasRegionizedData);
        }

        public Func<Key16, IRegionItemInfo> GetRegionInfo { get; set; }

        public ToolTipInfo ToolTipInfo {
            get {
                return toolTipInfo;
            }

            set {
                if (toolTipInfo != value) {
                    toolTipInfo = value;
                    OnAutoPropertyChanged ();
                }
            }
        }

        public bool IsEqual {
            get {
                return isEqual;
            }

            set {
                if (isEqual != value) {
                    isEqual = value;
                    OnAutoPropertyChanged ();
                }
            }
        }
    }

    public class RegionizedConfigurationItemViewModel<T> : ViewModelBase, IRegionizedConfigurationItemViewModel, IRegionizedConfigurationInfo, ICleanup
    {
        #region | Private Fields |

        /// <summary>
        /// Key handed to GetIsRegionized and ResetValue; fixed at construction.
        /// </summary>
        readonly ConfigurationProperties configurationProperty;
        SectionViewModelBase sectionViewModelBase;
        ToolTipInfo toolTipInfo;
        bool isEqual;

        #endregion


        #region | ctor |

        public RegionizedConfigurationItemViewModel(ConfigurationProperties configurationProperty)
        {
            this.configurationProperty = configurationProperty;
        }



        #endregion


        #region | Methods |

        /// <summary>
        /// Sets the value and regionized delegates to null before base cleanup.
        /// </summary>
        public override void Cleanup ()
        {
            sectionViewModelBase = null;
            SetValue = null;
            GetValue = null;
            GetIsRegionized = null;
            base.Cleanup ();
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
        /// <summary>
        /// Konfigurationswert.
        /// </summary>
        public T Value
        {
            get
            {
                // Value has no storage of its own. Both get and set go through the internal
                // delegates, which only code in this assembly can assign.
                return GetValue();
            }
            set
            {
                // The bool returned by SetValue is discarded here.
                SetValue(value);
            }
        }

        internal Func<T> GetValue { get; set; }
        internal Func<T, bool> SetValue { get; set; }

        public bool HasRegionizedData {
            get {
                // Evaluated on every read through the owner's delegate.
                return GetIsRegionized(configurationProperty);
            }
        }

        public ActionCommand ResetRegionizedConfigurationDataCommand {
            get {
                // Each read builds a new command. ResetValue is looked up only when the command
                // executes.
                return new ActionCommand(() => ResetValue(configurationProperty), null, true);
            }
        }
        public Action<ConfigurationProperties> ResetValue { get; set; }
        public Func<ConfigurationProperties, bool> GetIsRegionized { get; set; }
        #endregion


        public virtual void Reload()
        {
            // Raises both delegate-backed properties so that bindings call GetValue and
            // GetIsRegionized again.
            OnPropertyChanged(() => Value);
            OnPropertyChanged(() => HasRegionizedData);
        }

        /// <summary>
        /// Fetches the RegionItemInfo of given regionKey.
        /// </summary>
        public Func<Key16, IRegionItemInfo> GetRegionInfo { get; set; }

        public ToolTipInfo ToolTipInfo
        {
            get
            {
                return toolTipInfo;
            }
            set
            {
                // Reference comparison: notifies only when a different ToolTipInfo instance is
                // assigned.
                if (toolTipInfo != value)
                {
                    toolTipInfo = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        public bool IsEqual
        {
            get
            {
                return isEqual;
            }
            set
            {
                if (isEqual != value)
                {
                    isEqual = value;
                    OnAutoPropertyChanged();
                }
            }
        }
    }
}
