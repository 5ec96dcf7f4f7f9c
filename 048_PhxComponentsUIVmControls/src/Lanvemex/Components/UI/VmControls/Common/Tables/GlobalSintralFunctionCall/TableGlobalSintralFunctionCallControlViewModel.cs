/*
 * Backs a WPF table of global Sintral function calls and lets the user pick which sub-item serves
 * as the "before start" function and which as the "transfer" function, at project level or for one
 * single pattern. The constructor wires everything in a fixed order: item views and commands, then
 * the two regionized pickers, then the region selector and the per-region inheritance map, then
 * the active configuration and the event subscriptions. The shared field singlePatternKey decides
 * which configuration the pickers read and write, and Key16.Empty stands for the project-wide
 * level. Configuration-change events rebuild the inheritance map, reload the pickers and refresh
 * tooltips, and Cleanup removes the same subscriptions again. Row selection sets SelectedItem and
 * SelectedSintral, which the load, save and editor commands work on.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Linq;
using ActiproSoftware.Windows;
using JetBrains.Annotations;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Helpers.EventArgumentHelper;
using Phx.Components.UI.Dialogs.Common.SyntaxTextEditor;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Pattern.Configuration;
using Phx.Components.UI.VmControls.Pattern.Configuration.FurtherFunctions.Duro.GlobalSintralFunctions;
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration;
using Phx.Components.UI.VmControls.Pattern.Configuration.Sections;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.GlobalSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SinglePatternGroupRef;
using Phx.Components.ViewModelFactory.StaticRepositories.SintralInstructionPosition;
using Lanvemex.Data;
using Phx.Extensions;
using Phx.Translation;
using Lanvemex.Xml.Extensions;

#endregion Using Directives

namespace Phx.Components.UI.VmControls.Common.Tables.GlobalSintralFunctionCall
{
    /// <summary>
    /// Provides a ViewModel for <see cref="Phx.Components.UI.VmControls.Common.Tables.GlobalSintralFunctionCall.TableGlobalSintralFunctionCallControl"/>
    /// </summary>
    /// <seealso>
    ///     <cref>
    ///         Phx.Components.UI.VmControls.Common.Tables.Base.TableBaseControlViewModel&lt;Phx.Components.Data.PatternData.Tables.ITableRefGlobalSintralFunctionCall, Phx.Components.Data.PatternData.Tables.ITableItemRefGlobalSintralFunctionCall, Phx.Components.ViewModelFactory.PatternProject.TableRepositories.GlobalSintralFunctionCallRef.ITableItemGlobalSintralFunctionCallViewModel, Phx.Components.UI.VmControls.Common.Tables.GlobalSintralFunctionCall.TableItemGlobalSintralFunctionCallWrapperViewModel&gt;
    ///     </cref>
    /// </seealso>
    [HelpTopic(HelpTopicId.TableGlobalSintralFunctionCall)]
    public class TableGlobalSintralFunctionCallControlViewModel : TableBaseControlViewModel<ITableRefGlobalSintralFunctionCall, ITableItemRefGlobalSintralFunctionCall, ITableItemGlobalSintralFunctionCallViewModel, TableItemGlobalSintralFunctionCallWrapperViewModel>
    {
        /// <summary>
        /// Backing field for CanStartSintralEdit; SetSelectedItem sets it to true only for a
        /// non-group row, and the editor command clears it while its dialog is open.
        /// </summary>
        private bool                                                                                                            canStartSintralEdit;
        /// <summary>
        /// Key of the single pattern whose configuration the pickers currently show; Key16.Empty
        /// means the project-wide configuration, and the GetRegionInfo, GetValue and SetValue
        /// lambdas, IsRegionized and ResetValue all read it at call time.
        /// </summary>
        private Key16                                                                                                           singlePatternKey               = Key16.Empty;
        /// <summary>
        /// Transfer candidates: the sub-items whose MainIndex is the Transfer group, rebuilt by
        /// UpdateSintralFunctionItems whenever the table items change.
        /// </summary>
        private ObservableCollection<ITableItemGlobalSintralFunctionCallViewModel>                                              itemsSintralFunctionTransfer   = new DeferrableObservableCollection<ITableItemGlobalSintralFunctionCallViewModel>();
        /// <summary>
        /// Before-start candidates: a placeholder entry with no Item first, then one wrapper for
        /// each sub-item in the BeforeStart group.
        /// </summary>
        private ObservableCollection<TableItemSintralFunctionBeforeStartViewModelEx>                                            itemsSintralFunctionBeforeStart = new DeferrableObservableCollection<TableItemSintralFunctionBeforeStartViewModelEx>();
        /// <summary>
        /// Sintral code text of the selected row, filled by SetSelectedItem and the load command;
        /// the save command writes exactly this text to disk.
        /// </summary>
        private string                                                                                                          selectedSintral;
        private ISinglePatternDataViewModel                                                                                     selectedSinglePatternDataViewModel;
        private IConfigurationData                                                                                              configurationData;
        /// <summary>
        /// Key chosen most recently through SintralFunctionTransferItemVm, seeded from the
        /// configuration in the constructor; UpdateAfterConfigurationChanged passes it to
        /// UnloadOldSintralFunction when the configured key no longer matches any list entry.
        /// </summary>
        private ushort                                                                                                          oldSintralFunctionTransferKey;
        /// <summary>
        /// Same role as oldSintralFunctionTransferKey, for the before-start function.
        /// </summary>
        private ushort                                                                                                          oldSintralFunctionBeforeStartKey;
        /// <summary>
        /// For each region key (Key16.Empty for the project level), maps every
        /// ConfigurationProperties value to true when that configuration does not inherit it;
        /// IsRegionized answers from here instead of asking the configuration each time.
        /// </summary>
        private readonly Dictionary<Key16, Dictionary<ConfigurationProperties, bool>> regionizedInfoOfConfigurations = new Dictionary<Key16, Dictionary<ConfigurationProperties, bool>>();
        /// <summary>
        /// Properties to hide from inheritance display; because the set is empty,
        /// GetNoneInheritUiProperties lets every non-inherited property through.
        /// </summary>
        private readonly HashSet<ConfigurationProperties> dontShowInheritanceForList    = new HashSet<ConfigurationProperties>
        {
            // Other version (configuration properties this version does not have):
            // ConfigurationProperties.EditorColor,
            // ConfigurationProperties.EditorTextStyle,
            // ConfigurationProperties.SintralFunctionBeforeStartParameters,
            // ConfigurationProperties.SintralFunctionTransferParameters,

        };

        /// <summary>
        /// Initializes a new instance of the <see cref="TableGlobalSintralFunctionCallControlViewModel"/> class.
        /// </summary>
        /// <param name="tableBaseViewModel">A instance of a <see cref="ITableRefBaseViewModel{TTableBaseData,TTableItemWrapper,TTableItemInterface}"/>.</param>
        [PublicAPI]
        public TableGlobalSintralFunctionCallControlViewModel(
            [NotNull]
            ITableGlobalSintralFunctionCallViewModel tableBaseViewModel)
            : base(tableBaseViewModel)
        {
            // The grid view sorts by group, then by position within the group; nameof yields only
            // the last member name, so the paths "MainIndex" and "SubIndex" resolve against each
            // wrapper in InternalItems.
            this.ListCollectionView = new ListCollectionView(this.InternalItems);
            this.ListCollectionView.SortDescriptions.Add(new SortDescription(nameof(this.DummyItem.ItemViewModel.MainIndex), ListSortDirection.Ascending));
            this.ListCollectionView.SortDescriptions.Add(new SortDescription(nameof(this.DummyItem.ItemViewModel.SubIndex), ListSortDirection.Ascending));

            // Subscribed before the initial item load below, so every change to InternalItems,
            // including the first fill, rebuilds the two picker lists.
            this.InternalItems.CollectionChanged += this.InternalItemsOnCollectionChanged;

            // Resolved once and kept; the two picker setters and UnloadOldSintralFunction resolve
            // their own instance instead.
            this.BusinessSintralFunctions = DependencyInjectionFactory.GetInstance<ISintralFunctions>();

            // Add-sub-item and paste-as-sub-item receive the grid's selected rows as an IList and
            // act on the first wrapper found in it.
            this.AddSubItemCommand       = new ActionCommand<IList>(this.OnAddSubItemCommandExecute, this.OnAddSubItemCommandCanExecute);
            this.PasteAsNewSubItemCommand = new ActionCommand<IList>(this.OnPasteAsNewSubItemCommandExecute, this.OnPasteAsNewSubItemCommandCanExecute);
            this.SaveItemCommand         = new ActionCommand(this.OnSaveItemCommandExecute);
            this.LoadItemCommand         = new ActionCommand(this.OnLoadItemCommandExecute);
            this.StartEditCommand        = new ActionCommand(this.OnStartEditCommandExecute);

            // Passes every item already in TableBaseViewModel as a single Add change to
            // OnTableBaseItemsChanged, so items that existed before construction are handled like
            // an addition.
            this.OnTableBaseItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList) this.TableBaseViewModel.Items));

            // Builds the column set once; CreateColumns is sealed, so subclasses cannot change the
            // layout.
            this.CreateColumns();

            // Both pickers must exist before the tooltip calls below, because UpdateToolTipInfo
            // calls their GetRegionInfo delegates.
            this.InitSintralFunctionBeforeStartVm();
            this.InitSintralFunctionTransferVm();

            // At this point singlePatternKey is still Key16.Empty, so the project entry is the
            // active one in the first tooltip; the SelectedSinglePatternDataViewModel setter
            // rebuilds both tooltips when a pattern gets selected.
            this.UpdateToolTipInfo(ConfigurationProperties.SintralFunctionBeforeStartKey, this.SintralFunctionBeforeStart);
            this.UpdateToolTipInfo(ConfigurationProperties.SintralFunctionTransferKey, this.SintralFunctionTransfer);

            // Called explicitly as well, so the lists are filled even if the initial load did not
            // change InternalItems.
            this.UpdateSintralFunctionItems();

            // The region selector's view sorts by SortIndex, and live sorting re-sorts an entry
            // when its SortIndex changes, with no manual Refresh.
            this.OrderListCollectionView = new ListCollectionView(this.DesignRegionItems);
            ConfigurationRegionInfoViewModel dummyItem = null;
            this.OrderListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf<int>(() => dummyItem.SortIndex), ListSortDirection.Ascending));
            this.OrderListCollectionView.LiveSortingProperties.Add(Property.NameOf<int>(() => dummyItem.SortIndex));

            this.OrderListCollectionView.IsLiveSorting = true;

            // Fills DesignRegionItems; it has to come before SelectedSinglePatternDataViewModel is
            // set, because that setter notifies SelectedConfigurationRegionInfoViewModel, which
            // searches this list.
            this.UpdateRegionSelector();
            // The project-wide entry is stored under Key16.Empty, the same key IsRegionized and
            // UpdateAfterConfigurationChanged use for the project level.
            this.regionizedInfoOfConfigurations[Key16.Empty] = this.BuildRegionInfo(this.PatternProjectDataViewModel.PatternProjectData.PatternCollection.PatternConfiguration);
            foreach (var singlePatternIterator in this.PatternProjectDataViewModel.PatternCollectionViewModel.AllSinglePatternCollection)
            {
                // If two patterns share a key, the first pattern's configuration keeps the entry.
                if (!this.regionizedInfoOfConfigurations.ContainsKey(singlePatternIterator.Key))
                {
                    this.regionizedInfoOfConfigurations[singlePatternIterator.Key] = this.BuildRegionInfo(singlePatternIterator.Configuration);
                }
            }

            // The user template editor always works on the project-wide configuration, with no
            // pattern selected.
            if (this.IsUserTemplateEditor)
            {
                this.singlePatternKey   = Key16.Empty;
                this.ConfigurationData = this.PatternProjectDataViewModel.PatternCollectionViewModel.PatternCollection.PatternConfiguration;
            }
            else
            {
                // Goes through the property setter, which also sets ConfigurationData,
                // singlePatternKey and the tooltips when a pattern is current.
                this.SelectedSinglePatternDataViewModel = this.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel;
                // The backing field starts as null, so assigning null does nothing in the setter
                // and ConfigurationData stays unset; this branch sets the project-wide
                // configuration explicitly.
                if (this.SelectedSinglePatternDataViewModel == null)
                {
                    this.singlePatternKey   = Key16.Empty;
                    this.ConfigurationData = this.PatternProjectDataViewModel.PatternCollectionViewModel.PatternCollection.PatternConfiguration;
                }
            }

            // Needs ConfigurationData set by one of the branches above; the starting keys let a
            // later configuration change unload the function that was configured first.
            this.oldSintralFunctionTransferKey = this.ConfigurationData.SintralFunctionTransferKey.Key;
            this.oldSintralFunctionBeforeStartKey = this.ConfigurationData.SintralFunctionBeforeStartKey.Key;

            // Every configuration change in the collection reaches
            // UpdateAfterConfigurationChanged, which filters by region itself.
            this.PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationPropertyChanged += this.OnConfigurationChanged;
            // The handler attaches to each order's single-pattern collection as orders are added.
            this.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection.AddCollectionChanged(
                this.OnOrderCollectionChanged);
            // Replays the orders that already exist as one Add change, so their single-pattern
            // collections get hooked the same way later orders do.
            this.OnOrderCollectionChanged(
                null,
                new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Add,
                    this.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection));
        }

        #region Design
        /// <summary>
        /// Gets the DesignRegioninfo
        /// </summary>
        [PublicAPI]
        public ObservableCollection<ConfigurationRegionInfoViewModel> DesignRegionItems { get; } = new();

        /// <summary>
        /// Gets the OrderListCollectionView
        /// </summary>
        [PublicAPI]
        public ListCollectionView OrderListCollectionView { get; }

        /// <summary>
        /// Gets or sets the SelectedConfigurationRegionInfoViewModel.
        /// </summary>
        /// <value>
        /// The SelectedConfigurationRegionInfoViewModel.
        /// </value>
        [PublicAPI]
        public ConfigurationRegionInfoViewModel SelectedConfigurationRegionInfoViewModel
        {
            // Returns the entry for the selected pattern; with no pattern selected, or no matching
            // entry, it falls back to the first entry, which UpdateRegionSelector fills with the
            // whole-collection region.
            get => this.DesignRegionItems.FirstOrDefault(itm => itm.SinglePatternDataViewModel != null && itm.SinglePatternDataViewModel.Equals(this.SelectedSinglePatternDataViewModel))
                ?? this.DesignRegionItems.FirstOrDefault();

            set
            {
                // Null is ignored, and picking the entry that is already shown causes no reload;
                // any other entry passes its pattern, which may be null, to
                // SelectedSinglePatternDataViewModel.
                if (value != null && this.SelectedConfigurationRegionInfoViewModel != value)
                {
                    this.SelectedSinglePatternDataViewModel = value.SinglePatternDataViewModel;
                }
            }
        }

        /// <summary>
        /// Gets or sets the ConfigurationData.
        /// </summary>
        /// <value>
        /// The ConfigurationData.
        /// </value>
        [PublicAPI]
        public IConfigurationData ConfigurationData
        {
            get => this.configurationData;
            // No equality check: each assignment raises change notification for all properties,
            // which makes both item pickers re-read the configured keys.
            set
            {
                this.configurationData = value;
                this.OnAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Gets or sets the SelectedSinglePatternDataViewModel.
        /// </summary>
        /// <value>
        /// The SelectedSinglePatternDataViewModel.
        /// </value>
        [PublicAPI]
        public ISinglePatternDataViewModel SelectedSinglePatternDataViewModel
        {
            get => this.selectedSinglePatternDataViewModel;
            set
            {
                // Resolves to the project-wide configuration when the new pattern is null or has
                // no configuration of its own, e.g. selecting the global entry sets
                // ConfigurationData to PatternCollection.PatternConfiguration.
                IConfigurationData confiToSet = null;

                if (this.selectedSinglePatternDataViewModel != value)
                {
                    this.selectedSinglePatternDataViewModel = value;
                    confiToSet = this.PatternProjectDataViewModel.PatternProjectData.PatternCollection.PatternConfiguration;
                    if (this.selectedSinglePatternDataViewModel?.Configuration != null)
                    {
                        confiToSet = this.selectedSinglePatternDataViewModel.Configuration;
                    }

                    this.ConfigurationData = confiToSet;

                    if (this.selectedSinglePatternDataViewModel != null)
                    {
                        // singlePatternKey is updated after ConfigurationData, and the tooltip and
                        // regionized-flag refreshes below follow it, because they read
                        // singlePatternKey to mark the active region.
                        this.singlePatternKey = this.selectedSinglePatternDataViewModel.Key;
                    }
                    else
                    {
                        this.singlePatternKey = Key16.Empty;
                    }

                    this.UpdateToolTipInfo(ConfigurationProperties.SintralFunctionBeforeStartKey, this.SintralFunctionBeforeStart);
                    this.UpdateToolTipInfo(ConfigurationProperties.SintralFunctionTransferKey, this.SintralFunctionTransfer);
                    this.OnPropertyChanged(() => this.HasRegionizedDataSintralStart);
                    this.OnPropertyChanged(() => this.HasRegionizedDataSintralTransfer);
                    this.OnPropertyChanged(() => this.SelectedConfigurationRegionInfoViewModel);
                }
            }
        }
        #endregion


        #region Commands

        /// <summary>
        /// Gets the AddSubItemCommand.
        /// </summary>
        /// <value>
        /// The AddSubItemCommand.
        /// </value>
        [PublicAPI]
        public ActionCommand<IList> AddSubItemCommand { get; }


        /// <summary>
        /// Gets the BusinessSintralFunctions.
        /// </summary>
        /// <value>
        /// The BusinessSintralFunctions.
        /// </value>
        [PublicAPI]
        public ISintralFunctions BusinessSintralFunctions { get; }

        /// <summary>
        /// Gets or sets a value indicating whether CanStartSintralEdit.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is CanStartSintralEdit; otherwise, <c>false</c>.
        /// </value>
        [PublicAPI]
        public bool CanStartSintralEdit
        {
            get => this.canStartSintralEdit;
            set
            {
                // Raises change notification only on a real change.
                if (this.CanStartSintralEdit != value)
                {
                    this.canStartSintralEdit = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the ListCollectionView.
        /// </summary>
        /// <value>
        /// The ListCollectionView.
        /// </value>
        [PublicAPI]
        public ListCollectionView ListCollectionView { get; }

        /// <summary>
        /// Gets the LoadItemCommand.
        /// </summary>
        /// <value>
        /// The LoadItemCommand.
        /// </value>
        [PublicAPI]
        public ActionCommand LoadItemCommand { get; }

        /// <summary>
        /// Gets the PasteAsNewSubItemCommand.
        /// </summary>
        /// <value>
        /// The PasteAsNewSubItemCommand.
        /// </value>
        [PublicAPI]
        public ActionCommand<IList> PasteAsNewSubItemCommand { get; }

        /// <summary>
        /// Gets the SaveItemCommand.
        /// </summary>
        /// <value>
        /// The SaveItemCommand.
        /// </value>
        [PublicAPI]
        public ActionCommand SaveItemCommand { get; }

        /// <summary>
        /// Gets the SintralFunctionBeforeStart.
        /// </summary>
        /// <value>
        /// The SintralFunctionBeforeStart.
        /// </value>
        [PublicAPI]
        public IRegionizedConfigurationItemViewModel SintralFunctionBeforeStart { get; private set; }

        /// <summary>
        /// Gets the SintralFunctionTransfer.
        /// </summary>
        /// <value>
        /// The SintralFunctionTransfer.
        /// </value>
        [PublicAPI]
        public IRegionizedConfigurationItemViewModel SintralFunctionTransfer { get; private set; }

        /// <summary>
        /// Gets a value indicating whether HasRegionizedDataSintralTransfer.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is HasRegionizedDataSintralTransfer; otherwise, <c>false</c>.
        /// </value>
        [PublicAPI]
        public bool HasRegionizedDataSintralTransfer => this.SintralFunctionTransfer.GetIsRegionized(ConfigurationProperties.SintralFunctionTransferKey);

        /// <summary>
        /// Gets a value indicating whether HasRegionizedDataSintralStart.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is HasRegionizedDataSintralStart; otherwise, <c>false</c>.
        /// </value>
        [PublicAPI]
        public bool HasRegionizedDataSintralStart => this.SintralFunctionBeforeStart.GetIsRegionized(ConfigurationProperties.SintralFunctionBeforeStartKey);

        /// <summary>
        /// Initializes the SintralFunctionBeforeStartVm.
        /// </summary>
        [PublicAPI]
        public IRegionizedConfigurationItemViewModel InitSintralFunctionBeforeStartVm()
        {
            // Each region gets a RegionItemInfo built on demand; IsActiveRegion compares the
            // region's key with singlePatternKey at call time, so the same delegate follows later
            // pattern selections, and RegionValue comes from GetConfig, which falls back to the
            // collection-level configuration for keys without a pattern.
            this.SintralFunctionBeforeStart = new RegionizedConfigurationItemViewModel<Key16>(ConfigurationProperties.SintralFunctionBeforeStartKey)
                                       {
                                           GetRegionInfo = regionKey => new RegionItemInfo<Key16>
                                                               {
                                                                   RegionKey                     = regionKey,
                                                                   IsActiveRegion                = regionKey.Key == this.singlePatternKey.Key,
                                                                   ConfigurationProperty         = ConfigurationProperties.SintralFunctionBeforeStartKey,
                                                                   TableRef                      = this.PatternProjectDataViewModel.PatternProjectData.TableGlobalSintralFunctionCall,
                                                                   RegionValue                   = this.GetConfig(regionKey)
                                                                       .SintralFunctionBeforeStartKey,
                                                               },
                                           GetValue = () => this.GetSinglePatternCurrentConfig()
                                                       .SintralFunctionBeforeStartKey,
                                           SetValue = value =>
                                            {
                                                // Writes to the current pattern's configuration and
                                                // returns true only on a real change; e.g. with key
                                                // 5 configured, setting key 5 writes nothing and
                                                // returns false.
                                                var config = this.GetSinglePatternCurrentConfig();
                                                if (config.SintralFunctionBeforeStartKey.Key != value.Key)
                                                {
                                                    config.SintralFunctionBeforeStartKey = value;
                                                    return true;
                                                }

                                                return false;
                                            },
                                       };

            // Both pickers share ResetValue and IsRegionized, which take the configuration
            // property as their argument.
            this.SintralFunctionBeforeStart.ResetValue = this.ResetValue;
            this.SintralFunctionBeforeStart.GetIsRegionized = this.IsRegionized;

            return this.SintralFunctionBeforeStart;
        }

        /// <summary>
        /// Initializes the SintralFunctionTransferVm.
        /// </summary>
        [PublicAPI]
        public IRegionizedConfigurationItemViewModel InitSintralFunctionTransferVm()
        {
            // Same wiring as the before-start picker, reading and writing
            // SintralFunctionTransferKey instead.
            this.SintralFunctionTransfer = new RegionizedConfigurationItemViewModel<Key16>(ConfigurationProperties.SintralFunctionTransferKey)
                                               {
                                                   GetRegionInfo = regionKey => new RegionItemInfo<Key16>
                                                                                    {
                                                                                        RegionKey     = regionKey,
                                                                                        IsActiveRegion=regionKey.Key == this.singlePatternKey.Key,
                                                                                        ConfigurationProperty = ConfigurationProperties.SintralFunctionTransferKey,
                                                                                        TableRef      = this.PatternProjectDataViewModel.PatternProjectData
                                                                                           .TableGlobalSintralFunctionCall,
                                                                                        RegionValue = this.GetConfig(regionKey)
                                                                                           .SintralFunctionTransferKey,
                                                                                    },
                                                   GetValue = () => this.GetSinglePatternCurrentConfig()
                                                               .SintralFunctionTransferKey,
                                                   SetValue = value =>
                                                                  {
                                                                      // Compares the numeric Key values, not the Key16
                                                                      // instances, to decide whether anything changed.
                                                                      var config = this.GetSinglePatternCurrentConfig();
                                                                      if (config.SintralFunctionTransferKey.Key != value.Key)
                                                                      {
                                                                          config.SintralFunctionTransferKey = value;
                                                                          return true;
                                                                      }

                                                                      return false;
                                                                  },
                                               };

            this.SintralFunctionTransfer.ResetValue = this.ResetValue;
            this.SintralFunctionTransfer.GetIsRegionized = this.IsRegionized;

            return this.SintralFunctionTransfer;
        }
        #endregion Commands
        #region Properties

        /// <summary>
        /// Gets the selected item in the data grid, a copy of it is in <see cref="SelectedTableItem"/>.
        /// </summary>
        [CanBeNull]
        [PublicAPI]
        public TableItemGlobalSintralFunctionCallWrapperViewModel SelectedItem { get; private set; }

        /// <summary>
        /// Gets the SintralFunctionTransferEnabled.
        /// </summary>
        /// <value>
        /// The SintralFunctionTransferEnabled.
        /// </value>
        [PublicAPI]
        public bool IsSintralFunctionTransferEnabled => false /* other version: this.PatternProjectDataViewModel.PatternProjectData.PatternCollection?.PatternConfiguration.CombUsage == CombUsage.SingleComb */;

        /// <summary>
        /// Gets or sets the item vm of the SintralFunctionTransferItems list.
        /// </summary>
        [PublicAPI]
        [CanBeNull]
        public ITableItemGlobalSintralFunctionCallViewModel SintralFunctionTransferItemVm
        {
            // Null when the configured transfer key matches no entry in the transfer list, e.g.
            // when the key points at an item that is not a Transfer sub-item.
            get => this.itemsSintralFunctionTransfer.FirstOrDefault(a => a.Key.Key == this.ConfigurationData.SintralFunctionTransferKey.Key);
            set
            {
                // Null and the key that is already configured are both ignored.
                if (value != null && this.ConfigurationData.SintralFunctionTransferKey.Key != value.Key.Key)
                {
                    // Records the newly chosen key, so a later configuration change that leaves no
                    // matching entry can unload it.
                    this.oldSintralFunctionTransferKey = value.Key.Key;
                    var sintralFunctions = DependencyInjectionFactory.GetInstance<ISintralFunctions>();
                    // Releases the table keys used by the function configured so far before the
                    // key is replaced; the empty key has no row to unload.
                    if (this.ConfigurationData.SintralFunctionTransferKey.Key != Key16.Empty.Key)
                    {
                        var item = this.ConfigurationData.PatternProject.TableGlobalSintralFunctionCall.FirstOrDefault(a => a.Key.Key == this.ConfigurationData.SintralFunctionTransferKey.Key);
                        sintralFunctions.UnloadSintralUsedTableKeys(item);
                    }

                    this.ConfigurationData.SintralFunctionTransferKey = value.Key;

                    // Recompiles global functions for the selected pattern's project, or for the
                    // open project when no pattern is selected or its key is no longer in the
                    // collection.
                    var patternData = this.singlePatternKey.Key != 0 ? this.PatternProjectDataViewModel.PatternCollectionViewModel.AllSinglePatternCollection.FirstOrDefault(a=>a.Key.Key == this.singlePatternKey.Key):null;
                    sintralFunctions.UpdateGlobalFunction(patternData != null ? patternData.SinglePattern.PatternProject : this.PatternProjectDataViewModel.PatternProjectData);

                    // Reload makes the regionized picker read the new key; the tooltip is rebuilt
                    // afterwards, so it shows the new value.
                    this.SintralFunctionTransfer.Reload();
                    this.OnPropertyChanged(() => HasRegionizedDataSintralTransfer);
                    this.UpdateToolTipInfo(ConfigurationProperties.SintralFunctionTransferKey, this.SintralFunctionTransfer);
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the item vm of the FunctionBeforeStart list.
        /// </summary>
        [PublicAPI]
        [CanBeNull]
        public TableItemSintralFunctionBeforeStartViewModelEx SintralFunctionBeforeStartItemVm
        {
            // Compares against ConfigurationData, so the selection follows whichever configuration
            // (project or pattern) is active.
            get => this.itemsSintralFunctionBeforeStart.FirstOrDefault(a => a.Key.Key == this.ConfigurationData.SintralFunctionBeforeStartKey.Key);
            set
            {
                // Follows the same steps as the transfer setter, for the before-start key.
                if (value != null && this.ConfigurationData.SintralFunctionBeforeStartKey.Key != value.Key.Key)
                {
                    this.oldSintralFunctionBeforeStartKey = value.Key.Key;

                    var sintralFunctions = DependencyInjectionFactory.GetInstance<ISintralFunctions>();
                    if (this.ConfigurationData.SintralFunctionBeforeStartKey.Key != Key16.Empty.Key)
                    {
                        var item = this.ConfigurationData.PatternProject.TableGlobalSintralFunctionCall.FirstOrDefault(a => a.Key.Key == this.ConfigurationData.SintralFunctionBeforeStartKey.Key);
                        sintralFunctions.UnloadSintralUsedTableKeys(item);
                    }

                    this.ConfigurationData.SintralFunctionBeforeStartKey = value.Key;

                    // A singlePatternKey of 0 is treated as "no pattern selected".
                    var patternData = this.singlePatternKey.Key != 0 ? this.PatternProjectDataViewModel.PatternCollectionViewModel.AllSinglePatternCollection.FirstOrDefault(a => a.Key.Key == this.singlePatternKey.Key) : null;
                    sintralFunctions.UpdateGlobalFunction(patternData != null ? patternData.SinglePattern.PatternProject : this.PatternProjectDataViewModel.PatternProjectData);

                    this.SintralFunctionBeforeStart.Reload();
                    this.OnPropertyChanged(() => HasRegionizedDataSintralStart);
                    this.UpdateToolTipInfo(ConfigurationProperties.SintralFunctionBeforeStartKey, this.SintralFunctionBeforeStart);
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Hard cast of the picker; both Init methods assign a
        /// RegionizedConfigurationItemViewModel&lt;Key16&gt;, so the cast holds for them.
        /// </summary>
        [CanBeNull]
        public RegionizedConfigurationItemViewModel<Key16> RegionSintralFunctionBeforeStartItemVm => (RegionizedConfigurationItemViewModel<Key16>)this.SintralFunctionBeforeStart;

        /// <summary>
        /// Same cast for the transfer picker.
        /// </summary>
        [CanBeNull]
        public RegionizedConfigurationItemViewModel<Key16> RegionSintralFunctionTransferItemVm => (RegionizedConfigurationItemViewModel<Key16>)this.SintralFunctionTransfer;

        /// <summary>
        /// Gets or sets the ItemsSintralFunctionBeforeStart.
        /// </summary>
        /// <value>
        /// The ItemsSintralFunctionBeforeStart.
        /// </value>
        [PublicAPI]
        public ObservableCollection<TableItemSintralFunctionBeforeStartViewModelEx> ItemsSintralFunctionBeforeStart
        {
            get => this.itemsSintralFunctionBeforeStart;

            set
            {
                // Replacing the collection notifies bindings; UpdateSintralFunctionItems then
                // rebuilds whatever collection the field holds.
                if (this.itemsSintralFunctionBeforeStart != value)
                {
                    this.itemsSintralFunctionBeforeStart = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the ItemsSintralFunctionTransfer.
        /// </summary>
        /// <value>
        /// The ItemsSintralFunctionTransfer.
        /// </value>
        [PublicAPI]
        public ObservableCollection<ITableItemGlobalSintralFunctionCallViewModel> ItemsSintralFunctionTransfer
        {
            get => this.itemsSintralFunctionTransfer;

            set
            {
                if (this.itemsSintralFunctionTransfer != value)
                {
                    this.itemsSintralFunctionTransfer = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the SelectedSintral.
        /// </summary>
        /// <value>
        /// The SelectedSintral.
        /// </value>
        [PublicAPI]
        public string SelectedSintral
        {
            get => this.selectedSintral;
            set
            {
                // Raises change notification only on a real change, so the same code assigned
                // twice does not disturb bindings.
                if (this.SelectedSintral != value)
                {
                    this.selectedSintral = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the StartEditCommand.
        /// </summary>
        /// <value>
        /// The StartEditCommand.
        /// </value>
        [PublicAPI]
        public ActionCommand StartEditCommand { get; }



        #endregion Properties

        #region IDisposable

        /// <summary>
        /// Cleans up this instance.
        /// </summary>
        [PublicAPI]
        public override void Cleanup()
        {
            // Removes the subscriptions made in the constructor before base cleanup runs.
            this.InternalItems.CollectionChanged -= this.InternalItemsOnCollectionChanged;
            this.PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationPropertyChanged -= this.OnConfigurationChanged;
            this.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection.RemoveCollectionChanged(this.OnOrderCollectionChanged);
            // Replays all orders as a Remove change, so OnOrderCollectionChanged detaches the
            // handler from every order's single-pattern collection.
            this.OnOrderCollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, (IList) this.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection));

            base.Cleanup();
        }
        #endregion IDisposable

        #region Protected methods

        /// <summary>
        /// Creates the columns.
        /// </summary>
        [PublicAPI]
        internal sealed override void CreateColumns()
        {
            // The column ids come from GlobalSintralFunctionCallColumns; their numbers are not the
            // display order, which follows the order of these Add calls. The key column is
            // read-only, not offered in the header menu, and shown according to IsKeyColumnShown.
            this.ColumnsSource.Add(
                                new TextColumnPropertyWrapper(GlobalSintralFunctionCallColumns.Key)
                                    {
                                        Binding = nameof(this.DummyItem.ItemViewModel.Key),
                                        CellProperties =
                                            {
                                                CanUserEdit = false,
                                            },
                                        ColumnProperties =
                                            {
                                                LocalizedName                   = "KEY",
                                                TranslationToolTipKey           = "Key",
                                                IsAvailableInHeaderContextMenu = false,
                                                IsVisible = this.IsKeyColumnShown,
                                            },
                                    });

            // The checkbox is shown only on sub-item rows and enabled only where IsFurtherItem is
            // true.
            this.ColumnsSource.Add(
                                new CheckBoxColumnPropertyWrapper(GlobalSintralFunctionCallColumns.IsActive)
                                   {
                                       Binding = nameof(this.DummyItem.ItemViewModel.IsActive),

                                       CellProperties = {
                                                               IsEnabledBindingPath = nameof(this.DummyItem.ItemViewModel.IsFurtherItem),
                                                               IsVisibleBindingPath = nameof(this.DummyItem.ItemViewModel.IsSubItem),
                                                           },
                                       ColumnProperties =
                                           {
                                               TranslationKey = "Tables_SintralFunctionTableControl_Column_Selection",
                                               TranslationToolTipKey = "Tables_SintralFunctionTableControl_Column_SelectionTooltip",
                                               IsAvailableInHeaderContextMenu = false
                                           },
                                   });

            // Name is editable only where the item reports IsEditable.
            this.ColumnsSource.Add(
                                new TextColumnPropertyWrapper(GlobalSintralFunctionCallColumns.Name)
                                    {
                                        Binding                         = nameof(this.DummyItem.ItemViewModel.Name),
                                        TextBlockStyle                 = "GroupHeaderTextBlockStyle",
                                        ColumnProperties =
                                            {
                                                TranslationKey = "Tables_SintralFunctionTableControl_ColumnHeaderTextName",
                                                TranslationToolTipKey = "Tables_SintralFunctionTableControl_ColumnHeaderTooltipName",
                                            },
                                        CellProperties = { IsEnabledBindingPath = nameof(this.DummyItem.ItemViewModel.IsEditable), },
                                    });

            // Only used inside nameof, which never evaluates it, so the null value is never
            // dereferenced.
            ISintralInstructionPositionItemViewModel dummyItem = null;

            // Each row supplies its own position choices through the wrapper's
            // SintralInstructionPositionItems; the combo box stores the chosen item's Value, and
            // CanEditPosition on the wrapper decides whether the cell is editable.
            this.ColumnsSource.Add(
                                new ComboBoxColumnPropertyWrapper(GlobalSintralFunctionCallColumns.Position)
                                    {
                                        Binding                         = nameof(this.DummyItem.ItemViewModel.Position),
                                        ItemsSourceBindingPath         =
                                            nameof(
                                                TableItemGlobalSintralFunctionCallWrapperViewModel
                                                    .SintralInstructionPositionItems),
                                        SelectedValuePath = nameof(dummyItem.Value),
                                        ComboBoxItemTemplateSelector   = ComboBoxSelectorResource.SintralInstructionPositionTemplateSelector,
                                        CellProperties                 =
                                            {
                                                IsEnabledBindingPath = nameof(this.DummyItem.CanEditPosition),
                                            },
                                        ColumnProperties =
                                            {
                                                TranslationKey = "Tables_SintralFunctionTableControl_ColumnHeaderTextPosition",
                                                TranslationToolTipKey = "Tables_SintralFunctionTableControl_ColumnHeaderTooltipPosition",
                                            },
                                    });

            this.ColumnsSource.Add(
                                new TextColumnPropertyWrapper(GlobalSintralFunctionCallColumns.Description)
                                    {
                                        Binding                          = nameof(this.DummyItem.ItemViewModel.Description),
                                        ColumnProperties =
                                            {
                                                TranslationKey = "DescriptionHeaderTables",
                                                TranslationToolTipKey = "DescriptionTooltipTables",
                                            },
                                    });
        }

        /// <inheritdoc />
        protected override void CopyDataItemToItem([NotNull] ITableItemRefGlobalSintralFunctionCall clipboardItem, [NotNull] TableItemGlobalSintralFunctionCallWrapperViewModel wrapperItem)
        {
            // Copies the clipboard row into an existing wrapper; the code goes through
            // SetNewSintralCode, so global functions are recompiled inside its own transaction.
            wrapperItem.ItemViewModel.Name = clipboardItem.Name;
            wrapperItem.ItemViewModel.Position = clipboardItem.Position;
            this.SetNewSintralCode(wrapperItem, clipboardItem.InstructionCode);
            wrapperItem.ItemViewModel.Description = clipboardItem.Description;
            wrapperItem.ItemViewModel.Name = clipboardItem.Name; // setting name twice (before and after resetting description) to ensure correct naming.
        }

        /// <inheritdoc />
        protected override string GetCopyPasteFormat()
        {
            // The paste can-execute check, the ContainsData test and the GetData call all use this
            // same format name.
            return "TableGlobalSintralFunctionCallIndex";
        }

        /// <inheritdoc />
        protected override IList<TableItemGlobalSintralFunctionCallWrapperViewModel> GetItemsForSorting()
        {
            // Returns a new list, so the caller can reorder it without touching InternalItems.
            return this.InternalItems.ToList();
        }

        /// <inheritdoc />
        protected override TableItemGlobalSintralFunctionCallWrapperViewModel OnItemAdded(ITableItemGlobalSintralFunctionCallViewModel newItem)
        {
            // Every item added to the table gets a wrapper whose parent is this view model.
            return new TableItemGlobalSintralFunctionCallWrapperViewModel(this, newItem);
        }

        /// <inheritdoc />
        protected override bool OnRemoveItemCommandCanExecute([NotNull] IList items)
        {
            // Every selected row has to be removable, a sub-item and editable; All returns true
            // for a selection with no wrappers, e.g. an empty selection.
            return items.OfType<TableItemGlobalSintralFunctionCallWrapperViewModel>().All(itm => this.TableBaseViewModel.CanRemoveItem(itm.ItemViewModel) && itm.ItemViewModel.IsSubItem && itm.ItemViewModel.IsEditable);
        }

        /// <inheritdoc />
        protected override void SelectionChanged()
        {
            // Any grid selection change recomputes SelectedItem and SelectedSintral.
            this.UpdateSelectedItem();
        }

        /// <inheritdoc />
        protected override void SetParentToItem(TableItemGlobalSintralFunctionCallWrapperViewModel newWrapper)
        {
            newWrapper.SetParent(this);
        }

        /// <summary>
        /// Called when [add sub item command canexecute].
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// A value indicating whether the input is valid or not.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "This needs to be in the 'onXXXExecute' format, because it acts as an event method for a commandbinding.")]
        private bool OnAddSubItemCommandCanExecute(IList parameter)
        {
            // Needs at least one selected row, and the first such row must have MainIndex 100 or
            // less; e.g. 100 allows a sub-item, 101 does not.
            return parameter.OfType<TableItemGlobalSintralFunctionCallWrapperViewModel>().Any()
                   && !(parameter.OfType<TableItemGlobalSintralFunctionCallWrapperViewModel>().First().ItemViewModel.MainIndex > 100);
        }

        /// <summary>
        /// Called when [add sub item command execute].
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "This needs to be in the 'onXXXExecute' format, because it acts as an event method for a commandbinding.")]
        private void OnAddSubItemCommandExecute(IList parameter)
        {
            // Only the first selected row is used as the parent, even when several rows are
            // selected.
            var itemWrapper = parameter.OfType<TableItemGlobalSintralFunctionCallWrapperViewModel>().FirstOrDefault();
            if (itemWrapper != null)
            {
                // All edits of the add run in one transaction unit, which ends when the if block
                // is left.
                using var unit = new TransactionUnit(TransactionId.TableGlobalSintralFunctionCallControlDuplicateItem, true, default);

                ITableItemRefGlobalSintralFunctionCall newDataItem = this.TableBaseViewModel.CreateItem();
                // The new item takes the next free sub-key under the selected row's key, which
                // places it in that row's group.
                newDataItem.Key = this.TableBaseViewModel.DataTable.GetNextFreeSubKey(itemWrapper.ItemViewModel.Key);

                // Sets default Position if its a template
                // Other version (no user group or additional position here):
                // if (newDataItem.GroupIndex == GlobalSintralGroupMainIndex.User)
                // {
                //     newDataItem.Position = SintralInstructionPosition.Additional;
                // }

                ITableItemGlobalSintralFunctionCallViewModel newItemViewModel = this.TableBaseViewModel.AddItem(newDataItem);

                // AddItem can return null; then nothing is selected.
                if (newItemViewModel != null)
                {
                    // Finds the wrapper created for the new item so the grid can select it and
                    // scroll to it.
                    var newItem = this.InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));
                    this.SelectAndScrollToItem(newItem);
                }
            }
        }

        /// <summary>
        /// Called when [load item command execute].
        /// </summary>
        private void OnLoadItemCommandExecute()
        {
            // Does nothing without a selected row, because the loaded file replaces that row's
            // name and code.
            if (this.SelectedItem != null)
            {
                var dialog = new CommonOpenFileDialog
                {
                    EnsureFileExists = true,
                    EnsurePathExists = true,
                    EnsureValidNames = true,
                    Multiselect = false,
                    Filters = { new CommonFileDialogFilter($"{TranslationManager.Translation["Tables_CommonSaveFileDialog_DialogFilterSintral"]}", ".sin") },
                    DefaultDirectory = this.InterProcessData.GetLastDirectory(),
                };
                // The dialog is owned by the currently active window, or has no owner if none is
                // active.
                Window dialogOwner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
                if (dialog.ShowDialog(dialogOwner) == CommonFileDialogResult.Cancel)
                {
                    return;
                }

                string fileName = dialog.FileName;
                // The chosen folder is stored as the start folder for the next load or save
                // dialog.
                this.InterProcessData.SetLastDirectory(Path.GetDirectoryName(fileName));

                // The row's name becomes the file name without its extension, e.g. "Start.sin"
                // names the row "Start".
                string tableName = Path.GetFileNameWithoutExtension(fileName);
                using var sr = new StreamReader(fileName);
                string sintralCode = sr.ReadToEnd();
                sr.Close();
                // Carriage returns are removed, so "A\r\nB" becomes "A\nB" before it is stored as
                // the row's code.
                sintralCode = sintralCode.Replace("\r", string.Empty);

                // The code is set through SetNewSintralCode, which recompiles global functions,
                // and SelectedSintral is set as well so the text view shows the loaded code.
                this.SelectedItem.Name = tableName;
                this.SetNewSintralCode(this.SelectedItem, sintralCode);
                this.SelectedSintral = sintralCode;
            }
        }

        /// <summary>
        /// Checks if rows can be pasted into the table.
        /// </summary>
        /// <param name="parameter">The currently selected rows as parameter.</param>
        /// <returns>
        ///     <c>True</c> if clipboard contains copied rows and the selection is only containing <see cref="TableItemGlobalSintralFunctionCallWrapperViewModel"/>,
        ///     otherwise <c>false</c>.
        /// </returns>
        private bool OnPasteAsNewSubItemCommandCanExecute(IList parameter)
        {
            // Enabled only when the clipboard has data in this table's format and at least one
            // table row is selected.
            return Clipboard.ContainsData(this.GetCopyPasteFormat()) && parameter.OfType<TableItemGlobalSintralFunctionCallWrapperViewModel>().Any();
        }

        /// <summary>
        /// Called when <see cref="PasteAsNewSubItemCommand"/> is executed by the UI.
        /// </summary>
        /// <param name="parameter">The currently selected rows as parameter.</param>
        /// <exception cref="XmlException">If the copied data is corrupted or wrongly exported for this table.</exception>
        private void OnPasteAsNewSubItemCommandExecute(IList parameter)
        {
            // Pasted items are added as sub-items of the first selected row.
            var itemWrapper = parameter.OfType<TableItemGlobalSintralFunctionCallWrapperViewModel>().FirstOrDefault();
            if (itemWrapper != null)
            {
                CopyPasteFormat<ITableItemRefGlobalSintralFunctionCall> value = null;

                if (Clipboard.ContainsData(this.GetCopyPasteFormat()))
                {
                    // The copy-paste container is created only when the clipboard holds this
                    // table's format; without it the command does nothing.
                    value = new CopyPasteFormat<ITableItemRefGlobalSintralFunctionCall>(WrapperType.MainItem);
                }

                if (value != null)
                {
                    // Get copied items from xml format on clipboard.
                    var xDocument = YElement.Parse((string) Clipboard.GetData(this.GetCopyPasteFormat()));

                    // Process loaded items.
                    if (value.Load(xDocument, this.TableBaseViewModel.DataTable))
                    {
                        // All pasted items are added inside one transaction unit, which ends when
                        // the if block is left.
                        using var unit = new TransactionUnit(TransactionId.TablePatternDisplayMask1InformationPaste, true, default);

                        foreach (
                            var newDataItem in
                            value
                               .Items)
                        {
                            // Each clipboard item is copied into a freshly created item and then
                            // gets its own next free sub-key under the selected row, so pasted
                            // keys never collide with existing ones.
                            var newItem = this.TableBaseViewModel.CreateItem();
                            newDataItem.CopyTo(newItem, false);
                            newItem.Key = this.TableBaseViewModel.DataTable.GetNextFreeSubKey(itemWrapper.ItemViewModel.Key);

                            // Each item that was added is selected and scrolled to in turn.
                            ITableItemGlobalSintralFunctionCallViewModel newItemViewModel = this.TableBaseViewModel.AddItem(newItem);
                            if (newItemViewModel != null)
                            {
                                var newVmItem = this.InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));
                                this.SelectAndScrollToItem(newVmItem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when [save item command execute].
        /// </summary>
        private void OnSaveItemCommandExecute()
        {
            // Without a selected row there is nothing to save.
            var item = this.SelectedItem;
            if (item != null)
            {
                // The suggested file name is the row's name, and the filter and default extension
                // both use ".sin".
                var dialog = new CommonSaveFileDialog
                {
                    Filters = { new CommonFileDialogFilter($"{TranslationManager.Translation["Tables_CommonSaveFileDialog_DialogFilterSintral"]}", ".sin") },
                    DefaultDirectory = this.InterProcessData.GetLastDirectory(),
                    DefaultFileName = item.Name,
                    DefaultExtension = ".sin",
                };
                // As in the load command, the active window owns the dialog when there is one.
                Window dialogOwner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);

                if (dialog.ShowDialog(dialogOwner) == CommonFileDialogResult.Cancel)
                {
                    return;
                }

                string filename = dialog.FileName;
                // ".sin" is appended only when the returned name equals its own name without
                // extension.
                if (filename == Path.GetFileNameWithoutExtension(filename))
                {
                    filename += ".sin";
                }

                // Writes SelectedSintral, the code text of the selected row, not the item's
                // InstructionCode.
                var sw = new StreamWriter(filename);
                sw.Write(this.SelectedSintral);
                sw.Close();
            }
        }

        /// <summary>
        /// Called when [start edit command execute].
        /// </summary>
        private void OnStartEditCommandExecute()
        {
            // to prevent executing a command twice, when pressing very fast
            this.CanStartSintralEdit = false;

            // The editor opens with the selected row's code, or with null when no row is selected.
            var syntaxTextEditorDialogViewModel = DependencyInjectionFactory.GetInstance<ISyntaxTextEditorDialog>();
            string title = string.Format(this.Translation["SyntaxTextEditor_Title"].ToString(), this.Translation["ShowTableSintralFunctionsRibbonCommand"]);
            syntaxTextEditorDialogViewModel.Init(this.SelectedItem?.ItemViewModel.InstructionCode, title);
            syntaxTextEditorDialogViewModel.DoModal(Application.Current.MainWindow);
            // Only an Ok exit writes the edited code back; any other exit leaves the row
            // unchanged.
            if (syntaxTextEditorDialogViewModel.ExitState == DialogExitState.Ok)
            {
                if (this.SelectedItem != null)
                {
                    this.SelectedItem.ItemViewModel.InstructionCode = syntaxTextEditorDialogViewModel.SintralCode;
                }

                // the SelectedItem could have been changed, so refresh all
                this.UpdateSelectedItem();
                // Recompiles global functions for the open project after the edit.
                this.BusinessSintralFunctions.UpdateGlobalFunction(this.PatternProjectDataViewModel.PatternProjectData);
            }

            // The dialog view model is cleaned up on every exit path that reaches this line.
            syntaxTextEditorDialogViewModel.Cleanup();

            // Editing is enabled again only when a row is still selected; otherwise
            // CanStartSintralEdit stays false.
            if (this.SelectedItem != null)
            {
                this.CanStartSintralEdit = true;
            }
        }

        /// <summary>
        /// Resets the selected item.
        /// </summary>
        private void ResetSelectedItem(bool disable = true)
        {
            // Clears the code text and the selection; with the default argument, editing is
            // disabled too.
            this.SelectedSintral = string.Empty;
            this.SelectedItem    = null;
            this.CanStartSintralEdit = !disable;
        }

        /// <summary>
        /// Sets the given sintral code as text of the given table row.
        /// </summary>
        private void SetNewSintralCode(TableItemGlobalSintralFunctionCallWrapperViewModel itemToSet, string newSintralCode)
        {
            // The code change and the recompile of global functions run in one transaction.
            TransactionManagerHelper.UseTransaction(TransactionId.SetUpdateSintralFunction, delegate
                                                                                            {
                                                                                                itemToSet.ItemViewModel.InstructionCode = newSintralCode;
                                                                                                this.BusinessSintralFunctions.UpdateGlobalFunction(this.TableBaseViewModel.PatternProjectDataViewModel.PatternProjectData);
                                                                                            });
        }

        /// <summary>
        /// Sets the selected item.
        /// </summary>
        private void SetSelectedItem(TableItemGlobalSintralFunctionCallWrapperViewModel item)
        {
            // A null item, e.g. a selected row that is not a wrapper, leaves the current selection
            // unchanged.
            if (item != null)
            {
                this.SelectedSintral = item.ItemViewModel.InstructionCode;
                if (this.SelectedItem != null)
                {
                    // Moves the ItemChanged subscription from the old row to the new one, so only
                    // the selected row is watched.
                    this.SelectedItem.ItemViewModel.ItemChanged -= this.ItemViewModelOnItemChanged;
                }

                this.SelectedItem = item;
                this.SelectedItem.ItemViewModel.ItemChanged += this.ItemViewModelOnItemChanged;
                // Group rows hold no editable code, so editing is enabled only for other rows.
                this.CanStartSintralEdit = !item.IsGroupItem;
            }
        }

        /// <summary>
        /// Only changes to InstructionCode refresh the selection, which copies the new code into
        /// SelectedSintral.
        /// </summary>
        private void ItemViewModelOnItemChanged(object sender, System.EventArgs<TableItemRefGlobalSintralFunctionCallProperties> e)
        {
            if (e.Argument == TableItemRefGlobalSintralFunctionCallProperties.InstructionCode)
            {
                this.UpdateSelectedItem();
            }
        }

        /// <summary>
        /// Updates the selected item.
        /// </summary>
        private void UpdateSelectedItem()
        {
            // Exactly one selected row wins; otherwise selected cells decide. E.g. two cells in
            // the same row form one group and that row is selected, while cells in two rows, or no
            // rows and no cells, reset the selection.
            if (this.SelectedDataGridItems.Count == 1)
            {
                this.SetSelectedItem(this.SelectedDataGridItems[0] as TableItemGlobalSintralFunctionCallWrapperViewModel);
            }
            else if (this.SelectedDataGridCells.Count > 0)
            {
                var itemsWithCellsSelected = this.SelectedDataGridCells.GroupBy(cell => cell.Item).Select(res => res.Key).ToList();
                if (itemsWithCellsSelected.Count == 1)
                {
                    this.SetSelectedItem(itemsWithCellsSelected.First() as TableItemGlobalSintralFunctionCallWrapperViewModel);
                }
                else
                {
                    this.ResetSelectedItem();
                }
            }
            else
            {
                this.ResetSelectedItem();
            }
        }

        /// <summary>
        /// Updates the sintral function selected it.
        /// </summary>
        private void UpdateSintralFunctionItems()
        {
            // Both lists are rebuilt from scratch on each call, so removed or regrouped items drop
            // out.
            this.itemsSintralFunctionBeforeStart.Clear();
            this.itemsSintralFunctionTransfer.Clear();
            // The before-start list always begins with a placeholder whose Item is null;
            // UpdateAfterConfigurationChanged treats a selection with a null Item like no match.
            this.itemsSintralFunctionBeforeStart.Add(new TableItemSintralFunctionBeforeStartViewModelEx());
            // Only sub-items are offered; the group header rows of both groups are left out.
            this.TableBaseViewModel.Items.Where(a => a.IsSubItem && a.MainIndex == (ushort)GlobalSintralGroupMainIndex.BeforeStart /* NotSuitable */).ForEach(a => this.itemsSintralFunctionBeforeStart.Add(new TableItemSintralFunctionBeforeStartViewModelEx { Item = a }));
            this.TableBaseViewModel.Items.Where(a => a.IsSubItem && a.MainIndex == (ushort)GlobalSintralGroupMainIndex.Transfer /* Standard */).ForEach(a => this.itemsSintralFunctionTransfer.Add(a));
            // Other version (no Duro60 group here):
            // this.TableBaseViewModel.Items.Where(a => a.IsSubItem && a.MainIndex == (ushort)GlobalSintralGroupMainIndex.Duro60).ForEach(a => this.itemsSintralFunctionBeforeStart.Add(new TableItemSintralFunctionBeforeStartViewModelEx {  Item = a }));
            // this.TableBaseViewModel.Items.Where(a => a.IsSubItem && a.MainIndex == (ushort)GlobalSintralGroupMainIndex.Duro60).ForEach(a => this.itemsSintralFunctionTransfer.Add(a));
            // The selected-item properties depend on the lists, so they are raised again after
            // every rebuild.
            this.OnPropertyChanged(() => SintralFunctionBeforeStartItemVm);
            // Raised after the rebuild, like the line above, so bindings re-read the selection
            // from the new lists.
            this.OnPropertyChanged(() => SintralFunctionTransferItemVm);
        }

        private bool IsRegionized(ConfigurationProperties configProperty)
        {
            // The project-wide level is never reported as regionized. A pattern key without an
            // entry in the map gets its region info built from the current configuration.
            if (this.singlePatternKey.Key == Key16.Empty.Key)
            {
                return false;
            }

            // BuildRegionInfo fills every ConfigurationProperties value, so the lookup below
            // always finds the requested property.
            if (!this.regionizedInfoOfConfigurations.TryGetValue(this.singlePatternKey, out var regionInfo))
            {
                regionInfo = this.BuildRegionInfo(this.GetSinglePatternCurrentConfig());
                this.regionizedInfoOfConfigurations[this.singlePatternKey] = regionInfo;
            }

            return regionInfo[configProperty];
        }

        /// <summary>
        /// At project level the collection's own configuration is reset; otherwise the selected
        /// pattern's configuration drops its own value for this property and inherits its parent's
        /// again.
        /// </summary>
        private void ResetValue(ConfigurationProperties configProperty)
        {
            IConfigurationData config;
            if (this.singlePatternKey.Key == Key16.Empty.Key)
            {
                config = this.PatternProjectDataViewModel.PatternProjectData.PatternCollection.PatternConfiguration;
            }
            else
            {
                config = this.GetSinglePatternCurrentConfig();
            }

            config.ResetToParent(configProperty);
            // After a reset both picker selections and both regionized flags can change, so all
            // four are raised.
            this.OnPropertyChanged(() => this.SintralFunctionBeforeStartItemVm);
            this.OnPropertyChanged(() => this.SintralFunctionTransferItemVm);
            this.OnPropertyChanged(() => this.HasRegionizedDataSintralStart);
            this.OnPropertyChanged(() => this.HasRegionizedDataSintralTransfer);
        }

        [NotNull]
        private IConfigurationData GetSinglePatternCurrentConfig()
        {
            // Uses the shared singlePatternKey, so the result follows whichever pattern is
            // currently selected.
            return this.GetConfig(this.singlePatternKey);
        }

        [NotNull]
        private IConfigurationData GetConfig(Key16 regionKey)
        {
            // A key without a pattern view model, such as Key16.Empty, falls back to the
            // collection-level configuration data.
            var model = this.PatternProjectDataViewModel.PatternCollectionViewModel.GetSinglePatternViewModel(regionKey);
            if (model == null)
            {
                return this.PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationData;
            }

            return model.Configuration;

        }

        /// <summary>
        /// E.g. if only SintralFunctionTransferKey is not inherited, the map holds true for it and
        /// false for every other property.
        /// </summary>
        private Dictionary<ConfigurationProperties, bool> BuildRegionInfo(IConfigurationData configuration)
        {
            var regionInfo = new Dictionary<ConfigurationProperties, bool>();
            var inheritance = this.GetNoneInheritUiProperties(configuration);
            foreach (ConfigurationProperties itm in Enum.GetValues(typeof(ConfigurationProperties)))
            {
                regionInfo[itm] = inheritance.Contains(itm);
            }

            return regionInfo;
        }

        internal IList<ConfigurationProperties> GetNoneInheritUiProperties(IConfigurationData configuration)
        {
            // A null configuration, or a null list of non-inherited properties, gives an empty
            // array, so callers never receive null.
            return configuration?.GetNoneInheritProperties()?.Where(a=>!this.dontShowInheritanceForList.Contains(a))?.ToArray() ?? new ConfigurationProperties[0];
        }

        private void UpdateRegionSelector()
        {
            // Old entries are cleaned up before the list is cleared, since each rebuild creates
            // new entries.
            this.DesignRegionItems.ForEach(itm => itm.Cleanup());
            this.DesignRegionItems.Clear();
            var defaultData = new DefaultSinglePatternDataViewModel
                              {
                                  SortIndexInOrder = (ushort)0,
                                  Key             = Key16.Empty,
                                  Name            = this.Translation["MainWindow_ToolwindowConfiguration_GlobalConfigurationName"].ToString(),
              };
                              defaultData.DisplayName=defaultData.Name;

            // The whole-collection entry is added first, and the getter of
            // SelectedConfigurationRegionInfoViewModel falls back to it.
            this.DesignRegionItems.Add(new ConfigurationRegionInfoViewModel(null, new RegionizedConfigurations(this.PatternProjectDataViewModel.PatternCollectionViewModel)));
            // Orders come in SortIndex order, and each order's patterns in SortIndexInOrder order;
            // an entry for the order itself is added only when the collection works with orders.
            foreach (var order in this.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection.OrderBy(itm => itm.SortIndex))
            {
                if (this.PatternProjectDataViewModel.PatternCollectionViewModel.PatternCollection.IsWorkingWithOrders)
                {
                    this.DesignRegionItems.Add(new ConfigurationRegionInfoViewModel(null, order));
                }

                foreach (var singlePattern in order.SinglePatternCollection.OrderBy(itm => itm.SortIndexInOrder))
                {
                    this.DesignRegionItems.Add(new ConfigurationRegionInfoViewModel(null, singlePattern, null));
                }
            }

            // Without orders but with groups, one entry is added for each single-pattern group
            // item.
            if (!this.PatternProjectDataViewModel.PatternCollectionViewModel.PatternCollection.IsWorkingWithOrders && this.PatternProjectDataViewModel.PatternCollectionViewModel.PatternCollection.IsWorkingWithGroups)
            {
                foreach (var singlePattern in this.PatternProjectDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.TableSinglePatternGroupViewModel.Items)
                {
                    this.DesignRegionItems.Add(new ConfigurationRegionInfoViewModel(null, singlePattern));
                }
            }

            // Bindings re-read the selection, since the entry instances have just been replaced.
            this.OnPropertyChanged(()=>this.SelectedConfigurationRegionInfoViewModel);
            this.OnPropertyChanged(() => this.DesignRegionItems);
        }

        [PublicAPI]
        private void OnConfigurationChanged(object sender, EventArgs<IConfigurationDataViewModel, ConfigurationProperties> e)
        {
            // Handles every configuration change; UpdateAfterConfigurationChanged decides whether
            // it concerns the current region.
            this.UpdateAfterConfigurationChanged(e);
        }

        [PublicAPI]
        private void OnSinglePatternCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only added or removed patterns rebuild the region selector; replace, move and reset
            // changes are ignored.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                    this.UpdateRegionSelector();
                    break;
            }
        }

        private void OnOrderCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Add hooks each new order's single-pattern collection and Remove unhooks it; the
            // constructor and Cleanup replay the whole order collection through here.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (var order in e.NewItems.OfType<IOrderDataViewModel>())
                        {
                            order.SinglePatternCollection
                                .AddCollectionChanged(this.OnSinglePatternCollectionChanged);
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (var order in e.OldItems.OfType<IOrderDataViewModel>())
                        {
                            order.SinglePatternCollection
                                .RemoveCollectionChanged(this.OnSinglePatternCollectionChanged);
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Releases the table keys used by the function row with this key; the empty key is skipped
        /// because no row is configured for it.
        /// </summary>
        private void UnloadOldSintralFunction(ushort key)
        {
            var sintralFunctions = DependencyInjectionFactory.GetInstance<ISintralFunctions>();
            if (key != Key16.Empty.Key)
            {
                // The row is looked up in the table of the active configuration's project.
                var item = this.ConfigurationData.PatternProject.TableGlobalSintralFunctionCall
                               .FirstOrDefault(a => a.Key.Key == key);
                sintralFunctions.UnloadSintralUsedTableKeys(item);
            }

        }

        private void UpdateAfterConfigurationChanged(EventArgs<IConfigurationDataViewModel, ConfigurationProperties> eventArgs)
        {
            // The first argument is the configuration that changed, the second the property that
            // changed in it.
            var itm = eventArgs.FirstArgument;
            var configurationProperties = eventArgs.SecondArgument;

            // Project-level changes, and pattern configurations without a pattern view model, are
            // stored under Key16.Empty.
            var regionKey   = Key16.Empty;
            if (itm.IsSinglePatternConfiguration && itm.SinglePatternDataViewModel != null)
            {
                regionKey = itm.SinglePatternDataViewModel.Key;
            }

            // The inheritance map for that region is rebuilt on every change, whatever property
            // changed, so IsRegionized stays current.
            this.regionizedInfoOfConfigurations[regionKey] =  this.BuildRegionInfo(itm.ConfigurationData);

            // Only project-level changes and changes to the selected pattern update the pickers;
            // changes to other patterns only refresh the map above.
            if (!itm.IsSinglePatternConfiguration || this.singlePatternKey.Equals(regionKey))
            {
                if (configurationProperties == ConfigurationProperties.SintralFunctionTransferKey)
                {
                    // A null entry means the configured key matches no transfer item, so the
                    // function recorded last is unloaded; otherwise the picker reloads the new
                    // key.
                    if (this.SintralFunctionTransferItemVm == null)
                    {
                        this.UnloadOldSintralFunction(this.oldSintralFunctionTransferKey);
                    }
                    else
                    {
                        this.SintralFunctionTransfer.Reload();
                        this.OnPropertyChanged(() => this.SintralFunctionTransferItemVm);
                    }

                    this.OnPropertyChanged(() => this.HasRegionizedDataSintralStart);
                    this.OnPropertyChanged(() => this.HasRegionizedDataSintralTransfer);
                }

                if (configurationProperties == ConfigurationProperties.SintralFunctionBeforeStartKey)
                {
                    // Null covers both a key that matches no entry and the placeholder entry whose
                    // Item is null.
                    if (this.SintralFunctionBeforeStartItemVm?.Item == null)
                    {
                        this.UnloadOldSintralFunction(this.oldSintralFunctionBeforeStartKey);
                    }
                    else
                    {
                        this.SintralFunctionBeforeStart.Reload();
                        this.OnPropertyChanged(() => this.SintralFunctionBeforeStartItemVm);
                    }

                    this.OnPropertyChanged(() => this.HasRegionizedDataSintralStart);
                    this.OnPropertyChanged(() => this.HasRegionizedDataSintralTransfer);
                }

                // CombUsage changes only re-notify the transfer-enabled state and the regionized
                // flags.
                if (configurationProperties == ConfigurationProperties.CombUsage)
                {
                    this.OnPropertyChanged(() => this.IsSintralFunctionTransferEnabled);
                    this.OnPropertyChanged(() => this.HasRegionizedDataSintralStart);
                    this.OnPropertyChanged(() => this.HasRegionizedDataSintralTransfer);
                }

                // Both tooltips are rebuilt for every change that concerns the current region,
                // whatever property changed.
                this.UpdateToolTipInfo(ConfigurationProperties.SintralFunctionBeforeStartKey, this.SintralFunctionBeforeStart);
                this.UpdateToolTipInfo(ConfigurationProperties.SintralFunctionTransferKey, this.SintralFunctionTransfer);
            }
        }

        private void InternalItemsOnCollectionChanged(object o, NotifyCollectionChangedEventArgs args)
        {
            // Every change to the table rows, of any kind, rebuilds both picker lists.
            this.UpdateSintralFunctionItems();
        }

        private void UpdateToolTipInfo(ConfigurationProperties configurationProperty, IRegionizedConfigurationItemViewModel regionizedItem)
        {
            // The tooltip lists the project-level value first, then one entry for each single
            // pattern that does not inherit this property.
            var tooltipInfo = new ToolTipInfo();
            var regionInfo = regionizedItem.GetRegionInfo(Key16.Empty);
            regionInfo.RegionName               = TranslationManager.Translation["MainWindow_ToolwindowConfiguration_GlobalConfigurationName"].ToString();
            regionInfo.PatternProjectDataViewModel = this.PatternProjectDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel;
            regionInfo.IsProjectConfig = true;
            tooltipInfo.Add(regionInfo);

            this.PatternProjectDataViewModel.PatternCollectionViewModel.AllSinglePatternCollection.ForEach(region =>
            {
                // Patterns that inherit the property show the project value, so they are left out
                // of the tooltip.
                if (this.GetNoneInheritUiProperties(region.Configuration).Contains(configurationProperty))
                {
                    regionInfo = regionizedItem.GetRegionInfo(region.Key);
                    regionInfo.PatternProjectDataViewModel = this.PatternProjectDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel;
                    regionInfo.RegionName               = region.Name;
                    tooltipInfo.Add(regionInfo);
                }
            });

            // The project entry is active only when no listed pattern is the selected one; e.g.
            // with singlePatternKey empty, no pattern entry matches.
            if (tooltipInfo.All(a => !a.IsActiveRegion))
            {
                tooltipInfo.First().IsActiveRegion = true; //If no SinglePattern has an equal configuration key
            }

            regionizedItem.ToolTipInfo = tooltipInfo;
            // With only the project entry listed, no pattern overrides the property and IsEqual is
            // false.
            if (tooltipInfo.Count == 1) // no pattern has regionized date for this property
            {
                regionizedItem.IsEqual      = false;
                regionInfo.IsProjectConfig = false;
            }
            else
            {
                // Otherwise the project value is compared with the active pattern's value; e.g.
                // both showing the same function gives true, and if no pattern entry is active,
                // IsEqual keeps its earlier value.
                var singlePatternData = tooltipInfo.FirstOrDefault(x => x.IsActiveRegion && x.IsProjectConfig == false);
                if (singlePatternData != null)
                {
                    regionizedItem.IsEqual = tooltipInfo[0].UiValue == singlePatternData.UiValue;
                }
            }
        }

        #endregion

        /// <summary>
        /// Identifies the columns built in CreateColumns; the numbers are ids, not the display
        /// order.
        /// </summary>
        private enum GlobalSintralFunctionCallColumns
        {
            Key = 0,
            IsActive = 1,
            Name = 2,
            Description = 3,
            Position = 4,
        }
    }
}
