/*
 * Exposes the yarn-carrier settings of a pattern configuration as bindable properties. Most
 * properties forward to per-item view models held in RegionizedConfigurations; a few read and
 * write ConfigurationData or the project configuration directly. Five
 * KnittingActionSelectorViewModel instances let the user pick knitting elements: their
 * SelectionChanged handlers write the picked key into ConfigurationData, and UpdateConfiguration
 * and UpdateAfterConfigurationChanged push stored keys back into them, so keys flow both ways. The
 * constructor creates the selectors, then initializes the regionized items, then attaches handlers
 * and configures the selectors, and Cleanup detaches everything attached. Expander open states are
 * UI-only fields that SaveUiSettings and LoadUiSettings round-trip as XML attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration;
using Phx.Components.ViewModelFactory.Frame;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using Phx.Framework;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.Sections {
    /// <summary>
    /// The page derives from SectionViewModelBase and carries a help topic attribute. TabName and
    /// ConfigurationSectionInfoViewModel use the same translation key, "YarnCarrierDiaConfigTab".
    /// </summary>
    [HelpTopic(HelpTopicId.ConfigurationYarnCarrierDia)]

    public class YarnCarrierPageViewModel : SectionViewModelBase {
        #region Private Fields

        /// <summary>
        /// Unlike the expander fields at the end of the class, these two have no initializer. Their
        /// expanders therefore start closed (false) while the others start open (true), until
        /// LoadUiSettings overrides them.
        /// </summary>
        private bool isYdDistanceToKnittingBorderExpanded;
        private bool isKnitInKeSpaceBetweenExpanded;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// All five selectors share the pattern collection's project data view model.
        /// InitRegionizedConfigurationItems runs before any RegionizedConfigurations item is read.
        /// UpdateOrInitializeKeSelectors runs last, so it reads ConfigurationData after the items
        /// exist and attaches the two remaining selection handlers after the three below.
        /// </summary>
        public YarnCarrierPageViewModel([NotNull] ConfigurationViewModel parentViewModel, IConfigurationData initialConfig) : base(parentViewModel, initialConfig) {
            YgForOpenNeckKnittingActionSelectorViewModel= new KnittingActionSelectorViewModel(PatternCollectionViewModel.PatternProjectDataViewModel);
            KnitYgHomeKnittingActionSelectorViewModel= new KnittingActionSelectorViewModel(PatternCollectionViewModel.PatternProjectDataViewModel);
            BorderFixationRightAndLeftKnittingElementActionSelectorViewModel= new KnittingActionSelectorViewModel(PatternCollectionViewModel.PatternProjectDataViewModel);
            KnitInBetweenPiecesKnittingActionSelectorViewModel = new KnittingActionSelectorViewModel(PatternCollectionViewModel.PatternProjectDataViewModel);
            KnitInYarnCarrierKwActionSelectorViewModel = new KnittingActionSelectorViewModel(PatternCollectionViewModel.PatternProjectDataViewModel);

            // This is a sealed override, so this virtual call from the constructor always reaches
            // the body in this class and never a derived override.
            InitRegionizedConfigurationItems();

            // Three of the five selection handlers are attached here; the handlers for the
            // between-pieces and yarn-carrier Kw selectors are attached at the end of
            // UpdateOrInitializeKeSelectors.
            KnitYgHomeKnittingActionSelectorViewModel.SelectionChanged += YgHomeKeChanged;
            BorderFixationRightAndLeftKnittingElementActionSelectorViewModel.SelectionChanged += BorderFixationRightAndLeftKnittingElementChanged;
            YgForOpenNeckKnittingActionSelectorViewModel.SelectionChanged += YgForOpenNeckKeChanged;

            // While this handler is attached, the machine view model's event holds a reference to
            // this page; Cleanup removes the handler again.
            PatternCollectionViewModel.MachineDataViewModel.MachineExchanged += OnMachineExchange;

            UpdateOrInitializeKeSelectors();
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// The tab name is looked up in Translation on every read rather than stored.
        /// </summary>
        public override ResourceString TabName {
            get { return Translation["YarnCarrierDiaConfigTab"]; }
        }

        /// <summary>
        /// The left operand is the constant false, so the result equals the IsADF flag of the
        /// machine's system attributes.
        /// </summary>
        public bool IsPresserFootWAvailable => false /* other version: ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.IsControlDataAvailable(ControlDataKind.PressureControlUeh) (no such control data kind here) */
                                                    || ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.System.IsADF;

        /// <summary>
        /// The section info comes from RegionizedConfigurations for the YarnCarrier section.
        /// OnMachineExchange re-announces this property so bindings fetch it again for the new
        /// machine.
        /// </summary>
        public override ConfigurationSectionInfoViewModel ConfigurationSectionInfoViewModel => RegionizedConfigurations.GetSectionViewModel(ConfigurationSection.YarnCarrier, "YarnCarrierDiaConfigTab");

        /// <summary>
        /// Regionized items like this one are only readable after InitRegionizedConfigurationItems
        /// has run for this page, which the constructor does first.
        /// </summary>
        public RegionizedConfigurationItemViewModel<ushort> AdditionalDistanceForYcCorrection {
            get { return RegionizedConfigurations.AdditionalDistanceForYcCorrection; }
        }
        public RegionizedConfigurationItemViewModel<bool> CanShiftNeedleActionWhileKnitInRacking {
            get { return RegionizedConfigurations.CanShiftNeedleActionWhileKnitInRacking; }
        }

        /// <summary>
        /// Expander states are UI-only: they never touch ConfigurationData and persist only through
        /// SaveUiSettings. This setter returns early on an unchanged value, so no PropertyChanged
        /// is raised then.
        /// </summary>
        public bool IsCombineYarnCarriersExpanded {
            get => isCombineYarnCarriersExpanded;
            set {
                if(IsCombineYarnCarriersExpanded== value) {
                    return;
                }
                isCombineYarnCarriersExpanded = value;
                OnPropertyChanged(() => IsCombineYarnCarriersExpanded);
            }
        }
        /// <summary>
        /// This setter has no equality check, so it raises PropertyChanged on every assignment,
        /// including one that repeats the current value.
        /// </summary>
        public bool IsKnitInKeSpaceBetweenExpanded {
            get => isKnitInKeSpaceBetweenExpanded;
            set {
                isKnitInKeSpaceBetweenExpanded = value;
                OnPropertyChanged(() => IsKnitInKeSpaceBetweenExpanded);
            }
        }
        /// <summary>
        /// OnAutoPropertyChanged is used here instead of the lambda form of OnPropertyChanged; like
        /// the setter above, it notifies on every assignment.
        /// </summary>
        public bool IsKnitInYarnCarrierExpanded {
            get => isKnitInYarnCarrierExpanded;
            set {
                isKnitInYarnCarrierExpanded = value;
                OnAutoPropertyChanged();
            }
        }
        public bool IsFurtherYarnCarrierExpanded {
            get => isFurtherYarnCarrierExpanded;
            set {
                isFurtherYarnCarrierExpanded = value;
                OnAutoPropertyChanged();
            }
        }
        public bool IsBorderFixationYarnCarrierExpanded {
            get => isBorderFixationYarnCarrierExpanded;
            set {
                isBorderFixationYarnCarrierExpanded = value;
                OnAutoPropertyChanged();
            }
        }
        /// <summary>
        /// The backing field has no initializer, so this expander starts closed unless a saved
        /// setting opens it.
        /// </summary>
        public bool  IsYdDistanceToKnittingBorderExpanded {
            get => isYdDistanceToKnittingBorderExpanded;
            set {
                if(IsYdDistanceToKnittingBorderExpanded== value) {
                    return;
                }
                isYdDistanceToKnittingBorderExpanded= value;
                OnAutoPropertyChanged();
            }
        }

        [UsedImplicitly]
        public IRegionizedConfigurationItemViewModel KnitInBetweenPiecesKe
                    => RegionizedConfigurations.KnitInBetweenPartsKe;

        /// <summary>
        /// Like the other regionized items, the getter returns the item view model itself, so
        /// bindings work on its value rather than on this property.
        /// </summary>
        public RegionizedConfigurationItemViewModel<bool> IsKwWideningCorrection
        {
            get => RegionizedConfigurations.IsKwWideningCorrection;
        }
        public bool IsEmptyCyclesYgHomeExpanded {
            get => isEmptyCyclesYgHomeExpanded;
            set {
                if(IsEmptyCyclesYgHomeExpanded== value) {
                    return;
                }
                isEmptyCyclesYgHomeExpanded = value;
                OnPropertyChanged(() => IsEmptyCyclesYgHomeExpanded);
            }
        }
        public bool IsTakeDownOpenOptionExpanded {
            get => isTakeDownOpenOptionExpanded;
            set {
                if(IsTakeDownOpenOptionExpanded== value) {
                    return;
                }
                isTakeDownOpenOptionExpanded= value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Reads and writes go straight to ConfigurationData. The setter writes and notifies only
        /// when the new value differs from the stored one.
        /// </summary>
        public KnittingInRackingCollect KnittingInRackingCollect {
            get { return ConfigurationData.KnittingInRackingCollect; }
            set {
                if(KnittingInRackingCollect != value) {
                    ConfigurationData.KnittingInRackingCollect = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Follows the same write-through rule as KnittingInRackingCollect: it compares with
        /// ConfigurationData first, so an equal value neither writes nor notifies.
        /// </summary>
        public bool UseKnittingInRacking {
            get { return (ConfigurationData).UseKnittingInRacking; }
            set {
                if((ConfigurationData).UseKnittingInRacking != value) {
                    (ConfigurationData).UseKnittingInRacking = value;
                    OnAutoPropertyChanged();
                }
            }
        }


        /// <summary>
        /// When IsNPJCombineYarnCarriersSupported is false, UpdateAfterConfigurationChanged sets
        /// this item's Value to false. A change of this property also invalidates the yarn-carrier
        /// state so it is recalculated.
        /// </summary>
        public RegionizedConfigurationItemViewModel<bool> IsNPJCombineYarnCarriers {
            get { return RegionizedConfigurations.IsNPJCombineYarnCarriers; }
        }


        public RegionizedConfigurationItemViewModel<bool> IsYcCombineIncludeRowsWithCA {
            get { return RegionizedConfigurations.IsYcCombineIncludeRowsWithCA; }
        }

        /// <summary>
        /// This is true only for machines whose system attribute IsPTS is set. It is re-announced
        /// on every configuration change in UpdateAfterConfigurationChanged.
        /// </summary>
        public bool IsNPJCombineYarnCarriersSupported {
            get { return ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.System.IsPTS; }
        }

        public RegionizedConfigurationItemViewModel<YcCombineKind> YcCombineInstruction {
            get { return RegionizedConfigurations.YcCombineInstruction; }
        }

        /// <summary>
        /// Each group property asks RegionizedConfigurations for the view model of one
        /// ConfigurationGroup, together with a resource key. The lookup runs on every read of the
        /// property.
        /// </summary>
        public ConfigurationGroupInfoViewModel TakeDownMainEmptyRowsGroupInfoViewModel {
            get { return RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.TakeDownMainEmptyRows,
                                                                    "TakeDownDiaConfigMoreVariableMLExpander"); }
        }

        public ConfigurationGroupInfoViewModel CombineYcGroupInfoViewModel {
            get { return RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.CombineYc,
                        "CombineYCDiaConfigMoreCombiYCExpander"); }
        }
        public ConfigurationGroupInfoViewModel TakeDownOpenKwViewModel {
            get { return RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.OpenTakeDownKw,
                                                                    "OpenTakeDownKwExpander"); }
        }
        public ConfigurationGroupInfoViewModel  YcBasePositionGroupInfoViewModel {
            get { return RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.YcBasePosition,
                                                            "StartPositionSenDiaConfigSintralExpander"); }
        }

        public ConfigurationGroupInfoViewModel KnitInGapGroupInfoViewModel {
            get { return RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.KnitInGap,
                                                                    "KnitInEmptySpaceDiaConfigClampExpanderCheckbox"); }
        }

        public ConfigurationGroupInfoViewModel KnitInYarnCarrierViewModel {
            get { return RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.KnitInYarnCarrierKw,
                                                                    "KnitInYarnCarrierExpander"); }
        }
        public ConfigurationGroupInfoViewModel OptimizeYdGroupInfoViewModel {
            get { return RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.OptimizeYd,  "YDDiaConfigOptiExpander"); }
        }

        public ConfigurationGroupInfoViewModel YarnCarrierFurtherGroupInfoViewModel {
            get { return RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.YarnCarrierFurther, "Config_Label_Further"); }
        }

        public ConfigurationGroupInfoViewModel YarnCarrierBorderFixationGroupInfoViewModel {
            get { return RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.YarnCarrierBorderFixation, "Config_Label_BorderFixation"); }
        }

        /// <summary>
        /// Clamping availability comes from the pattern collection's machine data.
        /// OnMachineExchange re-raises change notification for it after a machine swap.
        /// </summary>
        public bool HasMcClamping => PatternProject.PatternCollection.MachineData.Attrib.Clamp.IsClampPossible;

        /// <summary>
        /// A machine counts as having a comb whenever its comb type is anything other than CombNot.
        /// </summary>
        public bool HasComb => PatternProject.PatternCollection.MachineData.Attrib.Comb.TypeId != CombType.CombNot;

        /// <summary>
        /// This is true when a comb is present, or when there is neither a comb nor clamping. For
        /// example, CombNot with clamping possible gives false, and CombNot with no clamping gives
        /// true.
        /// </summary>
        public bool HasCombOrIsTandem => HasComb || (PatternProject.PatternCollection.MachineData.Attrib.Comb.TypeId == CombType.CombNot && !HasMcClamping);

        /// <summary>
        /// The bracketed part only matters when clamping is absent. The result is therefore true if
        /// clamping is possible or the comb type is CombNot, and false only for a machine with a
        /// comb and no clamping.
        /// </summary>
        public bool HasMcClampingOrIsTandem => HasMcClamping || (!HasMcClamping && (PatternProject.PatternCollection.MachineData.Attrib.Comb.TypeId == CombType.CombNot));

        public IRegionizedConfigurationItemViewModel KnitYgHomeKe => RegionizedConfigurations.KnitYgHomeKe;

        public RegionizedConfigurationItemViewModel<UnionKeKeyOrId> BorderFixationRightAndLeftKnittingElement =>
            RegionizedConfigurations.BorderFixationRightAndLeftKnittingElement;

        /// <summary>
        /// The selectors are assigned once in the constructor and never replaced, so these
        /// getter-only properties hold them for the page's lifetime; Cleanup releases them.
        /// </summary>
        public KnittingActionSelectorViewModel KnitYgHomeKnittingActionSelectorViewModel { get; }

        public KnittingActionSelectorViewModel BorderFixationRightAndLeftKnittingElementActionSelectorViewModel { get;}

        public KnittingActionSelectorViewModel KnitInBetweenPiecesKnittingActionSelectorViewModel { get; }

        public KnittingActionSelectorViewModel KnitInYarnCarrierKwActionSelectorViewModel { get; }

        /// <summary>
        /// This exposes the regionized KwKnitToInterspace item, the same stored key that the
        /// KnitInYarnCarrierKw selector reads and writes.
        /// </summary>
        public IRegionizedConfigurationItemViewModel KnitInYarnCarrierKw => RegionizedConfigurations.KwKnitToInterspace;

        public RegionizedConfigurationItemViewModel<UnionKeKeyOrId> YgForOpenNeckKe => RegionizedConfigurations.YgForOpenNeckKe;

        public KnittingActionSelectorViewModel YgForOpenNeckKnittingActionSelectorViewModel { get; }

        public RegionizedConfigurationItemViewModel<bool> DoS0YBeforeMcStop => RegionizedConfigurations.DoS0YBeforeMcStop;

        public RegionizedConfigurationItemViewModel<bool> DoS0YOnMcStart => RegionizedConfigurations.DoS0YOnMcStart;

        public RegionizedConfigurationItemViewModel<string> MessageTextMcStop => RegionizedConfigurations.MessageTextMcStop;

        public RegionizedConfigurationItemViewModel<string> FurtherCommands => RegionizedConfigurations.FurtherCommands;

        public RegionizedConfigurationItemViewModel<bool> IsBorderFixationForMultipleYarnCarriersPerRow
                         => RegionizedConfigurations.IsBorderFixationForMultipleYarnCarriersPerRow;

        public RegionizedConfigurationItemViewModel<ushort> BorderFixationDistance =>
                         RegionizedConfigurations.BorderFixationDistance;

        public RegionizedConfigurationItemViewModel<BorderFixationBehaviourKind> BorderFixationBehaviour =>
                         RegionizedConfigurations.BorderFixationBehaviour;

        public RegionizedConfigurationItemViewModel<byte> KwOpenMainTakeDownWaitingTimeSeconds =>
                         RegionizedConfigurations.KwOpenMainTakeDownWaitingTimeSeconds;

        public RegionizedConfigurationItemViewModel<ushort> KwOpenMainTakeDownAfterNarrowingCount=>
                        RegionizedConfigurations.KwOpenMainTakeDownAfterNarrowingCount;

        public RegionizedConfigurationItemViewModel<bool> DoOptimizeYd => RegionizedConfigurations.DoOptimizeYd;

        public RegionizedConfigurationItemViewModel<ushort> YdDistanceFirstYc => RegionizedConfigurations.YdDistanceFirstYc;

        public RegionizedConfigurationItemViewModel<ushort> YdDistanceYcStaggering => RegionizedConfigurations.YdDistanceYcStaggering;

        /// <summary>
        /// The binding name YDF forwards to the regionized Ydf item.
        /// </summary>
        public RegionizedConfigurationItemViewModel<ushort> YDF => RegionizedConfigurations.Ydf;

        public RegionizedConfigurationComboItemViewModel<KwOpenMainTakeDownKind> KwOpenMainTakeDownKind {
            get {
                // The as cast gives null when the item is not a combo item of this enum type, and
                // the getter then returns null without setting choices. Every successful read
                // assigns the choice list again, and the first read also triggers the lazy build
                // of KwOpenMainTakeDownKindCollection.
                var regionizedConfigurationComboItemViewModel = RegionizedConfigurations.KwOpenMainTakeDownMethod as RegionizedConfigurationComboItemViewModel<KwOpenMainTakeDownKind>;
                if(regionizedConfigurationComboItemViewModel != null) {
                    regionizedConfigurationComboItemViewModel.ComboItemCollection = KwOpenMainTakeDownKindCollection;
                }

                return regionizedConfigurationComboItemViewModel;
            }
        }

        /// <summary>
        /// Built on first read and then cached in the field. The field starts as an empty list, not
        /// null, so the check also builds the choices when the list is still empty.
        /// </summary>
        public IList<ComboItem<KwOpenMainTakeDownKind>> KwOpenMainTakeDownKindCollection {
            get {
                if (kwOpenMainTakeDownKindCollection == null || kwOpenMainTakeDownKindCollection.Count == 0) {
                    InitializeKwOpenMainTakeDownKindCollection();
                }
                return kwOpenMainTakeDownKindCollection;
            }
        }
        public bool IsAutomaticKnitInFromOppositeSide {
            get => PatternCollectionViewModel.ProjectConfigurationData.IsAutomaticKnitInFromOppositeSide;
            set {
                // The guard, the getter and the write all use
                // PatternCollectionViewModel.ProjectConfigurationData, so they share one
                // source here.
                if(PatternCollectionViewModel.ProjectConfigurationData.IsAutomaticKnitInFromOppositeSide!= value) {
                    // The flag write and its change notification both happen inside one
                    // TransactionBlock, opened with a fixed transaction id and true. The using
                    // statement disposes the block when the scope is left, including when an
                    // exception is thrown.
                    using (new TransactionBlock((TransactionId)60150, true)) {
                        PatternCollectionViewModel.ProjectConfigurationData.IsAutomaticKnitInFromOppositeSide=value;
                        OnAutoPropertyChanged();
                    }
                }
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Restores expander states from an element in the format SaveUiSettings writes. It returns
        /// false and changes nothing when the node is null or its local name differs. Otherwise it
        /// returns true, even if no attribute matched. Fields are set directly, so no
        /// PropertyChanged is raised for them.
        /// </summary>
        internal  bool LoadUiSettings(XElement xmlNode) {
            if(xmlNode == null) {
                return false;
            }
            if(xmlNode.Name.LocalName != "ConfigurationYarnCarrierPageSettings") {
                return false;
            }

            // Attributes are matched against property names through nameof, so renaming a property
            // also renames the expected attribute. Attributes whose names match no case fall
            // through the switch and are ignored.
            foreach(var attribute in xmlNode.Attributes()) {
                switch(attribute.Name.LocalName) {
                    case nameof(IsCombineYarnCarriersExpanded): {
                            // bool.TryParse accepts "True" or "false" in any letter case. For a
                            // value it cannot parse, it writes false to the out field, so an
                            // attribute such as "yes" closes the expander rather than keeping its
                            // default of true.
                            bool.TryParse(attribute.Value, out isCombineYarnCarriersExpanded);
                            break;
                        }
                    case nameof(IsTakeDownOpenOptionExpanded): {
                            bool.TryParse(attribute.Value, out isTakeDownOpenOptionExpanded);
                            break;
                        }
                    case nameof(IsEmptyCyclesYgHomeExpanded): {
                            bool.TryParse(attribute.Value, out isEmptyCyclesYgHomeExpanded);
                            break;
                        }

                    case nameof(IsKnitInKeSpaceBetweenExpanded): {
                            bool.TryParse(attribute.Value, out isKnitInKeSpaceBetweenExpanded);
                            break;
                        }
                    case nameof(IsKnitInYarnCarrierExpanded): {
                            bool.TryParse(attribute.Value, out isKnitInYarnCarrierExpanded);
                            break;
                        }
                    case nameof(IsFurtherYarnCarrierExpanded): {
                            bool.TryParse(attribute.Value, out isFurtherYarnCarrierExpanded);
                            break;
                        }
                    case nameof(IsBorderFixationYarnCarrierExpanded): {
                            bool.TryParse(attribute.Value, out isBorderFixationYarnCarrierExpanded);
                            break;
                        }
                    case nameof(IsYdDistanceToKnittingBorderExpanded): {
                            bool.TryParse(attribute.Value, out isYdDistanceToKnittingBorderExpanded);
                            break;
                        }
                }
            }
            return true;
        }

        /// <summary>
        /// Writes all eight expander states as attributes of one element with the name
        /// LoadUiSettings checks. bool.ToString gives "True" or "False", which LoadUiSettings
        /// parses back to the same values.
        /// </summary>
        public  XElement SaveUiSettings() {
            return new XElement("ConfigurationYarnCarrierPageSettings",
                                new XAttribute(nameof(IsCombineYarnCarriersExpanded), IsCombineYarnCarriersExpanded.ToString()),
                                new XAttribute(nameof(IsEmptyCyclesYgHomeExpanded), IsEmptyCyclesYgHomeExpanded.ToString()),
                                new XAttribute(nameof(IsYdDistanceToKnittingBorderExpanded), IsYdDistanceToKnittingBorderExpanded.ToString()),
                                new XAttribute(nameof(IsKnitInKeSpaceBetweenExpanded), IsKnitInKeSpaceBetweenExpanded.ToString()),
                                new XAttribute(nameof(IsKnitInYarnCarrierExpanded), IsKnitInYarnCarrierExpanded.ToString()),
                                new XAttribute(nameof(IsFurtherYarnCarrierExpanded), IsFurtherYarnCarrierExpanded.ToString()),
                                new XAttribute(nameof(IsBorderFixationYarnCarrierExpanded), IsBorderFixationYarnCarrierExpanded.ToString()),
                                new XAttribute(nameof(IsTakeDownOpenOptionExpanded), IsTakeDownOpenOptionExpanded.ToString()));
        }

        /// <summary>
        /// Detaches every handler attached in the constructor and in UpdateOrInitializeKeSelectors,
        /// including the two attached only there. It then cleans up the five selectors and finally
        /// the base class.
        /// </summary>
        public override void Cleanup() {
            KnitYgHomeKnittingActionSelectorViewModel.SelectionChanged -= YgHomeKeChanged;
            BorderFixationRightAndLeftKnittingElementActionSelectorViewModel.SelectionChanged -= BorderFixationRightAndLeftKnittingElementChanged;
            YgForOpenNeckKnittingActionSelectorViewModel.SelectionChanged -= YgForOpenNeckKeChanged;
            KnitInBetweenPiecesKnittingActionSelectorViewModel.SelectionChanged -= OnKnitInBetweenPiecesKeChanged;
            KnitInYarnCarrierKwActionSelectorViewModel.SelectionChanged -= OnKnitInYarnCarrierKwChanged;


            // Removing this handler releases the reference the machine view model's event holds to
            // this page.
            PatternCollectionViewModel.MachineDataViewModel.MachineExchanged -= OnMachineExchange;

            KnitYgHomeKnittingActionSelectorViewModel.Cleanup();
            YgForOpenNeckKnittingActionSelectorViewModel.Cleanup();
            KnitInBetweenPiecesKnittingActionSelectorViewModel.Cleanup();
            KnitInYarnCarrierKwActionSelectorViewModel.Cleanup();
            BorderFixationRightAndLeftKnittingElementActionSelectorViewModel.Cleanup();

            base.Cleanup();
        }
        #endregion Public Methods

        /// <summary>
        /// Pushes the five stored keys from ConfigurationData into their selectors. Unlike
        /// UpdateOrInitializeKeSelectors, it leaves type filters, folders, visible roots and
        /// handlers unchanged.
        /// </summary>
        protected override void UpdateConfiguration() {
            KnitInBetweenPiecesKnittingActionSelectorViewModel.KeyOrId= ConfigurationData.KnitInBetweenPartsKe;
            KnitInYarnCarrierKwActionSelectorViewModel.KeyOrId= ConfigurationData.KwKnitToInterspace;
            KnitYgHomeKnittingActionSelectorViewModel.KeyOrId = ConfigurationData.KnitYgHomeKe;
            YgForOpenNeckKnittingActionSelectorViewModel.KeyOrId = ConfigurationData.YgForOpenNeckKe;
            BorderFixationRightAndLeftKnittingElementActionSelectorViewModel.KeyOrId = ConfigurationData.BorderFixationRightAndLeftKnittingElement;
        }
        /// <summary>
        /// Every regionized item that the properties above forward to is initialized here with this
        /// page. A property whose item is not set up here would read an uninitialized entry of
        /// RegionizedConfigurations.
        /// </summary>
        protected sealed override void InitRegionizedConfigurationItems() {
            RegionizedConfigurations.InitDoS0YOnMcStartVm(this);
            RegionizedConfigurations.InitDoS0YBeforeMcStopVm(this);
            RegionizedConfigurations.InitMessageTextMcStopVm(this);
            RegionizedConfigurations.InitFurtherCommandsVm(this);
            RegionizedConfigurations.InitKnitYgHomeKeVm(this);
            RegionizedConfigurations.InitYgForOpenNeckKeVm(this);
            RegionizedConfigurations.InitKwKnitToInterspaceVm(this);
            RegionizedConfigurations.InitKnitInBetweenPartsKeVm(this);
            RegionizedConfigurations.InitDoOptimizeYdVm(this);
            RegionizedConfigurations.InitYdDistanceFirstYcVm(this);
            RegionizedConfigurations.InitYdDistanceYcStaggeringVm(this);
            RegionizedConfigurations.InitYdfVm(this);
            RegionizedConfigurations.InitAdditionalDistanceForYcCorrectionVm(this);
            RegionizedConfigurations.InitIsBorderFixationForMultipleYarnCarriersPerRowVm(this);
            RegionizedConfigurations.InitBorderFixationDistanceVm(this);
            RegionizedConfigurations.InitBorderFixationBehaviourVm(this);
            RegionizedConfigurations.InitBorderFixationRightAndLeftKnittingElementVm(this);
            RegionizedConfigurations.InitYcCombineInstructionVm(this);
            RegionizedConfigurations.InitKwOpenMainTakeDownMethodVm(this);
            RegionizedConfigurations.InitKwOpenMainTakeDownWaitingTimeSecondsVm(this);
            RegionizedConfigurations.InitKwOpenMainTakeDownAfterNarrowingCountVm(this);
            RegionizedConfigurations.InitIsKwWideningCorrection(this);
            RegionizedConfigurations.InitIsNPJCombineYarnCarriersVm(this);
            RegionizedConfigurations.InitIsYcCombineIncludeRowsWithCAVm(this);
            RegionizedConfigurations.InitCanShiftNeedleActionWhileKnitInRackingVm(this);
        }
        /// <summary>
        /// Both availability flags are re-announced on every configuration change, before the
        /// switch, so they refresh whichever property changed.
        /// </summary>
        public override void UpdateAfterConfigurationChanged(EventArgs<IConfigurationDataViewModel, ConfigurationProperties> eventArgs) {
            OnPropertyChanged(() => IsPresserFootWAvailable);
            OnPropertyChanged(() => IsNPJCombineYarnCarriersSupported);

            // On a machine whose system is not PTS, the NPJ combine option is forced to false
            // through its regionized item.
            if(!IsNPJCombineYarnCarriersSupported) {
                IsNPJCombineYarnCarriers.Value = false;
            }
            // Only the property named in the event's second argument is handled. Each
            // knitting-element case passes its selector and the stored key to SetAndCheckKe and
            // returns. Any other property ends after the two notifications above.
            switch(eventArgs.SecondArgument) {
                case ConfigurationProperties.KnitYgHomeKe:
                    SetAndCheckKe(KnitYgHomeKnittingActionSelectorViewModel, ConfigurationData.KnitYgHomeKe);
                    return;
                case ConfigurationProperties.BorderFixationRightAndLeftKnittingElement:
                    SetAndCheckKe(BorderFixationRightAndLeftKnittingElementActionSelectorViewModel, ConfigurationData.BorderFixationRightAndLeftKnittingElement);
                    return;
                case ConfigurationProperties.YgForOpenNeckKe:
                    SetAndCheckKe(YgForOpenNeckKnittingActionSelectorViewModel, ConfigurationData.YgForOpenNeckKe);
                    return;
                case ConfigurationProperties.KnitInBetweenPartsKe:
                    SetAndCheckKe(KnitInBetweenPiecesKnittingActionSelectorViewModel, ConfigurationData.KnitInBetweenPartsKe);
                    return;
                case ConfigurationProperties.KwKnitToInterspace:
                    SetAndCheckKe(KnitInYarnCarrierKwActionSelectorViewModel, ConfigurationData.KwKnitToInterspace);
                    return;
                case ConfigurationProperties.IsNPJCombineYarnCarriers:
                    // Every change of NPJCombine needs recalculation of Yc-Movements
                    DependencyInjectionFactory.GetInstance<IMachineDataDependencies>().SetYcStateToInvalidAndForceRecalculation(PatternProject, null);
                    return;
            }
        }
        /// <summary>
        /// Each selector is set up in the same order: allowed element types, allowed subtypes,
        /// folder, current key from ConfigurationData, then visible root folder. The KnitYgHome and
        /// YgForOpenNeck selectors share the YGHome subtype and the KnitYgHome folder.
        /// </summary>
        void UpdateOrInitializeKeSelectors() {
            KnitYgHomeKnittingActionSelectorViewModel.AllowedKnittingElementTypes = new List<ModuleTypes> { /* other version: ModuleTypes.Ke (no such module type here) */ };
            KnitYgHomeKnittingActionSelectorViewModel.AllowedKnittingElementSubTypes = new List<ModuleSubTypes> { ModuleSubTypes.YGHome };
            KnitYgHomeKnittingActionSelectorViewModel.SetFolderId(ConstantId.KnitYgHomeFolderId, true);
            KnitYgHomeKnittingActionSelectorViewModel.KeyOrId = ConfigurationData.KnitYgHomeKe;
            KnitYgHomeKnittingActionSelectorViewModel.VisibleRootId = ConstantId.KnitYgHomeFolderId;

            BorderFixationRightAndLeftKnittingElementActionSelectorViewModel.AllowedKnittingElementTypes = new List<ModuleTypes> { /* other version: ModuleTypes.Ke (no such module type here) */ };
            BorderFixationRightAndLeftKnittingElementActionSelectorViewModel.AllowedKnittingElementTypes = new List<ModuleTypes> { /* other version: ModuleTypes.Ke (no such module type here) */ };
            BorderFixationRightAndLeftKnittingElementActionSelectorViewModel.AllowedKnittingElementSubTypes = new List<ModuleSubTypes> { /* other version: ModuleSubTypes.Nl (no such sub type here) */ };
            // The border-fixation selector uses its own subfolder, both as folder and as visible
            // root.
            BorderFixationRightAndLeftKnittingElementActionSelectorViewModel.SetFolderId(ConstantId.BorderFixationSubFolderId, true);
            BorderFixationRightAndLeftKnittingElementActionSelectorViewModel.KeyOrId = ConfigurationData.BorderFixationRightAndLeftKnittingElement;
            BorderFixationRightAndLeftKnittingElementActionSelectorViewModel.VisibleRootId = ConstantId.BorderFixationSubFolderId;

            YgForOpenNeckKnittingActionSelectorViewModel.AllowedKnittingElementTypes = new List<ModuleTypes> { /* other version: ModuleTypes.Ke (no such module type here) */ };
            YgForOpenNeckKnittingActionSelectorViewModel.AllowedKnittingElementSubTypes = new List<ModuleSubTypes> { ModuleSubTypes.YGHome };
            YgForOpenNeckKnittingActionSelectorViewModel.SetFolderId(ConstantId.KnitYgHomeFolderId, true);
            YgForOpenNeckKnittingActionSelectorViewModel.KeyOrId = ConfigurationData.YgForOpenNeckKe;
            YgForOpenNeckKnittingActionSelectorViewModel.VisibleRootId = ConstantId.KnitYgHomeFolderId;

            KnitInBetweenPiecesKnittingActionSelectorViewModel.AllowedKnittingElementTypes = new List<ModuleTypes> { /* other version: ModuleTypes.Ke (no such module type here) */ };
            KnitInBetweenPiecesKnittingActionSelectorViewModel.AllowedKnittingElementSubTypes = new List<ModuleSubTypes> { /* other version: ModuleSubTypes.DazForKnittingPiecesTogether (no such sub type here) */ };
            // The between-pieces selector's folder and visible root both use
            // KnitInBetweenPiecesFolderId.
            KnitInBetweenPiecesKnittingActionSelectorViewModel.SetFolderId(ConstantId.KnitInBetweenPiecesFolderId, true);
            KnitInBetweenPiecesKnittingActionSelectorViewModel.KeyOrId = ConfigurationData.KnitInBetweenPartsKe;
            KnitInBetweenPiecesKnittingActionSelectorViewModel.VisibleRootId = ConstantId.KnitInBetweenPiecesFolderId;

            KnitInYarnCarrierKwActionSelectorViewModel.AllowedKnittingElementTypes = new List<ModuleTypes> { /* other version: ModuleTypes.Ke (no such module type here) */ };
            KnitInYarnCarrierKwActionSelectorViewModel.AllowedKnittingElementSubTypes = new List<ModuleSubTypes> { /* other version: ModuleSubTypes.DazForKnittingPiecesTogether (no such sub type here) */ };
            // The JSYForwardNeedleActions feature check chooses this selector's folder, and the
            // same check chooses its visible root, so both point to one folder. The choice is made
            // when the page is built.
            KnitInYarnCarrierKwActionSelectorViewModel.SetFolderId(Framework.Features.IsFeatureEnabled(FeatureKind.JSYForwardNeedleActions) ? ConstantId.KnitInBetweenBodyAndSleeveKwFolderId : ConstantId.KnitInBetweenPiecesFolderId, true);
            KnitInYarnCarrierKwActionSelectorViewModel.KeyOrId = ConfigurationData.KwKnitToInterspace;
            KnitInYarnCarrierKwActionSelectorViewModel.VisibleRootId = Framework.Features.IsFeatureEnabled(FeatureKind.JSYForwardNeedleActions) ? ConstantId.KnitInBetweenBodyAndSleeveKwFolderId : ConstantId.KnitInBetweenPiecesFolderId;

            // These two handlers are attached here rather than in the constructor, so each further
            // call of this method would attach them again. Within this class, only the constructor
            // calls it.
            KnitInBetweenPiecesKnittingActionSelectorViewModel.SelectionChanged += OnKnitInBetweenPiecesKeChanged;
            KnitInYarnCarrierKwActionSelectorViewModel.SelectionChanged += OnKnitInYarnCarrierKwChanged;
        }
        /// <summary>
        /// After a machine exchange, this re-announces the clamping-based flags and the section
        /// info, so bindings read them from the new machine data.
        /// </summary>
        void OnMachineExchange(object sender, EventArgs e) {
            OnPropertyChanged(() => HasMcClamping);
            OnPropertyChanged(() => HasMcClampingOrIsTandem);
            OnPropertyChanged(() => ConfigurationSectionInfoViewModel);
        }

        /// <summary>
        /// The selection handlers share one rule: a null selection, or one equal to the stored key,
        /// leaves ConfigurationData unchanged; otherwise the cast unwraps the nullable and stores
        /// the new key. Example: with stored key A, selection B writes B, while selection A or null
        /// writes nothing.
        /// </summary>
        void YgForOpenNeckKeChanged(object sender, UnionKeKeyOrId? eventArgs) {
            if(ConfigurationData.YgForOpenNeckKe != eventArgs && eventArgs!= null) {
                ConfigurationData.YgForOpenNeckKe = (UnionKeKeyOrId)eventArgs;
            }
        }

        /// <summary>
        /// Applies the same rule as YgForOpenNeckKeChanged, writing to KnitYgHomeKe.
        /// </summary>
        void YgHomeKeChanged(object sender, UnionKeKeyOrId? eventArgs) {
            if(ConfigurationData.KnitYgHomeKe != eventArgs && eventArgs!= null) {
                ConfigurationData.KnitYgHomeKe = (UnionKeKeyOrId)eventArgs;
            }
        }

        /// <summary>
        /// Applies the same null and equality rule, writing to
        /// BorderFixationRightAndLeftKnittingElement.
        /// </summary>
        private void BorderFixationRightAndLeftKnittingElementChanged(object sender, UnionKeKeyOrId? e) {
            if(ConfigurationData.BorderFixationRightAndLeftKnittingElement != e && e != null) {
                ConfigurationData.BorderFixationRightAndLeftKnittingElement = (UnionKeKeyOrId)e;
            }
        }

        /// <summary>
        /// Applies the same rule for the between-pieces selector. The stored property is named
        /// KnitInBetweenPartsKe while the selector says Pieces.
        /// </summary>
        void OnKnitInBetweenPiecesKeChanged(object sender, UnionKeKeyOrId? e) {
            if(ConfigurationData.KnitInBetweenPartsKe!= e &&  e != null) {
                ConfigurationData.KnitInBetweenPartsKe = (UnionKeKeyOrId)e;
            }
        }

        /// <summary>
        /// Applies the same rule for the KwKnitToInterspace key. This handler is attached in
        /// UpdateOrInitializeKeSelectors and removed in Cleanup.
        /// </summary>
        void OnKnitInYarnCarrierKwChanged(object sender, UnionKeKeyOrId? e) {
            if(ConfigurationData.KwKnitToInterspace != e && e != null) {
                (ConfigurationData).KwKnitToInterspace = (UnionKeKeyOrId)e;
            }
        }

        /// <summary>
        /// Builds the two choices in a fixed order, empty strokes first and waiting time second,
        /// each paired with its resource key. The fully qualified name refers to the enum, because
        /// inside this class the simple name KwOpenMainTakeDownKind in an expression binds to the
        /// property of that name.
        /// </summary>
        void InitializeKwOpenMainTakeDownKindCollection() {
            kwOpenMainTakeDownKindCollection = new List<ComboItem<KwOpenMainTakeDownKind>> {
                new() {
                    Value = Phx.Components.Data.PatternData.Config.KwOpenMainTakeDownKind.EmtpyStrokes,
                    Resource = "EmptyStrokes"
                },
                new() {
                    Value = Phx.Components.Data.PatternData.Config.KwOpenMainTakeDownKind.WaitingTime,
                    Resource = "WaitingTime"
                }
            };
        }


        /// <summary>
        /// These expander fields default to true, so their sections start open until LoadUiSettings
        /// reads saved values.
        /// </summary>
        private bool isCombineYarnCarriersExpanded = true;
        private bool isTakeDownOpenOptionExpanded = true;
        private bool isEmptyCyclesYgHomeExpanded = true;
        private bool isKnitInYarnCarrierExpanded = true;
        private bool isFurtherYarnCarrierExpanded = true;
        private bool isBorderFixationYarnCarrierExpanded = true;
        /// <summary>
        /// The list starts empty, not null. The KwOpenMainTakeDownKindCollection getter replaces it
        /// with the two choices on first read.
        /// </summary>
        private List<ComboItem<KwOpenMainTakeDownKind>> kwOpenMainTakeDownKindCollection = new List<ComboItem<KwOpenMainTakeDownKind>>();
    }
}
