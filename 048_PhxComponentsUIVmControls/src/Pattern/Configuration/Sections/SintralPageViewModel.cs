/*
 * Backs the sintral section of the configuration dialog. The constructor registers fourteen
 * regionized configuration items, and the wrapper properties read them back from
 * RegionizedConfigurations, attaching lazily built combo lists to the combo-type items on every
 * get. Stitch length in mm is read and written straight through the collection's configuration
 * view model. The three expander flags live in fields that LoadUiSettings and SaveUiSettings
 * round-trip as attributes of one XML element. The constructor subscribes to machine exchange, the
 * collection's configuration changes and every single pattern's configuration changes, and Cleanup
 * detaches all of these. IsSizeGroupEnabled is recomputed from the comb and clamp page on each
 * read, so several hooks only raise its change notification.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;
using Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.GlobalSintralFunctionCallRef;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.Sections
{
    /// <summary>
    /// ViewModel for the sintral parameter configuration page.
    /// </summary>
    [HelpTopic(HelpTopicId.ConfigurationSection)]
    public class SintralPageViewModel : SectionViewModelBase
    {
        /// <summary>
        /// Expander state starts expanded; LoadUiSettings may overwrite these fields directly, and
        /// SaveUiSettings writes them back.
        /// </summary>
        private bool isSintralSetupSettingsExpanded = true;
        private bool isSintralWarpGroupExpanded = true;
        private bool isSintralSizeGroupExpanded = true;
        /// <summary>
        /// Combo lists are built on the first read of their property, so a null field means the
        /// list is not built yet; only the cycle switch list is refreshed in OnLanguageChanged.
        /// </summary>
        private List<ComboItem<CycleSwitchInSintral>> cycleSwitchSetup2Collection;
        private List<ComboItem<short>> sizeTableCycleCollection;
        private List<ComboItem<short>> sizeTableHelpCounterCollection;

        /// <summary>
        /// Initializes a new instance of the <see cref="SintralPageViewModel"/> class.
        /// </summary>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <param name="initialConfig">The initial configuration.</param>
        public SintralPageViewModel(ConfigurationViewModel parentViewModel, IConfigurationData initialConfig)
            : base(parentViewModel, initialConfig)
        {
            // Read once at construction; the property is get-only, so the page keeps this instance
            // for its lifetime.
            this.TableGlobalSintralFunctionCallViewModel = this.PatternCollectionViewModel
                .PatternProjectDataViewModel
                .TableGlobalSintralFunctionCallViewModel;

            // Runs before any handler is attached, so the wrapper properties find their items
            // registered. The override is sealed, so no further derived override can run from this
            // constructor call before a derived constructor body.
            this.InitRegionizedConfigurationItems();
            // The command opens the global sintral function tool window through
            // OnEditValuesCommandExecute.
            this.EditValuesCommand = new Microsoft.Xaml.Behaviors.Core.ActionCommand(this.OnEditValuesCommandExecute);

            // Every subscription made here is undone in Cleanup; until then these publishers keep
            // a reference to the page.
            this.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged += this.OnMachineExchange;
            this.PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationChanged += ConfigurationDataViewModelOnConfigurationChanged;
            // The collection handler is attached before the existing patterns are enumerated.
            // Patterns added later are then subscribed by OnSinglePatternCollectionChanged, while
            // the current ones are subscribed by the loop below.
            this.PatternCollectionViewModel.AllSinglePatternCollection.AddCollectionChanged(this.OnSinglePatternCollectionChanged);
            foreach (var singlePattern in this.PatternCollectionViewModel.AllSinglePatternCollection)
            {
                // Each existing pattern gets exactly one handler here; adds and removes afterwards
                // are handled by OnSinglePatternCollectionChanged.
                singlePattern.ConfigurationDataViewModel.ConfigurationChanged += ConfigurationDataViewModelOnConfigurationChanged;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the stitch length is utilized in mm.
        /// </summary>
        public bool IsStitchLengthInMm
        {
            // There is no backing field: the value lives in the collection's configuration view
            // model, and changes made there reach bindings through UpdateIsStitchLengthInMm.
            get => this.PatternCollectionViewModel.ConfigurationDataViewModel.IsStitchLengthInMM;
            set
            {
                // Skips the write and the notification when the value is unchanged.
                if (this.IsStitchLengthInMm != value)
                {
                    this.PatternCollectionViewModel.ConfigurationDataViewModel.IsStitchLengthInMM = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <inheritdoc/>
        public override ResourceString TabName => this.Translation["SintralDiaConfigTab"];

        /// <inheritdoc/>
        public override ConfigurationSectionInfoViewModel ConfigurationSectionInfoViewModel =>
            this.RegionizedConfigurations.GetSectionViewModel(ConfigurationSection.Sintral, "SintralDiaConfigTab");

        /// <summary>
        /// Gets the cycle switch collection when switching off cycles in setup2.
        /// </summary>
        public IList<ComboItem<CycleSwitchInSintral>> CycleSwitchSetup2Collection
        {
            get
            {
                // Built on first access and reused afterwards, so every caller gets the same list
                // instance.
                if (this.cycleSwitchSetup2Collection is null)
                {
                    this.InitializeCycleSwitchForSetupCollection();
                }

                return this.cycleSwitchSetup2Collection;
            }
        }

        /// <summary>
        /// Gets a view model wrapping the <see cref="CycleSwitchInSintral"/> value.
        /// </summary>
        public RegionizedConfigurationComboItemViewModel<CycleSwitchInSintral> CycleSwitchInSintralSetup2
        {
            get
            {
                // The as-cast yields null when the registered item is missing or has another
                // generic type; in that case null is returned and no list is attached.
                var viewModel = this.RegionizedConfigurations.CycleSwitchInSintralSetup2 as RegionizedConfigurationComboItemViewModel<CycleSwitchInSintral>;
                if (viewModel != null)
                {
                    // The list is assigned on each read rather than at registration, and it is
                    // built at this point if it does not exist yet.
                    viewModel.ComboItemCollection = this.CycleSwitchSetup2Collection;
                }

                return viewModel;
            }
        }

        /// <summary>
        /// Gets the size table cycle collection.
        /// </summary>
        public IList<ComboItem<short>> SizeTableCycleCollection
        {
            // Built lazily on first access, like the cycle switch list, and shared by every reader
            // afterwards.
            get
            {
                if (this.sizeTableCycleCollection is null)
                {
                    this.InitializeSizeTableCycleCollection();
                }

                return this.sizeTableCycleCollection;
            }
        }

        /// <summary>
        /// Gets the size table help counter collection.
        /// </summary>
        public IList<ComboItem<short>> SizeTableHelpCounterCollection
        {
            get
            {
                if (this.sizeTableHelpCounterCollection is null)
                {
                    this.InitializeSizeTableHelpCounterCollection();
                }

                return this.sizeTableHelpCounterCollection;
            }
        }

        /// <summary>
        /// Gets a view model wrapping the <see cref="SizeTableCycle"/> value.
        /// </summary>
        public RegionizedConfigurationComboItemViewModel<short> SizeTableCycle
        {
            get
            {
                var viewModel = this.RegionizedConfigurations.SizeTableCycle as RegionizedConfigurationComboItemViewModel<short>;
                if (viewModel != null)
                {
                    // Size table cycle is the only size item using the cycle list; the correction
                    // and help counter items below all share SizeTableHelpCounterCollection.
                    viewModel.ComboItemCollection = this.SizeTableCycleCollection;
                }

                return viewModel;
            }
        }

        /// <summary>
        /// Gets a view model wrapping the <see cref="SizeTableCorrectionLeft"/> value.
        /// </summary>
        public RegionizedConfigurationComboItemViewModel<short> SizeTableCorrectionLeft
        {
            get
            {
                var viewModel = this.RegionizedConfigurations.SizeTableCorrectionLeft as RegionizedConfigurationComboItemViewModel<short>;
                if (viewModel != null)
                {
                    // Uses the same list instance as the help counter items, so both corrections
                    // offer the value-0 entry and the 1060 to 1089 range.
                    viewModel.ComboItemCollection = this.SizeTableHelpCounterCollection;
                }

                return viewModel;
            }
        }

        /// <summary>
        /// Gets a view model wrapping the <see cref="SizeTableCorrectionRight"/> value.
        /// </summary>
        public RegionizedConfigurationComboItemViewModel<short> SizeTableCorrectionRight
        {
            get
            {
                var viewModel = this.RegionizedConfigurations.SizeTableCorrectionRight as RegionizedConfigurationComboItemViewModel<short>;
                if (viewModel != null)
                {
                    viewModel.ComboItemCollection = this.SizeTableHelpCounterCollection;
                }

                return viewModel;
            }
        }

        /// <summary>
        /// Gets a view model wrapping the <see cref="SizeTableHelpCounterLeft1"/> value.
        /// </summary>
        public RegionizedConfigurationComboItemViewModel<short> SizeTableHelpCounterLeft1
        {
            get
            {
                var viewModel = this.RegionizedConfigurations.SizeTableHelpCounterLeft1 as RegionizedConfigurationComboItemViewModel<short>;
                if (viewModel != null)
                {
                    viewModel.ComboItemCollection = this.SizeTableHelpCounterCollection;
                }

                return viewModel;
            }
        }

        /// <summary>
        /// Gets a view model wrapping the <see cref="SizeTableHelpCounterLeft2"/> value.
        /// </summary>
        public RegionizedConfigurationComboItemViewModel<short> SizeTableHelpCounterLeft2
        {
            get
            {
                var viewModel = this.RegionizedConfigurations.SizeTableHelpCounterLeft2 as RegionizedConfigurationComboItemViewModel<short>;
                if (viewModel != null)
                {
                    viewModel.ComboItemCollection = this.SizeTableHelpCounterCollection;
                }

                return viewModel;
            }
        }

        /// <summary>
        /// Gets a view model wrapping the <see cref="SizeTableHelpCounterLeft3"/> value.
        /// </summary>
        public RegionizedConfigurationComboItemViewModel<short> SizeTableHelpCounterLeft3
        {
            get
            {
                var viewModel = this.RegionizedConfigurations.SizeTableHelpCounterLeft3 as RegionizedConfigurationComboItemViewModel<short>;
                if (viewModel != null)
                {
                    viewModel.ComboItemCollection = this.SizeTableHelpCounterCollection;
                }

                return viewModel;
            }
        }

        /// <summary>
        /// Gets a view model wrapping the <see cref="SizeTableHelpCounterRight1"/> value.
        /// </summary>
        public RegionizedConfigurationComboItemViewModel<short> SizeTableHelpCounterRight1
        {
            get
            {
                var viewModel = this.RegionizedConfigurations.SizeTableHelpCounterRight1 as RegionizedConfigurationComboItemViewModel<short>;
                if (viewModel != null)
                {
                    viewModel.ComboItemCollection = this.SizeTableHelpCounterCollection;
                }

                return viewModel;
            }
        }

        /// <summary>
        /// Gets a view model wrapping the <see cref="SizeTableHelpCounterRight2"/> value.
        /// </summary>
        public RegionizedConfigurationComboItemViewModel<short> SizeTableHelpCounterRight2
        {
            get
            {
                var viewModel = this.RegionizedConfigurations.SizeTableHelpCounterRight2 as RegionizedConfigurationComboItemViewModel<short>;
                if (viewModel != null)
                {
                    viewModel.ComboItemCollection = this.SizeTableHelpCounterCollection;
                }

                return viewModel;
            }
        }

        /// <summary>
        /// Gets a view model wrapping the <see cref="SizeTableHelpCounterRight3"/> value.
        /// </summary>
        public RegionizedConfigurationComboItemViewModel<short> SizeTableHelpCounterRight3
        {
            get
            {
                var viewModel = this.RegionizedConfigurations.SizeTableHelpCounterRight3 as RegionizedConfigurationComboItemViewModel<short>;
                if (viewModel != null)
                {
                    viewModel.ComboItemCollection = this.SizeTableHelpCounterCollection;
                }

                return viewModel;
            }
        }

        /// <summary>
        /// These four boolean items need no combo list and are passed through as registered.
        /// </summary>
        public RegionizedConfigurationItemViewModel<bool> DoGroupTransferRows => this.RegionizedConfigurations.DoGroupTransferRows;

        public RegionizedConfigurationItemViewModel<bool> DoMinimizeSintralByFunction => this.RegionizedConfigurations.DoMinimizeSintralByFunction;

        public RegionizedConfigurationItemViewModel<bool> IsWarpUsingSwinging => this.RegionizedConfigurations.IsWarpUsingSwinging;

        public RegionizedConfigurationItemViewModel<bool> IsSizeTableCorrectionOn => this.RegionizedConfigurations.IsSizeTableCorrectionOn;

        /// <summary>
        /// Gets the information viewModel for the group <see cref="ConfigurationGroup.SintralAndSetup"/>.
        /// </summary>
        public ConfigurationGroupInfoViewModel SintralAndSetupGroupInfoViewModel =>
            this.RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.SintralAndSetup, "SinSetDiaConfigSintralExpander");

        /// <summary>
        /// Gets the information viewModel for the group <see cref="ConfigurationGroup.SintralWarp"/>.
        /// </summary>
        public ConfigurationGroupInfoViewModel SintralWarpGroupInfoViewModel =>
            this.RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.SintralWarp, "WarpDiaConfigSintralExpander");

        /// <summary>
        /// Gets the information viewModel for the group <see cref="ConfigurationGroup.SintralSize"/>.
        /// </summary>
        public ConfigurationGroupInfoViewModel SintralSizeGroupInfoViewModel =>
            this.RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.SintralSize, "SizeDiaConfigSintralExpander");

        /// <summary>
        /// Gets the maximum value for warp kp thread tension.
        /// </summary>
        [UsedImplicitly]
        public short MaximumWmKp => ValueRanges.ConfigurationData_WmKP_MaxValue;

        /// <summary>
        /// Gets the maximum value for warp p thread tension.
        /// </summary>
        [UsedImplicitly]
        public short MaximumWmP => ValueRanges.ConfigurationData_WmP_MaxValue;

        /// <summary>
        /// Gets the minimum value for warp kp thread tension.
        /// </summary>
        [UsedImplicitly]
        public short MinimumWmKp => ValueRanges.ConfigurationData_WmKP_MinValue;

        /// <summary>
        /// Gets the minimum value for warp p thread tension.
        /// </summary>
        [UsedImplicitly]
        public short MinimumWmP => ValueRanges.ConfigurationData_WmP_MinValue;

        /// <summary>
        /// Gets the global sintral function call viewModel.
        /// </summary>
        public ITableGlobalSintralFunctionCallViewModel TableGlobalSintralFunctionCallViewModel { get; }

        /// <summary>
        /// Gets a value indicating whether this page is edited by the user template editor.
        /// </summary>
        public bool IsUserTemplateEditor => Phx.Components.Infrastructure.ApplicationSettings.ApplicationKind == ApplicationKind.UserTemplateEditor;

        /// <summary>
        /// Gets a value indicating whether the size group is enabled for the current comb and clamp setup.
        /// </summary>
        public bool IsSizeGroupEnabled
        {
            // On each read: neither comb nor clamp gives true; comb and clamp together give true
            // unless the comb thread view model is a definition module; every other combination,
            // including clamp alone, gives false. Nothing is cached, which is why other members
            // only raise its change notification.
            get
            {
                var combClampPage = this.ParentViewModel.CombClampPageViewModel;
                if (!combClampPage.UseComb && !combClampPage.UseClamp)
                {
                    return true;
                }

                if (combClampPage.UseComb && combClampPage.UseClamp && !combClampPage.CombThreadViewModel.IsCombThreadDefinitionModule)
                {
                    return true;
                }

                if (!combClampPage.UseComb && combClampPage.UseClamp && !combClampPage.CombThreadViewModel.IsCombThreadDefinitionModule)
                {
                    var combType = this.PatternProject.PatternCollection?.MachineData.Attrib.Comb.TypeId;
                    return false; // other version: combType == CombType.ClampOnly || combType == CombType.ClampOnlyWide (no clamp-only comb types here)
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the edit values command.
        /// </summary>
        public Microsoft.Xaml.Behaviors.Core.ActionCommand EditValuesCommand { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="SintralAndSetupGroupInfoViewModel"/> group should be expanded or collapsed.
        /// </summary>
        public bool IsSintralSetupSettingsExpanded
        {
            get => this.isSintralSetupSettingsExpanded;
            set
            {
                // Change notification is raised only when the value actually changes.
                if (this.IsSintralSetupSettingsExpanded != value)
                {
                    this.isSintralSetupSettingsExpanded = value;
                    this.OnPropertyChanged(() => this.IsSintralSetupSettingsExpanded);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="SintralWarpGroupInfoViewModel"/> group should be expanded or collapsed.
        /// </summary>
        public bool IsSintralWarpGroupExpanded
        {
            get => this.isSintralWarpGroupExpanded;
            set
            {
                if (this.IsSintralWarpGroupExpanded != value)
                {
                    this.isSintralWarpGroupExpanded = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="SintralSizeGroupInfoViewModel"/> group should be expanded or collapsed.
        /// </summary>
        public bool IsSintralSizeGroupExpanded
        {
            get => this.isSintralSizeGroupExpanded;
            set
            {
                if (this.IsSintralSizeGroupExpanded != value)
                {
                    this.isSintralSizeGroupExpanded = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <inheritdoc/>
        public override void Cleanup()
        {
            // Mirrors the constructor's subscriptions. The per-pattern loop runs over the
            // collection's current members, which the collection handler has kept subscribed,
            // before that handler itself is removed.
            this.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged -= this.OnMachineExchange;
            this.PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationChanged -= ConfigurationDataViewModelOnConfigurationChanged;
            foreach (var singlePattern in this.PatternCollectionViewModel.AllSinglePatternCollection)
            {
                singlePattern.ConfigurationDataViewModel.ConfigurationChanged -= ConfigurationDataViewModelOnConfigurationChanged;
            }

            this.PatternCollectionViewModel.AllSinglePatternCollection.RemoveCollectionChanged(this.OnSinglePatternCollectionChanged);
        }

        /// <inheritdoc />
        public override void UpdateAfterConfigurationChanged(EventArgs<IConfigurationDataViewModel, ConfigurationProperties> eventArgs)
        {
            // Only a stitch length change concerns this page; every other configuration property
            // is ignored here.
            if (eventArgs.SecondArgument == ConfigurationProperties.StitchLengthInMM)
            {
                this.UpdateIsStitchLengthInMm();
            }
        }

        /// <summary>
        /// Returns false and changes nothing when the node is null or not named
        /// ConfigurationSintralPageSettings. Otherwise it returns true even if no attribute
        /// matched; missing attributes keep the current value and unknown attributes are skipped.
        /// </summary>
        internal bool LoadUiSettings(XElement xmlNode)
        {
            if (xmlNode == null)
            {
                return false;
            }

            if (xmlNode.Name.LocalName != "ConfigurationSintralPageSettings")
            {
                return false;
            }

            foreach (XAttribute attribute in xmlNode.Attributes())
            {
                switch (attribute.Name.LocalName)
                {
                    case nameof(this.IsSintralSetupSettingsExpanded):
                        // Writes the backing field directly through out, so no change notification
                        // is raised for bound views. bool.TryParse accepts "True" or "false" in
                        // any case; a malformed value such as "yes" stores false and collapses the
                        // group.
                        _ = bool.TryParse(attribute.Value, out this.isSintralSetupSettingsExpanded);
                        break;
                    case nameof(this.IsSintralWarpGroupExpanded):
                        _ = bool.TryParse(attribute.Value, out this.isSintralWarpGroupExpanded);
                        break;
                    case nameof(this.IsSintralSizeGroupExpanded):
                        _ = bool.TryParse(attribute.Value, out this.isSintralSizeGroupExpanded);
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Produces the element name LoadUiSettings checks for. bool.ToString writes "True" or
        /// "False", which bool.TryParse reads back, so a save followed by a load restores all three
        /// flags.
        /// </summary>
        public XElement SaveUiSettings() => new XElement(
            "ConfigurationSintralPageSettings",
            new XAttribute(nameof(this.IsSintralSetupSettingsExpanded), this.IsSintralSetupSettingsExpanded.ToString()),
            new XAttribute(nameof(this.IsSintralWarpGroupExpanded), this.IsSintralWarpGroupExpanded.ToString()),
            new XAttribute(nameof(this.IsSintralSizeGroupExpanded), this.IsSintralSizeGroupExpanded.ToString()));

        /// <inheritdoc />
        public override void OnLanguageChanged()
        {
            // Only the cycle switch list holds translated labels, because the size lists turn
            // translation off. The null-conditional skips the refresh when the list has never been
            // built.
            base.OnLanguageChanged();
            this.cycleSwitchSetup2Collection?.ForEach(i => i.UpdateString());
        }

        /// <summary>
        /// Like UpdateConfiguration, this only notifies IsSizeGroupEnabled, which is recomputed
        /// from the comb and clamp page on the next read.
        /// </summary>
        public void RefreshConfiguration()
        {
            this.OnPropertyChanged(() => this.IsSizeGroupEnabled);
        }

        protected override void UpdateConfiguration()
        {
            this.OnPropertyChanged(() => this.IsSizeGroupEnabled);
        }

        /// <inheritdoc/>
        protected sealed override void InitRegionizedConfigurationItems()
        {
            // Each call registers one item that a property of this page reads back from
            // RegionizedConfigurations; the combo wrapper properties return null when their item
            // is missing or has another type.
            this.RegionizedConfigurations.InitDoGroupTransferRowsVm(this);
            this.RegionizedConfigurations.InitDoMinimizeSintralByFunctionVm(this);
            this.RegionizedConfigurations.InitCycleSwitchInSintralSetup2Vm(this);
            this.RegionizedConfigurations.InitIsWarpUsingSwingingVm(this);
            this.RegionizedConfigurations.InitIsSizeTableCorrectionOnVm(this);
            this.RegionizedConfigurations.InitSizeTableCycleVm(this);
            this.RegionizedConfigurations.InitSizeTableCorrectionLeftVm(this);
            this.RegionizedConfigurations.InitSizeTableCorrectionRightVm(this);
            this.RegionizedConfigurations.InitSizeTableHelpCounterLeft1Vm(this);
            this.RegionizedConfigurations.InitSizeTableHelpCounterLeft2Vm(this);
            this.RegionizedConfigurations.InitSizeTableHelpCounterLeft3Vm(this);
            this.RegionizedConfigurations.InitSizeTableHelpCounterRight1Vm(this);
            this.RegionizedConfigurations.InitSizeTableHelpCounterRight2Vm(this);
            this.RegionizedConfigurations.InitSizeTableHelpCounterRight3Vm(this);
        }

        /// <summary>
        /// Keeps per-pattern subscriptions in step with the collection for Add and Remove actions:
        /// each added pattern gains one handler and each removed pattern loses one.
        /// </summary>
        private void OnSinglePatternCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
            {
                // OfType skips any item that is not a single pattern view model; a null NewItems
                // list is guarded above.
                foreach (var singlePattern in e.NewItems.OfType<ISinglePatternDataViewModel>())
                {
                    singlePattern.ConfigurationDataViewModel.ConfigurationChanged += ConfigurationDataViewModelOnConfigurationChanged;
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
            {
                foreach (var singlePattern in e.OldItems.OfType<ISinglePatternDataViewModel>())
                {
                    singlePattern.ConfigurationDataViewModel.ConfigurationChanged -= ConfigurationDataViewModelOnConfigurationChanged;
                }
            }
        }

        /// <summary>
        /// Four choices in display order, each with a resource key as its label; unlike the size
        /// lists, these items leave translation untouched.
        /// </summary>
        private void InitializeCycleSwitchForSetupCollection()
        {
            this.cycleSwitchSetup2Collection = new List<ComboItem<CycleSwitchInSintral>>()
            {
                new ComboItem<CycleSwitchInSintral>
                {
                    Value = CycleSwitchInSintral.BeforeStart,
                    Resource = "SetBeforeStartDiaConfigSintralCheckbox",
                },
                new ComboItem<CycleSwitchInSintral>
                {
                    Value = CycleSwitchInSintral.AfterStart,
                    Resource = "SetAfterStartDiaConfigSintralCheckbox",
                },
                new ComboItem<CycleSwitchInSintral>
                {
                    Value = CycleSwitchInSintral.AsComment,
                    Resource = "SetAsCommentDiaConfigSintralCheckbox",
                },
                new ComboItem<CycleSwitchInSintral>
                {
                    Value = CycleSwitchInSintral.None,
                    Resource = "Set2NotInSinDiaConfigSintralCheckbox",
                },
            };
        }

        private void InitializeSizeTableCycleCollection()
        {
            // Builds 58 entries: 15 for cycles 2 to 16, then 43 for 55 to 97.
            this.sizeTableCycleCollection = new List<ComboItem<short>>();
            for (short i = 2; i <= 16; i++)
            {
                // Plain cycle numbers keep their value: i = 5 gives value 5 and label RS5.
                this.sizeTableCycleCollection.Add(new ComboItem<short>
                {
                    Value = i,
                    Resource = $"RS{i}",
                    UseTranslation = false,
                });
            }

            // Offset by 1000 so these values cannot collide with 2 to 16: i = 55 gives value 1055
            // and label #55, and i = 97 gives 1097.
            for (short i = 55; i <= 97; i++)
            {
                // These numbers are not translated,
                this.sizeTableCycleCollection.Add(new ComboItem<short>
                {
                    Value = (short)(1000 + i),
                    Resource = $"#{i}",
                    UseTranslation = false,
                });
            }
        }

        private void InitializeSizeTableHelpCounterCollection()
        {
            // The list starts with a value-0 entry with an empty label, then adds 30 numbered
            // entries, 31 in total.
            this.sizeTableHelpCounterCollection = new List<ComboItem<short>>
            {
                new ComboItem<short>
                {
                    Value = 0,
                    Resource = string.Empty,
                    UseTranslation = false,
                },
            };

            // Uses the same 1000 offset as the cycle list: i = 60 gives value 1060 and label #60,
            // up to 1089, a subrange of the cycle list's 1055 to 1097 values.
            for (short i = 60; i <= 89; i++)
            {
                // These numbers are not translated,
                this.sizeTableHelpCounterCollection.Add(new ComboItem<short>
                {
                    Value = (short)(1000 + i),
                    Resource = $"#{i}",
                    UseTranslation = false,
                });
            }
        }

        private void OnEditValuesCommandExecute()
        {
            // The service is looked up when the command executes, not at construction; the
            // null-conditional covers a missing application service as well as a missing tool
            // window manager.
            var toolWindowManagerService = Phx.DependencyInjectionFactory.GetInstance<IApplicationService>()?.ToolWindowManagerService;
            if (toolWindowManagerService is null)
            {
                // Without a manager, the command does nothing and reports nothing.
                return;
            }

            toolWindowManagerService.ShowSintralGlobalFunction();
        }

        private void ConfigurationDataViewModelOnConfigurationChanged(object sender, EventArgs<ConfigurationProperties> e)
        {
            if (false /* other version: e.Argument == ConfigurationProperties.Comb
                || e.Argument == ConfigurationProperties.Clamp
                || e.Argument == ConfigurationProperties.CombType (no such properties here) */)
            {
                this.OnPropertyChanged(() => this.IsSizeGroupEnabled);
            }
        }

        /// <summary>
        /// Re-raises IsSizeGroupEnabled after a machine exchange so bindings re-read the comb and
        /// clamp state.
        /// </summary>
        private void OnMachineExchange(object sender, EventArgs e)
        {
            this.OnPropertyChanged(() => this.IsSizeGroupEnabled);
        }

        /// <summary>
        /// Raises the change for IsStitchLengthInMm, whose value is read from the collection
        /// configuration; UpdateAfterConfigurationChanged calls it when StitchLengthInMM changes.
        /// </summary>
        public void UpdateIsStitchLengthInMm() => this.OnPropertyChanged(() => this.IsStitchLengthInMm);
    }
}
