/*
 * Combo box variant of the generic item view model. It maps the delegate-backed Value to one entry
 * of ComboItemCollection, in both directions. Cleanup drops the collection reference.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Infrastructure;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using Phx.Components.UI.VmControls.Pattern.Configuration.Sections;
using static Phx.Components.UI.VmControls.Pattern.Configuration.Sections.SectionViewModelBase;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration
{
    public class RegionizedConfigurationComboItemViewModel<T> : RegionizedConfigurationItemViewModel<T>
    {
        #region | ctor |

        public RegionizedConfigurationComboItemViewModel(ConfigurationProperties configurationProperty) : base(configurationProperty)
        {
        }
        #endregion

        #region | Methods |

        public override void Cleanup ()
        {
            base.Cleanup ();
            ComboItemCollection = null;
        }

        #endregion

        #region | Properties |

        public ComboItem<T> SelectedComboItem
        {
            get
            {
                // Returns null when no collection is set or when no item's value equals the
                // current Value; otherwise returns the first match.
                return ComboItemCollection?.FirstOrDefault(item => item.Value.Equals(Value));
            }
            set
            {
                // Writes through the inherited Value, so the owner's SetValue delegate stores the
                // choice.
                Value = value.Value;
            }
        }

        /// <summary>
        /// Combo Item Collection.
        /// </summary>
        public IEnumerable<ComboItem<T>> ComboItemCollection { get; set; }

        #endregion

        public override void Reload()
        {
            base.Reload();
            // The base class has already raised Value and HasRegionizedData; SelectedComboItem is
            // raised only when a matching item exists.
            if(SelectedComboItem != null)
            {
                OnPropertyChanged(() => SelectedComboItem);
            }
        }
    }
}
