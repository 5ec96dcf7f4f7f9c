/*
 * View model for one yarn carrier slot in a technic preset view. It holds up to four carrier table
 * items, one per system (Sen1 to Sen4), plus a usage object for each. ActiveSen selects which of
 * them SenYc, YcUsage and SenBasePosition read and write, and systems without their own item or
 * usage fall back to the Sen1 one. Usage objects are rebuilt from the carriers by UpdateYcUsage,
 * which runs on construction, on UpdateUsage and on carrier item change events. A changed usage or
 * behaviour raises notification for all properties, so SlotState, drag permissions, brushes and
 * technic type are recomputed on read, while selection changes made through the properties are
 * reported to the parent view model.
 */
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using static Phx.Components.Data.PatternData.Tables.ColorRanges;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModelTechPreset
{
    public class YcSlotTechPresetViewModel : BindingBase
    {
        #region Fields
        /// <summary>
        /// Selects the system whose carrier, usage and base position the public properties expose;
        /// with NotSet, SenYc and YcUsage read null.
        /// </summary>
        private SenUsage activeSen;

        private bool isReadOnly;

        /// <summary>
        /// Starts as true from the constructor, so technic colours are visible until a binding
        /// turns them off.
        /// </summary>
        private bool isTechnicColorVisible;

        /// <summary>
        /// Base carrier; Sen2 to Sen4 fall back to it in SenYc when their own field is null, and
        /// only its setter attaches the change handlers.
        /// </summary>
        private ITableItemYcViewModel? sen1Yc;

        private ITableItemYcViewModel? sen2Yc;

        private ITableItemYcViewModel? sen3Yc;

        private ITableItemYcViewModel? sen4Yc;

        /// <summary>
        /// Null means no explicit behaviour; the SlotBehavior getter then reports MultiPartSlot,
        /// and ResetSlotBehavior returns the field to null.
        /// </summary>
        private SlotBehavior? slotBehavior;

        /// <summary>
        /// Usage built from sen1Yc; YcUsage also returns it for Sen2 to Sen4 when their own usage
        /// is null.
        /// </summary>
        private YcUsage? ycUsageSen1;

        /// <summary>
        /// Left null by UpdateYcUsage when sen2Yc is null, which makes YcUsage fall back to the
        /// Sen1 usage.
        /// </summary>
        private YcUsage? ycUsageSen2;

        private YcUsage? ycUsageSen3;

        private YcUsage? ycUsageSen4;
        #endregion

        #region Constructors

        public YcSlotTechPresetViewModel(YcDomainTechPresetViewModel parentViewModel, ITableItemYcViewModel tableItemYcViewModel)
        {
            // Needed by OnSelectionChanged, which reports every selection change made through the
            // selection properties to this parent.
            ParentViewModel = parentViewModel;
            SenYc = tableItemYcViewModel;
            isTechnicColorVisible = true;

            // Builds the usage objects for all four systems so SlotState and the drag checks have
            // data on their first read.
            UpdateYcUsage();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Switching systems changes what SenYc, YcUsage, SenBasePosition and VisibleTechnicType
        /// return, so all bindings must be refreshed.
        /// </summary>
        public SenUsage ActiveSen
        {
            get
            {
                return activeSen;
            }

            set
            {
                if(activeSen != value)
                {
                    activeSen = value;

                    OnPropertyChanged(() => SenYc); // Should be requested before other since if container is VirtualizeItems = true then the Container/Parent does not otherwise not updated ...
                    OnPropertyChanged(() => VisibleTechnicType);
                    OnPropertyChanged(() => IsMultiTechnicColors);
                        
                    // UpdateSlotState raises notification for every property, which also covers
                    // SlotState, drag permissions and brushes of the newly active system.
                    UpdateSlotState();
                }
            }
        }

        /// <summary>
        /// Source list depends on behaviour: in TechnicOnly mode the preset technic colours,
        /// otherwise the colours assigned to the carrier; an empty source yields a new empty list.
        /// </summary>
        public List<ITableItemColorViewModel> AssignedTechnicColorItemViewModel
        {
            get
            {
                if(SlotBehavior == SlotBehavior.TechnicOnly)
                {
                    if(SenYc.TechnicYarnDataViewModel.TechnicColorsPresetViewModels.Any())
                    {
                        return SenYc.TechnicYarnDataViewModel.TechnicColorsPresetViewModels;
                    }

                    return new List<ITableItemColorViewModel>();
                }

                if(SenYc.TechnicYarnDataViewModel.AssignedTechnicColorsViewModels.Any())
                {
                    return SenYc.TechnicYarnDataViewModel.AssignedTechnicColorsViewModels;
                }

                return new List<ITableItemColorViewModel>();
            }
        }

        /// <summary>
        /// Same source choice as AssignedTechnicColorItemViewModel; one colour gives that colour's
        /// brush, two or more give white, none gives transparent. Example: two presets in
        /// TechnicOnly mode produce a white brush, not the first colour.
        /// </summary>
        public Brush AssignedTechnicColorsItemViewModelBrush
        {
            get
            {
                if(SlotBehavior == SlotBehavior.TechnicOnly)
                {
                    if(SenYc.TechnicYarnDataViewModel.TechnicColorsPresetViewModels.Count == 1)
                    {
                        return SenYc.TechnicYarnDataViewModel.TechnicColorsPresetViewModels.First().ItemColor.Brush;
                    }

                    if(SenYc.TechnicYarnDataViewModel.TechnicColorsPresetViewModels.Count > 1)
                    {
                        return new SolidColorBrush(Colors.White);
                    }

                    return new SolidColorBrush(Colors.Transparent);
                }
                
                if(SenYc.TechnicYarnDataViewModel.AssignedTechnicColorsViewModels.Count == 1)
                {
                    return SenYc.TechnicYarnDataViewModel.AssignedTechnicColorsViewModels.First().ItemColor.Brush;
                }

                if(SenYc.TechnicYarnDataViewModel.AssignedTechnicColorsViewModels.Count > 1)
                {
                    return new SolidColorBrush(Colors.White);
                }

                return new SolidColorBrush(Colors.Transparent);
            }
        }

        /// <summary>
        /// A slot can be dragged only when it is set and its behaviour is not TechnicOnly.
        /// </summary>
        public bool CanDragSlot
        {
            get
            {
                return SlotState != SlotState.SlotNotSet && SlotBehavior != SlotBehavior.TechnicOnly;
            }
        }

        /// <summary>
        /// In TechnicOnly mode only at least one technic colour preset is needed; otherwise the
        /// slot must be set and IsTechnicColorUsed must hold.
        /// </summary>
        public bool CanDragTechnicColor
        {
            get
            {
                if(SlotBehavior == SlotBehavior.TechnicOnly)
                {
                    return SenYc.TechnicYarnDataViewModel.TechnicColorPresets.Any();
                }

                return SlotState != SlotState.SlotNotSet && IsTechnicColorUsed;
            }
        }

        /// <summary>
        /// A yarn colour drag also needs a usage for the active system, and is refused when that
        /// carrier is taken by technic yarn or by a Sintral function.
        /// </summary>
        public bool CanDragYarnColor
        {
            get
            {
                return SlotState != SlotState.SlotNotSet && SlotBehavior != SlotBehavior.TechnicOnly && YcUsage != null && YcUsage.Usage != YcUsageState.UsedByTechnicYarn && YcUsage.Usage != YcUsageState.UsedBySintralFunction;
            }
        }

        /// <summary>
        /// A null usage (no active system) gives false, so such a slot is not reported as empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return YcUsage != null && YcUsage.Usage == YcUsageState.NotUsed;
            }
        }

        public bool IsFromSintral
        {
            get
            {
                return YcUsage != null && YcUsage.Usage == YcUsageState.UsedBySintralFunction;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }

            set
            {
                if(isReadOnly != value)
                {
                    isReadOnly = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsSlotSelected
        {
            get
            {
                return SelectionState == SlotSelection.Slot;
            }

            set
            {
                if(IsSlotSelected != value)
                {
                    SelectionState = value ? SlotSelection.Slot : SlotSelection.Not;

                    OnSelectionChanged();
                    OnPropertyChanged(() => IsTechnicSelected);
                    OnPropertyChanged(() => IsYarnCarrierSelected);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// A null active carrier hides the slot; otherwise it shows when valid for the current
        /// machine or when referenced.
        /// </summary>
        public bool IsSlotVisible
        {
            get
            {
                return SenYc != null && (SenYc.IsValidForCurrentMachine || SenYc.IsReferenced);
            }
        }

        public bool IsTechnicColorUsed
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Reads the usage flag of the active system, independent of the SlotBehavior setting.
        /// </summary>
        public bool IsTechnicOnly
        {
            get
            {
                return YcUsage != null && YcUsage.IsTechnicYarnUsed;
            }
        }

        /// <summary>
        /// Reads true for Technic and for Slot, so a whole-slot selection shows both parts
        /// selected.
        /// </summary>
        public bool IsTechnicSelected
        {
            get
            {
                return SelectionState == SlotSelection.Technic || SelectionState == SlotSelection.Slot;
            }

            set
            {
                // Compares only against Technic. Example: with state Slot, setting true switches
                // to Technic and drops the yarn carrier part; setting false leaves Slot in place
                // because the comparison already yields false.
                if((SelectionState == SlotSelection.Technic) != value)
                {
                    SelectionState = value ? SlotSelection.Technic : SlotSelection.Not;

                    OnSelectionChanged();
                    OnAutoPropertyChanged();
                    OnPropertyChanged(() => IsYarnCarrierSelected);
                    OnPropertyChanged(() => IsSlotSelected);
                }
            }
        }

        public bool IsYarnCarrierSelected
        {
            get
            {
                return SelectionState == SlotSelection.YarnCarrier || SelectionState == SlotSelection.Slot;
            }

            set
            {
                // Same comparison as IsTechnicSelected but against YarnCarrier; with state Slot,
                // setting true narrows the selection to the yarn carrier part.
                if((SelectionState == SlotSelection.YarnCarrier) != value)
                {
                    SelectionState = value ? SlotSelection.YarnCarrier : SlotSelection.Not;

                    OnSelectionChanged();
                    OnPropertyChanged(() => IsTechnicSelected);
                    OnAutoPropertyChanged();
                    OnPropertyChanged(() => IsSlotSelected);
                }
            }
        }

        /// <summary>
        /// Raises no notification itself; the selection setters, SetIsSlotSelected and Unselect
        /// raise the needed notifications after changing it.
        /// </summary>
        public SlotSelection SelectionState { get; set; }

        /// <summary>
        /// The setter detaches the three handlers from the old carrier and attaches them to the new
        /// one; removing before adding keeps a handler from being attached twice.
        /// </summary>
        public ITableItemYcViewModel Sen1Yc
        {
            get
            {
                return sen1Yc;
            }

            set
            {
                if(sen1Yc != value)
                {
                    if(sen1Yc != null)
                    {
                        sen1Yc.ItemChanged -= OnYcItemVmChanged;
                        sen1Yc.YcDataViewModel.ItemChanged -= OnYcDataChanged;
                        sen1Yc.TechnicYarnDataViewModel.ItemChanged -= OnYcTechnicYarnChanged;
                    }

                    sen1Yc = value;

                    if(sen1Yc != null)
                    {
                        sen1Yc.ItemChanged -= OnYcItemVmChanged;
                        sen1Yc.ItemChanged += OnYcItemVmChanged;

                        sen1Yc.YcDataViewModel.ItemChanged -= OnYcDataChanged;
                        sen1Yc.YcDataViewModel.ItemChanged += OnYcDataChanged;

                        sen1Yc.TechnicYarnDataViewModel.ItemChanged -= OnYcTechnicYarnChanged;
                        sen1Yc.TechnicYarnDataViewModel.ItemChanged += OnYcTechnicYarnChanged;
                    }

                    OnAutoPropertyChanged();
                    OnPropertyChanged(() => SenYc); // should be requested after setting sen1Yc since there are definitions that the sen1YC is inherited if unused
                }
            }
        }

        private void OnYcDataChanged(object sender, EventArgs<YcProperties> e)
        {
            switch(e.Argument)
            {
                // Only changes to the carrier itself or to its pattern validity affect usage. All
                // other properties are ignored.
                // case YcProperties.NotSet: (other version: YcProperties holds none of these three)
                //     break;
                //
                // case YcProperties.YarnCarrier:
                // case YcProperties.InValidForPattern:
                //     UpdateUsage();
                //     break;

                default:
                    break;
            }
        }

        /// <summary>
        /// A change raises notification for every property, since SenYc, YcUsage and derived values
        /// of the Sen2 system may now read it.
        /// </summary>
        public ITableItemYcViewModel Sen2Yc
        {
            get
            {
                return sen2Yc;
            }

            set
            {
                if(sen2Yc != value)
                {
                    sen2Yc = value;

                    OnAllPropertiesChanged();
                }
            }
        }

        public ITableItemYcViewModel Sen3Yc
        {
            get
            {
                return sen3Yc;
            }

            set
            {
                if(sen3Yc != value)
                {
                    sen3Yc = value;

                    OnAllPropertiesChanged();
                }
            }
        }

        /// <summary>
        /// Unlike Sen2Yc and Sen3Yc, this getter itself falls back to sen1Yc when no Sen4 carrier
        /// is set.
        /// </summary>
        public ITableItemYcViewModel Sen4Yc
        {
            get
            {
                return sen4Yc ?? sen1Yc;
            }

            set
            {
                if(sen4Yc != value)
                {
                    sen4Yc = value;

                    OnAllPropertiesChanged();
                }
            }
        }

        /// <summary>
        /// Sen2 to Sen4 fall back to the carrier's BasePosition when their own position is NotSet.
        /// Example: on Sen3 with BasePositionSEN3 NotSet, the Sen1 BasePosition is returned.
        /// </summary>
        public BasePosition SenBasePosition
        {
            get
            {
                switch(ActiveSen)
                {
                    case SenUsage.NotSet:
                        return BasePosition.NotSet;

                    case SenUsage.Sen1:
                        return SenYc.BasePosition;

                    case SenUsage.Sen2:
                        return SenYc.BasePositionSEN2 == BasePosition.NotSet ? SenYc.BasePosition : SenYc.BasePositionSEN2;

                    case SenUsage.Sen3:
                        return SenYc.BasePositionSEN3 == BasePosition.NotSet ? SenYc.BasePosition : SenYc.BasePositionSEN3;

                    case SenUsage.Sen4:
                        return SenYc.BasePositionSEN4 == BasePosition.NotSet ? SenYc.BasePosition : SenYc.BasePositionSEN4;

                    default:
                        return BasePosition.NotSet;
                }
            }

            set
            {
                // Writes only the field of the active system, on whichever carrier SenYc returns;
                // when Sen2 falls back to sen1Yc, this writes sen1Yc.BasePositionSEN2, not its
                // BasePosition. No notification is raised here.
                switch(ActiveSen)
                {
                    case SenUsage.NotSet:
                        break;

                    case SenUsage.Sen1:
                        SenYc.BasePosition = value;
                        break;

                    case SenUsage.Sen2:
                        SenYc.BasePositionSEN2 = value;
                        break;

                    case SenUsage.Sen3:
                        SenYc.BasePositionSEN3 = value;
                        break;

                    case SenUsage.Sen4:
                        SenYc.BasePositionSEN4 = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets always the active sen yc, in case not sen2 is set it will return the sen 1 yc.
        /// </summary>
        public ITableItemYcViewModel SenYc
        {
            get
            {
                // Sen2 to Sen4 each fall back to sen1Yc when their own carrier is null.
                switch(ActiveSen)
                {
                    case SenUsage.NotSet:
                        return null;

                    case SenUsage.Sen1:
                        return Sen1Yc;

                    case SenUsage.Sen2:
                        return sen2Yc ?? sen1Yc;

                    case SenUsage.Sen3:
                        return sen3Yc ?? sen1Yc;

                    case SenUsage.Sen4:
                        return sen4Yc ?? sen1Yc;

                    default:
                        return null;
                }
            }

            set
            {
                // For Sen2 to Sen4 this writes the system's own field, never sen1Yc, even when the
                // getter was falling back to it.
                switch(ActiveSen)
                {
                    case SenUsage.NotSet:
                        break;

                    case SenUsage.Sen1:
                        Sen1Yc = value;
                        break;

                    case SenUsage.Sen2:
                        Sen2Yc = value;
                        break;

                    case SenUsage.Sen3:
                        Sen3Yc = value;
                        break;

                    case SenUsage.Sen4:
                        Sen4Yc = value;
                        break;
                }
            }
        }

        public SlotBehavior SlotBehavior
        {
            get
            {
                // An explicitly set behaviour wins; otherwise MultiPartSlot is reported.
                if(slotBehavior.HasValue)
                {
                    return slotBehavior.Value;
                }

                SlotState state = SlotState;
                return SlotBehavior.MultiPartSlot;
            }

            set
            {
                // Usage objects keep the technic-only flag they were built with until
                // UpdateYcUsage runs again; this setter only raises notifications.
                if(slotBehavior != value)
                {
                    slotBehavior = value;
                    UpdateStatusFlags();
                    OnAutoPropertyChanged();
                }
            }
        }

        public SlotState SlotState
        {
            get
            {
                // Any sign of use in the active usage (carrier used, a used state, or technic
                // yarn) makes the slot SlotSetAndUsed; a null usage leaves SlotNotSet.
                SlotState state = SlotState.SlotNotSet;

                if(YcUsage != null)
                {
                    if(YcUsage.IsYarnCarrierUsed)
                    {
                        state = SlotState.SlotSetAndUsed;
                    }
                    else if(YcUsage.Usage == YcUsageState.Used || YcUsage.Usage == YcUsageState.UsedBySintralFunction || YcUsage.Usage == YcUsageState.UsedByTechnicYarn)
                    {
                        state = SlotState.SlotSetAndUsed;
                    }
                    else if(YcUsage.IsTechnicYarnUsed)
                    {
                        state = SlotState.SlotSetAndUsed;
                    }
                }

                // Unset or technic-only slots whose carrier is forced for the machine report
                // YcAddedButNotUsed. Example: a technic-only usage with IsForceUseForMachine gives
                // YcAddedButNotUsed, though the usage marks it used.
                if(state == SlotState.SlotNotSet || IsTechnicOnly)
                {
                    if(SenYc != null && SenYc.IsForceUseForMachine)
                    {
                        state = SlotState.YcAddedButNotUsed;
                    }
                }

                return state;
            }
        }

        public YarnColorRanges VisibleTechnicType
        {
            get
            {
                // Applies when Sen2 to Sen4 resolve to the same carrier key as Sen1, as with the
                // fallback; the type then comes from the rail id that carrier records for the
                // active system.
                if(activeSen != SenUsage.Sen1 && Sen1Yc != null && SenYc != null)
                {
                    if(Sen1Yc.Key.Equals(SenYc.Key))
                    {
                        switch(activeSen)
                        {
                            case SenUsage.Sen2:
                                return IsSenAssignedTechnicTypeUndefined(Sen1Yc.RailInSEN2);

                            case SenUsage.Sen3:
                                return IsSenAssignedTechnicTypeUndefined(Sen1Yc.RailInSEN3);

                            case SenUsage.Sen4:
                                return IsSenAssignedTechnicTypeUndefined(Sen1Yc.RailInSEN4);

                            default:
                                break;
                        }
                    }
                }

                // Otherwise only a single technic colour preset gives a type; none or several
                // presets give Undefined.
                if(SenYc != null && ParentViewModel != null && SenYc.TechnicYarnDataViewModel.TechnicColorPresets.Count == 1)
                {
                    // The preset key is cast directly to YarnColorRanges, with no mapping in
                    // between.
                    return (YarnColorRanges)SenYc.TechnicYarnDataViewModel.TechnicColorPresets.First().Key;
                }

                return YarnColorRanges.Undefined;
            }
        }

        public bool IsMultiTechnicColors
        {
            get
            {
                // True for two or more presets; goes with VisibleTechnicType, which returns
                // Undefined in that case.
                return SenYc != null && ParentViewModel != null && SenYc.TechnicYarnDataViewModel.TechnicColorPresets.Count > 1;
            }
        }

        [CanBeNull]
        public YcUsage YcUsage
        {
            get
            {
                // Same fallback rule as SenYc: Sen2 to Sen4 use the Sen1 usage when their own is
                // null, and NotSet yields null.
                switch(ActiveSen)
                {
                    case SenUsage.NotSet:
                        return null;

                    case SenUsage.Sen1:
                        return YcUsageSen1;

                    case SenUsage.Sen2:
                        return ycUsageSen2 ?? ycUsageSen1;

                    case SenUsage.Sen3:
                        return ycUsageSen3 ?? ycUsageSen1;

                    case SenUsage.Sen4:
                        return ycUsageSen4 ?? ycUsageSen1;

                    default:
                        return null;
                }
            }

            set
            {
                // Writes the usage field of the active system; for Sen2 to Sen4 this never
                // replaces the Sen1 usage.
                switch(ActiveSen)
                {
                    case SenUsage.NotSet:
                        break;

                    case SenUsage.Sen1:
                        YcUsageSen1 = value;
                        break;

                    case SenUsage.Sen2:
                        YcUsageSen2 = value;
                        break;

                    case SenUsage.Sen3:
                        YcUsageSen3 = value;
                        break;

                    case SenUsage.Sen4:
                        YcUsageSen4 = value;
                        break;
                }
            }
        }

        internal YcDomainTechPresetViewModel ParentViewModel { get; }

        internal YcUsage YcUsageSen1
        {
            get
            {
                return ycUsageSen1;
            }

            set
            {
                // Notifies only when the reference changes; UpdateYcUsage always builds a new
                // instance, so each recompute passes this check.
                if(ycUsageSen1 != value)
                {
                    ycUsageSen1 = value;
                    UpdateSlotState();
                }
            }
        }

        internal YcUsage YcUsageSen2
        {
            // Write-only; the value is read through YcUsage when Sen2 is active.
            set
            {
                if(ycUsageSen2 != value)
                {
                    ycUsageSen2 = value;
                    UpdateSlotState();
                }
            }
        }

        internal YcUsage YcUsageSen3
        {
            set
            {
                if(ycUsageSen3 != value)
                {
                    ycUsageSen3 = value;
                    UpdateSlotState();
                }
            }
        }

        internal YcUsage YcUsageSen4
        {
            set
            {
                if(ycUsageSen4 != value)
                {
                    ycUsageSen4 = value;
                    UpdateSlotState();
                }
            }
        }

        public bool IsTechnicColorVisible
        {
            get
            {
                return isTechnicColorVisible;
            }

            set
            {
                // Also refreshes ShowTechnicColorInToolTip, which reads this flag.
                if(IsTechnicColorVisible != value)
                {
                    isTechnicColorVisible = value;
                    OnAutoPropertyChanged();
                    OnPropertyChanged(() => ShowTechnicColorInToolTip);
                }
            }
        }

        public bool ShowTechnicColorInToolTip
        {
            get
            {
                // Returns true whenever IsTechnicColorUsed holds; the visibility flag only matters
                // otherwise, and that path returns false.
                if(!IsTechnicColorUsed)
                {
                    if(IsTechnicColorVisible)
                    {
                        return false; // other version: AssignedTechnicColorItemViewModel.FirstOrDefault(x => x.ColorType == TableColorTypes.RefTechnicColorsOneColor) != null
                    }

                    return false;
                }

                return true;
            }
        }

        #endregion

        #region Methods of Others

        /// <summary>
        /// Detaches the handlers from all four carriers so their events no longer hold delegates to
        /// this view model, then drops every carrier and usage without raising notifications;
        /// afterwards SenYc and YcUsage read null.
        /// </summary>
        public void Cleanup()
        {
            if(sen1Yc != null)
            {
                sen1Yc.ItemChanged -= OnYcItemVmChanged;
                sen1Yc.YcDataViewModel.ItemChanged -= OnYcDataChanged;
                sen1Yc.TechnicYarnDataViewModel.ItemChanged -= OnYcTechnicYarnChanged;
            }

            if(sen2Yc != null)
            {
                sen2Yc.ItemChanged -= OnYcItemVmChanged;
                sen2Yc.YcDataViewModel.ItemChanged -= OnYcDataChanged;
                sen2Yc.TechnicYarnDataViewModel.ItemChanged -= OnYcTechnicYarnChanged;
            }

            if(sen3Yc != null)
            {
                sen3Yc.ItemChanged -= OnYcItemVmChanged;
                sen3Yc.YcDataViewModel.ItemChanged -= OnYcDataChanged;
                sen3Yc.TechnicYarnDataViewModel.ItemChanged -= OnYcTechnicYarnChanged;
            }

            if(sen4Yc != null)
            {
                sen4Yc.ItemChanged -= OnYcItemVmChanged;
                sen4Yc.YcDataViewModel.ItemChanged -= OnYcDataChanged;
                sen4Yc.TechnicYarnDataViewModel.ItemChanged -= OnYcTechnicYarnChanged;
            }
            
            sen1Yc = null;
            sen2Yc = null;
            sen3Yc = null;
            sen4Yc = null;

            ycUsageSen1 = null;
            ycUsageSen2 = null;
            ycUsageSen3 = null;
            ycUsageSen4 = null;
        }

        /// <summary>
        /// Unlike the IsSlotSelected setter, this does not call the parent, so a parent applying
        /// selection to its slots gets no call back; it raises notification for all properties
        /// instead.
        /// </summary>
        public void SetIsSlotSelected(bool value)
        {
            if(IsSlotSelected != value)
            {
                SelectionState = value ? SlotSelection.Slot : SlotSelection.Not;
                UpdateStatusFlags();
            }
        }

        /// <summary>
        /// Clears any selection unconditionally and refreshes all properties, again without calling
        /// the parent.
        /// </summary>
        public void Unselect()
        {
            SelectionState = SlotSelection.Not;
            UpdateStatusFlags();
        }

        /// <summary>
        /// Public entry point for recomputing all four usages, for example after the parent changes
        /// carrier data.
        /// </summary>
        public void UpdateUsage()
        {
            UpdateYcUsage();
        }

        /// <summary>
        /// A slot refuses a drop of itself; any other slot is accepted.
        /// </summary>
        internal bool CanReceiveItem(YcSlotTechPresetViewModel item, DragUnit unitToDrop, DragDropKeyStates? keyModifier)
        {
            if(ReferenceEquals(this, item))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same source choice as AssignedTechnicColorItemViewModel; an empty list yields the
        /// default Key16 value.
        /// </summary>
        internal Key16 GetVisibleTechnicColor()
        {
            if(SlotBehavior == SlotBehavior.TechnicOnly)
            {
                return SenYc.TechnicYarnDataViewModel.TechnicColorPresets.FirstOrDefault();
            }

            return SenYc.TechnicYarnDataViewModel.AssignedTechnicColors.FirstOrDefault();
        }

        /// <summary>
        /// Clears the explicit behaviour so the getter falls back to MultiPartSlot, then refreshes
        /// all properties.
        /// </summary>
        internal void ResetSlotBehavior()
        {
            slotBehavior = null;
            UpdateStatusFlags();
        }

        private YarnColorRanges IsSenAssignedTechnicTypeUndefined(byte trackIdOnSen)
        {
            // A system whose base position differs from the Sen1 carrier's has no technic type of
            // its own here.
            if(SenBasePosition != sen1Yc.BasePosition)
            {
                return YarnColorRanges.Undefined;
            }

            // A rail id of zero skips the track check; a positive id must match the active
            // carrier's Track. Example: id 2 with Track 3 returns Undefined.
            if(trackIdOnSen > 0 && SenYc.Track != trackIdOnSen)
            {
                return YarnColorRanges.Undefined;
            }

            if(SenYc == null)
            {
                return YarnColorRanges.Undefined;
            }

            // Uses the first assigned technic colour, cast to YarnColorRanges.
            return (YarnColorRanges)SenYc.TechnicYarnDataViewModel.AssignedTechnicColors.FirstOrDefault().Key;
        }

        /// <summary>
        /// Lets the parent react to this slot's selection, so ParentViewModel must be set when a
        /// selection setter runs.
        /// </summary>
        private void OnSelectionChanged()
        {
            ParentViewModel.OnSlotSelectionChanged(this);
        }

        private void OnYcTechnicYarnChanged([CanBeNull] object sender, EventArgs<TableItemRefTechnicColorProperties> e)
        {

            switch(e.Argument)
            {
                // Other version: the technic colour holds no usage count, pattern validity or
                // technic yarn property here.
                // case TableItemRefTechnicColorProperties.UsageCount:
                //     OnPropertyChanged(() => AssignedTechnicColorItemViewModel);
                //     OnPropertyChanged(() => IsMultiTechnicColors);
                //     UpdateYcUsage();
                //     break;
                // case TableItemRefTechnicColorProperties.InValidForPattern:
                //     UpdateYcUsage();
                //     break;
                // case TableItemRefTechnicColorProperties.TechnicYarn:
                //     UpdateYcUsage();
                //     break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Any change of the carrier item, whatever the argument, recomputes the usages of all four
        /// systems.
        /// </summary>
        private void OnYcItemVmChanged([CanBeNull] object sender, EventArgs<TableItemRefYcProperties> e)
        {
            UpdateYcUsage();
        }

        /// <summary>
        /// Slot state is computed on read, so refreshing it only means raising notifications.
        /// </summary>
        private void UpdateSlotState()
        {
            UpdateStatusFlags();
        }

        /// <summary>
        /// Raises notification for every property because most values here are derived from the
        /// active usage and carrier.
        /// </summary>
        private void UpdateStatusFlags()
        {
            OnAllPropertiesChanged();
        }

        private void UpdateYcUsage()
        {
            // Each system's usage is computed from its own carrier. An unassigned system keeps no
            // usage and falls back to the Sen1 usage. Technic-only behaviour is passed along so the
            // usage reflects that mode.
            bool technicOnly = SlotBehavior == SlotBehavior.TechnicOnly;
            YcUsageSen1 = new YcUsage(sen1Yc, technicOnly);
            YcUsageSen2 = sen2Yc != null ? new YcUsage(sen2Yc, technicOnly) : null;
            YcUsageSen3 = sen3Yc != null ? new YcUsage(sen3Yc, technicOnly) : null;
            YcUsageSen4 = sen4Yc != null ? new YcUsage(sen4Yc, technicOnly) : null;
            // Gives one refresh after all four usages are set, including when a system stays null
            // and its setter raised nothing.
            UpdateStatusFlags();
        }

        #endregion
    }
}
