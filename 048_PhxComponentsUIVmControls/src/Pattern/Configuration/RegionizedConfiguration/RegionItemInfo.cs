using System;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Modules.DataBaseConnection.ConnectionManager;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.Helper;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.GarTypeRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MachineRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StartInstructionRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TextureRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ToolRef;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration
{
    /// <summary>
    /// Wrapper Klasse um normale Regionfelder um min Property zu einer Liste hinzuzufügen.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public partial class RegionItemInfo<T> : BindingBase, IRegionItemInfo
    {
        #region | properties  |
        /// <summary>
        /// Projekt/Musterteil/Auftrag an dem das Regionfeld hängt.
        /// </summary>
        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; set; }

        /// <summary>
        /// Verweis zur Config Property.
        /// </summary>
        public ConfigurationProperties ConfigurationProperty { get; set; }

        /// <summary>
        /// Verweis zur zugehörigen TableRef.
        /// </summary>
        public ITableRefBase TableRef { get; set; }

        /// <summary>
        /// Verweiß zu Regionkey.
        /// </summary>
        Key16 regionKey;
        /// <summary>
        /// Only the Key value is compared, so a new Key16 with the same key raises no notification.
        /// </summary>
        public Key16 RegionKey
        {
            get
            {
                return regionKey;
            }
            set
            {
                if(regionKey.Key != value.Key)
                {
                    regionKey = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Übersetzter Name der Region.
        /// </summary>
        string regionName;
        /// <summary>
        /// The stored name has no colon; the getter adds it for display, so comparing RegionName
        /// with the set value never matches.
        /// </summary>
        public string RegionName
        {
            get
            {
                // Added ":"
                return string.Format ($"{regionName}:");
            }
            set
            {
                if (regionName != value)
                {
                    regionName = value;
                    OnAutoPropertyChanged();
                }
            }
        }


        /// <summary>
        /// Wert im Musterteil selber.
        /// </summary>
        T regionValue;
        public T RegionValue
        {
            get
            {
                return regionValue;
            }
            set
            {
                // A null current value always counts as changed, so setting null again still
                // raises notifications.
                if (!regionValue?.Equals(value) ?? true)
                {
                    regionValue = value;
                    OnAutoPropertyChanged();
                    // UiValue depends on RegionValue and is raised with it.
                    OnPropertyChanged(() => UiValue);
                }
            }
        }


        /// <summary>
        /// Written (IRegionItemInfo names it, no file held it): the region value as text, by which
        /// the tooltips compare a region with the project value.
        /// </summary>
        public string UiValue => regionValue?.ToString() ?? string.Empty;

        /// <summary>
        /// Ist diese Region die aktive
        /// </summary>
        bool isActiveRegion;
        public bool IsActiveRegion
        {
            get
            {
                return isActiveRegion;
            }
            set
            {
                if (isActiveRegion != value)
                {
                    isActiveRegion = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        bool isProjectConfig;
        public bool IsProjectConfig
        {
            get
            {
                return isProjectConfig;
            }
            set
            {
                if (isProjectConfig != value)
                {
                    isProjectConfig = value;
                    OnAutoPropertyChanged ();
                }
            }
        }
        #endregion

        private bool IsColorOfRegionValue(ITableItemColorViewModel itm)
        {
            // Compares the color key to the raw region value, so it only matches when T is the
            // key's type.
            return itm.Key.Equals(regionValue);
        }
    }
}
