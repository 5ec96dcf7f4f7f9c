/*
 * One entry in the region list of the configuration view. Each instance wraps exactly one source:
 * the global configuration, an order, a single pattern group or a single pattern. The constructor
 * used decides the source and records it in ItemType. Name and SortIndex switch on ItemType to
 * read from that source. Order and single pattern entries subscribe to their source's Changed
 * event and turn it into property notifications, so Cleanup must run to unsubscribe. A change to
 * an order's sort index makes every entry in the parent's DesignRegionItems re-raise SortIndex.
 */
using System;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SinglePatternGroupRef;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration
{
    /// <summary>
    /// Repräsentiert Konfigurationsinformationen für eine Region und des zugehörigen UI-Status.
    /// </summary>
    public class ConfigurationRegionInfoViewModel : BindingBase, ICleanup
    {
        #region | Private fields |

        private bool hasRegionizedValues;
        /// <summary>
        /// The parent supplies the shared reset command and the sibling list DesignRegionItems that
        /// is walked when an order's sort index changes.
        /// </summary>
        private readonly ConfigurationViewModel parentViewModel;

        #endregion


        #region | ctor |

        /// <summary>
        /// Global entry: only RegionizedConfigurations is set and every other source stays null, so
        /// Name uses a translation key and SortIndex falls through to -1.
        /// </summary>
        public ConfigurationRegionInfoViewModel (ConfigurationViewModel parentViewModel, RegionizedConfigurations configurationViewModel) : this(parentViewModel)
        {
            RegionizedConfigurations = configurationViewModel;
            ItemType = ConfigurationItemType.Global;
        }

        /// <summary>
        /// The subscription keeps this instance reachable from the order view model until Cleanup
        /// removes it.
        /// </summary>
        public ConfigurationRegionInfoViewModel (ConfigurationViewModel parentViewModel, IOrderDataViewModel orderViewModel) : this (parentViewModel)
        {
            OrderViewModel = orderViewModel;
            orderViewModel.Changed += OnOrderChanged;
            ItemType = ConfigurationItemType.Order;
        }

        /// <summary>
        /// No Changed subscription for groups, so this class raises no Name or SortIndex update
        /// when the group itself changes.
        /// </summary>
        public ConfigurationRegionInfoViewModel (ConfigurationViewModel parentViewModel, ITableItemSinglePatternGroupViewModel tableItemSinglePatternGroupViewModel) : this(parentViewModel)
        {
            TableItemSinglePatternGroupViewModel = tableItemSinglePatternGroupViewModel;
            ItemType = ConfigurationItemType.SinglePatternGroup;
        }

        public ConfigurationRegionInfoViewModel (ConfigurationViewModel parentViewModel, ISinglePatternDataViewModel singlePatternDataViewModel, RegionizedConfigurations configurationViewModel) : this(parentViewModel)
        {
            SinglePatternDataViewModel = singlePatternDataViewModel;
            singlePatternDataViewModel.Changed += OnSinglePatternChanged;
            RegionizedConfigurations = configurationViewModel;
            ItemType = ConfigurationItemType.SinglePattern;
        }

        /// <summary>
        /// Every public constructor chains here, so parentViewModel is set to whatever was passed
        /// before the source-specific fields are assigned.
        /// </summary>
        ConfigurationRegionInfoViewModel (ConfigurationViewModel parentViewModel)
        {
            this.parentViewModel = parentViewModel;
        }


        #endregion


        #region | Public methods |

        /// <summary>
        /// Raises Translation as well as Name, because the global entry's Name comes from a
        /// translation key.
        /// </summary>
        public void ChangeLanguage ()
        {
            OnPropertyChanged (() => Translation);
            OnPropertyChanged (() => Name);
        }


        #endregion


        #region | Public properties |

        public IOrderDataViewModel OrderViewModel { get; }
        public ITableItemSinglePatternGroupViewModel TableItemSinglePatternGroupViewModel { get; }
        public string Name {
            get
            {
                // A type outside the four handled cases yields an empty string.
                switch (ItemType) {
                    case ConfigurationItemType.Global:
                        return Translation ["MainWindow_ToolwindowConfiguration_GlobalConfigurationName"].ToString ();
                    case ConfigurationItemType.Order:
                        return OrderViewModel.Name;
                    case ConfigurationItemType.SinglePattern:
                        return SinglePatternDataViewModel.Name;
                    case ConfigurationItemType.SinglePatternGroup:
                        return TableItemSinglePatternGroupViewModel.Name;
                }

                return string.Empty;
            }
        }
        public bool IsCurrent {
            get {
                // Only single pattern entries have a SinglePatternDataViewModel; every other entry
                // gets null here and counts as current.
                return SinglePatternDataViewModel?.IsCurrent ?? true;
            }
        }
        /// <summary>
        /// Sortierindex zur Anzeige im UI.<para>
        /// Globale und Bereich Einstellungen am Anfang der Liste anzeigen.<para>
        /// Einzelteileinstellungen nach Gruppeneinstellungen anzeigen.<br/>
        /// Grund hierfür ist, die ComboBoxen der Parameter die auf der Gruppe basieren würden, wenn die Gruppe direkt vor den Einzelteileinstellungen steht.
        /// </summary>
        public int SortIndex {
            get
            {
                // Encodes the list order as parent index times 1000 plus position. Example: order
                // SortIndex 3 gives 3000, and a pattern at SortIndexInOrder 5 in that order gives
                // 3005. That places the pattern after its order and before order 4 at 4000, as
                // long as positions stay below 1000.
                switch (ItemType) {
                    case ConfigurationItemType.Order:
                        return OrderViewModel.SortIndex * 1000;
                    case ConfigurationItemType.SinglePattern:
                        if (SinglePatternDataViewModel.SinglePattern.PatternProject.PatternCollection.IsWorkingWithOrders) {
                            return SinglePatternDataViewModel.OrderDataViewModel.SortIndex * 1000 + SinglePatternDataViewModel.SortIndexInOrder;
                        } else if(SinglePatternDataViewModel.TableItemSinglePatternGroupViewModel != null) {
                            // Example: group SortIndex 2 gives 2000 for the group entry, and its
                            // pattern at SortIndexInGroup 0 gives 2001. The +1 keeps even the
                            // first pattern after its group entry.
                            return SinglePatternDataViewModel.TableItemSinglePatternGroupViewModel.SortIndex * 1000 + SinglePatternDataViewModel.SortIndexInGroup + 1;
                        }
                        // A pattern with neither order nor group gets 9999000 plus position plus
                        // 1, so it sorts after any order or group whose index is below 9999.
                        return 9999 * 1000 + SinglePatternDataViewModel.SortIndexInGroup + 1;
                    case ConfigurationItemType.SinglePatternGroup:
                        return TableItemSinglePatternGroupViewModel.SortIndex * 1000;
                }

                // Reached only by the global entry.
                return -1;
            }
        }
        public ConfigurationItemType ItemType { get; }
        public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }
        public RegionizedConfigurations RegionizedConfigurations { get; }
        public bool HasRegionizedValues {
            get {
                return hasRegionizedValues;
            }
            set {
                if (hasRegionizedValues != value) {
                    hasRegionizedValues = value;
                    OnAutoPropertyChanged ();
                }
            }
        }

        public bool IsEqual { get { return false; } }

        public ActionCommand<ConfigurationRegionInfoViewModel> ResetRegionConfigurationData {
            get {
                // Every entry of the same parent returns the same command instance. The entry to
                // reset arrives as the command parameter, typed as this class.
                return parentViewModel.ResetRegionConfigurationCommand;
            }
        }

        #endregion


        #region | ICleanup |

        public void Cleanup ()
        {
            // Unsubscribes only for the two types that subscribed in their constructors; the when
            // guards skip a null source.
            switch (ItemType) {
                case ConfigurationItemType.Order when OrderViewModel != null:
                    OrderViewModel.Changed -= OnOrderChanged;
                    break;
                case ConfigurationItemType.SinglePattern when SinglePatternDataViewModel != null:
                    SinglePatternDataViewModel.Changed -= OnSinglePatternChanged;
                    break;
            }
        }

        #endregion


        #region | Private methods |

        void OnSinglePatternChanged (object sender, EventArgs<SinglePatternProperties> e)
        {
            // Only these three changes reach the UI; any other argument is ignored.
            switch (e.Argument) {
                case SinglePatternProperties.Name:
                    OnPropertyChanged (() => Name);
                    break;
                case SinglePatternProperties.SortIndexInOrder:
                    // SortIndexInOrder is part of the SortIndex formula, so SortIndex is raised
                    // again.
                    OnPropertyChanged (() => SortIndex);
                    break;
                case SinglePatternProperties.IsCurrent:
                    OnPropertyChanged (() => IsCurrent);
                    break;
            }
        }

        void OnOrderChanged (object sender, EventArgs<OrderDataProperties> e)
        {
            switch (e.Argument) {
                case OrderDataProperties.Name:
                    OnPropertyChanged (() => Name);
                    break;
                // An order's index feeds the SortIndex of the order entry and of its single
                // patterns. Every sibling, this one included, therefore re-raises SortIndex.
                case OrderDataProperties.SortIndex:
                    var designRegionItems = parentViewModel?.DesignRegionItems;
                    if (designRegionItems != null) {
                        foreach (var item in designRegionItems) {
                            item.UpdateSortIndex ();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Private, yet callable on siblings because they are the same class. It only notifies; the
        /// value is recomputed when read.
        /// </summary>
        void UpdateSortIndex ()
        {
            OnPropertyChanged (() => SortIndex);
        }


        #endregion
    }
}
