/*
 * Backs one page of a configuration dialog: it exposes regionized configuration items and group
 * headers taken from the inherited RegionizedConfigurations store, plus a set of expander flags
 * that control which groups are open. The constructor runs InitRegionizedConfigurationItems, which
 * calls one Init...Vm(this) method per item, and the item getters below then read those items back
 * from the same store on every access. The expander flags live in private fields that start
 * expanded (except variable stitch length) and are round-tripped through an XML element by
 * LoadUiSettings and SaveUiSettings. The yarn length control working-mode combo list is built
 * lazily, attached to its item each time the item is read, and re-translated on language change.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;
using Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.Sections
{
    /// <summary>
    /// View model for the further page of the designer configuration dialog.
    /// </summary>
    [HelpTopic(HelpTopicId.DiaLgDesConfigMoreCont)]
    public class FurtherPageViewModel : SectionViewModelBase
    {
        #region Fields

        /// <summary>
        /// Flag indicating, which group rows in auto takedown is expanded.
        /// </summary>
        private bool isRackingPerStrokeExpanded = true;

        /// <summary>
        /// Flag indicating, which group optimize stroke is expanded.
        /// </summary>
        private bool isStrokeOptimizationExpanded = true;

        /// <summary>
        /// Flag indicating, whether the group inverse plating is expanded.
        /// </summary>
        private bool isInversePlatingExpanded = true;

        /// <summary>
        /// ViewModel for the combobox yarn length control
        /// </summary>
        private List<ComboItem<YarnLengthControlWorkingMode>> yarnLengthControlWorkingModeCollection;

        /// <summary>
        /// Flag indicating, whether the group separate pattern areas is expanded.
        /// </summary>
        private bool isSeparateRowsWithPatternAreasExpanded = true;

        /// <summary>
        /// Flag indicating, whether the group variable stitch length is expanded.
        /// </summary>
        private bool isVariableStitchLengthExpanded;

        /// <summary>
        /// Flag indicating, whether the group yarn length control is expanded.
        /// </summary>
        private bool isYarnLengthControlExpanded = true;

        /// <summary>
        /// Group indicating, whether to show the combi and waz
        /// </summary>
        private bool isWazExpanded = true;

        /// <summary>
        /// Group indicating, whether to show all other settings
        /// </summary>
        private bool isFurtherExpanded = true;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parentViewModel">Containing ViewModel</param>
        /// <param name="initialConfig">Initial configuration</param>
        public FurtherPageViewModel(ConfigurationViewModel parentViewModel, IConfigurationData initialConfig)
            : base(parentViewModel, initialConfig)
        {
            // The override is sealed, so this call from the constructor always dispatches to this
            // class's implementation and never to an override in a further subclass whose fields
            // would not yet be initialized.
            InitRegionizedConfigurationItems();
        }

        #region public properties
        /// <summary>
        /// Gets the ResourceString that represents the tab header text.
        /// </summary>
        public override ResourceString TabName => Translation["MoreDiaConfigTab"];

        /// <inheritdoc />
        public override ConfigurationSectionInfoViewModel ConfigurationSectionInfoViewModel => RegionizedConfigurations.GetSectionViewModel(ConfigurationSection.Further, "MoreDiaConfigTab");

        /// <summary>
        /// Each group header getter makes a fresh GetGroupViewModel call on every read, passing the
        /// group enum and the resource key for its caption; nothing is cached in this class.
        /// </summary>
        public ConfigurationGroupInfoViewModel SeparateKnitAreasGroupInfoViewModel => RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.SeparateKnitAreas, "ResolveRowsDiaConfigMoreRowExpander");

        public ConfigurationGroupInfoViewModel YlcGroupInfoViewModel => RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.Ylc, "YLCDiaConfigMoreYLCExpander");

        public ConfigurationGroupInfoViewModel TakeDownGroupInfoViewModel => RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.TakeDown, "ConfigMoreCombiWAZExpander");

        public ConfigurationGroupInfoViewModel FurtherGroupInfoViewModel => RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.Further, "Config_Label_Further");

        #region Rows
        /// <summary>
        /// The item getters only forward to RegionizedConfigurations, so what they return depends
        /// on the matching Init...Vm(this) call having run in InitRegionizedConfigurationItems.
        /// </summary>
        public RegionizedConfigurationItemViewModel<bool> DoEqualizeRackingOnStroke => RegionizedConfigurations.DoEqualizeRackingOnStroke;

        public RegionizedConfigurationItemViewModel<EqualizeRackingKind> EqualizeRackingOnStrokeInSingleBedKnitting => RegionizedConfigurations.EqualizeRackingOnStrokeInSingleBedKnitting;

        public RegionizedConfigurationItemViewModel<bool> DoOptimizeStrokeOnSecondTechRun => RegionizedConfigurations.DoOptimizeStrokeOnSecondTechRun;

        public RegionizedConfigurationItemViewModel<bool> DoOptimizeStrokeOnTechRun => RegionizedConfigurations.DoOptimizeStrokeOnTechRun;

        /// <summary>
        /// The exposed name ValueNpjp differs from the store's member NpjP; bindings must use the
        /// name on this class.
        /// </summary>
        public RegionizedConfigurationItemViewModel<ushort> ValueNpjp => RegionizedConfigurations.NpjP;

        /// <summary>
        /// Pairs with ValueNpjp above; both belong to the Npj group whose header is
        /// NpjGroupInfoViewModel.
        /// </summary>
        public RegionizedConfigurationItemViewModel<ushort> ValueNpjn => RegionizedConfigurations.NpjN;

        public RegionizedConfigurationItemViewModel<bool> IsLockYarnAreaFixationWeft => RegionizedConfigurations.IsLockYarnAreaFixationWeft;

        /// <summary>
        /// Computed on every read from the machine data reached through the parent view model, not
        /// stored; views learn of changes only through the notification raised in
        /// UpdateAfterConfigurationChanged.
        /// </summary>
        public bool IsPresserFootWAvailable
        {
            // True when the machine reports control data of kind PresserFootW, or when its system
            // attribute IsADF is set; either one alone is enough.
            get { return ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.IsControlDataAvailable(ControlDataKind.PresserFootW)
                        || ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.System.IsADF; }
        }
        #endregion

        #region YarnLengthControl rows
        /// <summary>
        /// Combines the stored working-mode item with the combo list that this class owns, so the
        /// list is supplied at read time rather than at initialization.
        /// </summary>
        public RegionizedConfigurationComboItemViewModel<YarnLengthControlWorkingMode> YarnLengthControlWorkingModeInstruction
        {
            get
            {
                // The store's item is cast with "as"; if it is not a combo item view model of this
                // enum type, the result is null and the getter returns null without attaching a
                // list.
                var varReconfigurationComboItemViewModel = RegionizedConfigurations.YarnLengthControlWorkingMode as RegionizedConfigurationComboItemViewModel<YarnLengthControlWorkingMode>;
                if (varReconfigurationComboItemViewModel != null)
                {
                    // Assigned on every read, not just the first; the same list instance is reused
                    // because YarnLengthControlWorkingModeCollection only builds it once.
                    varReconfigurationComboItemViewModel.ComboItemCollection = YarnLengthControlWorkingModeCollection;
                }
                return varReconfigurationComboItemViewModel;
            }
        }

        /// <summary>
        /// Lazily creates the list on first access; later reads return the same instance, which is
        /// what OnLanguageChanged refreshes in place.
        /// </summary>
        public IList<ComboItem<YarnLengthControlWorkingMode>> YarnLengthControlWorkingModeCollection
        {
            get
            {
                // The field is null until first read, so OnLanguageChanged can skip the refresh
                // when the combo was never shown.
                if (yarnLengthControlWorkingModeCollection == null)
                {
                    InitializeYarnLengthControlWorkingModeCollections();
                }

                return yarnLengthControlWorkingModeCollection;
            }
        }

        /// <summary>
        /// The description items are separate entries in the store, each set up by its own
        /// Init...DescriptionVm call, so a value and its description can be registered
        /// independently.
        /// </summary>
        public RegionizedConfigurationItemViewModel<string> YarnLengthControlWorkingModeDescription => RegionizedConfigurations.YarnLengthControlWorkingModeDescription;

        public RegionizedConfigurationItemViewModel<short> YarnLengthControlCorrectionAllWheels => RegionizedConfigurations.YarnLengthControlCorrectionAllWheels;

        public RegionizedConfigurationItemViewModel<string> YarnLengthControlCorrectionAllWheelsDescription => RegionizedConfigurations.YarnLengthControlCorrectionAllWheelsDescription;

        public RegionizedConfigurationItemViewModel<ushort> YarnLengthControlMaxDeviationPerRow => RegionizedConfigurations.YarnLengthControlMaxDeviationPerRow;

        public RegionizedConfigurationItemViewModel<string> YarnLengthControlMaxDeviationPerRowDescription => RegionizedConfigurations.YarnLengthControlMaxDeviationPerRowDescription;

        public RegionizedConfigurationItemViewModel<short> YarnLengthControlCorrectionOriginal => RegionizedConfigurations.YarnLengthControlCorrectionOriginal;

        public RegionizedConfigurationItemViewModel<string> YarnLengthControlCorrectionOriginalDescription => RegionizedConfigurations.YarnLengthControlCorrectionOriginalDescription;

        public RegionizedConfigurationItemViewModel<short> YarnLengthControlMinDistanceOriginal => RegionizedConfigurations.YarnLengthControlMinDistanceOriginal;

        /// <summary>
        /// The ChangedNeedles variant is a separate store entry from
        /// YarnLengthControlMinDistanceOriginal, with its own Init call.
        /// </summary>
        public RegionizedConfigurationItemViewModel<short> YarnLengthControlMinDistanceOriginalChangedNeedles =>
            RegionizedConfigurations.YarnLengthControlMinDistanceOriginalChangedNeedles;

        public RegionizedConfigurationItemViewModel<string> YarnLengthControlMinDistanceOriginalDescription => RegionizedConfigurations.YarnLengthControlMinDistanceOriginalDescription;
        #endregion

        #region YdOptPositions row
        /// <summary>
        /// Gets the maximal count of Yd optimization positions.
        /// </summary>
        [UsedImplicitly]
        public ushort MaxCountYdOptPositions => ValueRanges.ConfigurationData_YdOptPositions_MaxValue;

        /// <summary>
        /// Gets the minimal count of Yd optimization positions.
        /// </summary>
        [UsedImplicitly]
        public ushort MinCountYdOptPositions => ValueRanges.ConfigurationData_YdOptPositions_MinValue;
        #endregion

        /// <summary>
        /// Initialized second in InitRegionizedConfigurationItems, right after
        /// DoEqualizeRackingOnStroke.
        /// </summary>
        public RegionizedConfigurationItemViewModel<bool> UseMiddleRacking => RegionizedConfigurations.UseMiddleRacking;

        /// <summary>
        /// Group indicating, which group rows in auto takedown is expanded.
        /// </summary>
        public bool IsRackingPerStrokeExpanded
        {
            get
            {
                return isRackingPerStrokeExpanded;
            }

            set
            {
                // Writes only when the value changes, so bindings receive no notification for a
                // write that leaves the flag as it was.
                if (IsRackingPerStrokeExpanded != value)
                {
                    isRackingPerStrokeExpanded = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets / sets, whether optimize stroke is expanded.
        /// </summary>
        public bool IsStrokeOptimizationExpanded
        {
            get
            {
                return isStrokeOptimizationExpanded;
            }

            set
            {
                if (IsStrokeOptimizationExpanded != value)
                {
                    isStrokeOptimizationExpanded = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets / sets, whether inverse plating is expanded.
        /// </summary>
        public bool IsInversePlatingExpanded
        {
            get
            {
                return isInversePlatingExpanded;
            }

            set
            {
                if (isInversePlatingExpanded != value)
                {
                    isInversePlatingExpanded = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Group indicating, which group separate pattern areas is expanded.
        /// </summary>
        public bool IsSeparateRowsWithPatternAreasExpanded
        {
            get
            {
                return isSeparateRowsWithPatternAreasExpanded;
            }

            set
            {
                if (IsSeparateRowsWithPatternAreasExpanded != value)
                {
                    isSeparateRowsWithPatternAreasExpanded = value;
                    // Uses the expression overload to name the property, unlike the setters above
                    // that call OnAutoPropertyChanged; both guard with an equality check first.
                    OnPropertyChanged(() => IsSeparateRowsWithPatternAreasExpanded);
                }
            }
        }

        /// <summary>
        /// Gets / sets, whether the group variable stitch length is expanded.
        /// </summary>
        public bool IsVariableStitchLengthExpanded
        {
            get
            {
                return isVariableStitchLengthExpanded;
            }

            set
            {
                // Starts false from the field default, and it is not written by SaveUiSettings nor
                // read by LoadUiSettings, so each new instance opens with this group collapsed.
                if (IsVariableStitchLengthExpanded != value)
                {
                    isVariableStitchLengthExpanded = value;
                    OnPropertyChanged(() => IsVariableStitchLengthExpanded);
                }
            }
        }

        /// <summary>
        /// Group indicating, which group yarn length control is expanded.
        /// </summary>
        public bool IsYarnLengthControlExpanded
        {
            get
            {
                return isYarnLengthControlExpanded;
            }

            set
            {
                if (IsYarnLengthControlExpanded != value)
                {
                    isYarnLengthControlExpanded = value;
                    OnPropertyChanged(() => IsYarnLengthControlExpanded);
                }
            }
        }

        /// <summary>
        /// Unlike the guarded setters above, this setter stores and raises the notification on
        /// every write, including writes of the current value.
        /// </summary>
        public bool IsWazExpanded
        {
            get
            {
                return isWazExpanded;
            }

            set
            {
                isWazExpanded = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Same pattern as IsWazExpanded: no equality check before the notification.
        /// </summary>
        public bool IsFurtherExpanded
        {
            get
            {
                return isFurtherExpanded;
            }

            set
            {
                isFurtherExpanded = value;
                OnAutoPropertyChanged();
            }
        }


        /// <summary>
        /// Set up by InitIkatNeedleCountForSystemSplitVm alongside the pattern area split
        /// instruction.
        /// </summary>
        public RegionizedConfigurationItemViewModel<ushort> IkatNeedleCountForSystemSplit => RegionizedConfigurations.IkatNeedleCountForSystemSplit;

        /// <summary>
        /// Gets the pattern area split instruction from the configuration
        /// </summary>
        public RegionizedConfigurationItemViewModel<SeparatePatternAreasInstruction> SeparatePatternAreasInstruction => RegionizedConfigurations.SeparatePatternAreasInstruction;



        /// <summary>
        /// The TakeDownInEmptyStrokes item is registered by
        /// InitTakeDownInEmptyStrokesInstructionVm; the Init name and the property name differ.
        /// </summary>
        public RegionizedConfigurationItemViewModel<TakeDownInEmptyStrokesKind> TakeDownInEmptyStrokes => RegionizedConfigurations.TakeDownInEmptyStrokes;

        public RegionizedConfigurationItemViewModel<bool> IsSwitchOffFabriceSensorOnW0 => RegionizedConfigurations.IsSwitchOffFabriceSensorOnW0;

        public RegionizedConfigurationItemViewModel<bool> KnitTuckWithNonLoopSunkenTuck => RegionizedConfigurations.KnitTuckWithNonLoopSunkenTuck;

        /// <summary>
        /// Header for the racking-per-stroke group; its open state is the separately stored
        /// IsRackingPerStrokeExpanded flag.
        /// </summary>
        public ConfigurationGroupInfoViewModel OptimizeRackingGroupInfoViewModel => RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.OptimizeRacking, "RackingStrokeDiaConfigOptiExpander");

        public ConfigurationGroupInfoViewModel OptimizeStrokeGroupInfoViewModel => RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.OptimizeStroke, "OptiStrokeDiaConfigOptiExpander");

        /// <summary>
        /// Header for inverse plating; open state is IsInversePlatingExpanded.
        /// </summary>
        public ConfigurationGroupInfoViewModel InversePlatingViewModel => RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.InversePlating, "ComponentControls_ConfigurationControl_ExpanderCaptionInversePlating");

        public ConfigurationGroupInfoViewModel NpjGroupInfoViewModel => RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.Npj, "VariableStitchLengthDiaConfigMoreVariableMLExpander");
        #endregion
        /// <summary>
        /// Loads the UI settings from the specified xml.
        /// </summary>
        /// <param name="xmlNode">The xml.</param>
        /// <returns>True, if loaded correctly</returns>
        internal bool LoadUiSettings(XElement xmlNode)
        {
            // A null element is rejected without touching any flag, so the current values,
            // initially the field defaults, stay in force.
            if (xmlNode == null)
            {
                return false;
            }
            // Only an element named exactly as SaveUiSettings writes it is accepted; the
            // comparison uses the local name, so a namespace on the element does not prevent a
            // match.
            if (xmlNode.Name.LocalName != "ConfigurationFurtherPageSettings")
            {
                return false;
            }
            // Attributes are matched by local name and unknown ones are ignored; a flag whose
            // attribute is absent keeps its current value.
            foreach (var varAttribute in xmlNode.Attributes())
            {
                switch (varAttribute.Name.LocalName)
                {
                    case "IsSeparateRowsWithPatternAreasExpanded":
                        // bool.TryParse sets the out field to false when parsing fails, so an
                        // unreadable value collapses the group, e.g. "yes" gives false, while
                        // "True" or "false" are read case-insensitively.
                        bool.TryParse(varAttribute.Value, out isSeparateRowsWithPatternAreasExpanded);
                        break;
                    case "IsRackingPerStrokeExpanded":
                        // Writes the backing field directly, bypassing the setter, so no
                        // property-changed notification is raised during loading.
                        bool.TryParse(varAttribute.Value, out isRackingPerStrokeExpanded);
                        break;
                    case "IsStrokeOptimizationExpanded":
                        bool.TryParse(varAttribute.Value, out isStrokeOptimizationExpanded);
                        break;
                    case "IsInversePlatingExpanded":
                        bool.TryParse(varAttribute.Value, out isInversePlatingExpanded);
                        break;
                    case "IsYarnLengthControlExpanded":
                        bool.TryParse(varAttribute.Value, out isYarnLengthControlExpanded);
                        break;
                    // Covers the combi and takedown group; its header is
                    // TakeDownGroupInfoViewModel.
                    case "IsWazExpanded":
                        bool.TryParse(varAttribute.Value, out isWazExpanded);
                        break;
                    case "IsFurtherExpanded":
                        bool.TryParse(varAttribute.Value, out isFurtherExpanded);
                        break;
                }
            }
            // Returns true once the element name matches, even if no attribute was recognized or
            // every parse failed.
            return true;
        }

        /// <summary>
        /// Saves the ui settings.
        /// </summary>
        /// <returns>The xml container for the saved data</returns>
        public XElement SaveUiSettings()
        {
            // The element name and attribute names match the strings LoadUiSettings switches on;
            // bool.ToString yields "True" or "False", which bool.TryParse reads back, so a saved
            // element reloads to the same seven flags regardless of attribute order.
            return new XElement(
                "ConfigurationFurtherPageSettings",
                new XAttribute(
                    "IsRackingPerStrokeExpanded",
                    IsRackingPerStrokeExpanded.ToString()),
                new XAttribute(
                    "IsStrokeOptimizationExpanded",
                    IsStrokeOptimizationExpanded.ToString()),
                new XAttribute(
                    "IsYarnLengthControlExpanded",
                    IsYarnLengthControlExpanded.ToString()),
                new XAttribute(
                    "IsWazExpanded",
                    IsWazExpanded.ToString()),
                new XAttribute(
                    "IsFurtherExpanded",
                    IsFurtherExpanded.ToString()),
                new XAttribute(
                    "IsSeparateRowsWithPatternAreasExpanded",
                    IsSeparateRowsWithPatternAreasExpanded.ToString()),
                new XAttribute(
                    "IsInversePlatingExpanded",
                    IsInversePlatingExpanded.ToString()));
        }

        #region overrides
        /// <summary>
        /// Raises the language changed.
        /// </summary>
        public override void OnLanguageChanged()
        {
            // The base call runs first, then the working-mode combo texts are refreshed.
            base.OnLanguageChanged();
            // The null-conditional skips the refresh when the list has never been built; when it
            // exists, each item's UpdateString runs on the same list instance that is attached to
            // the combo item.
            yarnLengthControlWorkingModeCollection?.ForEach(i => i.UpdateString());
        }

        /// <summary>
        /// Updates the Configuration object after displayed values are modified.
        /// </summary>
        protected override void UpdateConfiguration()
        {
        }

        /// <summary>
        /// Updates the view model after the underlying model has been changed.
        /// (Server only)
        /// </summary>
        /// <param name="eventArgs">EventArgs containing the source object and
        /// the properties of the underlying model that have been modified.</param>
        public override void UpdateAfterConfigurationChanged(EventArgs<IConfigurationDataViewModel, ConfigurationProperties> eventArgs)
        {
            // The event arguments are not inspected: any configuration change re-raises the
            // notification for the machine-derived flag, and no other property is re-announced
            // here.
            OnPropertyChanged(() => IsPresserFootWAvailable);
        }
        #endregion

        #region protected functions
        protected sealed override void InitRegionizedConfigurationItems()
        {
            // Each call hands this page to the store so the matching item exists before the
            // forwarding getters read it; the order here is the order the items are created.
            RegionizedConfigurations.InitDoEqualizeRackingOnStrokeVm(this);
            RegionizedConfigurations.InitUseMiddleRackingVm(this);
            RegionizedConfigurations.InitEqualizeRackingOnStrokeInSingleBedKnittingVm(this);
            RegionizedConfigurations.InitDoOptimizeStrokeOnTechRunVm(this);
            RegionizedConfigurations.InitDoOptimizeStrokeOnSecondTechRunVm(this);
            RegionizedConfigurations.InitIkatNeedleCountForSystemSplitVm(this);
            RegionizedConfigurations.InitSeparatePatternAreasInstructionVm(this);
            RegionizedConfigurations.InitNpjPVm(this);
            RegionizedConfigurations.InitNpjNVm(this);
            // Creates the working-mode item only; its combo list is attached later by the
            // YarnLengthControlWorkingModeInstruction getter, not here.
            RegionizedConfigurations.InitYarnLengthControlWorkingModeVm(this);
            // Each yarn length control value Init is followed by its Description Init, keeping the
            // value and description pairs together.
            RegionizedConfigurations.InitYarnLengthControlWorkingModeDescriptionVm(this);
            RegionizedConfigurations.InitYarnLengthControlCorrectionAllWheelsVm(this);
            RegionizedConfigurations.InitYarnLengthControlCorrectionAllWheelsDescriptionVm(this);
            RegionizedConfigurations.InitYarnLengthControlMaxDeviationPerRowVm(this);
            RegionizedConfigurations.InitYarnLengthControlMaxDeviationPerRowDescriptionVm(this);
            RegionizedConfigurations.InitYarnLengthControlCorrectionOriginalVm(this);
            RegionizedConfigurations.InitYarnLengthControlCorrectionOriginalDescriptionVm(this);
            RegionizedConfigurations.InitYarnLengthControlMinDistanceOriginalVm(this);
            RegionizedConfigurations.InitYarnLengthControlMinDistanceOriginalChangedNeedlesVm(this);
            RegionizedConfigurations.InitYarnLengthControlMinDistanceOriginalDescriptionVm(this);
            // From here the calls cover the takedown and further groups after all yarn length
            // control items are created.
            RegionizedConfigurations.InitTakeDownInEmptyStrokesInstructionVm(this);
            RegionizedConfigurations.InitIsSwitchOffFabriceSensorOnW0Vm(this);
            RegionizedConfigurations.InitIsLockYarnAreaFixationWeftVm(this);
            RegionizedConfigurations.InitKnitTuckWithNonLoopSunkenTuckVm(this);
        }
        #endregion

        #region private functions
        /// <summary>
        /// Builds the three working-mode combo entries in display order: None, WorkingInMm,
        /// WorkingWithOriginal.
        /// </summary>
        private void InitializeYarnLengthControlWorkingModeCollections()
        {
            // Replaces the field with a new list; the lazy getter calls this only while the field
            // is null, so in practice the list is created once per instance.
            yarnLengthControlWorkingModeCollection = new List<ComboItem<YarnLengthControlWorkingMode>>
            {
                new ComboItem<YarnLengthControlWorkingMode>
                {
                    // Resource holds the translation key for the entry's text; OnLanguageChanged
                    // calls UpdateString on each entry to re-apply it.
                    Value = YarnLengthControlWorkingMode.None,
                    Resource = "ConfigurationControl_ComboBoxItem_YclTabWorkingModeNone"
                },
                new ComboItem<YarnLengthControlWorkingMode>
                {
                    Value = YarnLengthControlWorkingMode.WorkingInMm,
                    Resource = "ConfigurationControl_ComboBoxItem_YclTabWorkingModeWorkingInMm"
                },
                new ComboItem<YarnLengthControlWorkingMode>
                {
                    Value = YarnLengthControlWorkingMode.WorkingWithOriginal,
                    Resource = "ConfigurationControl_ComboBoxItem_YclTabWorkingModeWorkingWithOriginal"
                }
            };
            
        }
        #endregion //private functions
    }
}
