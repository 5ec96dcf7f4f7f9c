/*
 * View model for the comb and clamp page of a pattern configuration. It turns the machine's comb
 * type and clamp ability into visibility flags, resource keys and enabled states. It writes the
 * user's comb usage, clamp, knit-in and Sintral print choices into the configuration data and the
 * project configuration. Each such write triggers follow-up work: Sintral function keys are reset,
 * the YC tables are recomputed, and knit-in conflicts are checked. The constructor wires handlers
 * for machine exchange, configuration changes, Sintral print table edits and knit-in selector
 * changes, and Cleanup removes every one of them. Expander states are kept only in memory and
 * round-trip through LoadUiSettings and SaveUiSettings as XML attributes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Contracts.Startup;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration;
using Phx.Components.UI.VmControls.Pattern.Configuration.Sections.ViewModels;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.Sections
{
    [HelpTopic(HelpTopicId.CombClampPage)]
    public class CombClampPageViewModel : SectionViewModelBase
    {
        #region Private Fields
        /// <summary>
        /// Backing fields for the page's expanders. The constructor starts each one at true, and
        /// LoadUiSettings may then overwrite them directly without raising change notifications.
        /// </summary>
        private bool isCombClampSettingsExpanded;
        private bool isCombThreadKeExpanded;
        private bool isKnitInAllYarnCarriersOnePartExpanded;
        private bool isKnitInKeSpaceBetweenExpanded;
        private bool isKnitInYarnCarrierExpanded;
        /// <summary>
        /// One-shot gate for ValidateKnitInKeForClampDisabledAfterKnitIn. It is set when a knit-in
        /// KE is picked in a selector or when the clamp-disable flag changes, and every validation
        /// that gets past the gate clears it again.
        /// </summary>
        private bool validateKnitInKeForClampDisableAfterKnitIn;
        /// <summary>
        /// Backing field for IsClampEnabled. It is recomputed as "no comb in use and the machine
        /// can clamp" whenever the machine, the comb or the clamp setting changes.
        /// </summary>
        private bool isClampEnabled;
        /// <summary>
        /// Built lazily by InitializeAutomaticClampAndCutControlWorkingModeCollections on first
        /// access, so it stays null until the combo or OnLanguageChanged needs it.
        /// </summary>
        private List<ComboItem<ClampAndCutMode>> automaticClampAndCutControlWorkingModeCollection;
        #endregion Private Fields

        #region Constructor
        /// <summary>
        /// The order of construction matters. The two selectors must exist before
        /// InitializeKeSelectors configures them, and ItemsSintralPrint must exist before
        /// UpdateSintralPrintItems fills it. The regionized items are initialised last, after all
        /// handlers are attached.
        /// </summary>
        public CombClampPageViewModel(ConfigurationViewModel parentViewModel, IConfigurationData initialConfig)
            : base(parentViewModel, initialConfig)
        {
            // Two separate selector instances are used so that the one-piece and two-piece knit-in
            // KEs can be restricted to different subtypes and folders.
            KnitInTwoPiecesKnittingActionSelectorViewModel = new KnittingActionSelectorViewModel(PatternCollectionViewModel.PatternProjectDataViewModel);
            KnitInOnePieceKnittingActionSelectorViewModel = new KnittingActionSelectorViewModel(PatternCollectionViewModel.PatternProjectDataViewModel);
            ItemsSintralPrint = new ObservableCollection<ITableItemSintralPrintViewModel>();
            isKnitInKeSpaceBetweenExpanded = true;
            isKnitInAllYarnCarriersOnePartExpanded = true;
            isCombThreadKeExpanded = true;
            isCombClampSettingsExpanded = true;
            isKnitInYarnCarrierExpanded = true;
            InitializeKeSelectors();
            // Subscribed before the first fill so that later edits to the Sintral print table
            // rebuild ItemsSintralPrint. The handler is removed in Cleanup.
            PatternCollectionViewModel.PatternProjectDataViewModel.TableSintralPrintViewModel.ItemChanged += OnTableSintralPrintChanged;
            UpdateSintralPrintItems();
            // The null-conditional on Attrib makes a missing attribute block count as "cannot
            // clamp". In that case the clamp controls start disabled.
            IsClampEnabled = !UseComb && PatternProject.PatternCollection.MachineData.Attrib?.Clamp.IsClampPossible == true;
            // Both child view models receive the same configuration object. UpdateConfiguration
            // reassigns it whenever the page's configuration changes.
            CombThreadViewModel = new CombThreadViewModel(PatternCollectionViewModel.PatternProjectDataViewModel)
            {
                Configuration = ConfigurationData
            };

            KnittingPieceTransitionViewModel = new KnittingPieceTransitionViewModel(PatternCollectionViewModel.PatternProjectDataViewModel)
            {
                Configuration = ConfigurationData
            };

            // Both handlers are removed again in Cleanup. Without that, the page would keep
            // reacting to machine and configuration events after it is discarded.
            PatternCollectionViewModel.MachineDataViewModel.MachineExchanged += OnMachineExchange;
            PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationChanged += ConfigurationDataViewModelOnConfigurationChanged;
            InitRegionizedConfigurationItems();
        }
        #endregion Constructor

        #region Public Properties
        /// <summary>
        /// Looks up the section info for the comb/clamp section. The tab description key comes from
        /// CombClampTabDescriptionResourceString, so it follows the machine's comb type.
        /// </summary>
        public override ConfigurationSectionInfoViewModel ConfigurationSectionInfoViewModel => RegionizedConfigurations.GetSectionViewModel(ConfigurationSection.CombClamp, CombClampTabDescriptionResourceString);

        public string CombClampTabDescriptionResourceString
        {
            get
            {
                // Only a machine without a comb and without clamp ability gets the
                // knit-in-before-start description. Every other combination shows the plain comb
                // tab text.
                switch (this.PatternProject.PatternCollection.MachineData.Attrib.Comb.TypeId)
                {
                    case CombType.CombNot:
                        if (HasMcClamping)
                        {
                            return "CombDiaConfigTab";
                        }
                        else
                        {
                           return "CombClampTabDescriptionKnitInBeforeStart";

                        }

                    // case CombType.Standard: (other version: no such comb type here)
                    //     return "CombDiaConfigTab";

                    // case CombType.KnittingPieceTransition: (other version: no such comb type here)
                    //     return "ComponentControls_ConfigurationControl_TabDescriptionKnittingPieceTransition";

                    default:
                        return "CombDiaConfigTab";
                }
            }
        }

        /// <summary>
        /// The getter currently has only the default branch, so every comb type yields the same
        /// expander key. CombGroupInfoViewModel uses this key as the group name.
        /// </summary>
        public string CombGroupDescriptionResourceString
        {
            get
            {
                switch (this.PatternProject.PatternCollection.MachineData.Attrib.Comb.TypeId)
                {
                    // case CombType.KnittingPieceTransition: (other version: no such comb type here)
                    //     return "ComponentControls_ConfigurationControl_ExpanderGroupDescriptionKnittingPieceTransition";
                    // case CombType.CombAndKnittingPieceTransition: (other version: no such comb type here)
                    //     return "ComponentControls_ConfigurationControl_ExpanderGroupDescriptionCombOrKnittingPieceTransition";
                    default:
                        return "ComponentControls_ConfigurationControl_ExpanderGroupDescriptionComb";
                }
            }
        }

        /// <summary>
        /// Resource key for the comb check box text. OnLanguageChanged and OnMachineExchange
        /// re-raise it so bound labels refresh.
        /// </summary>
        public string CombActivityDescriptionResourceString
        {
            get
            {
                switch (this.PatternProject.PatternCollection.MachineData.Attrib.Comb.TypeId)
                {
                    // case CombType.KnittingPieceTransition: (other version: no such comb type here)
                    //     return "ComponentControls_ConfigurationControl_CheckBoxDescriptionKnittingPieceTransition";
                    // case CombType.CombAndKnittingPieceTransition: (other version: no such comb type here)
                    //     return "ComponentControls_ConfigurationControl_CheckBoxDescriptionCombOrKnittingPieceTransition";
                    default:
                        return "ComponentControls_ConfigurationControl_CheckBoxDescriptionComb";
                }
            }
        }

        public bool HasSelectableCombActivity
        {
            get
            {
                return false /* other version: this.PatternProject.PatternCollection.MachineData.Attrib.Comb.TypeId == CombType.CombAndKnittingPieceTransition (no such comb type here) */;
            }
        }

        /// <summary>
        /// True for every comb type except CombNot. OnMachineExchange re-raises it because the
        /// machine data it reads can be replaced.
        /// </summary>
        public bool HasComb
        {
            get
            {
                return this.PatternProject.PatternCollection.MachineData.Attrib.Comb.TypeId != CombType.CombNot;
            }
        }

        public bool ShowPositionComb
        {
            get
            {
                return false /* other version: this.PatternProject.PatternCollection.MachineData.Attrib.Comb.TypeId == CombType.Standard (no such comb type here) */ || false /* other version: this.PatternProject.PatternCollection.MachineData.Attrib.Comb.TypeId == CombType.CombAndKnittingPieceTransition (no such comb type here) */;
            }
        }

        /// <summary>
        /// Works out to true whenever the machine has any comb. With CombNot it is true only when
        /// the machine cannot clamp.
        /// </summary>
        public bool HasCombOrIsTandem
        {
            get
            {
                return HasComb || ((this.PatternProject.PatternCollection.MachineData.Attrib.Comb.TypeId == CombType.CombNot) && !HasMcClamping);
            }
        }

        /// <summary>
        /// Reads as checked whenever any comb usage other than None is set, so a knitting piece
        /// transition also counts as checked.
        /// </summary>
        public bool UseCombOrKnittingPieceTransition
        {
            get
            {
                return ConfigurationData.CombUsage != CombUsage.None;
            }

            set
            {
                // The previous usage is captured before any write. The final step compares it with
                // the new one to detect the switch from None to Comb.
                CombUsage oldCombUsage = ConfigurationData.CombUsage;
                // Unchecking while a usage is set clears it to None. It also refreshes the two
                // belt take-down options, since their getters depend on the usage.
                if (ConfigurationData.CombUsage != CombUsage.None && value == false)
                {
                    using (new TaskBlock())
                    {
                        PatternProject.PatternCollection.PatternConfiguration.CombUsage = CombUsage.None;
                    }

                    OnAutoPropertyChanged("UseCombOrKnittingPieceTransition");
                    OnPropertyChanged(() => UseCombForCombForBeltTakeDown);
                    OnPropertyChanged(() => UseKnittingPieceTransitionForCombForBeltTakeDown);
                }
                else
                {
                    switch (this.PatternProject.PatternCollection.MachineData.Attrib.Comb.TypeId)
                    {
                        // case CombType.KnittingPieceTransition: (other version: no such comb type here)
                        //     if (ConfigurationData.CombUsage != CombUsage.KnittingPieceTransition)
                        //     {
                        //         using (new TaskBlock())
                        //         {
                        //             PatternProject.PatternCollection.PatternConfiguration.CombUsage = CombUsage.KnittingPieceTransition;
                        //         }

                        //         OnAutoPropertyChanged("UseCombOrKnittingPieceTransition");
                        //     }

                        //     break;

                        // On a machine with both options, checking the box picks Comb only when
                        // nothing was chosen before. A piece transition that is already selected
                        // is kept.
                        // case CombType.CombAndKnittingPieceTransition: (other version: no such comb type here)
                        //     if (ConfigurationData.CombUsage == CombUsage.None)
                        //     {
                        //         using (new TaskBlock())
                        //         {
                        //             PatternProject.PatternCollection.PatternConfiguration.CombUsage = CombUsage.Comb;
                        //         }

                        //         OnAutoPropertyChanged("UseCombOrKnittingPieceTransition");
                        //         OnPropertyChanged(() => UseCombForCombForBeltTakeDown);
                        //         OnPropertyChanged(() => UseKnittingPieceTransitionForCombForBeltTakeDown);
                        //     }

                        //     break;

                        default:
                            // The other branch forces the usage to Comb and raises a notification
                            // only if it was not Comb already, so repeated calls are harmless.
                            if (ConfigurationData.CombUsage != CombUsage.Comb)
                            {
                                using (new TaskBlock())
                                {
                                    PatternProject.PatternCollection.PatternConfiguration.CombUsage = CombUsage.Comb;
                                }

                                OnAutoPropertyChanged("UseCombOrKnittingPieceTransition");
                            }

                            break;
                    }
                }

                // These follow-up steps run after the usage has been written, because each one
                // reads CombUsage. UpdateClampOnCombChanged derives UseClamp from it, and the YC
                // table update then sees both the new comb and the new clamp state.
                using (new TaskBlock())
                {
                    this.UpdateGlobalSintralFunctionCallFlags();
                    this.UpdateClampOnCombChanged();
                    this.UpdateYcTableOnClampOrCombChanged();
                }

                // Only the transition from None to Comb warns about single patterns that carry a
                // picking-up element. Switching between other usages does not.
                if (oldCombUsage == CombUsage.None && PatternProject.PatternCollection.PatternConfiguration.CombUsage == CombUsage.Comb)
                {
                    CheckForPickingUpElementInOrders();
                }
            }
        }

        /// <summary>
        /// True only when the comb activity can be selected and Comb is the chosen usage. Selecting
        /// it also switches the clamp on.
        /// </summary>
        public bool UseCombForCombForBeltTakeDown
        {
            get
            {
                return HasSelectableCombActivity && ConfigurationData.CombUsage == CombUsage.Comb;
            }

            set
            {
                // Only a true value acts: a radio-style option cannot be cleared by setting false.
                // The other option is re-raised because both read the same CombUsage.
                if (HasSelectableCombActivity && (value && ConfigurationData.CombUsage != CombUsage.Comb))
                {
                    PatternProject.PatternCollection.PatternConfiguration.CombUsage = CombUsage.Comb;
                    UseClamp = true;
                    UpdateGlobalSintralFunctionCallFlags();
                    OnAutoPropertyChanged("UseCombForCombForBeltTakeDown");
                    OnPropertyChanged(() => UseKnittingPieceTransitionForCombForBeltTakeDown);
                }
            }
        }

        public bool UseKnittingPieceTransitionForCombForBeltTakeDown
        {
            get
            {
                return HasSelectableCombActivity && ConfigurationData.CombUsage == CombUsage.KnittingPieceTransition;
            }

            // Mirrors UseCombForCombForBeltTakeDown. Unlike the comb option, it leaves UseClamp
            // unchanged.
            set
            {
                if (HasSelectableCombActivity && (value && ConfigurationData.CombUsage != CombUsage.KnittingPieceTransition))
                {
                    PatternProject.PatternCollection.PatternConfiguration.CombUsage = CombUsage.KnittingPieceTransition;
                    UpdateGlobalSintralFunctionCallFlags();
                    OnAutoPropertyChanged("UseKnittingPieceTransitionForCombForBeltTakeDown");
                    OnPropertyChanged(() => UseCombForCombForBeltTakeDown);
                }
            }
        }

        public bool UseComb => PatternProject.PatternCollection.PatternConfiguration.CombUsage == CombUsage.Comb;
        /// <summary>
        /// Both branches reduce to "comb in use or clamp in use". When UseComb is true, the second
        /// branch re-reads the same condition and returns true.
        /// </summary>
        public bool UseCombOrClamp
        {
            get
            {
                if(!UseComb)
                { return UseClamp; }
                else
                {
                    return (PatternProject.PatternCollection.PatternConfiguration.CombUsage == CombUsage.Comb);
                }
            }
        }

        public RegionizedConfigurationItemViewModel<bool> CanReducedCombHooks => RegionizedConfigurations.CanReducedCombHooks;

        public bool IsCanReducedCombHooksEnabled => false /* other version: this.PatternProject.PatternCollection.MachineData.Attrib.Comb.TypeId == CombType.Standard (no such comb type here) */ || false /* other version: this.PatternProject.PatternCollection.MachineData.Attrib.Comb.TypeId == CombType.CombAndKnittingPieceTransition (no such comb type here) */;

        public CombThreadViewModel CombThreadViewModel { get; private set; }

        public KnittingPieceTransitionViewModel KnittingPieceTransitionViewModel { get; private set; }

        public RegionizedConfigurationItemViewModel<bool> IsClampingDisableAfterKnitIn => RegionizedConfigurations.IsClampingDisableAfterKnitIn;
        public RegionizedConfigurationItemViewModel PartClampingAtCastOffVm => RegionizedConfigurations.PartClampingAtCastOff;
        public RegionizedConfigurationItemViewModel PartClampUsedVm => RegionizedConfigurations.PartClampUsed;
        public RegionizedConfigurationItemViewModel<bool> IsAutomaticClampInEmptyRowAndNarrowing => RegionizedConfigurations.IsAutomaticClampInEmptyRowAndNarrowing;
        public RegionizedConfigurationItemViewModel<ushort> AutomaticClampOpenRowCount => RegionizedConfigurations.AutomaticClampOpenRowCount;

        /// <summary>
        /// The pattern match yields null when the regionized item is not a combo item for
        /// ClampAndCutMode. Otherwise, on every read, it hands the lazily built mode list to that
        /// item through Set before returning it.
        /// </summary>
        public RegionizedConfigurationComboItemViewModel<ClampAndCutMode> AutomaticClampAndCutControlWorkingModeInstruction => RegionizedConfigurations.AutomaticClampAndCutMode is RegionizedConfigurationComboItemViewModel<ClampAndCutMode> groupedItemViewModel ? groupedItemViewModel.Set(x => x.ComboItemCollection = AutomaticClampAndCutControlWorkingModeCollection) : null;
        public IList<ComboItem<ClampAndCutMode>> AutomaticClampAndCutControlWorkingModeCollection
        {
            get
            {
                // The list is built once and then reused. OnLanguageChanged refreshes the existing
                // items' strings instead of rebuilding them.
                if (this.automaticClampAndCutControlWorkingModeCollection == null)
                {
                    InitializeAutomaticClampAndCutControlWorkingModeCollections();
                }

                return this.automaticClampAndCutControlWorkingModeCollection;
            }
        }

        public bool IsClampingAtCastOff
        {
            get => ConfigurationData.IsClampingAtCastOff;
            set
            {
                // Writes straight into ConfigurationData without a transaction block, and only
                // when the value actually changes.
                if (ConfigurationData.IsClampingAtCastOff != value)
                {
                    ConfigurationData.IsClampingAtCastOff = value;
                    OnAutoPropertyChanged(nameof(this.IsClampingAtCastOff));
                }
            }
        }

        /// <summary>
        /// The expander setters raise a notification on every assignment, even when the value is
        /// unchanged. They are plain UI state, persisted only through SaveUiSettings.
        /// </summary>
        public bool IsCombClampSettingsExpanded
        {
            get
            {
                return this.isCombClampSettingsExpanded;
            }

            set
            {
                this.isCombClampSettingsExpanded = value;
                OnPropertyChanged(() => IsCombClampSettingsExpanded);
            }
        }

        public bool IsCombThreadKeExpanded
        {
            get
            {
                return this.isCombThreadKeExpanded;
            }

            set
            {
                this.isCombThreadKeExpanded = value;
                OnPropertyChanged(() => IsCombThreadKeExpanded);
            }
        }

        public bool IsKnitInAllYarnCarriersOnePartExpanded
        {
            get
            {
                return this.isKnitInAllYarnCarriersOnePartExpanded;
            }

            set
            {
                this.isKnitInAllYarnCarriersOnePartExpanded = value;
                OnPropertyChanged(() => IsKnitInAllYarnCarriersOnePartExpanded);
            }
        }

        public bool IsKnitInKeSpaceBetweenExpanded
        {
            get
            {
                return this.isKnitInKeSpaceBetweenExpanded;
            }

            set
            {
                this.isKnitInKeSpaceBetweenExpanded = value;
                OnPropertyChanged(() => IsKnitInKeSpaceBetweenExpanded);
            }
        }

        /// <summary>
        /// Same as the other expander flags, except that the notification uses the nameof form.
        /// </summary>
        public bool IsKnitInYarnCarrierExpanded
        {
            get => this.isKnitInYarnCarrierExpanded;

            set
            {
                this.isKnitInYarnCarrierExpanded = value;
                OnAutoPropertyChanged(nameof(IsKnitInYarnCarrierExpanded));
            }
        }

        /// <summary>
        /// The first entry is always a default item with an empty key, so "no print selected" can
        /// be shown and chosen. The remaining entries are the table items in key order.
        /// </summary>
        public ObservableCollection<ITableItemSintralPrintViewModel> ItemsSintralPrint { get; }

        public IRegionizedConfigurationItemViewModel KnitInOnePieceKe => RegionizedConfigurations.KnitInOnePartKe;

        public KnittingActionSelectorViewModel KnitInOnePieceKnittingActionSelectorViewModel { get; }

        public IRegionizedConfigurationItemViewModel KnitInTwoPiecesKe => RegionizedConfigurations.KnitInTwoPartsKe;

        public KnittingActionSelectorViewModel KnitInTwoPiecesKnittingActionSelectorViewModel { get; }

        /// <summary>
        /// Matches on the inner key value. When the configured key is empty, this picks the leading
        /// default item. A key missing from the table yields null.
        /// </summary>
        public ITableItemSintralPrintViewModel SelectedRs17SintralPrint
        {
            get
            {
                return this.ItemsSintralPrint.FirstOrDefault(x => x.Key.Key == this.ConfigurationData.SintralPrintKeyRs17.Key);
            }

            set
            {
                // Null and unchanged selections are ignored. A real change is written inside a
                // TransactionUnit tagged as a pattern file change.
                if (value != null && ConfigurationData.SintralPrintKeyRs17.Key != value.Key.Key)
                {
                    using (new TransactionUnit(TransactionId.PatternFileChanged))
                    {
                        ConfigurationData.SintralPrintKeyRs17 =
                            value.Key;
                    }

                    OnAutoPropertyChanged("SelectedRs17SintralPrint");
                }
            }
        }

        /// <summary>
        /// Read from the machine clamp view model's used configuration. OnMachineExchange re-raises
        /// it after a machine swap.
        /// </summary>
        public bool HasMachineCollectionClamps => this.PatternCollectionViewModel.MachineDataViewModel.MachineClampViewModel.UsedConfig.CollectionClamp;

        public bool UseClamp
        {
            get
            {
                return this.PatternCollectionViewModel.ProjectConfigurationData.UseClamp;
            }

            set
            {
                // The test, the old value handed to OnClampUsedChanged and the write all use
                // ProjectConfigurationData, the value the getter shows.
                if (UseClamp != value)
                {
                    // The whole change sits in one transaction block. OnClampUsedChanged must run
                    // before the write, because it receives the old value and reacts only to the
                    // switch from off to on.
                    using (new TransactionBlock(TransactionId.PatternFileChanged))
                    {
                        using (new TaskBlock())
                        {
                            OnClampUsedChanged(PatternCollectionViewModel.ProjectConfigurationData.UseClamp, value);

                            this.PatternCollectionViewModel.ProjectConfigurationData.UseClamp =
                                value;
                        }

                        OnAutoPropertyChanged("UseClamp");
                        using (new TaskBlock())
                        {
                            // The YC table is recomputed after the notification, inside its own
                            // task block, so it sees the new clamp value.
                            this.UpdateYcTableOnClampOrCombChanged();
                        }
                    }
                }
            }
        }

        public ushort RowsToCloseClampAfterStart
        {
            get
            {
                return this.PatternCollectionViewModel.ProjectConfigurationData.RowsToCloseClampAfterStart;
            }

            set
            {
                // The value is a ushort, so it cannot be negative. Unchanged values cause neither
                // a transaction nor a notification.
                if (RowsToCloseClampAfterStart != value)
                {
                    using (new TransactionBlock(TransactionId.PatternFileChanged))
                    {
                        this.PatternCollectionViewModel.ProjectConfigurationData.RowsToCloseClampAfterStart =
                            value;
                    }

                    OnAutoPropertyChanged("RowsToCloseClampAfterStart");
                }
            }
        }

        public bool IsClampEnabled
        {
            get
            {
                return isClampEnabled;
            }

            set
            {
                // The flag is stored on this view model, not in the configuration, and notifies
                // only when it changes.
                if (isClampEnabled != value)
                {
                    isClampEnabled = value;
                    OnAutoPropertyChanged("IsClampEnabled");
                }
            }
        }

        /// <summary>
        /// Built fresh on each read from six translated strings. Each of the three modes appears as
        /// "name:", a line break and its help text, with a blank line between modes.
        /// OnLanguageChanged re-raises it so a new language is picked up.
        /// </summary>
        public string ClampAndCutModeQuickHelp => Translation["ConfigurationControl_ComboBoxItem_ClampAndCutMode_AutomaticClampAfterStartAndEnd"] + ":" + Environment.NewLine + Translation["ConfigurationControl_QuickHelp_ClampAndCutMode_AutomaticClampAfterStartAndEnd"] + Environment.NewLine + Environment.NewLine +
            Translation["ConfigurationControl_ComboBoxItem_ClampAndCutMode_AutomaticClampCompletePattern"] + ":" + Environment.NewLine + Translation["ConfigurationControl_QuickHelp_ClampAndCutMode_AutomaticClampCompletePattern"] + Environment.NewLine + Environment.NewLine +
            Translation["ConfigurationControl_ComboBoxItem_ClampAndCutMode_ManualClampWithControlData"] + ":" + Environment.NewLine + Translation["ConfigurationControl_QuickHelp_ClampAndCutMode_ManualClampWithControlData"];

        public bool KnitInSelectionVisible => false; /* other version: ParentViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.KnitInBeforeStart == KnitInBeforeStartKind.OnePart ||
                                              ParentViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.KnitInBeforeStart == KnitInBeforeStartKind.TwoParts (no such knit-in kinds here) */

        public bool HasMcClamping => PatternProject.PatternCollection.MachineData.Attrib.Clamp.IsClampPossible;

        /// <summary>
        /// Simplifies to "machine can clamp, or machine has no comb", because the second operand is
        /// reached only when HasMcClamping is false.
        /// </summary>
        public bool HasMcClampingOrIsTandem => HasMcClamping || (!HasMcClamping && PatternProject.PatternCollection.MachineData.Attrib.Comb.TypeId == CombType.CombNot);

        [UsedImplicitly]
        public RegionizedConfigurationItemViewModel<bool> UseCombFromSintralPrintVm => RegionizedConfigurations.UseCombFromSintralPrint;

        [UsedImplicitly]
        public IRegionizedConfigurationItemViewModel SintralPrintKeyRs17Vm => RegionizedConfigurations.SintralPrintKeyRs17;

        public RegionizedConfigurationItemViewModel CombFromSintralPrintValuesVm => RegionizedConfigurations.CombFromSintralPrint;

        public RegionizedConfigurationItemViewModel CombThreadProperties => RegionizedConfigurations.CombThreadKeProperties;

        public RegionizedConfigurationItemViewModel CombThread2PiecesProperties => RegionizedConfigurations.CombThread2PiecesKeProperties;

        public IRegionizedConfigurationItemViewModel SintralFunctionCombThread => RegionizedConfigurations.SintralFunctionCombThread;

        public IRegionizedConfigurationItemViewModel SintralFunctionCombThread2Piece => RegionizedConfigurations.SintralFunctionCombThread2Piece;

        public RegionizedConfigurationItemViewModel<bool> IsCombthreadModuleVm => RegionizedConfigurations.IsCombthreadModule;

        public RegionizedConfigurationItemViewModel KnittingPieceTransitionProperties => RegionizedConfigurations.KnittingPieceTransitionKeProperties;
       
        public RegionizedConfigurationItemViewModel KnittingPieceTransition2PiecesProperties => RegionizedConfigurations.KnittingPieceTransitionKe2PiecesProperties;
       
        public IRegionizedConfigurationItemViewModel SintralFunctionKnittingPieceTransition => RegionizedConfigurations.SintralFunctionKnittingPieceTransition;
        public IRegionizedConfigurationItemViewModel SintralFunctionKnittingPieceTransition2Pieces => RegionizedConfigurations.SintralFunctionKnittingPieceTransition2Pieces;

        public RegionizedConfigurationItemViewModel<bool> IsKnittingPieceTransitionModuleVm => RegionizedConfigurations.IsKnittingPieceTransitionModule;

        /// <summary>
        /// The group info is fetched on each read, and this page is attached to it through Set as
        /// its section view model. The same holds for the comb and knit-in groups below.
        /// </summary>
        public ConfigurationGroupInfoViewModel ClampGroupInfoViewModel => RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.Clamp, "ClampingDiaConfigClampExpander").Set(x => x.SectionViewModelBase = this);

        public ConfigurationGroupInfoViewModel CombGroupInfoViewModel
        {
            get
            {
                // Falls back to a fixed expander key when the description key is empty.
                string groupName = string.IsNullOrEmpty(this.CombGroupDescriptionResourceString) ? "ComponentControls_ConfigurationControl_ExpanderTextComb" : this.CombGroupDescriptionResourceString;

                return RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.Comb, groupName).Set(x => x.SectionViewModelBase = this);
            }
        }

        public ConfigurationGroupInfoViewModel KnitInStartGroupInfoViewModel => RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.KnitInStart, "ComponentControls_ConfigurationControl_ExpanderTextKnitIn").Set(x => x.SectionViewModelBase = this);
        #endregion Public Properties

        #region Public Methods
        /// <summary>
        /// Detaches every handler attached in the constructor and in InitializeKeSelectors, then
        /// cleans up the four child view models. The two child properties are set to null before
        /// base.Cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            PatternCollectionViewModel.MachineDataViewModel.MachineExchanged -= OnMachineExchange;
            PatternCollectionViewModel.PatternProjectDataViewModel.TableSintralPrintViewModel.ItemChanged -= OnTableSintralPrintChanged;
            KnitInOnePieceKnittingActionSelectorViewModel.SelectionChanged -= OnKnitInOnePieceKeChanged;
            KnitInTwoPiecesKnittingActionSelectorViewModel.SelectionChanged -= OnKnitInTwoPiecesKeChanged;
            PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationChanged -= ConfigurationDataViewModelOnConfigurationChanged;
            this.KnitInOnePieceKnittingActionSelectorViewModel.Cleanup();
            this.KnitInTwoPiecesKnittingActionSelectorViewModel.Cleanup();
            this.CombThreadViewModel.Cleanup();
            this.KnittingPieceTransitionViewModel.Cleanup();
            this.CombThreadViewModel = null;
            this.KnittingPieceTransitionViewModel = null;
            base.Cleanup();
        }

        /// <summary>
        /// Only the language-dependent texts are refreshed. The mode combo items are updated in
        /// place, and only if the list has already been built.
        /// </summary>
        public override void OnLanguageChanged()
        {
            OnPropertyChanged(() => CombActivityDescriptionResourceString);
            OnPropertyChanged(() => CombClampTabDescriptionResourceString);
            OnPropertyChanged(() => CombGroupDescriptionResourceString);
            this.automaticClampAndCutControlWorkingModeCollection?.ForEach(i => i.UpdateString());
            OnPropertyChanged(() => ClampAndCutModeQuickHelp);
            base.OnLanguageChanged();
        }

        /// <summary>
        /// Called with the name of the configuration property that changed. Only the properties
        /// shown here have effects on this page; all others are ignored.
        /// </summary>
        public override void UpdateAfterConfigurationChanged(EventArgs<IConfigurationDataViewModel, ConfigurationProperties> eventArgs)
        {
            var argument = eventArgs.SecondArgument;
            switch (argument)
            {
                // case ConfigurationProperties.UseComb: (other version: no such property here)
                //     this.UpdateCombData(true);
                //     break;
                case ConfigurationProperties.ClampingDisableAfterKnitIn:
                    // The gate is opened here because a change to the clamp-disable flag must
                    // always be checked, even if no KE was picked in a selector.
                    validateKnitInKeForClampDisableAfterKnitIn = true;
                    ClampDisabledAfterKnitInConflict clampedDisabledAfterKnitInConflictMessage = ValidateKnitInKeForClampDisabledAfterKnitIn();
                    if (clampedDisabledAfterKnitInConflictMessage == ClampDisabledAfterKnitInConflict.None)
                    {
                        //if disable clamp after knit in is deactivated there is no conflict, because both values are changed in the desktop -> set bool and KE again and validate it
                        validateKnitInKeForClampDisableAfterKnitIn = true;
                        // The first validation closed the gate, so it is reopened before the
                        // second call. The second call passes twoPartsKeChanged as true and
                        // keChanged as false.
                        clampedDisabledAfterKnitInConflictMessage = ValidateKnitInKeForClampDisabledAfterKnitIn(false, true);
                    }

                    ShowYcr0lOrYcr0rConflictMessage(clampedDisabledAfterKnitInConflictMessage);
                    break;

                // The selector is re-synchronised with the stored KE. Validation then runs only if
                // a selector change has opened the gate since the last check.
                case ConfigurationProperties.KnitInOnePartKe:
                    SetAndCheckKe(KnitInOnePieceKnittingActionSelectorViewModel, ConfigurationData.KnitInOnePartKe);
                    //only validate after clamp in flag is activated
                    ShowYcr0lOrYcr0rConflictMessage(ValidateKnitInKeForClampDisabledAfterKnitIn(keChanged: true));
                    break;

                case ConfigurationProperties.KnitInTwoPartsKe:
                    SetAndCheckKe(KnitInTwoPiecesKnittingActionSelectorViewModel, ConfigurationData.KnitInTwoPartsKe);
                    //only validate after clamp in flag is activated
                    ShowYcr0lOrYcr0rConflictMessage(ValidateKnitInKeForClampDisabledAfterKnitIn(keChanged: true, twoPartsKeChanged: true));
                    break;

                case ConfigurationProperties.SintralPrintKeyRs17:
                    OnPropertyChanged(() => SelectedRs17SintralPrint);
                    break;

                // Besides refreshing UseClamp, the enabled state is recomputed. Unlike the
                // constructor, this reads Attrib without a null check.
                case ConfigurationProperties.UseClamp:
                    OnPropertyChanged(() => UseClamp);
                    IsClampEnabled = !UseComb && PatternProject.PatternCollection.MachineData.Attrib.Clamp.IsClampPossible;
                    break;

                // A change to clamping at cast-off recomputes the YC tables of every ordered
                // single pattern.
                case ConfigurationProperties.IsClampingAtCastOff:
                    OnPropertyChanged(() => IsClampingAtCastOff);
                    this.OnClampingAtCastOffChanged();
                    break;

                case ConfigurationProperties.ReducedCombHooks:
                    OnPropertyChanged(() => CanReducedCombHooks);
                    break;
            }
        }

        #endregion Public Methods

        #region Public TabOverrides

        /// <summary>
        /// The tab name uses a fixed translation key, whatever the machine's comb type.
        /// </summary>
        public override ResourceString TabName => Translation["CombDiaConfigTab"];

        #endregion Public TabOverrides

        #region Internal Methods

        /// <summary>
        /// Re-raises UseComb and UseClamp, then recomputes IsClampEnabled from the current comb
        /// usage and the machine's clamp ability.
        /// </summary>
        public void UpdateCombData(bool showMessage = false)
        {
            if (false /* other version: ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.Comb.TypeId == CombType.CombAndKnittingPieceTransition (no such comb type here) */
                 && showMessage)
            {
                var infoText = Translation["ConfigurationControl_MessageBox_CheckKnitInBeforeStart"].ToString();
                var title = Translation["MsgBox_Title_Note"].ToString();
                PhxMessageBox.Show(infoText, title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            }

            OnPropertyChanged(() => this.UseComb);

            // Setting true first and the computed value afterwards raises a change whenever the
            // final value is false, even if the field was false already. When the final value is
            // true, only the first assignment can raise one.
            IsClampEnabled = true;
            OnPropertyChanged(() => UseClamp);
            IsClampEnabled = IsClampEnabled = !UseComb && PatternProject.PatternCollection.MachineData.Attrib.Clamp.IsClampPossible;
        }

        /// <summary>
        /// Returns false and changes nothing when the node is null or not named
        /// ConfigurationCombClampPageSettings. Otherwise it returns true, even if no attribute
        /// matched.
        /// </summary>
        internal bool LoadUiSettings(XElement xmlNode)
        {
            if (xmlNode == null)
            {
                return false;
            }

            if (xmlNode.Name.LocalName != "ConfigurationCombClampPageSettings")
            {
                return false;
            }

            // Attribute names are compared with the nameof of the matching properties, so they
            // line up with what SaveUiSettings writes. Unknown attributes are skipped.
            foreach (XAttribute attribute in xmlNode.Attributes())
            {
                switch (attribute.Name.LocalName)
                {
                    case nameof(IsCombClampSettingsExpanded):
                        // bool.TryParse ignores case, so "True" and "false" both parse. An
                        // unparsable value sets the field to false, not leaving it as it was. The
                        // fields are written directly, so no change notification is raised.
                        bool.TryParse(attribute.Value, out this.isCombClampSettingsExpanded);
                        break;

                    case nameof(IsCombThreadKeExpanded):
                        bool.TryParse(attribute.Value, out this.isCombThreadKeExpanded);
                        break;

                    case nameof(IsKnitInAllYarnCarriersOnePartExpanded):
                        bool.TryParse(attribute.Value, out this.isKnitInAllYarnCarriersOnePartExpanded);
                        break;

                    case nameof(IsKnitInKeSpaceBetweenExpanded):
                        bool.TryParse(attribute.Value, out this.isKnitInKeSpaceBetweenExpanded);
                        break;

                    case nameof(IsKnitInYarnCarrierExpanded):
                        bool.TryParse(attribute.Value, out this.isKnitInYarnCarrierExpanded);
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes all five expander states as attributes, using bool.ToString. For example, an
        /// expanded comb clamp group becomes IsCombClampSettingsExpanded="True".
        /// </summary>
        internal XElement SaveUiSettings()
        {
            XElement xmlNode = new XElement(@"ConfigurationCombClampPageSettings",
                new XAttribute(nameof(this.IsCombClampSettingsExpanded), this.IsCombClampSettingsExpanded.ToString()),
                new XAttribute(nameof(this.IsCombThreadKeExpanded), this.IsCombThreadKeExpanded.ToString()),
                new XAttribute(nameof(this.IsKnitInAllYarnCarriersOnePartExpanded), this.IsKnitInAllYarnCarriersOnePartExpanded.ToString()),
                new XAttribute(nameof(this.IsKnitInKeSpaceBetweenExpanded), this.IsKnitInKeSpaceBetweenExpanded.ToString()),
                new XAttribute(nameof(this.IsKnitInYarnCarrierExpanded), this.IsKnitInYarnCarrierExpanded.ToString()));

            return xmlNode;
        }
        #endregion Internal Methods

        #region Protected Methods

        /// <summary>
        /// Pushes the current configuration into both child view models and re-points both knit-in
        /// selectors at the stored KEs.
        /// </summary>
        protected override void UpdateConfiguration()
        {
            CombThreadViewModel.Configuration = this.ConfigurationData;
            KnittingPieceTransitionViewModel.Configuration = this.ConfigurationData;
            KnitInOnePieceKnittingActionSelectorViewModel.KeyOrId = ConfigurationData.KnitInOnePartKe;
            KnitInTwoPiecesKnittingActionSelectorViewModel.KeyOrId = ConfigurationData.KnitInTwoPartsKe;
        }

        /// <summary>
        /// Sealed, so the constructor's call always runs this body. It builds every regionized item
        /// that the page's forwarding properties return, each one bound to this page.
        /// </summary>
        protected sealed override void InitRegionizedConfigurationItems()
        {

            this.RegionizedConfigurations.InitCombThreadKePropertiesVm(this);
            this.RegionizedConfigurations.InitCombThread2PiecesKePropertiesVm(this);
            this.RegionizedConfigurations.InitKnittingPieceTransitionKe2PiecesPropertiesVm(this);
            this.RegionizedConfigurations.InitCombFromSintralPrintVm(this);
            this.RegionizedConfigurations.InitKnittingPieceTransitionKePropertiesVm(this);
            this.RegionizedConfigurations.InitPartClampingAtCastOffVm(this);
            this.RegionizedConfigurations.InitPartClampUsedVm(this);
            this.RegionizedConfigurations.InitIsAutomaticClampInEmptyRowAndNarrowingVm(this);
            this.RegionizedConfigurations.InitAutomaticClampOpenRowCountVm(this);
            this.RegionizedConfigurations.InitAutomaticClampAndCutModeVm(this);
            this.RegionizedConfigurations.InitIsClampingDisableAfterKnitInVm(this);
            this.RegionizedConfigurations.InitUseCombFromSintralPrintVm(this);
            this.RegionizedConfigurations.InitSintralPrintKeyRs17Vm(this);
            this.RegionizedConfigurations.InitCanReducedCombHooksVm(this);
            this.RegionizedConfigurations.InitIsCombthreadModuleVm(this);
            this.RegionizedConfigurations.InIsKnittingPieceTransitionModuleVm(this);
            this.RegionizedConfigurations.InitSintralFunctionCombThreadVm(this);
            this.RegionizedConfigurations.InitSintralFunctionCombThread2PieceVm(this);
            this.RegionizedConfigurations.InitSintralFunctionKnittingPieceTransitionVm(this);
            this.RegionizedConfigurations.InitSintralFunctionKnittingPieceTransition2PiecesVm(this);
            this.RegionizedConfigurations.InitKnitInOnePartKeVm(this);
            this.RegionizedConfigurations.InitKnitInTwoPartsKeVm(this);
        }
        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Scans the orders until it finds the first single pattern whose picking-up element key is
        /// not empty, then shows one warning. With no PatternCollection, or no such pattern,
        /// nothing is shown.
        /// </summary>
        private void CheckForPickingUpElementInOrders()
        {
            var hasPickingUpElementSortKey = false;
            var orders = this.PatternProject.PatternCollection?.Orders;
            if (orders != null)
            {
                foreach (IOrderData order in orders)
                {
                    var singlePattern = order.SinglePatterns.FirstOrDefault(x => !x.PickingUpElementKeyOrId.IsEmpty);
                    if (singlePattern != null)
                    {
                        hasPickingUpElementSortKey = true;
                        break;
                    }
                }
            }

            if (hasPickingUpElementSortKey)
            {
                var infoText = Translation["ConfigurationControl_MessageBox_IsPickingUpElementKeyOrIdSet"].ToString();
                var title = Translation["MsgBox_Title_Note"].ToString();
                PhxMessageBox.Show(infoText, title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Only the knit-in-before-start kind is handled: it re-raises KnitInSelectionVisible.
        /// Every other property is left to UpdateAfterConfigurationChanged.
        /// </summary>
        private void ConfigurationDataViewModelOnConfigurationChanged(object sender, EventArgs<ConfigurationProperties> e)
        {
            switch (e.Argument)
            {
                case ConfigurationProperties.KnitInBeforeStartByKind:
                    OnPropertyChanged(() => this.KnitInSelectionVisible);
                    break;
            }
        }

        /// <summary>
        /// Any change to a Sintral print table item rebuilds the whole list, which also re-raises
        /// the Rs17 selection.
        /// </summary>
        private void OnTableSintralPrintChanged(object sender, EventArgs<ITableItemSintralPrintViewModel, TableItemRefSintralPrintProperties> e)
        {
            UpdateSintralPrintItems();
        }

        /// <summary>
        /// A machine swap can change the comb type and clamp ability, so every property derived
        /// from them is re-raised. Both knit-in selectors are re-checked against the stored KEs.
        /// </summary>
        private void OnMachineExchange(object sender, EventArgs e)
        {
            // Uses the same set-true-then-recompute pattern as UpdateCombData, so a false result
            // always raises a change.
            IsClampEnabled = true;
            OnPropertyChanged(() => HasMcClamping);
            OnPropertyChanged(() => HasMcClampingOrIsTandem);

            IsClampEnabled = !UseComb && PatternProject.PatternCollection.MachineData.Attrib.Clamp.IsClampPossible;
            OnPropertyChanged(() => IsCanReducedCombHooksEnabled);
            OnPropertyChanged(()=> ConfigurationSectionInfoViewModel);
            OnPropertyChanged(() => CombActivityDescriptionResourceString);
            OnPropertyChanged(() => CombGroupDescriptionResourceString);
            OnPropertyChanged(() => HasSelectableCombActivity);
            OnPropertyChanged(() => HasComb);
            OnPropertyChanged(() => ShowPositionComb);
            OnPropertyChanged(() => HasCombOrIsTandem);
            OnPropertyChanged(() => CombGroupInfoViewModel);
            OnPropertyChanged(() => HasMachineCollectionClamps);
            OnPropertyChanged(() => UseComb);
            OnPropertyChanged(() => UseKnittingPieceTransitionForCombForBeltTakeDown);
            OnPropertyChanged(() => UseCombForCombForBeltTakeDown);

            SetAndCheckKe(KnitInOnePieceKnittingActionSelectorViewModel, ConfigurationData.KnitInOnePartKe);
            SetAndCheckKe(KnitInTwoPiecesKnittingActionSelectorViewModel, ConfigurationData.KnitInTwoPartsKe);
            //only validate after clamp in flag is activated
            ShowYcr0lOrYcr0rConflictMessage(ValidateKnitInKeForClampDisabledAfterKnitIn(true));
        }

        /// <summary>
        /// Restricts the one-piece selector to the FloatAndLock1Piece subtype and the two-piece
        /// selector to FloatAndLock2Piece. Each selector's folder and visible root is set to the
        /// matching Kw folder id, and each starts on the stored KE.
        /// </summary>
        private void InitializeKeSelectors()
        {
            KnitInOnePieceKnittingActionSelectorViewModel.AllowedKnittingElementTypes = new List<ModuleTypes> { /* other version: ModuleTypes.Row (no such module type here) */ };
            KnitInOnePieceKnittingActionSelectorViewModel.AllowedKnittingElementSubTypes = new List<ModuleSubTypes> { ModuleSubTypes.FloatAndLock1Piece };
            KnitInOnePieceKnittingActionSelectorViewModel.SetFolderId(false /* other version: PatternProject.ProjectKind == PatternProjectKind.Dalranix (no such project kind here) */ ? ConstantId.FloatAndLockOnePartFolderId : ConstantId.FloatAndLockKwOnePartFolderId, true, false);
            KnitInOnePieceKnittingActionSelectorViewModel.KeyOrId = ConfigurationData.KnitInOnePartKe;
            KnitInOnePieceKnittingActionSelectorViewModel.VisibleRootId = false /* other version: PatternProject.ProjectKind == PatternProjectKind.Dalranix (no such project kind here) */ ? ConstantId.FloatAndLockOnePartFolderId : ConstantId.FloatAndLockKwOnePartFolderId;

            KnitInTwoPiecesKnittingActionSelectorViewModel.AllowedKnittingElementTypes = new List<ModuleTypes> { /* other version: ModuleTypes.Row (no such module type here) */ };
            KnitInTwoPiecesKnittingActionSelectorViewModel.AllowedKnittingElementSubTypes = new List<ModuleSubTypes> { ModuleSubTypes.FloatAndLock2Piece };
            KnitInTwoPiecesKnittingActionSelectorViewModel.SetFolderId(false /* other version: PatternProject.ProjectKind == PatternProjectKind.Dalranix (no such project kind here) */ ? ConstantId.FloatAndLockTwoPartsFolderId : ConstantId.FloatAndLockKwTwoPartsFolderId, true, false);
            KnitInTwoPiecesKnittingActionSelectorViewModel.KeyOrId = ConfigurationData.KnitInTwoPartsKe;
            KnitInTwoPiecesKnittingActionSelectorViewModel.VisibleRootId = false /* other version: PatternProject.ProjectKind == PatternProjectKind.Dalranix (no such project kind here) */ ? ConstantId.FloatAndLockTwoPartsFolderId : ConstantId.FloatAndLockKwTwoPartsFolderId;

            // These SelectionChanged handlers write picks back into the configuration. They are
            // detached in Cleanup.
            KnitInOnePieceKnittingActionSelectorViewModel.SelectionChanged += OnKnitInOnePieceKeChanged;
            KnitInTwoPiecesKnittingActionSelectorViewModel.SelectionChanged += OnKnitInTwoPiecesKeChanged;
        }

        /// <summary>
        /// Acts only on the switch from off to on. Any other combination, including switching the
        /// clamp off, leaves the YC tables untouched.
        /// </summary>
        private void OnClampUsedChanged(bool oldValueUseClamp, bool newValueUseClamp)
        {
            var orders = PatternProject.PatternCollection.Orders;

            if (!oldValueUseClamp && newValueUseClamp)
            {
                // All affected YC items across all orders are changed inside one transaction unit.
                using (new TransactionUnit(TransactionId.PatternFileChanged))
                {
                    foreach (var orderData in orders)
                    {
                        orderData.TableYc.Where(itemYc => false /* other version: itemYc.Key.GetTableColorType() == TableColorTypes.Double (no such colour type here) */).ToArray().ForEach(
                            itemYc =>
                            {
                                itemYc.IsFullyFashionBasePosition = false;
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Walks every ordered single pattern of every order and recomputes that order's YC table
        /// from the pattern's configuration, all within one transaction unit. A null
        /// PatternCollection skips the loop.
        /// </summary>
        private void OnClampingAtCastOffChanged()
        {
            using (new TransactionUnit(TransactionId.PatternFileChanged))
            {
                if (this.PatternProject.PatternCollection is not null)
                {
                    foreach (IOrderData orderData in this.PatternProject.PatternCollection.Orders)
                    {
                        foreach (ISinglePatternData singlePattern in orderData.OrderedSinglePatterns)
                        {
                            ConfigurationDependency.UpdateYcTableForYgnf(singlePattern.Configuration, orderData.TableYc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null selection is ignored. A new, different KE is stored and the validation gate is
        /// opened, so the next validation, triggered by the resulting configuration change,
        /// actually runs.
        /// </summary>
        private void OnKnitInOnePieceKeChanged(object sender, UnionKeKeyOrId? e)
        {
            if (ConfigurationData.KnitInOnePartKe != e && e.HasValue)
            {
                ConfigurationData.KnitInOnePartKe = e.Value;
                validateKnitInKeForClampDisableAfterKnitIn = true;
            }
        }

        /// <summary>
        /// Same as the one-piece handler, but for the two-piece KE.
        /// </summary>
        private void OnKnitInTwoPiecesKeChanged(object sender, UnionKeKeyOrId? e)
        {
            if (ConfigurationData.KnitInTwoPartsKe != e && e.HasValue)
            {
                ConfigurationData.KnitInTwoPartsKe = e.Value;
                validateKnitInKeForClampDisableAfterKnitIn = true;
            }
        }

        /// <summary>
        /// A result of None returns at once without any dialog.
        /// </summary>
        private void ShowYcr0lOrYcr0rConflictMessage(ClampDisabledAfterKnitInConflict conflictMsgId)
        {
            if (conflictMsgId == ClampDisabledAfterKnitInConflict.None)
            {
                return ;
            }

            string message;
            switch (conflictMsgId)
            {
                // case ClampDisabledAfterKnitInConflict.FlagUnchecked: (other version: no such conflict here)
                //     message = Translation["ConfigurationControl_MessageBoxText_Ycr0lOrYcr0rConflictFlagUnchecked"].ToString();
                //     break;
                // case ClampDisabledAfterKnitInConflict.FlagChecked: (other version: no such conflict here)
                //     message = Translation["ConfigurationControl_MessageBoxText_Ycr0lOrYcr0rConflictFlagChecked"].ToString();
                //     break;
                // case ClampDisabledAfterKnitInConflict.KeWithSinValue: (other version: no such conflict here)
                //     message = Translation["ConfigurationControl_MessageBoxText_Ycr0lOrYcr0rConflictKeWithSinValue"].ToString();
                //     break;
                // case ClampDisabledAfterKnitInConflict.KeWithoutSinValue: (other version: no such conflict here)
                //     message = Translation["ConfigurationControl_MessageBoxText_Ycr0lOrYcr0rConflictKeWithoutSinValue"].ToString();
                //     break;
                default:
                    return;
            }

            var title = Translation["ConfigurationControl_MessageBoxTitle_Ycr0lOrYcr0rConflict"].ToString();
            PhxMessageBox.Show(message, title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
        }
        
        /// <summary>
        /// Rebuilds the list from scratch. The empty-key default item goes first, then the table
        /// items sorted by key. The selection is re-raised because the matching instance may now be
        /// a different object.
        /// </summary>
        private void UpdateSintralPrintItems()
        {
            ItemsSintralPrint.Clear();
            ItemsSintralPrint.Add(new DefaultTableItemSintralPrintViewModel { Key = Key16.Empty });
            foreach (var itm in PatternCollectionViewModel.PatternProjectDataViewModel.TableSintralPrintViewModel.Items.OrderBy(itm => itm.Key))
            {
                ItemsSintralPrint.Add(itm);
            }

            OnPropertyChanged(() => SelectedRs17SintralPrint);
        }

        /// <summary>
        /// The gate is cleared as soon as it is passed, so each opening allows exactly one check.
        /// With the clamp off, the result is None without consulting the precondition service.
        /// </summary>
        private ClampDisabledAfterKnitInConflict ValidateKnitInKeForClampDisabledAfterKnitIn(bool keChanged = false, bool twoPartsKeChanged = false)
        {
            if (!validateKnitInKeForClampDisableAfterKnitIn)
            {
                return ClampDisabledAfterKnitInConflict.None;
            }

            validateKnitInKeForClampDisableAfterKnitIn = false;
            if (!ConfigurationData.UseClamp)
            {
                return ClampDisabledAfterKnitInConflict.None;
            }

            // Only the first single pattern of the first order is asked for its multi fabric piece
            // count. A count of 2 or more means multi piece. With no orders or a
            // null PatternCollection, the comparison of null with 1 is false.
            var isMultiFabricPiece = PatternProject.PatternCollection?.Orders.FirstOrDefault()?.SinglePatterns[0].DesignState.MultiFabricPieceCount > 1;

            // The actual check is delegated to the ICheckPreConditions service. It receives the
            // configuration, the module collection, the Sintral print data table, the multi-piece
            // flag and which KE changed.
            return DependencyInjectionFactory.GetInstance<ICheckPreConditions>().ValidateKnitInKeForClampDisabledAfterKnitIn(ConfigurationData,
                PatternProject.ModuleCollection, PatternCollectionViewModel.PatternProjectDataViewModel.TableSintralPrintViewModel.DataTable, isMultiFabricPiece, keChanged, twoPartsKeChanged);
        }

        /// <summary>
        /// Recomputes the machine-dependent YC data for the whole project through the
        /// IMachineDataDependencies service. It is called after both clamp and comb changes.
        /// </summary>
        private void UpdateYcTableOnClampOrCombChanged()
        {
            DependencyInjectionFactory.GetInstance<Business.IMachineDataDependencies>().UpdateYcTableMachineDependentData(this.PatternProject, false);
        }

        /// <summary>
        /// The three entries are added in a fixed order, which is the order shown in the combo.
        /// ClampAndCutModeQuickHelp lists the modes in the same order.
        /// </summary>
        private void InitializeAutomaticClampAndCutControlWorkingModeCollections()
        {
            this.automaticClampAndCutControlWorkingModeCollection = new List<ComboItem<ClampAndCutMode>>(new[]
            {
                new ComboItem<ClampAndCutMode> { Value = ClampAndCutMode.AutomaticClampAfterStartAndEnd, Resource = "ConfigurationControl_ComboBoxItem_ClampAndCutMode_AutomaticClampAfterStartAndEnd" },
                new ComboItem<ClampAndCutMode> { Value = ClampAndCutMode.AutomaticClampCompletePattern, Resource = "ConfigurationControl_ComboBoxItem_ClampAndCutMode_AutomaticClampCompletePattern" },
                new ComboItem<ClampAndCutMode> { Value = ClampAndCutMode.ManualClampWithControlData, Resource = "ConfigurationControl_ComboBoxItem_ClampAndCutMode_ManualClampWithControlData" }
            });
        }

        /// <summary>
        /// The clamp follows the comb: UseClamp becomes true exactly when the usage is Comb. For
        /// example, a usage of None or KnittingPieceTransition sets UseClamp to false.
        /// </summary>
        private void UpdateClampOnCombChanged()
        {
            this.PatternProject.PatternCollection.PatternConfiguration.UseClamp = this.PatternProject.PatternCollection.PatternConfiguration.CombUsage == CombUsage.Comb;
        }

        /// <summary>
        /// With no comb usage, every single pattern's comb-thread Sintral function keys are
        /// unloaded and reset to the parent. With any other usage, the transfer key is unloaded and
        /// reset instead. The global function data is rebuilt afterwards in either case.
        /// </summary>
        private void UpdateGlobalSintralFunctionCallFlags()
        {
            var sintralFunctions = DependencyInjectionFactory.GetInstance<ISintralFunctions>();

            var availableSinglePatternViewModelsForSintral = this.PatternCollectionViewModel.AllSinglePatternCollection;
            if (PatternProject.PatternCollection.PatternConfiguration.CombUsage == CombUsage.None)
            {
                foreach (ISinglePatternDataViewModel singlePatternVm in availableSinglePatternViewModelsForSintral)
                {

                    // A key is unloaded only if it is set. The matching global function call entry
                    // is then looked up by its inner key value before being unloaded.
                    if (singlePatternVm.Configuration.SintralFunctionCombTheadKey.Key != Key16.Empty.Key)
                    {
                        var keyToUnload = singlePatternVm.Configuration.PatternProject.TableGlobalSintralFunctionCall.FirstOrDefault(c => c.Key.Key == singlePatternVm.Configuration.SintralFunctionCombTheadKey.Key);
                        sintralFunctions.UnloadSintralUsedTableKeys(keyToUnload);
                    }

                    if (singlePatternVm.Configuration.SintralFunctionCombThead2PieceKey.Key != Key16.Empty.Key)
                    {
                        var keyToUnload = singlePatternVm.Configuration.PatternProject.TableGlobalSintralFunctionCall.FirstOrDefault(c => c.Key.Key == singlePatternVm.Configuration.SintralFunctionCombThead2PieceKey.Key);
                        sintralFunctions.UnloadSintralUsedTableKeys(keyToUnload);
                    }

                    // Both comb-thread keys are reset to the parent, even when they were already
                    // empty, so each pattern ends up inheriting them.
                    singlePatternVm.Configuration.ResetToParent(ConfigurationProperties.SintralFunctionCombTheadKey);
                    singlePatternVm.Configuration.ResetToParent(ConfigurationProperties.SintralFunctionCombThead2PieceKey);
                }
            }
            else
            {
                foreach (ISinglePatternDataViewModel singlePatternVm in availableSinglePatternViewModelsForSintral)
                {
                    if (singlePatternVm.Configuration.SintralFunctionTransferKey.Key != Key16.Empty.Key)
                    {
                        var keyToUnload = singlePatternVm.Configuration.PatternProject.TableGlobalSintralFunctionCall.FirstOrDefault(c => c.Key.Key == singlePatternVm.Configuration.SintralFunctionTransferKey.Key);
                        sintralFunctions.UnloadSintralUsedTableKeys(keyToUnload);
                    }

                    singlePatternVm.Configuration.ResetToParent(ConfigurationProperties.SintralFunctionTransferKey);
                }
            }

            // Runs once after all single patterns have been processed, so the global Sintral
            // functions reflect every reset made above.
            sintralFunctions.UpdateGlobalFunction(PatternCollectionViewModel.PatternProjectDataViewModel.PatternProjectData);
        }

        #endregion Private Methods
    }
}
