/*
 * Backs one yarn carrier slot in a yarn carrier view. It holds up to four carrier view models, one
 * per system (Sen1 to Sen4), and exposes the one picked by ActiveSen; Sen2 to Sen4 fall back to
 * the Sen1 carrier when they have none. From the active carrier it builds a YcUsage per system and
 * derives SlotState, technic colours, brushes and drag permissions from it, raising change
 * notifications as these change. It subscribes to change events of every carrier and its
 * sub-viewmodels so usage is rebuilt, and Cleanup detaches them. Drop checks and selection changes
 * go to the parent's YcViewBusiness and YcDomainViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using static Phx.Components.Data.PatternData.Tables.ColorRanges;
using Phx.Components.Data.PatternData.Tables.MultiSystemYarnCarrier;
using Phx.Components.Data.PlatingYarnCarrier;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.MultiSystemYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.PlatingYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

// ReSharper disable once CheckNamespace
namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModel {
  /// <summary>
  /// One slot per carrier position; the parent creates it with the carrier that starts the slot and
  /// later switches the active system through ActiveSen.
  /// </summary>
  public class YcSlotViewModel : BindingBase {
    internal YarnCarriersDataViewModel ParentViewModel { get; }
    /// <summary>
    /// Besides its own notification it raises ShowTechnicColorInToolTip, which reads this flag.
    /// </summary>
    public bool IsTechnicColorVisible {
      get => isTechnicColorVisible;
      set {
        if (IsTechnicColorVisible != value) {
          isTechnicColorVisible = value;
          OnAutoPropertyChanged(nameof(IsTechnicColorVisible));
          OnPropertyChanged(() => ShowTechnicColorInToolTip);
        }
      }
    }

    public bool IsFournisseurGroupVisible {
      get => isFournisseurGroupVisible;
      set {
        if (IsFournisseurGroupVisible != value) {
          isFournisseurGroupVisible = value;
          OnAutoPropertyChanged(nameof(IsFournisseurGroupVisible));
        }
      }
    }

    public bool IsYarnMeasureWheelVisible {
      get => isYarnMeasureWheelVisible;
      set {
        if (IsYarnMeasureWheelVisible != value) {
          isYarnMeasureWheelVisible = value;
          OnAutoPropertyChanged(nameof(IsYarnMeasureWheelVisible));
        }
      }
    }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, this is true when the technic yarn is used at all,
    /// or when the flag is on and at least one assigned entry has the TechnicColor type.
    /// </summary>
    public bool ShowTechnicColorInToolTip =>
      (IsTechnicColorUsed || IsTechnicColorVisible &&
       AssignedTechnicColorItemViewModel.FirstOrDefault(x => x.ColorType.Equals(TableColorTypes.TechnicColor))
         is not null);

    /// <summary>
    /// ParentViewModel must be set first, because the getters used by UpdateYcUsage read it. SenYc
    /// is set before the usage is built, and its setter picks the system from ActiveSen, which
    /// still holds its default value here.
    /// </summary>
    public YcSlotViewModel(
      YarnCarriersDataViewModel parentViewModel, 
      ITableItemYcViewModel tableItemYcViewModel) {
      ParentViewModel = parentViewModel;
      SenYc = tableItemYcViewModel;
      // Written to the field directly, so no change notification is raised during construction.
      isTechnicColorVisible = parentViewModel.IsTechnicColorVisible;
      UpdateYcUsage();
    }
    
    #region Properties

    /// <summary>
    /// A change of system swaps which carrier and usage every other property reads. UpdateSlotState
    /// then goes through UpdateStatusFlags to OnAllPropertiesChanged, so bindings re-read
    /// everything.
    /// </summary>
    public SenUsage ActiveSen {
      get => activeSen;
      set {
        if (activeSen != value) {
          activeSen = value;
          OnPropertyChanged(() => SenYc);
          OnPropertyChanged(() => VisibleTechnicType);
          OnPropertyChanged(() => IsMultiTechnicColors);
          UpdateSlotState();
        }
      }
    }

    /// <summary>
    /// Get the current assigned colors-viewmodel of the <see cref="TableItemYc"/>. 
    /// </summary>
    public List<ITableItemColorViewModel> AssignedTechnicColorItemViewModel {
      // In a TechnicOnly slot the technic presets are shown instead of the assigned technic
      // colours. Either way an empty source gives a fresh empty list rather than the shared one.
      get => SlotBehavior == SlotBehavior.TechnicOnly
               ? SenYc.TechnicYarnDataViewModel.TechnicColorsPresetViewModels.Any()
                   ? SenYc.TechnicYarnDataViewModel.TechnicColorsPresetViewModels
                   : new List<ITableItemColorViewModel>()
               : SenYc.TechnicYarnDataViewModel.AssignedTechnicColorsViewModels
                      .Any()
                   ? SenYc.TechnicYarnDataViewModel.AssignedTechnicColorsViewModels
                   : new List<ITableItemColorViewModel>();
    }

    /// <summary>
    /// Three cases per source list: exactly one colour gives that colour's own brush, two or more
    /// give white, and none gives transparent. For example, two assigned technic colours in a
    /// MultiPartSlot give a new white brush.
    /// </summary>
    public Brush AssignedTechnicColorsItemViewModelBrush {
      get {
        if (SlotBehavior == SlotBehavior.TechnicOnly) {
          if (SenYc.TechnicYarnDataViewModel.TechnicColorsPresetViewModels.Count == 1) {
            return SenYc.TechnicYarnDataViewModel.TechnicColorsPresetViewModels.First().ItemColor.Brush;
          }
          if (SenYc.TechnicYarnDataViewModel.TechnicColorsPresetViewModels.Count > 1) {
            return new SolidColorBrush(Colors.White);
          }
          return new SolidColorBrush(Colors.Transparent);
        }
        if (SenYc.TechnicYarnDataViewModel.AssignedTechnicColorsViewModels.Count == 1) {
          return SenYc.TechnicYarnDataViewModel.AssignedTechnicColorsViewModels.First().ItemColor.Brush;
        }
        if (SenYc.TechnicYarnDataViewModel.AssignedTechnicColorsViewModels.Count > 1) {
          return new SolidColorBrush(Colors.White);
        }
        return new SolidColorBrush(Colors.Transparent);
      }
    }

    /// <summary>
    /// Whole slots can be dragged only in recolor mode, only when the slot is set and not
    /// TechnicOnly, and only when the domain viewmodel allows this slot.
    /// </summary>
    public bool CanDragSlot =>
      SlotState != SlotState.SlotNotSet && SlotBehavior != SlotBehavior.TechnicOnly &&
      ParentViewModel.YcDomainViewModel.CanDragSlotCheck(this) && ParentViewModel.IsRecolorMode;

    /// <summary>
    /// A TechnicOnly slot may drag its technic colour as soon as it has presets; any other slot
    /// needs a set slot whose technic yarn is in use. Both cases also need the domain check and
    /// recolor mode.
    /// </summary>
    public bool CanDragTechnicColor =>
      (SlotBehavior != SlotBehavior.TechnicOnly
         ? SlotState != SlotState.SlotNotSet && IsTechnicColorUsed
         : SenYc.TechnicYarnDataViewModel.TechnicColorPresets.Any()) &&
      ParentViewModel.YcDomainViewModel.CanDragSlotCheck(this) && ParentViewModel.IsRecolorMode;

    /// <summary>
    /// The yarn colour is not draggable when the usage is missing or comes from the technic yarn or
    /// a Sintral function, since then no yarn colour of its own is placed here.
    /// </summary>
    public bool CanDragYarnColor => SlotState != SlotState.SlotNotSet && SlotBehavior != SlotBehavior.TechnicOnly &&
                                    YcUsage is not null && ParentViewModel.IsRecolorMode && 
                                    YcUsage.Usage != YcUsageState.UsedByTechnicYarn && !(YcUsage.Usage == YcUsageState.UsedBySintralFunction);

    /// <summary>
    /// A slot with no usage yet counts as neither empty nor Sintral.
    /// </summary>
    public bool IsEmpty => YcUsage is not null && YcUsage.Usage == YcUsageState.NotUsed;

    public bool IsFromSintral {
      get  {
        return YcUsage is not null && YcUsage.Usage==YcUsageState.UsedBySintralFunction;
      }
    }

    public bool IsReadOnly {
      get => isReadOnly;
      set {
        if (isReadOnly != value) {
          isReadOnly = value;
          OnAutoPropertyChanged();
        }
      }
    }

    private bool isSelectable = true;
    public bool IsSelectable {
      get => isSelectable;
      set {
        if (IsSelectable != value) {
          isSelectable = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Slot is the widest selection state: while it holds, IsTechnicSelected and
    /// IsYarnCarrierSelected also read true, so both are notified along with the domain viewmodel.
    /// </summary>
    public bool IsSlotSelected {
      get => SelectionState == SlotSelection.Slot;
      set {
        if (IsSlotSelected != value) {
          SelectionState = value ? SlotSelection.Slot : SlotSelection.Not;
          
          OnSelectionChanged();
          OnPropertyChanged(() => IsTechnicSelected);
          OnPropertyChanged(() => IsYarnCarrierSelected);
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// A slot with a carrier is visible when the carrier is valid for the current machine, or when
    /// it is referenced even if not valid.
    /// </summary>
    public bool IsSlotVisible => SenYc != null && (SenYc.IsValidForCurrentMachine || SenYc.IsReferenced);


    public bool IsTechnicColorUsed => SenYc.TechnicYarnDataViewModel.IsUsed;

    public bool IsTechnicOnly => YcUsage is not null && YcUsage.Usage == YcUsageState.UsedByTechnicYarn;

    /// <summary>
    /// The setter compares against the exact Technic state, not against its own getter. Setting
    /// true on a Slot selection therefore narrows it to Technic, and setting false on a Slot
    /// selection changes nothing.
    /// </summary>
    public bool IsTechnicSelected {
      get => SelectionState == SlotSelection.Technic || SelectionState == SlotSelection.Slot;
      set {
        if ((SelectionState==SlotSelection.Technic)!=value) {
          SelectionState = value ? SlotSelection.Technic : SlotSelection.Not;
          OnSelectionChanged();
          OnAutoPropertyChanged();
          OnPropertyChanged(() => IsYarnCarrierSelected);
          OnPropertyChanged(() => IsSlotSelected);
        }
      }
    }

    /// <summary>
    /// Same rule as IsTechnicSelected, with YarnCarrier as the single state.
    /// </summary>
    public bool IsYarnCarrierSelected {
      get => SelectionState == SlotSelection.YarnCarrier || SelectionState == SlotSelection.Slot;
      set {
        if ((SelectionState==SlotSelection.YarnCarrier)!=value) {
          SelectionState = value ? SlotSelection.YarnCarrier : SlotSelection.Not;
          OnSelectionChanged();
          OnPropertyChanged(() => IsTechnicSelected);
          OnAutoPropertyChanged();
          OnPropertyChanged(() => IsSlotSelected);
        }
      }
    }

    /// <summary>
    /// Plain auto-property: writing it directly raises no notification and does not tell the domain
    /// viewmodel. SetIsSlotSelected and Unselect refresh the bindings after writing it.
    /// </summary>
    public SlotSelection SelectionState { get; set; }


    /// <summary>
    /// Each handler is removed before it is added again, so a carrier is never subscribed twice,
    /// for example when the same object is also set as a Sen2 to Sen4 carrier. Only this setter and
    /// SenYc are notified, not all properties.
    /// </summary>
    public ITableItemYcViewModel Sen1Yc {
      get => sen1Yc;
      set {
        if (!ReferenceEquals(sen1Yc, value)) {
          if (sen1Yc is not null) {
            sen1Yc.ItemChanged -= OnYcItemVmChanged;
            sen1Yc.YcDataViewModel.ItemChanged -= OnYcDataChanged;
            sen1Yc.TechnicYarnDataViewModel.ItemChanged -= OnYcTechnicYarnChanged;
          }

          sen1Yc = value;

          if (sen1Yc is not null) {
            sen1Yc.ItemChanged -= OnYcItemVmChanged;
            sen1Yc.ItemChanged += OnYcItemVmChanged;
            sen1Yc.YcDataViewModel.ItemChanged -= OnYcDataChanged;
            sen1Yc.YcDataViewModel.ItemChanged += OnYcDataChanged;
            sen1Yc.TechnicYarnDataViewModel.ItemChanged -= OnYcTechnicYarnChanged;
            sen1Yc.TechnicYarnDataViewModel.ItemChanged += OnYcTechnicYarnChanged;
          }

          OnAutoPropertyChanged();
          OnPropertyChanged(() => SenYc);
        }
      }
    }

    private void OnYcDataChanged(object? sender, EventArgs<YcProperties> e) {
      switch (e.Argument) {
        // case YcProperties.YarnCarrierRingRailID: (other version: YcProperties holds no rail id)
        // case YcProperties.YarnMeasureWheel: (other version: YcProperties holds no measure wheel)
        //   UpdateUsage();
        //   break;
      }
    }

    /// <summary>
    /// The getter falls back to the Sen1 carrier. On replacement, handlers stay attached when the
    /// old value is the Sen1 carrier itself, because Sen1 still needs them.
    /// </summary>
    public ITableItemYcViewModel? Sen2Yc {
      get => sen2Yc ?? sen1Yc;
      set {
        if (!ReferenceEquals(sen2Yc, value)) {
          if (sen2Yc is not null && !ReferenceEquals(sen2Yc, sen1Yc)) {
            sen2Yc.ItemChanged -= OnYcItemVmChanged;
            sen2Yc.YcDataViewModel.ItemChanged -= OnYcDataChanged;
            sen2Yc.TechnicYarnDataViewModel.ItemChanged -= OnYcTechnicYarnChanged;
          }

          sen2Yc = value;

          if (sen2Yc is not null) {
            sen2Yc.ItemChanged -= OnYcItemVmChanged;
            sen2Yc.ItemChanged += OnYcItemVmChanged;
            sen2Yc.YcDataViewModel.ItemChanged -= OnYcDataChanged;
            sen2Yc.YcDataViewModel.ItemChanged += OnYcDataChanged;
            sen2Yc.TechnicYarnDataViewModel.ItemChanged -= OnYcTechnicYarnChanged;
            sen2Yc.TechnicYarnDataViewModel.ItemChanged += OnYcTechnicYarnChanged;
          }

          OnAllPropertiesChanged();
        }
      }
    }

    /// <summary>
    /// Same pattern as Sen2Yc: falls back to Sen1 on read, and keeps Sen1's handlers when replacing
    /// a shared object.
    /// </summary>
    public ITableItemYcViewModel? Sen3Yc {
      get => sen3Yc ?? sen1Yc;
      set {
        if (!ReferenceEquals(sen3Yc, value)) {
          if (sen3Yc is not null && !ReferenceEquals(sen3Yc, sen1Yc)) {
            sen3Yc.ItemChanged -= OnYcItemVmChanged;
            sen3Yc.YcDataViewModel.ItemChanged -= OnYcDataChanged;
            sen3Yc.TechnicYarnDataViewModel.ItemChanged -= OnYcTechnicYarnChanged;
          }

          sen3Yc = value;

          if (sen3Yc is not null) {
            sen3Yc.ItemChanged -= OnYcItemVmChanged;
            sen3Yc.ItemChanged += OnYcItemVmChanged;
            sen3Yc.YcDataViewModel.ItemChanged -= OnYcDataChanged;
            sen3Yc.YcDataViewModel.ItemChanged += OnYcDataChanged;
            sen3Yc.TechnicYarnDataViewModel.ItemChanged -= OnYcTechnicYarnChanged;
            sen3Yc.TechnicYarnDataViewModel.ItemChanged += OnYcTechnicYarnChanged;
          }

          OnAllPropertiesChanged();
        }
      }
    }

    /// <summary>
    /// Same pattern as Sen2Yc for the fourth system.
    /// </summary>
    public ITableItemYcViewModel? Sen4Yc {
      get => sen4Yc ?? sen1Yc;
      set {
        if (!ReferenceEquals(sen4Yc, value)) {
          if (sen4Yc is not null && !ReferenceEquals(sen4Yc, sen1Yc)) {
            sen4Yc.ItemChanged -= OnYcItemVmChanged;
            sen4Yc.YcDataViewModel.ItemChanged -= OnYcDataChanged;
            sen4Yc.TechnicYarnDataViewModel.ItemChanged -= OnYcTechnicYarnChanged;
          }

          sen4Yc = value;

          if (sen4Yc is not null) {
            sen4Yc.ItemChanged -= OnYcItemVmChanged;
            sen4Yc.ItemChanged += OnYcItemVmChanged;
            sen4Yc.YcDataViewModel.ItemChanged -= OnYcDataChanged;
            sen4Yc.YcDataViewModel.ItemChanged += OnYcDataChanged;
            sen4Yc.TechnicYarnDataViewModel.ItemChanged -= OnYcTechnicYarnChanged;
            sen4Yc.TechnicYarnDataViewModel.ItemChanged += OnYcTechnicYarnChanged;
          }

          OnAllPropertiesChanged();
        }
      }
    }

    /// <summary>
    /// Sen2 to Sen4 use their own base position only when it is set. For example, with
    /// BasePositionSEN3 equal to NOT_SET and Sen3 active, the carrier's plain BasePosition is
    /// returned. Without a carrier the result is NOT_SET.
    /// </summary>
    public BasePosition SenBasePosition {
      get {
        if (SenYc is not null) {
          switch (ActiveSen) {
            case SenUsage.Sen1:
              return SenYc.BasePosition;
            case SenUsage.Sen2:
              return SenYc.BasePositionSEN2 != BasePosition.NOT_SET
                       ? SenYc.BasePositionSEN2
                       : SenYc.BasePosition;
            case SenUsage.Sen3:
              return SenYc.BasePositionSEN3 != BasePosition.NOT_SET
                       ? SenYc.BasePositionSEN3
                       : SenYc.BasePosition;
            case SenUsage.Sen4:
              return SenYc.BasePositionSEN4 != BasePosition.NOT_SET
                       ? SenYc.BasePositionSEN4
                       : SenYc.BasePosition;
          }
        }

        return BasePosition.NOT_SET;
      }
      // The setter writes only the active system's own field, so assigning on Sen3 leaves
      // BasePosition and the other systems unchanged.
      set {
        switch (ActiveSen) {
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
    /// An ActiveSen outside Sen1 to Sen4 gives null; writing through this property routes to the
    /// matching SenNYc setter with its subscription handling.
    /// </summary>
    public ITableItemYcViewModel? SenYc {
      get {
        switch (ActiveSen) {
          case SenUsage.Sen1:
            return Sen1Yc;
          case SenUsage.Sen2:
            return Sen2Yc ?? sen1Yc;
          case SenUsage.Sen3:
            return Sen3Yc ?? sen1Yc;
          case SenUsage.Sen4:
            return Sen4Yc ?? sen1Yc;
          default:
            return null;
        }
      }
      set {
        switch (ActiveSen) {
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

    /// <summary>
    /// Collects the colour of every multi-system and plating carrier row whose colour key slots
    /// reference the active carrier's key. Each row adds at most once because of the else-if chain.
    /// The list is then sorted, and Distinct drops the same colour contributed by several rows. It
    /// is empty without a carrier or without a recolor state.
    /// </summary>
    public IList<ITableItemColorViewModel> ContainerColors {
      get {
        var colorItemList = new List<ITableItemColorViewModel>();
        if (SenYc is not null) {
          if (ParentViewModel.RecolorSlimStateViewModel is not null) {
            foreach (ITableItemMultiSystemYarnCarrierViewModel multiSystemYarnCarrierViewModel in ParentViewModel
                                                                                              .RecolorSlimStateViewModel
                                                                                              .TableMultiSystemYarnCarrierViewModel
                                                                                              .Items) {
              if (multiSystemYarnCarrierViewModel.YarnCarrierColor1Key.Equals(SenYc.Key)) {
                colorItemList.Add(multiSystemYarnCarrierViewModel.MultiSystemColorViewModel.TableItemColorViewModel);
              } else if (multiSystemYarnCarrierViewModel.YarnCarrierColor2Key.Equals(SenYc.Key)) {
                colorItemList.Add(multiSystemYarnCarrierViewModel.MultiSystemColorViewModel.TableItemColorViewModel);
              } else if (multiSystemYarnCarrierViewModel.YarnCarrierColor3Key.Equals(SenYc.Key)) {
                colorItemList.Add(multiSystemYarnCarrierViewModel.MultiSystemColorViewModel.TableItemColorViewModel);
              } else if (multiSystemYarnCarrierViewModel.YarnCarrierColor4Key.Equals(SenYc.Key)) {
                colorItemList.Add(multiSystemYarnCarrierViewModel.MultiSystemColorViewModel.TableItemColorViewModel);
              }
            }
            foreach (ITableItemPlatingYarnCarrierViewModel platingYarnCarrierViewModel in ParentViewModel
                                                                                      .RecolorSlimStateViewModel
                                                                                      .TablePlatingYarnCarrierViewModel
                                                                                      .Items) {
              if (platingYarnCarrierViewModel.YarnCarrierColor1Key.Equals(SenYc.Key)) {
                colorItemList.Add(platingYarnCarrierViewModel.PlatingColorViewModel.TableItemColorViewModel);
              } else if (platingYarnCarrierViewModel.YarnCarrierColor2Key.Equals(SenYc.Key)) {
                colorItemList.Add(platingYarnCarrierViewModel.PlatingColorViewModel.TableItemColorViewModel);
              } else if (platingYarnCarrierViewModel.YarnCarrierColor3Key.Equals(SenYc.Key)) {
                colorItemList.Add(platingYarnCarrierViewModel.PlatingColorViewModel.TableItemColorViewModel);
              } else if (platingYarnCarrierViewModel.YarnCarrierColor4Key.Equals(SenYc.Key)) {
                colorItemList.Add(platingYarnCarrierViewModel.PlatingColorViewModel.TableItemColorViewModel);
              }
            }
          }
        }

        colorItemList.Sort();
        return colorItemList.Distinct().ToList();
      }
    }

    /// <summary>
    /// A null backing field reads as MultiPartSlot. Changing the behaviour rebuilds the usage,
    /// because YcUsage is built with the TechnicOnly flag.
    /// </summary>
    public SlotBehavior SlotBehavior {
      get => slotBehavior ?? SlotBehavior.MultiPartSlot;
      set {
        if (slotBehavior != value) {
          slotBehavior = value;
          UpdateYcUsage();
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Starts as SlotNotSet and becomes SlotSetAndUsed when the carrier is used or the usage is
    /// Used, Sintral or technic yarn. An unset or technic-only slot whose carrier is forced for the
    /// machine becomes YcAddedButNotUsed. For example, technic-only usage plus IsForceUseForMachine
    /// gives YcAddedButNotUsed, not SlotSetAndUsed.
    /// </summary>
    public SlotState SlotState {
      get {
        var slotState = SlotState.SlotNotSet;

        if (YcUsage is not null) {
          if (YcUsage.IsYarnCarrierUsed) {
            slotState = SlotState.SlotSetAndUsed;
          } else if(YcUsage.Usage == YcUsageState.Used || YcUsage.Usage == YcUsageState.UsedBySintralFunction || YcUsage.Usage == YcUsageState.UsedByTechnicYarn) {
            slotState = SlotState.SlotSetAndUsed;
          } 
        }

        if (slotState == SlotState.SlotNotSet || IsTechnicOnly) {
          if (SenYc is not null) {
            if (SenYc.IsForceUseForMachine) {
              slotState = SlotState.YcAddedButNotUsed;
            }
          }
        }

        return slotState;
      }
    }

    /// <summary>
    /// On Sen2 to Sen4, when the active carrier has the Sen1 carrier's key, the result depends on
    /// Sen1's rail for that system. Any non-Sen1 value other than Sen2 or Sen3 takes the Sen4 rail.
    /// Otherwise exactly one assigned technic colour outside TechnicOnly gives that colour's key as
    /// a range; anything else gives Undefined.
    /// </summary>
    public YarnColorRanges VisibleTechnicType {
      get {
        if (ActiveSen != SenUsage.Sen1) {
          if (Sen1Yc.Key.Equals(SenYc.Key)) {
            return ActiveSen switch {
              SenUsage.Sen2 => IsSenAssignedTechnicTypeUndefined(Sen1Yc.RailInSEN2),
              SenUsage.Sen3 => IsSenAssignedTechnicTypeUndefined(Sen1Yc.RailInSEN3),
              _ => IsSenAssignedTechnicTypeUndefined(Sen1Yc.RailInSEN4)
            };
          }
        }

        if (SenYc is not null && ParentViewModel is not null &&
            SenYc.TechnicYarnDataViewModel.AssignedTechnicColors.Count == 1 && SlotBehavior != SlotBehavior.TechnicOnly) {
          return (YarnColorRanges)SenYc.TechnicYarnDataViewModel.AssignedTechnicColors.First().Key;
        }

        return YarnColorRanges.Undefined;
      }
    }


    /// <summary>
    /// True only with two or more assigned technic colours on the active carrier.
    /// </summary>
    public bool IsMultiTechnicColors =>
      SenYc is not null && ParentViewModel is not null &&
      SenYc.TechnicYarnDataViewModel.AssignedTechnicColors.Count > 1;

    /// <summary>
    /// Sen2 to Sen4 read their own usage and fall back to the Sen1 usage while theirs is null.
    /// </summary>
    [CanBeNull]
    public YcUsage? YcUsage {
      get {
        switch (ActiveSen) {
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
      set {
        switch (ActiveSen) {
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

    /// <summary>
    /// Each usage setter refreshes the slot state only on a new reference. UpdateYcUsage always
    /// builds new objects, so every rebuild triggers a refresh.
    /// </summary>
    internal YcUsage? YcUsageSen1 {
      get => ycUsageSen1;
      set {
        if (!ReferenceEquals(ycUsageSen1, value)) {
          ycUsageSen1 = value;
          UpdateSlotState();
        }
      }
    }

    /// <summary>
    /// Set-only: the Sen2 usage is read through YcUsage while Sen2 is active.
    /// </summary>
    internal YcUsage? YcUsageSen2 {
      set {
        if (!ReferenceEquals(ycUsageSen2, value)) {
          ycUsageSen2 = value;
          UpdateSlotState();
        }
      }
    }

    internal YcUsage? YcUsageSen3 {
      set {
        if (!ReferenceEquals(ycUsageSen3, value)) {
          ycUsageSen3 = value;
          UpdateSlotState();
        }
      }
    }

    internal YcUsage? YcUsageSen4 {
      set {
        if (!ReferenceEquals(ycUsageSen4, value)) {
          ycUsageSen4 = value;
          UpdateSlotState();
        }
      }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Detaches the handlers from all four carriers and clears carriers and usages. Afterwards
    /// SenYc and YcUsage read null, so the slot should not be bound again.
    /// </summary>
    public void Cleanup() {
      if (sen1Yc is not null) {
        sen1Yc.ItemChanged -= OnYcItemVmChanged;
        sen1Yc.YcDataViewModel.ItemChanged -= OnYcDataChanged;
        sen1Yc.TechnicYarnDataViewModel.ItemChanged -= OnYcTechnicYarnChanged;
      }

      if (sen2Yc is not null) {
        sen2Yc.ItemChanged -= OnYcItemVmChanged;
        sen2Yc.YcDataViewModel.ItemChanged -= OnYcDataChanged;
        sen2Yc.TechnicYarnDataViewModel.ItemChanged -= OnYcTechnicYarnChanged;
      }

      if (sen3Yc is not null) {
        sen3Yc.ItemChanged -= OnYcItemVmChanged;
        sen3Yc.YcDataViewModel.ItemChanged -= OnYcDataChanged;
        sen3Yc.TechnicYarnDataViewModel.ItemChanged -= OnYcTechnicYarnChanged;
      }

      if (sen4Yc is not null) {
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
    /// Checks whether the dragged slot may be dropped here. Dropping onto itself is refused, and
    /// Shift selects a swap. Move and swap pass the dragged item first and this slot second, while
    /// combine passes this slot first. Each drag unit maps to its own YcViewBusiness check against
    /// the current order data.
    /// </summary>
    internal bool CanReceiveItem(YcSlotViewModel item, DragUnit unitToDrop, DragDropKeyStates? keyModifier,
                                 YarnCarriersDataMode ycControlsMode) {
      bool returnResult = false;
      
      if (ReferenceEquals(this, item)) {
        return returnResult;
      }

      bool swapData = false;
      bool combineData = false;
      if (keyModifier is not null) {
        swapData = ((DragDropKeyStates)keyModifier).HasFlag(DragDropKeyStates.ShiftKey);
      }

      IOrderData orderData = ParentViewModel.OrderDataViewModel.OrderData;

      switch(unitToDrop) {
        case DragUnit.Slot:
          if (swapData) {
            returnResult =
              ParentViewModel.YcViewBusiness.CanCompleteYcSlotObjectsBeSwapped(item.SenYc.DataItem,
               SenYc.DataItem, orderData);
          }else if (combineData) {
            returnResult = ParentViewModel.YcViewBusiness.CanCompleteYcSlotObjectsBeCombined(
              SenYc.DataItem, item.SenYc.DataItem, orderData);
          }
          else {
            // On systems other than Sen1, a dragged slot not driven by a Sintral function is
            // judged only by CanSenObjectBeMoved. A Sintral one is refused. Only Sen1 reaches the
            // business check below.
            if (ActiveSen != SenUsage.Sen1) {
              if (item.YcUsage?.Usage != YcUsageState.UsedBySintralFunction) {
                return CanSenObjectBeMoved(item);
              }
            }
            if (ActiveSen != SenUsage.Sen1) {
              if (item.YcUsage?.Usage == YcUsageState.UsedBySintralFunction) {
              return false;
              }
            }

            returnResult =
              ParentViewModel.YcViewBusiness.CanCompleteYcSlotObjectMovedToPosition(item.SenYc.DataItem,
               SenYc.DataItem, orderData);
          }

          break;
        case DragUnit.YarnCarrier:
          if (swapData) {
            returnResult =
              ParentViewModel.YcViewBusiness.CanYarncarrierOfYcSlotObjectsBeSwapped(item.SenYc.DataItem,
               SenYc.DataItem, orderData);
          }else if (combineData) {
            returnResult = ParentViewModel.YcViewBusiness.CanYarncarrierOfYcSlotObjectsBeCombined(SenYc.DataItem,
             item.SenYc.DataItem, orderData);
          } else {
            returnResult =
              ParentViewModel.YcViewBusiness.CanYarncarrierOfYcSlotObjectMovedToPosition(
                item.SenYc.DataItem,
                SenYc.DataItem, orderData);
          }

          break;
        case DragUnit.Technical:
          if (swapData) {
            returnResult =
              ParentViewModel.YcViewBusiness.CanTechnicColorOfYcSlotObjectsBeSwapped(item.SenYc.DataItem,
               SenYc.DataItem, orderData);
          }
          else if (combineData) {
            returnResult =
              ParentViewModel.YcViewBusiness.CanTechnicColorOfYcSlotObjectsBeCombined(SenYc.DataItem,
                item.SenYc.DataItem,
                orderData);
          }
          else {
            returnResult =
              ParentViewModel.YcViewBusiness.CanTechnicColorOfYcSlotObjectMovedToPosition(
                item.SenYc.DataItem,
                SenYc.DataItem, orderData);
          }

          break;
      }

      return returnResult;
    }

    /// <summary>
    /// A system object may be moved only onto a slot whose state is SlotNotSet; any set slot
    /// refuses it.
    /// </summary>
    internal bool CanSenObjectBeMoved(YcSlotViewModel objectToBeMoved) {
      if (SlotState == SlotState.SlotNotSet) {
        // Other version: both tests name edge and left/middle base positions that BasePosition
        // does not hold here; they always read false, so every pairing is allowed.
        // if (objectToBeMoved.SenYc.BasePosition == BasePosition.RIGHT_UPPER_EDGE || objectToBeMoved.SenYc.BasePosition == BasePosition.RIGHT_BOTTOM_EDGE || objectToBeMoved.SenYc.BasePosition == BasePosition.LEFT_BOTTOM_EDGE || objectToBeMoved.SenYc.BasePosition == BasePosition.LEFT_UPPER_EDGE) {
        // if (SenYc.BasePosition == BasePosition.LEFT_TOP || SenYc.BasePosition == BasePosition.LEFT_CENTER || SenYc.BasePosition == BasePosition.LEFT_BOTTOM || SenYc.BasePosition == BasePosition.MIDDLE_BOTTOM) {
        // return false;
        // }
        // }
        // if (objectToBeMoved.SenYc.BasePosition == BasePosition.LEFT_TOP || objectToBeMoved.SenYc.BasePosition == BasePosition.LEFT_CENTER || objectToBeMoved.SenYc.BasePosition == BasePosition.LEFT_BOTTOM || objectToBeMoved.SenYc.BasePosition == BasePosition.MIDDLE_BOTTOM) {
        // if (SenYc.BasePosition == BasePosition.RIGHT_UPPER_EDGE || SenYc.BasePosition == BasePosition.RIGHT_BOTTOM_EDGE || SenYc.BasePosition == BasePosition.LEFT_BOTTOM_EDGE || SenYc.BasePosition == BasePosition.LEFT_UPPER_EDGE) {
        // return false;
        // }
        // }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Returns the first technic preset in a TechnicOnly slot, otherwise the first assigned technic
    /// colour; an empty list gives the default Key16.
    /// </summary>
    internal Key16 GetVisibleTechnicColor() {
      return SlotBehavior == SlotBehavior.TechnicOnly
               ? SenYc.TechnicYarnDataViewModel.TechnicColorPresets.FirstOrDefault()
               : SenYc.TechnicYarnDataViewModel.AssignedTechnicColors.FirstOrDefault();
    }

    /// <summary>
    /// Clearing the field makes SlotBehavior read MultiPartSlot again. Unlike the SlotBehavior
    /// setter, this does not rebuild the usage, so the existing usage keeps the flag it was built
    /// with until the next UpdateYcUsage.
    /// </summary>
    internal void ResetSlotBehavior() {
      slotBehavior = null;
      UpdateStatusFlags();
    }

    /// <summary>
    /// Same state change as the IsSlotSelected setter, but the domain viewmodel is not told; only
    /// bindings are refreshed.
    /// </summary>
    public void SetIsSlotSelected(bool value) {
      if (IsSlotSelected != value) {
        SelectionState = value ? SlotSelection.Slot : SlotSelection.Not;
        UpdateStatusFlags();
      }
    }

    public void Unselect() {
      SelectionState = SlotSelection.Not;
      UpdateStatusFlags();
    }

    /// <summary>
    /// Returns Undefined when the active system's effective base position differs from the
    /// carrier's own, or when a rail is given (non-zero) and differs from the carrier's track. A
    /// rail of 0 skips the track test. Otherwise it returns the first assigned technic colour's key
    /// as a range.
    /// </summary>
    private YarnColorRanges IsSenAssignedTechnicTypeUndefined(byte trackIdOnSen) {
      if (SenBasePosition != SenYc.BasePosition || (trackIdOnSen != 0 && SenYc.Track != trackIdOnSen)) {
        return YarnColorRanges.Undefined;
      }

      if (SenYc is null) {
        return YarnColorRanges.Undefined;     
      }

      return (YarnColorRanges)SenYc.TechnicYarnDataViewModel.AssignedTechnicColors.FirstOrDefault().Key;
    }

    private void OnSelectionChanged() {
      ParentViewModel.YcDomainViewModel.OnSlotSelectionChanged(this);
    }

    /// <summary>
    /// Only a change of the technic yarn's IsUsed flag rebuilds the usage.
    /// </summary>
    private void OnYcTechnicYarnChanged(object? sender, EventArgs<TableItemRefTechnicColorProperties> e) {
      switch (e.Argument) {
        // case TableItemRefTechnicColorProperties.Color: (other version: no colour property here)
        //   OnPropertyChanged(() => AssignedTechnicColorItemViewModel);
        //   UpdateYcUsage();
        //   break;
        // case TableItemRefTechnicColorProperties.ReferenceCount: (other version: no reference count here)
        //   UpdateYcUsage();
        //   break;
        case TableItemRefTechnicColorProperties.IsUsed:
          UpdateYcUsage();
          break;
      }
    }

    /// <summary>
    /// Any carrier change rebuilds the usage first. For changes to a system's base position or
    /// rail, a used carrier on a track with no rail and no base position for Sen2 to Sen4 makes the
    /// domain viewmodel reset its system information; the returned value is discarded.
    /// </summary>
    private void OnYcItemVmChanged(object? sender, EventArgs<TableItemRefYcProperties> e) {
      UpdateYcUsage();
      switch (e.Argument) {
        case TableItemRefYcProperties.BasePositionSEN2:
        case TableItemRefYcProperties.BasePositionSEN3:
        case TableItemRefYcProperties.BasePositionSEN4:
        case TableItemRefYcProperties.RailInSEN2:
        case TableItemRefYcProperties.RailInSEN3:
        case TableItemRefYcProperties.RailInSEN4:
          if (SenYc.IsUsed && SenYc.Track > 0 && SenYc.RailInSEN2 == 0 &&
              SenYc.BasePositionSEN2 == BasePosition.NOT_SET && SenYc.RailInSEN3 == 0 &&
              SenYc.BasePositionSEN3 == BasePosition.NOT_SET && SenYc.RailInSEN4 == 0 &&
              SenYc.BasePositionSEN4 == BasePosition.NOT_SET
            ) {
            _ = ParentViewModel.YcDomainViewModel.ResetSenInformation();
          }

          break;
      }
    }

    public void UpdateUsage() {
      UpdateYcUsage();
    }

    /// <summary>
    /// Slot state, status flags and usage updates all end in OnAllPropertiesChanged, so every
    /// binding on this slot is refreshed.
    /// </summary>
    private void UpdateSlotState() {
      UpdateStatusFlags();
    }

    private void UpdateStatusFlags() {
      OnAllPropertiesChanged();
    }

    /// <summary>
    /// The Sen1 usage is built from the Sen1 carrier; an active system with its own carrier also
    /// gets its own usage. Readers for Sen2 to Sen4 fall back to it whenever their own usage is null.
    /// </summary>
    private void UpdateYcUsage() {
      // Built anew on every call from the Sen1 carrier. The active system's usage is built only
      // when its carrier is a different object, so a fallback to Sen1 keeps a null own usage.
      YcUsageSen1 = new YcUsage(Sen1Yc, SlotBehavior == SlotBehavior.TechnicOnly);
      if (!ReferenceEquals(SenYc, Sen1Yc)) {
        YcUsage = new YcUsage(SenYc, SlotBehavior == SlotBehavior.TechnicOnly);
      }
      UpdateStatusFlags();
    }

    #endregion Methods

    #region Private Fields

    private SenUsage activeSen;
    private bool isReadOnly;
    private bool isTechnicColorVisible;
    private bool isFournisseurGroupVisible;
    private bool isYarnMeasureWheelVisible;
    private ITableItemYcViewModel? sen1Yc;
    private ITableItemYcViewModel? sen2Yc;
    private ITableItemYcViewModel? sen3Yc;
    private ITableItemYcViewModel? sen4Yc;
    /// <summary>
    /// Null means no explicit behaviour; SlotBehavior then reads MultiPartSlot.
    /// </summary>
    private SlotBehavior? slotBehavior;
    /// <summary>
    /// One usage per system. Only Sen1 has a getter; the others are read through YcUsage with a
    /// fallback to this one.
    /// </summary>
    private YcUsage? ycUsageSen1 = null;
    private YcUsage? ycUsageSen2 = null;
    private YcUsage? ycUsageSen3 = null;
    private YcUsage? ycUsageSen4 = null;

    #endregion Private Fields
  }
}
