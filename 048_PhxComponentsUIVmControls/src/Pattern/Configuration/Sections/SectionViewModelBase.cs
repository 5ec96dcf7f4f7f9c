using System;
using System.Linq.Expressions;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Functions;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using System.Collections.Generic;
using System.Windows;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.Sections
{
    /// <summary>
    /// Base for one tab of the configuration window. Subclasses supply the tab name, the section
    /// info and how to react when the configuration data is replaced.
    /// </summary>
    public abstract class SectionViewModelBase : ViewModelBase
    {
        private IConfigurationData configurationData;
        private Dictionary<ConfigurationProperties, bool> regionizedConfigurationInfo;
        private bool isSelected;

        #region abstract properties/methods

        public abstract ResourceString TabName { get; }
        public abstract ConfigurationSectionInfoViewModel ConfigurationSectionInfoViewModel { get; }
        protected abstract void UpdateConfiguration();
        protected abstract void InitRegionizedConfigurationItems();

        #endregion

        #region construction and destruction

        /// <summary>
        /// ParentViewModel is assigned before ConfigurationData, because setting ConfigurationData
        /// raises change notifications for all properties and the getters read through
        /// ParentViewModel.
        /// </summary>
        protected SectionViewModelBase(ConfigurationViewModel parentViewModel, IConfigurationData initialConfig)
        {
            ParentViewModel = parentViewModel;
            ConfigurationData = initialConfig;
        }

        #endregion

        #region public properties

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // Only a real change is handled, so setting the same value again neither notifies
                // the parent nor raises PropertyChanged.
                if (IsSelected != value)
                {
                    isSelected = value;
                    // Only selection is reported to the parent. Deselecting is expected to follow
                    // when the parent selects another page.
                    if (value)
                        ParentViewModel.UpdateSelectedPageViewModel(this);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     Gets reference to the ConfigurationViewModel.
        /// </summary>
        public ConfigurationViewModel ParentViewModel { get; }

        /// <summary>
        ///     Gets reference to the CollectionViewModel.
        /// </summary>
        public IPatternCollectionViewModel PatternCollectionViewModel => ParentViewModel.PatternCollectionViewModel;

        /// <summary>
        ///     Gets or sets reference to the ConfigurationData for this viewModel.
        /// </summary>
        public IConfigurationData ConfigurationData
        {
            get => configurationData;
            private set
            {
                configurationData = value;
                // Every binding is refreshed, since most properties of a section derive from the
                // configuration data.
                this.OnAllPropertiesChanged();
            }
        }

        /// <summary>
        ///     Gets a value indicating whether or not this configuration can also contain global data that are
        ///     saved only once for the whole project.
        ///     A value of <see langword="true" /> indicates that GlobalConfigurationData can be set in this configuration section,
        ///     a value of <see langword="false" /> indicates that this configration will only contain project and kit specific
        ///     configuration data.
        /// </summary>
        public virtual bool IsGlobalConfigurationSet => configurationData.IsProjectConfiguration;        

        /// <summary>
        ///     Gets a value indicating whether or not this configuration section contains configuration data
        ///     that are not regionized at all but are set for the whole project.
        ///     The opposite of this field gets true e.g. for measures on sizable lines.
        /// </summary>
        public virtual bool IsRegionizedConfigurationInfoSet => RegionizedConfigurations == null;        

        public virtual bool IsLastRegionizedItem => RegionizedConfigurations == null;
        /// <summary>
        ///     Gets/sets the RegionizedConfigurationData for this configuration section. This information describes whether a
        ///     specific configurationProperty is regionized in this specific section and if so which
        ///     configuration should be used for the calculation of a kit within this region. The information is constrcuted
        ///     upon initialisation of this class and updated after every change of a configuration in other configurationSections.
        /// </summary>
        public Dictionary<ConfigurationProperties, bool> RegionizedConfigurationInfo
        {
            get => regionizedConfigurationInfo;
            set
            {
                // This compares references, so refilling the same dictionary instance raises no
                // notification. Assign a new dictionary to refresh the bindings.
                if (regionizedConfigurationInfo != value)
                {
                    regionizedConfigurationInfo = value;
                    this.OnAllPropertiesChanged();
                }
            }
        }

        public RegionizedConfigurations? RegionizedConfigurations => ParentViewModel.RegionizedConfigurations;

        /// <summary>
        ///     Gets the PatternProject for this configuration. The project can not be changed.
        /// </summary>
        [NotNull]
        public IPatternProjectData PatternProject => ParentViewModel.PatternProject;

        #endregion

        #region public methods

        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            // The tab header is the only translated text the base class shows, so it is raised
            // again after the language switch.
            OnPropertyChanged(() => TabName);
        }

        public override string ToString()
        {
            return TabName.ToString();
        }

        public virtual void UpdateAfterConfigurationChanged(
            EventArgs<IConfigurationDataViewModel, ConfigurationProperties> eventArgs)
        {
        }

        #endregion

        public bool IsVision => true;

        /// <summary>
        /// The same reference passed again is ignored. Otherwise the data is stored first, which
        /// notifies all properties, and then the subclass hook runs against the new data.
        /// </summary>
        public void UpdateConfiguration(IConfigurationData newConfig)
        {
            if (ConfigurationData != newConfig)
            {
                ConfigurationData = newConfig;
                UpdateConfiguration();
            }
        }

        /// <summary>
        /// Assigns the key or id to the selector. Nothing else is done here despite the name.
        /// </summary>
        protected static void SetAndCheckKe(KnittingActionSelectorViewModel keController,
            UnionKeKeyOrId newKeyOrId)
        {
            keController.KeyOrId = newKeyOrId;
        }

        #region helper classes

        /// <summary>
        /// Helperclas for Combobox
        /// </summary>
        /// <typeparam name="T">The value type of the combolist</typeparam>
        public class ComboItem<T>:BindingBase
        {
            /// <summary>
            /// Call this after a language change. UiText is computed, so it raises no change on its
            /// own.
            /// </summary>
            public void UpdateString()
            {
                OnPropertyChanged(() => this.UiText);
            }
            public string Resource { get; set; } 

            /// <summary>
            /// With UseTranslation set, Resource is a translation key. Without it, Resource is
            /// shown as it is.
            /// </summary>
            public string UiText => UseTranslation ? this.Translation[Resource].ToString() : Resource;
            public T Value { get; set; }

            public override string ToString()
            {
                return UiText; 
            }

            public bool UseTranslation { get; set; } = true;
        }

        #endregion
    }
}
