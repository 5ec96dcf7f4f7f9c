/*
 * Drives a configuration editor in which several section pages all edit one current configuration,
 * and a list of region items lets the user choose which configuration that is. The list holds a
 * first item with no single pattern, then one item per single pattern across all orders. Selecting
 * an item switches the current configuration to that pattern's configuration, or to the pattern
 * collection's shared configuration when the item has none. That configuration is then pushed to
 * every page, and RegionizedConfigurations is keyed to the pattern. Changes to orders and single
 * patterns rebuild the list, and configuration change events reach the pages only when they touch
 * the current configuration. The constructor must set CurrentConfigData before building the pages,
 * and Cleanup undoes every subscription the constructor makes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Data;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Pattern.Configuration.Sections;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Extensions;
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;
using Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration;
using Phx.Components.UI.BasicControls.HelpCenter;

namespace Phx.Components.UI.VmControls.Pattern.Configuration
{
    [HelpTopic(HelpTopicId.Advanced_Sintral_Settings)]
    public class ConfigurationViewModel : ViewModelBase
    {
        #region Properties

        public CombClampPageViewModel CombClampPageViewModel { get; private set; }
        internal IConfigurationData CurrentConfigData { get; set; }
        public FormPageViewModel FormPageViewModel { get; private set; }
        public YarnCarrierPageViewModel YarnCarrierPageViewModel { get; private set; }
        public bool IsEqual { get { return false; } }
        public JacquardPageViewModel JacquardPageViewModel { get; private set; }
        public KnittingAreaPageViewModel KnittingAreaPageViewModel { get; private set; }
        public FurtherPageViewModel FurtherPageViewModel { get; private set; }
        public ListCollectionView OrderListCollectionView { get; }
        public ListCollectionView PageCollection { get; set; }
        private List<SectionViewModelBase> PageViewModels { get; set; }
        public IPatternCollectionViewModel PatternCollectionViewModel { get; }
        public IPatternProjectData PatternProject { get { return PatternCollectionViewModel.PatternCollection.PatternProject; } }
        public ObservableCollection<ConfigurationRegionInfoViewModel> DesignRegionItems { get; } = new ObservableCollection<ConfigurationRegionInfoViewModel>();
        public RegionizedConfigurations RegionizedConfigurations { get; }
        public ActionCommand<ConfigurationRegionInfoViewModel> ResetRegionConfigurationCommand { get; }
        /// <summary>
        /// Getter returns the item whose single pattern equals the selected one, and otherwise
        /// falls back to the first item, which has no pattern. So a null selection shows the first
        /// item. The setter ignores null and forwards the item's pattern, which may itself be null,
        /// to SelectedSinglePatternDataViewModel.
        /// </summary>
        public ConfigurationRegionInfoViewModel SelectedConfigurationRegionInfoViewModel
        {
            get => DesignRegionItems.FirstOrDefault(itm => itm.SinglePatternDataViewModel != null && itm.SinglePatternDataViewModel.Equals(selectedSinglePatternDataViewModel)) ?? DesignRegionItems.FirstOrDefault();
            set
            {
                if (value != null && SelectedConfigurationRegionInfoViewModel != value)
                    SelectedSinglePatternDataViewModel = value.SinglePatternDataViewModel;
            }
        }
        private SectionViewModelBase selectedPageViewModel;
        public SectionViewModelBase SelectedPageViewModel
        {
            get { return selectedPageViewModel; }
            set
            {
                if (SelectedPageViewModel != value)
                {
                    selectedPageViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        private ISinglePatternDataViewModel selectedSinglePatternDataViewModel;
        public ISinglePatternDataViewModel SelectedSinglePatternDataViewModel
        {
            get { return selectedSinglePatternDataViewModel; }
            // The field is assigned before UpdateConfiguration runs. UpdateConfiguration writes
            // back into this property, and when that write resolves to the same pattern, the
            // equality check returns at once. A pattern without its own configuration, or a null
            // selection, falls back to the pattern collection's shared configuration. A null
            // selection also resets the regionized key to Key16.Empty.
            set
            {
                if (selectedSinglePatternDataViewModel != value)
                {
                    selectedSinglePatternDataViewModel = value;
                    IConfigurationData configurationData= PatternProject.PatternCollection.PatternConfiguration;
                    if (selectedSinglePatternDataViewModel?.Configuration is not null)
                         configurationData = selectedSinglePatternDataViewModel.Configuration;
                    if (CurrentConfigData != configurationData)
                    {
                        UpdateConfiguration(configurationData);
                    }
                    RegionizedConfigurations.SinglePatternKey = selectedSinglePatternDataViewModel?.Key ?? Key16.Empty;
                    RegionizedConfigurations.InitTooltips();
                    OnPropertyChanged(() => SelectedConfigurationRegionInfoViewModel);
                }
            }
        }
        public SintralPageViewModel SintralPageViewModel { get; private set; }
        private bool isPatternSelectionControlVisible;
        #endregion


        #region Constructors

        /// <summary>
        /// Order matters here. CurrentConfigData must be resolved before InitializePages, because
        /// every page is constructed with it. The order collection is subscribed before the
        /// synthetic Add call, which attaches handlers to the orders that already exist.
        /// DesignRegionItems is filled before the sorted view is built over it.
        /// </summary>
        public ConfigurationViewModel(IPatternCollectionViewModel patternCollectionViewModel)
        {
            {
                PatternCollectionViewModel = patternCollectionViewModel;
                PatternCollectionViewModel.ConfigurationPropertyChanged += OnConfigurationChanged;
                RegionizedConfigurations = new(PatternCollectionViewModel);
                RegionizedConfigurations.RegionInfoChanged += OnRegionInfoChanged;
                // With exactly one order holding exactly one single pattern, the editor opens on
                // that pattern's configuration rather than the shared one.
                CurrentConfigData = CheckIfOnlyOneRegionizedConfigExists(PatternProject.PatternCollection.PatternConfiguration);
                ResetRegionConfigurationCommand = new(OnResetRegionConfigurationCommandExecute);
                InitializePages();
                PatternCollectionViewModel.OrderCollection.AddCollectionChanged(OnOrderCollectionChanged);
                // Passing the whole OrderCollection as added items subscribes each existing
                // order's single pattern collection.
                OnOrderCollectionChanged(null, new(NotifyCollectionChangedAction.Add, PatternCollectionViewModel.OrderCollection));
                UpdateRegionSelector();
                // UpdateRegionSelector later clears and refills this same ObservableCollection
                // instance, so the view stays attached to it.
                OrderListCollectionView = new(DesignRegionItems);
                ConfigurationRegionInfoViewModel dummyItem = default;
                OrderListCollectionView.SortDescriptions.Add(new(Property.NameOf(() => dummyItem.SortIndex), ListSortDirection.Ascending));
                // Live sorting on SortIndex reorders items in the view when an item's SortIndex
                // changes, not only when items are added.
                OrderListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.SortIndex));
            }
            OrderListCollectionView.IsLiveSorting = true;
            RegionizedConfigurations.InitTooltips();
        }
        #endregion

        #region Methods
        /// <summary>
        /// The Remove call with the whole OrderCollection detaches the single pattern handlers that
        /// the constructor's Add call attached.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            PatternCollectionViewModel.ConfigurationPropertyChanged -= OnConfigurationChanged;
            PatternCollectionViewModel.OrderCollection.RemoveCollectionChanged(OnOrderCollectionChanged);
            OnOrderCollectionChanged(null, new(NotifyCollectionChangedAction.Remove, PatternCollectionViewModel.OrderCollection));
            PageViewModels.ForEach(itm => itm.Cleanup());
            DesignRegionItems.ForEach(itm => itm.Cleanup());
            EventAggregator.Unsubscribe(this);
            RegionizedConfigurations.RegionInfoChanged -= OnRegionInfoChanged;
            RegionizedConfigurations?.Cleanup();
        }

        /// <summary>
        /// Region items and pages are updated before the base class handles the change.
        /// </summary>
        public override void OnLanguageChanged()
        {
            DesignRegionItems.ForEach(itm => itm.ChangeLanguage());
            PageViewModels.ForEach(itm => itm.OnLanguageChanged());
            base.OnLanguageChanged();
        }

        /// <summary>
        /// Each page's settings go to the same InterProcessData slot that InitializePages reads, so
        /// the matching getter and setter pairs must stay in step.
        /// </summary>
        public void SaveUiSettings()
        {
            InterProcessData.SetUiSettingsConfigurationViewSintralPageV2(SintralPageViewModel.SaveUiSettings());
            InterProcessData.SetUiSettingsConfigurationViewKnittingAreaPageV2(KnittingAreaPageViewModel.SaveUiSettings());
            InterProcessData.SetUiSettingsConfigurationViewJacquardPageV2(JacquardPageViewModel.SaveUiSettings());
            InterProcessData.SetUiSettingsConfigurationViewCombClampPageV2(CombClampPageViewModel.SaveUiSettings());
            InterProcessData.SetUiSettingsConfigurationViewYarnCarrierPage(YarnCarrierPageViewModel.SaveUiSettings());
            InterProcessData.SetUiSettingsConfigurationViewFurtherPageV3(FurtherPageViewModel.SaveUiSettings());
            InterProcessData.SetUiSettingsConfigurationViewFormPageV2(FormPageViewModel.SaveUiSettings());
        }

        /// <summary>
        /// With the flag set, the shared configuration is replaced by the lone pattern's
        /// configuration, as in CheckIfOnlyOneRegionizedConfigExists. Nothing happens when the
        /// resolved configuration is already current.
        /// </summary>
        public void UpdateConfiguration(IConfigurationData newConfig, bool openRegionizedConfigIfOnlyOneExists = false)
        {
            IConfigurationData configToUse = openRegionizedConfigIfOnlyOneExists ? CheckIfOnlyOneRegionizedConfigExists(newConfig) : newConfig;

            if (CurrentConfigData != configToUse)
            {
                // Found by configuration identity. For the shared configuration no pattern item
                // matches, so regionItem is null and the selection becomes null, which shows the
                // first item.
                ConfigurationRegionInfoViewModel regionItem = DesignRegionItems.FirstOrDefault(m => m.SinglePatternDataViewModel != null &&
                                       m.SinglePatternDataViewModel.Configuration == configToUse);

                foreach (var page in PageViewModels)
                {
                    // Pages get configToUse, so after the one-region swap the pages and
                    // CurrentConfigData refer to the same object.
                    page?.UpdateConfiguration(configToUse);
                }
                SintralPageViewModel.RefreshConfiguration();
                // CurrentConfigData is set before the selection. This way, when the selection
                // setter compares configurations, it sees no difference and does not call
                // UpdateConfiguration again.
                CurrentConfigData = configToUse;
                SelectedSinglePatternDataViewModel = regionItem?.SinglePatternDataViewModel;
            }
        }

        /// <summary>
        /// Pages are matched by their ToString text, so two pages with equal text both keep their
        /// IsSelected state. The passed page is not set to selected here; only the others are
        /// cleared.
        /// </summary>
        public void UpdateSelectedPageViewModel(SectionViewModelBase selectedViewModel)
        {
            foreach (SectionViewModelBase tmpPageViewModel in PageViewModels)
            {
                if (tmpPageViewModel.ToString() != selectedViewModel.ToString())
                    tmpPageViewModel.IsSelected = false;
            }
            SelectedPageViewModel = selectedViewModel;
        }

        internal void ResetGroupValues(ConfigurationSection section)
        {
            RegionizedConfigurations.ResetSectionValues(section);
        }

        internal void ResetRegionValues(Key16 key)
        {
            RegionizedConfigurations.ResetRegionValues(key);
        }

        #region Helpers
        /// <summary>
        /// Swaps the shared configuration for the only single pattern's configuration when the
        /// project has exactly one order with exactly one pattern. For example, one order with one
        /// pattern returns that pattern's configuration, while one order with two patterns, or two
        /// orders, returns configToCheck unchanged. Any configuration other than the shared one is
        /// returned as is.
        /// </summary>
        private IConfigurationData CheckIfOnlyOneRegionizedConfigExists(IConfigurationData configToCheck)
        {
            if (PatternProject != null && PatternProject.PatternCollection.PatternConfiguration == configToCheck)
            {
                if (PatternProject.PatternCollection.Orders.Count == 1 && PatternProject.PatternCollection.Orders.First().SinglePatterns.Count == 1)
                    return PatternProject.PatternCollection.Orders.First().SinglePatterns.First().Configuration;
            }
            return configToCheck;
        }

        /// <summary>
        /// Every page starts on CurrentConfigData and restores its saved UI settings right after
        /// construction.
        /// </summary>
        private void InitializePages()
        {
            CombClampPageViewModel = new CombClampPageViewModel(this, CurrentConfigData);
            CombClampPageViewModel.LoadUiSettings(InterProcessData.GetUiSettingsConfigurationViewCombClampPageV2());
            YarnCarrierPageViewModel = new YarnCarrierPageViewModel(this, CurrentConfigData);
            YarnCarrierPageViewModel.LoadUiSettings(InterProcessData.GetUiSettingsConfigurationViewYarnCarrierPage());
            JacquardPageViewModel = new JacquardPageViewModel(this, CurrentConfigData);
            JacquardPageViewModel.LoadUiSettings(InterProcessData.GetUiSettingsConfigurationViewJacquardPageV2());
            KnittingAreaPageViewModel = new KnittingAreaPageViewModel(this, CurrentConfigData);
            KnittingAreaPageViewModel.LoadUiSettings(InterProcessData.GetUiSettingsConfigurationViewKnittingAreaPageV2());
            FurtherPageViewModel = new FurtherPageViewModel(this, CurrentConfigData);
            FurtherPageViewModel.LoadUiSettings(InterProcessData.GetUiSettingsConfigurationViewFurtherPageV3());
            SintralPageViewModel = new SintralPageViewModel(this, CurrentConfigData);
            SintralPageViewModel.LoadUiSettings(InterProcessData.GetUiSettingsConfigurationViewSintralPageV2());
            FormPageViewModel = new FormPageViewModel(this, CurrentConfigData);
            FormPageViewModel.LoadUiSettings(InterProcessData.GetUiSettingsConfigurationViewFormPageV2());
            // The order of this list is the order of PageCollection, and the order in which
            // UpdateConfiguration, Cleanup and language changes reach the pages.
            PageViewModels = new()
            {
                SintralPageViewModel,
                KnittingAreaPageViewModel,
                JacquardPageViewModel,
                CombClampPageViewModel,
                YarnCarrierPageViewModel,
                FurtherPageViewModel,
                FormPageViewModel,
            };
            PageCollection = new(PageViewModels) { IsLiveFiltering = true };
            // The Sintral page is the initially selected page.
            SintralPageViewModel.IsSelected = true;
        }

        /// <summary>
        /// RegionizedConfigurations sees every change, including changes to configurations that are
        /// not current. The pages are only told when the changed configuration is the one they are
        /// editing.
        /// </summary>
        private void OnConfigurationChanged(object sender, EventArgs<IConfigurationDataViewModel, ConfigurationProperties> e)
        {
            RegionizedConfigurations.UpdateAfterConfigurationChanged(e);
            if (CurrentConfigData == e.FirstArgument.ConfigurationData)
            {
                PageViewModels.ForEach(itm => itm.UpdateAfterConfigurationChanged(e));
                return;
            }

            if (false /* other version: e.SecondArgument == ConfigurationProperties.CombNumbersID (no such property here) */)
            {
                CombClampPageViewModel.UpdateCombData(false);
            }
            else if (PatternProject.PatternCollection.PatternConfiguration == e.FirstArgument.ConfigurationData)
            {
                if(false /* other version: e.SecondArgument == ConfigurationProperties.MachineSubclass || e.SecondArgument == ConfigurationProperties.MachineClass (no such properties here) */)
                {
                    KnittingAreaPageViewModel.UpdateAfterConfigurationChanged(e);
                }
            }
        }

        /// <summary>
        /// Only Add and Remove change subscriptions. Reset, Replace and Move leave the single
        /// pattern handlers as they are.
        /// </summary>
        private void OnOrderCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems == null) break;
                    foreach (var m in e.NewItems.OfType<IOrderDataViewModel>())
                    {
                        m.SinglePatternCollection.AddCollectionChanged(OnSinglePatternCollectionChanged);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems == null) break;
                    foreach (var m in e.OldItems.OfType<IOrderDataViewModel>())
                    {
                        m.SinglePatternCollection.RemoveCollectionChanged(OnSinglePatternCollectionChanged);
                    }
                    break;
                default:
                    break;
            }
        }

        private void OnRegionInfoChanged(object sender, EventArgs eventArgs)
        {
            UpdateRegionInfo();
        }

        /// <summary>
        /// Ignores null and the first item, which has no single pattern and so no key to reset.
        /// </summary>
        private void OnResetRegionConfigurationCommandExecute(ConfigurationRegionInfoViewModel configurationRegionInfoViewModel)
        {
            if (configurationRegionInfoViewModel?.SinglePatternDataViewModel != null)
            {
                configurationRegionInfoViewModel.RegionizedConfigurations?.ResetRegionValues(configurationRegionInfoViewModel.SinglePatternDataViewModel.Key);
            }
        }
        /// <summary>
        /// A pattern being added or removed rebuilds the whole region list. Moves and replacements
        /// do not.
        /// </summary>
        private void OnSinglePatternCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {   
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                    UpdateRegionSelector();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Items without a pattern, with a zero key or without a configuration keep their previous
        /// HasRegionizedValues. Their old value still counts toward isAnyRegionizedValue.
        /// </summary>
        private void UpdateRegionInfo()
        {
            bool isAnyRegionizedValue = false;

            if (RegionizedConfigurations is not null && DesignRegionItems.Any())
            {
                DesignRegionItems.ForEach(configurationRegionInfoViewModel =>
                {
                    if (configurationRegionInfoViewModel.SinglePatternDataViewModel is not null && configurationRegionInfoViewModel.SinglePatternDataViewModel.Key.Key != 0)
                    {
                        var configData = configurationRegionInfoViewModel.SinglePatternDataViewModel.Configuration;
                        if (configData != null)
                        {
                            configurationRegionInfoViewModel.HasRegionizedValues = RegionizedConfigurations.GetNoneInheritUiProperties(configData).Any();
                        }
                    }

                    if (configurationRegionInfoViewModel.HasRegionizedValues)
                    {
                        isAnyRegionizedValue = true;
                    }
                });
            }
            // The count threshold of two covers the first item plus one pattern. For example, one
            // order with one pattern gives 2 items, so the selector shows only if that pattern has
            // regionized values, while three items always show it.
            IsPatternSelectionControlVisible = isAnyRegionizedValue || DesignRegionItems.Count > 2;
        }
         
        public bool IsPatternSelectionControlVisible
        {
            get { return isPatternSelectionControlVisible; }
            set
            {
                if (value == isPatternSelectionControlVisible)
                {
                    return;
                }

                isPatternSelectionControlVisible = value;

                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch. Old items are cleaned up first, then orders are taken by
        /// SortIndex and, inside each order, patterns by SortIndexInOrder.
        /// </summary>
        private void UpdateRegionSelector()
        {
            DesignRegionItems.ForEach(itm => itm.Cleanup());
            DesignRegionItems.Clear();
            var defaultItem = new DefaultSinglePatternDataViewModel() { SortIndexInOrder = 0, Key = Key16.Empty, Name = Translation["MainWindow_ToolwindowConfiguration_GlobalConfigurationName"].ToString() };
            defaultItem.DisplayName = defaultItem.Name;
            DesignRegionItems.Add(new ConfigurationRegionInfoViewModel(this, RegionizedConfigurations));
            foreach (var orderData in PatternCollectionViewModel.OrderCollection.OrderBy(itm => itm.SortIndex))
            {
                foreach (var singlePatternData in orderData.SinglePatternCollection.OrderBy(itm => itm.SortIndexInOrder))
                {
                    DesignRegionItems.Add(new ConfigurationRegionInfoViewModel(this, singlePatternData, RegionizedConfigurations));
                }
            }
            // The backing field is set directly, not through the property, so rebuilding the list
            // does not trigger UpdateConfiguration or push configurations to the pages. If
            // CurrentConfigData is null, the previous selection and key are kept.
            if(CurrentConfigData != null)
            {
                selectedSinglePatternDataViewModel = DesignRegionItems.FirstOrDefault(itm => itm.ItemType == ConfigurationItemType.SinglePattern && itm.SinglePatternDataViewModel != null && itm.SinglePatternDataViewModel.Configuration == CurrentConfigData)?.SinglePatternDataViewModel;
                // If no pattern item uses the current configuration, as when editing the shared
                // one, the key falls back to Key16.Empty.
                RegionizedConfigurations.SinglePatternKey = DesignRegionItems.FirstOrDefault(itm => itm.ItemType == ConfigurationItemType.SinglePattern && itm.SinglePatternDataViewModel != null && itm.SinglePatternDataViewModel.Configuration == CurrentConfigData)?.SinglePatternDataViewModel?.Key ?? Key16.Empty;
            }
            UpdateRegionInfo();
            // Both notifications are needed because the list contents and the item resolved by the
            // selection getter may both have changed.
            OnPropertyChanged(() => SelectedConfigurationRegionInfoViewModel);
            OnPropertyChanged(() => DesignRegionItems);
        }

        #endregion Helpers

        #endregion Methods
    }
}
