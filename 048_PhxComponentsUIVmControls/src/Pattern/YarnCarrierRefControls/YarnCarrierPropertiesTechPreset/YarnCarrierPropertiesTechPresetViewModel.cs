/*
 * Backs a yarn carrier properties panel by binding one carrier table item at a time through
 * TableItemYcViewModel and exposing its fields as bindable properties, converting units on the way
 * (millimetres to thirty-seconds of an inch for cabinet width, millimetres to tenths for engaging
 * widths). Setters write into the item's DataItem or node, and the item's ItemChanged,
 * TechnicYarnDataViewModel.ItemChanged and MainNodeViewModel.NodeChanged events are turned into
 * property change notices; these subscriptions move whenever the bound item is swapped. Limits,
 * defaults and enabled states for a carrier type come from the machine attributes held by
 * YcDomainTechPresetViewModel.TableYcViewModel, and the selectable type list is rebuilt whenever
 * the machine's supported carriers change. A technical color selector and two border fixation
 * selectors write their picks into the bound item or into the technic color tables. Cleanup
 * detaches from the machine data, the selectors and the bound item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Tables;
using static Phx.Components.Data.PatternData.Tables.ColorRanges;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.ComboBox;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModelTechPreset;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.StaticRepositories.KnitInSetting;
using Phx.Components.ViewModelFactory.StaticRepositories.YcType;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.YarnCarrierPropertiesTechPreset
{
  public class YarnCarrierPropertiesTechPresetViewModel : BindingBase
  {
    #region Members

    /// <summary>
    /// Chooses which technic color collection TechnicType reads: the presets when true, the
    /// assigned colors when false; the constructor turns it on.
    /// </summary>
    private bool showTechnicColorPreset;
    /// <summary>
    /// Backing field of the carrier currently shown, null when nothing is bound; only the
    /// TableItemYcViewModel setter changes it, which keeps the event subscriptions paired with the
    /// item they were added to.
    /// </summary>
    private ITableItemYcViewModel tableItemYcViewModel;
    /// <summary>
    /// Gates IsEnabled; a change made through the property also clears the technical color
    /// selection.
    /// </summary>
    private YarnCarriersDataMode yarnCarriersDataMode;
    /// <summary>
    /// Slot entry whose SenYc is the bound item, or null when no slot holds it.
    /// </summary>
    private YcSlotTechPresetViewModel ycSlotViewModel;
    private IMachineData machineData;
    private IPatternProjectDataViewModel patternProjectDataViewModel;
    /// <summary>
    /// Source of the carrier table whose machine attributes supply the per-type limits, defaults
    /// and enabled checks used below.
    /// </summary>
    private YcDomainTechPresetViewModel ycDomainTechPresetViewModel;

    private string yarnCarrierWidthLabel;
    #endregion Members

    #region Properties

    /// <summary>
    /// Rebuilt in place by UpdateYarnCarrierTypes from the machine's possible carrier types; being
    /// get-only, it stays the same collection instance for its bindings.
    /// </summary>
    public ObservableCollection<IYcTypeItemViewModel> YarnCarrierTypes { get; } =
      new ObservableCollection<IYcTypeItemViewModel>();

    public YarnCarrierPropertiesTechPresetViewModel(
      IPatternProjectDataViewModel patternProjectDataViewModel,
      IMachineData machineData,
      YcDomainTechPresetViewModel ycDomainTechPresetViewModel)
    {
      this.ShowTechnicColorPreset = true;
      // The three dependencies are stored first because the color selector's Init, the knitting
      // action selectors and UpdateYarnCarrierTypes all read them.
      this.MachineData = machineData;
      this.PatternProjectDataViewModel = patternProjectDataViewModel;
      this.YcDomainTechPresetViewModel = ycDomainTechPresetViewModel;

      this.TechnicalColorSelectionViewModel = new ColorSelectionViewModel
      {
        ShowEmptyColor = true,
        ShowTechnicalColor = true,
        DeleteColorTextResource = string.Empty,
        ShowColorPaletteCommands = true
      };

      // The selector takes its colors from the project's color table; its SelectedColorChanged
      // then drives OnChangeTechnicalColor, which rewrites carrier assignments in the technic
      // color tables.
      this.TechnicalColorSelectionViewModel.Init(this.PatternProjectDataViewModel.TableColorViewModel);
      this.TechnicalColorSelectionViewModel.SelectedColorChanged += this.OnChangeTechnicalColor;

      this.RemoveTechnicalColorCommand =
        new ActionRibbonCommand<ITableItemColorViewModel>(this.OnRemoveTechnicalColorCommandExecute, null, true);

      // Right-side border fixation selector: it offers only knitting elements of subtype
      // BorderFixation from the fixed border fixation folder, with no folder-change entry, and its
      // pick is written to BorderFixationRightKnittingElement.
      this.BorderFixationKnittingActionComboBoxViewModel =
        new KnittingActionComboBoxViewModel(this.PatternProjectDataViewModel)
        {
          KnittingActionSelectorHelper =
        {
          AllowedKnittingElementTypes = new List<ModuleTypes> { /* ModuleTypes.Internal (other version) */ },
          AllowedKnittingElementSubTypes = new List<ModuleSubTypes> { ModuleSubTypes.BorderFixation },
          ShowChangeDirectoryEntry = false,
          FolderId = ConstantId.BorderFixationSubFolderId
        }
        };

      this.BorderFixationKnittingActionComboBoxViewModel.SelectedKnittingElementChanged +=
        this.OnBorderFixationKnittingActionSelectedElementChanged;

      // Same filter as the right-side selector, but its pick goes to
      // BorderFixationLeftKnittingElement.
      this.BorderFixationLeftKnittingActionComboBoxViewModel =
        new KnittingActionComboBoxViewModel(this.PatternProjectDataViewModel)
        {
          KnittingActionSelectorHelper =
                    {
                        AllowedKnittingElementTypes = new List<ModuleTypes> { /* ModuleTypes.Internal (other version) */ },
                        AllowedKnittingElementSubTypes = new List<ModuleSubTypes> { ModuleSubTypes.BorderFixation },
                        ShowChangeDirectoryEntry = false,
                        FolderId = ConstantId.BorderFixationSubFolderId
                    }
        };

      this.BorderFixationLeftKnittingActionComboBoxViewModel.SelectedKnittingElementChanged +=
        this.OnBorderFixationLeftKnittingActionSelectedElementChanged;

      this.TechnicColorTypes = new List<ColorSelectionViewModel>
      {
        this.TechnicalColorSelectionViewModel
      };

      // The label text is stored rather than read from Translation on each get, so
      // OnLanguageChanged has to reload it.
      this.YarnCarrierWidthLabel = this.Translation["YarnCarriageWidhtYcPropertyDialogLabel"].ToString();

      this.UpdateYarnCarrierTypes();
      this.YarnCarriersDataMode = YarnCarriersDataMode.YarnCarriersTechConfigActive;

      // Keeps YarnCarrierTypes in step with the machine's supported carriers; Cleanup removes this
      // handler, otherwise the machine data would keep this view model reachable through the
      // delegate.
      this.machineData.Attrib.SupportedYc.DataChanged += this.SupportedYcMachineDataChanged;
    }

    private void OnBorderFixationKnittingActionSelectedElementChanged(object sender, EventArgs e)
    {
      // With no bound carrier the pick is dropped, and a cleared selection without a KeyOrId
      // leaves the stored element unchanged.
      if (this.TableItemYcViewModel is not null)
      {
        if (this.BorderFixationKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId.HasValue)
        {
          var unionKeyOrId = this.BorderFixationKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId.Value;
          this.TableItemYcViewModel.DataItem.BorderFixationRightKnittingElement = unionKeyOrId;
        }
      }

    }

    private void OnBorderFixationLeftKnittingActionSelectedElementChanged(object sender, EventArgs e)
    {
      // Mirror of the right-side handler, writing the left border fixation element under the same
      // two conditions.
      if (this.TableItemYcViewModel is not null)
      {
        if (this.BorderFixationLeftKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId.HasValue)
        {
          var unionKeyOrId = this.BorderFixationLeftKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId.Value;
          this.TableItemYcViewModel.DataItem.BorderFixationLeftKnittingElement = unionKeyOrId;
        }
      }

    }

    /// <summary>
    /// Both selectors are created once in the constructor and are reloaded from the bound item
    /// whenever TableItemYcViewModel changes.
    /// </summary>
    public KnittingActionComboBoxViewModel BorderFixationKnittingActionComboBoxViewModel { get; }

    public KnittingActionComboBoxViewModel BorderFixationLeftKnittingActionComboBoxViewModel { get; }
    public ActionRibbonCommand<ITableItemColorViewModel> RemoveTechnicalColorCommand { get; }

    /// <summary>
    /// Read-only twin of YarnCarrierType, notified together with it when the type or the type list
    /// changes.
    /// </summary>
    public YcType BindingYarnCarrierType
    {
      get
      {
        if (this.TableItemYcViewModel is not null)
        {
          return this.TableItemYcViewModel.YarnCarrierType;
        }

        return default(YcType); // other version: YcType.Reserved
      }
    }

    public int? CabinetWidthInMm
    {
      get
      {
        return this.TableItemYcViewModel?.CabinetWidthInMm;
      }
      set
      {
        // Null input and an unbound carrier are ignored, so clearing the field keeps the old
        // width.
        if ((this.TableItemYcViewModel is not null) && value.HasValue)
        {
          if (this.CabinetWidthInMm != value)
          {
            // The dialog localized and will automatically correct a minimal wrong
            // input. The result will be send back after applying the values.
            if (this.CabinetWidthInMm < value)
            {
              value = value + 1;
            }

            // Converts millimetres to thirty-seconds of an inch and truncates. Entering 100 mm
            // over a smaller old width makes value 101, 101 / 25.4 * 32 = 127.24, stored as 127;
            // entering 100 mm over a larger old width gives 100 / 25.4 * 32 = 125.98, stored as
            // 125.
            int cabinetWidthIn32ndInch = (int)(value.Value / 25.4 * 32);

            // The carrier type is passed back unchanged, so only the width changes.
            this.TableItemYcViewModel.SetTypeAndCabinetWidth(
                this.TableItemYcViewModel.YarnCarrierType,
                cabinetWidthIn32ndInch);
          }
        }
      }
    }

    public short CuttingDepth
    {
      get
      {
        // Reads 0 when no carrier is bound; MinCuttingDepth and MaxCuttingDepth expose the fixed
        // ValueRanges limits for this value.
        return this.TableItemYcViewModel?.NCCValue ?? 0;
      }
      set
      {
        // No change notice is raised here; OnYcItemChanged maps a reported NCCValue change back to
        // CuttingDepth.
        if ((this.TableItemYcViewModel is not null) && (this.CuttingDepth != value))
        {
          this.TableItemYcViewModel.DataItem.NCCValue = value;
        }
      }
    }

    public string Description
    {
      get
      {
        if (this.TableItemYcViewModel is not null)
        {
          return this.TableItemYcViewModel.MainNodeViewModel.Description;
        }

        return string.Empty;
      }
      set
      {
        // The value goes to the node item, and the notice comes back through NodeChanged, which
        // OnYcMainNodeChanged turns into a Description change.
        if ((this.TableItemYcViewModel is not null) && (this.Description != value))
        {
          this.TableItemYcViewModel.MainNodeViewModel.NodeItem.Description = value;
        }
      }
    }

    public bool UseFullyFashionBasePositionEnabled
    {
      get
      {
        return true;
      }
    }

    public double? EngagingWidthLeftInMM
    {
      get
      {
        // Reads null whenever IsEngagingWidthEnabled is false, even if the item holds a width.
        return IsEngagingWidthEnabled ? this.TableItemYcViewModel?.EngagingWidthLeftInMM : default;
      }

      set
      {
        if ((this.TableItemYcViewModel is not null) && this.IsEngagingWidthEnabled && value.HasValue)
        {
          if (!this.TableItemYcViewModel.EngagingWidthLeftInMM.Equals(value))
          {
            // Stored in tenths of a millimetre and truncated: 12.37 mm gives 123.7, stored as 123.
            // Writes are ignored while editing is disabled or the input is null.
            this.TableItemYcViewModel.DataItem.EngagingWidthLeft = (short)(value.Value * 10.0);
          }
        }
      }
    }

    public ushort? BorderFixationDistance
    {
      get
      {
        // Falls back to the fixed default 0x000A when no carrier is bound, so the getter never
        // returns null; the setter ignores null input and unchanged values.
        return this.TableItemYcViewModel?.BorderFixationDistance ?? 0x000A;
      }

      set
      {
        if (this.TableItemYcViewModel is not null)
        {
          if (this.BorderFixationDistance != value && value.HasValue)
            this.TableItemYcViewModel.DataItem.BorderFixationDistance = value.Value;
        }
      }
    }

    public double? EngagingWidthRightInMM
    {
      get
      {
        return this.IsEngagingWidthEnabled ? this.TableItemYcViewModel?.EngagingWidthRightInMM : default;
      }

      set
      {
        if ((this.TableItemYcViewModel is not null) && this.IsEngagingWidthEnabled && value.HasValue)
        {
          if (!this.TableItemYcViewModel.EngagingWidthRightInMM.Equals(value))
          {
            // Same tenths-of-a-millimetre conversion as the left width, for example 8.0 mm stored
            // as 80.
            this.TableItemYcViewModel.DataItem.EngagingWidthRight = (short)(value.Value * 10.0);
          }
        }
      }
    }

    public IGlobalStatus GlobalStatus
    {
      get
      {
        // Resolved from the dependency injection container on every read.
        return DependencyInjectionFactory.GetInstance<IGlobalStatus>();
      }
    }

    public bool IsCabinetWidthEnabled
    {
      get
      {
        // Enabled only when a carrier is bound, the machine attributes know its type, and the item
        // itself allows cabinet width edits.
        if ((this.TableItemYcViewModel is not null) &&
            true /* other version: this.TableItemYcViewModel.YarnCarrierType != YcType.Reserved */ &&
            this.YcDomainTechPresetViewModel.TableYcViewModel.MachineAttributesOfYcTypesHasKey(
                this.TableItemYcViewModel.YarnCarrierType) &&
            this.TableItemYcViewModel.IsCabinetWidthEnabled)
        {
          return true;
        }

        return false;
      }
    }

    public bool IsEnabled
    {
      get
      {
        // With a bound carrier in tech-config mode the result is true whether or not its key is
        // empty; in any other mode only a carrier with a non-empty key is editable, and with no
        // bound carrier the result is false.
        if ((this.yarnCarriersDataMode == YarnCarriersDataMode.YarnCarriersTechConfigActive) &&
            (this.TableItemYcViewModel is not null) &&
            (this.TableItemYcViewModel.Key.Key == Key16.Empty.Key))
        {
          return true;
        }

        return this.TableItemYcViewModel is not null && this.TableItemYcViewModel.Key.Key != Key16.Empty.Key;
      }
    }

    public bool IsEngagingWidthEnabled
    {
      get
      {
        // True only with a bound carrier whose type the machine attributes know and whose item
        // reports CanEditEngagingWidth; this also gates both engaging width properties and their
        // limits.
        if ((this.TableItemYcViewModel is not null) &&
            true /* other version: this.TableItemYcViewModel.YarnCarrierType != YcType.Reserved */ &&
            this.YcDomainTechPresetViewModel.TableYcViewModel.MachineAttributesOfYcTypesHasKey(this.TableItemYcViewModel.YarnCarrierType))
        {
          if (false) // other version: this.TableItemYcViewModel.YarnCarrierType == YcType.VYcGuide
          {
            return false;
          }
          else if (this.TableItemYcViewModel.CanEditEngagingWidth)
          {
            return true;
          }
        }

        return false;
      }
    }

    public bool IsFloatFFTransition
    {
      get
      {
        return (this.TableItemYcViewModel is not null) && this.TableItemYcViewModel.IsFloatFFTransition;
      }

      set
      {
        // Besides writing DataItem, this setter raises its own notice, so the checkbox refreshes
        // even before any item event arrives.
        if ((this.TableItemYcViewModel is not null) && (this.TableItemYcViewModel.IsFloatFFTransition != value))
        {
          this.TableItemYcViewModel.DataItem.IsFloatFFTransition = value;
          this.OnPropertyChanged(() => this.IsFloatFFTransition);
        }
      }
    }

    public bool IsForceUseForMachine
    {
      get
      {
        return (this.TableItemYcViewModel is not null) && this.TableItemYcViewModel.IsForceUseForMachine;
      }

      set
      {
        if ((this.TableItemYcViewModel is not null) && (this.TableItemYcViewModel.IsForceUseForMachine != value))
        {
          this.TableItemYcViewModel.DataItem.IsForceUseForMachine = value;
          this.OnPropertyChanged(() => this.IsForceUseForMachine);
        }
      }
    }

    public bool IsForceUseForMachineControlEnabled
    {
      get
      {
        // A carrier that is referenced cannot have its force-use flag toggled, and nothing can be
        // toggled with no carrier bound.
        return (this.TableItemYcViewModel is not null) && !this.TableItemYcViewModel.IsReferenced;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the yarn carrier is in fully fashion base position.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance is in fully fashion base position; otherwise, <c>false</c>.
    /// </value>
    public bool IsFullyFashionBasePosition
    {
      get
      {
        return (this.TableItemYcViewModel is not null) && this.TableItemYcViewModel.IsFullyFashionBasePosition;
      }

      set
      {
        if ((this.TableItemYcViewModel is not null) && (this.TableItemYcViewModel.IsFullyFashionBasePosition != value))
        {
          // Unlike the neighboring flags, this one is written through the item view model rather
          // than its DataItem.
          this.TableItemYcViewModel.IsFullyFashionBasePosition = value;
          this.OnPropertyChanged(() => this.IsFullyFashionBasePosition);
        }
      }
    }

    public bool IsKnitInBeforeStart
    {
      get
      {
        return (this.TableItemYcViewModel is not null) && this.TableItemYcViewModel.IsKnitInBeforeStart;
      }

      set
      {
        if ((this.TableItemYcViewModel is not null) && (this.TableItemYcViewModel.IsKnitInBeforeStart != value))
        {
          this.TableItemYcViewModel.DataItem.IsKnitInBeforeStart = value;
          this.OnPropertyChanged(() => this.EngagingWidthLeftInMM);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the carrier knits mirrored
    /// on the opposite carrier side.
    /// </summary>
    /// <value>
    /// <c>true</c> if the yarn carrier knits mirrored; otherwise, <c>false</c>.
    /// </value>
    public bool IsKnitInOppositeSide
    {
      get
      {
        return (this.TableItemYcViewModel is not null) && this.TableItemYcViewModel.IsKnitInOppositeSide;
      }

      set
      {
        if ((this.TableItemYcViewModel is not null) && (this.TableItemYcViewModel.IsKnitInOppositeSide != value))
        {
          this.TableItemYcViewModel.DataItem.IsKnitInOppositeSide = value;
          this.OnPropertyChanged(() => this.IsKnitInOppositeSide);
        }
      }
    }

    public bool IsYarnCarrierTypeSelectable
    {
      get
      {
        // The type can be chosen whenever a carrier is bound; the choices come from
        // YarnCarrierTypes.
        return this.TableItemYcViewModel is not null;
      }
    }

    public KnitInSetting KnitInSetting
    {
      get
      {
        if (this.TableItemYcViewModel is not null)
        {
          return this.TableItemYcViewModel.KnitInSetting;
        }

        return default(KnitInSetting); // other version: KnitInSetting.Disabled
      }

      set
      {
        KnitInSetting selectedKnitInSetting = value;

        if ((this.TableItemYcViewModel is not null) && (this.TableItemYcViewModel.KnitInSetting != selectedKnitInSetting))
        {
          this.TableItemYcViewModel.DataItem.KnitInSetting = selectedKnitInSetting;
          this.OnPropertyChanged(() => this.KnitInSetting);
        }
      }
    }

    public IKnitInSettingViewModel KnitInSettingViewModel
    {
      get
      {
        // Resolved from the view model factory on every read.
        return Factory.GetKnitInSettingViewModel();
      }
    }

    public short MaxCabinetWidth
    {
      get
      {
        return this.GetMaxCabinetWidth();
      }
    }

    public short MaxCuttingDepth
    {
      get
      {
        // Fixed limits from ValueRanges, independent of carrier type and machine.
        return ValueRanges.Table_Yc_Ncc_MaxValue;
      }
    }

    public double MaxEngagingWidth
    {
      get
      {
        return this.GetMaxEngagingWidth();
      }
    }

    public short MinCabinetWidth
    {
      get
      {
        return this.GetMinCabinetWidth();
      }
    }

    public short MinCuttingDepth
    {
      get
      {
        return ValueRanges.Table_Yc_Ncc_MinValue;
      }
    }

    public double MinEngagingWidth
    {
      get
      {
        return this.GetMinEngagingWidth();
      }
    }

    public string Position
    {
      get
      {
        if (this.TableItemYcViewModel is not null)
        {
          // Track 0 shows only the base position name, or nothing when that is None; any other
          // track is prefixed to the name, so track 3 gives "3" followed by the base position
          // name.
          if (this.TableItemYcViewModel.Track == 0)
          {
            if (this.TableItemYcViewModel.BasePosition != BasePosition.None)
            {
              return this.TableItemYcViewModel.BasePosition.ToString();
            }
            else
            {
              return string.Empty;
            }
          }
          else
          {
            return this.TableItemYcViewModel.Track.ToString() + this.TableItemYcViewModel.BasePosition.ToString();
          }
        }

        return string.Empty;
      }
    }

    public int SelectedIndexDummy { get; set; }

    public bool ShowTechnicColorPreset
    {
      get
      {
        return this.showTechnicColorPreset;
      }

      set
      {
        if (this.showTechnicColorPreset != value)
        {
          this.showTechnicColorPreset = value;
          // Notifies only on a real change; TechnicType reads this flag but is not re-notified
          // here.
          this.OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Swapping the bound carrier moves the three event subscriptions from the old item to the new
    /// one, so a replaced item no longer drives notices here; setting the same item again does
    /// nothing.
    /// </summary>
    [CanBeNull]
    public ITableItemYcViewModel TableItemYcViewModel
    {
      get
      {
        return this.tableItemYcViewModel;
      }

      set
      {
        if (this.TableItemYcViewModel != value)
        {
          if (this.tableItemYcViewModel is not null)
          {
            this.tableItemYcViewModel.ItemChanged -= this.OnYcItemChanged;
            this.tableItemYcViewModel.TechnicYarnDataViewModel.ItemChanged -= this.OnYcTechnicYarnChanged;
            this.tableItemYcViewModel.MainNodeViewModel.NodeChanged -= this.OnYcMainNodeChanged;
          }

          // Assigned before the slot lookup and the selector updates below, which all read the new
          // item.
          this.tableItemYcViewModel = value;

          if (this.tableItemYcViewModel is not null)
          {
            this.tableItemYcViewModel.ItemChanged += this.OnYcItemChanged;
            this.tableItemYcViewModel.TechnicYarnDataViewModel.ItemChanged += this.OnYcTechnicYarnChanged;
            this.tableItemYcViewModel.MainNodeViewModel.NodeChanged += this.OnYcMainNodeChanged;

            // Matches by reference on SenYc; the slot is null when no entry holds this item.
            this.YcSlotViewModel =
                this.YcDomainTechPresetViewModel.YcSlotViewModelCollection.FirstOrDefault(
                    itm => itm.SenYc == this.tableItemYcViewModel);

            // Loads the item's stored border fixation elements into both selectors; the field
            // already holds the new item, so any selection handler reached from here writes to
            // that item.
            this.BorderFixationKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(
               this.tableItemYcViewModel.BorderFixationRightKnittingElement, false, false);

            this.BorderFixationLeftKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(
               this.tableItemYcViewModel.BorderFixationLeftKnittingElement, false, false);
          }
          else
          {
            this.YcSlotViewModel = null;

            // With no carrier both selectors are reset to a key built from an empty Guid.
            this.BorderFixationKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(
              new UnionKeyOrId(Guid.Empty));

            this.BorderFixationLeftKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(
              new UnionKeyOrId(Guid.Empty));
          }

          // Clears the technical color pick, refreshes enabled states and limits, then notifies
          // every property, since all of them depend on the bound item.
          this.UpdateTechColors();
          this.UpdateMachineDependencies();
          this.OnAllPropertiesChanged();

          if (false) // other version: this.TableItemYcViewModel?.YarnCarrierType == YcType.VYcDriving || ... == YcType.VYcGuide
          {
            this.YarnCarrierWidthLabel = this.Translation["YarnCarrierDrivingWidthYcPropertyDialogLabel"].ToString();
          }
          else
          {
            this.YarnCarrierWidthLabel = this.Translation["YarnCarriageWidhtYcPropertyDialogLabel"].ToString();
          }
        }
      }
    }

    private void OnYcMainNodeChanged(object sender, EventArgs<TableItemRefNodeYcProperties> e)
    {
      // Only a Description change is forwarded; other node properties raise nothing here.
      switch (e.Argument)
      {
        case TableItemRefNodeYcProperties.Description:
          {
            this.OnPropertyChanged(() => this.Description);
            break;
          }
      }
    }

    public ColorSelectionViewModel TechnicalColorSelectionViewModel { get; }

    /// <summary>
    /// Holds just the one technical color selector; Cleanup empties it.
    /// </summary>
    public IList<ColorSelectionViewModel> TechnicColorTypes { get; }

    public YarnColorRanges TechnicType
    {
      get
      {
        // Casts the key of the first entry, taken from the presets or the assigned colors
        // depending on ShowTechnicColorPreset, to a color range; with no carrier the enum default
        // is returned.
        if (this.TableItemYcViewModel is null)
        {
          return default(YarnColorRanges); // other version: YarnColorRanges.Table_YarnColorRange
        }
        else
        {
          if (!this.ShowTechnicColorPreset)
          {
            return (YarnColorRanges)this.TableItemYcViewModel.TechnicYarnDataViewModel.AssignedTechnicColors.FirstOrDefault()
                .Key;
          }
          else
          {
            return (YarnColorRanges)this.TableItemYcViewModel.TechnicYarnDataViewModel.TechnicColorPresets
                .FirstOrDefault().Key;
          }
        }
      }
    }

    public YarnCarriersDataMode YarnCarriersDataMode
    {
      get
      {
        return this.yarnCarriersDataMode;
      }

      set
      {
        // Only a real change resets the technical color selection.
        if (this.yarnCarriersDataMode != value)
        {
          this.yarnCarriersDataMode = value;
          this.UpdateTechColors();
        }
      }
    }

    public YcType YarnCarrierType
    {
      get
      {
        if (this.TableItemYcViewModel is not null)
        {
          return this.TableItemYcViewModel.YarnCarrierType;
        }

        return default(YcType); // other version: YcType.Reserved
      }

      set
      {
        YcType selectedYcType = value;

        if ((this.TableItemYcViewModel is not null) && (this.TableItemYcViewModel.YarnCarrierType != selectedYcType))
        {
          // A type the machine attributes know also gets that type's default cabinet width and
          // engaging widths; an unknown type keeps the current cabinet width.
          if (this.YcDomainTechPresetViewModel.TableYcViewModel.MachineAttributesOfYcTypesHasKey(selectedYcType))
          {
            this.TableItemYcViewModel.SetTypeAndCabinetWidth(
                selectedYcType,
                (int)this.YcDomainTechPresetViewModel.TableYcViewModel.GetCabinetWidthInNIC32(selectedYcType));

            // Both engaging widths get the same default for the new type. The machine table's
            // value is already in tenths of a millimetre, the unit of the stored widths.
            this.TableItemYcViewModel.DataItem.EngagingWidthLeft =
                this.TableItemYcViewModel.DataItem.EngagingWidthRight =
                    (short)this.YcDomainTechPresetViewModel.TableYcViewModel.GetEngagingWidthInMM(selectedYcType);
          }
          else
          {
            this.TableItemYcViewModel.SetTypeAndCabinetWidth(selectedYcType, this.TableItemYcViewModel.CabinetWidth);
          }

          // The new type can change enabled states and limits, so these are refreshed before the
          // type, twin and width notices.
          this.UpdateMachineDependencies();
          this.OnPropertyChanged(() => this.YarnCarrierType);
          this.OnPropertyChanged(() => this.BindingYarnCarrierType);
          this.OnPropertyChanged(() => this.CabinetWidthInMm);
          if (false) // other version: this.TableItemYcViewModel.YarnCarrierType == YcType.VYcDriving || ... == YcType.VYcGuide
          {
            this.YarnCarrierWidthLabel = this.Translation["YarnCarrierDrivingWidthYcPropertyDialogLabel"].ToString();
          }
          else
          {
            this.YarnCarrierWidthLabel = this.Translation["YarnCarriageWidhtYcPropertyDialogLabel"].ToString();
          }

        }
      }
    }

    public string YarnCarrierWidthLabel
    {
      get
      {
        return this.yarnCarrierWidthLabel;
      }

      set
      {
        if (this.YarnCarrierWidthLabel != value)
        {
          this.yarnCarrierWidthLabel = value;
          this.OnAutoPropertyChanged();
        }
      }
    }

    public YcSlotTechPresetViewModel YcSlotViewModel
    {
      get
      {
        return this.ycSlotViewModel;
      }

      set
      {
        // Set only by the TableItemYcViewModel setter; notifies only on a real change.
        if (this.YcSlotViewModel != value)
        {
          this.ycSlotViewModel = value;
          this.OnAutoPropertyChanged();
        }
      }
    }

    public IMachineData MachineData
    {
      get
      {
        return this.machineData;
      }

      set
      {
        // Setting it raises no change notice.
        this.machineData = value;
      }
    }

    public IPatternProjectDataViewModel PatternProjectDataViewModel
    {
      get
      {
        return this.patternProjectDataViewModel;
      }

      set
      {
        this.patternProjectDataViewModel = value;
      }
    }

    public YcDomainTechPresetViewModel YcDomainTechPresetViewModel
    {
      get
      {
        return this.ycDomainTechPresetViewModel;
      }

      set
      {
        this.ycDomainTechPresetViewModel = value;
      }
    }

    #endregion Properties

    public void OnLanguageChanged()
    {
      // Bindings that read Translation are refreshed first, then the stored width label is
      // reloaded in the new language.
      this.OnPropertyChanged(() => this.Translation);

      if (false) // other version: this.TableItemYcViewModel?.YarnCarrierType == YcType.VYcDriving || ... == YcType.VYcGuide
      {
        this.YarnCarrierWidthLabel = this.Translation["YarnCarrierDrivingWidthYcPropertyDialogLabel"].ToString();
      }
      else
      {
        this.YarnCarrierWidthLabel = this.Translation["YarnCarriageWidhtYcPropertyDialogLabel"].ToString();
      }
    }

    public void Cleanup()
    {
      // Each selector's handler is removed before that selector is cleaned up, so its teardown
      // cannot write into the bound item.
      this.BorderFixationKnittingActionComboBoxViewModel.SelectedKnittingElementChanged -=
        this.OnBorderFixationKnittingActionSelectedElementChanged;
      this.BorderFixationKnittingActionComboBoxViewModel.Cleanup();

      this.BorderFixationLeftKnittingActionComboBoxViewModel.SelectedKnittingElementChanged -=
        this.OnBorderFixationLeftKnittingActionSelectedElementChanged;
      this.BorderFixationLeftKnittingActionComboBoxViewModel.Cleanup();

      this.TechnicColorTypes.Clear();
      this.TechnicalColorSelectionViewModel.SelectedColorChanged -= this.OnChangeTechnicalColor;
      this.TechnicalColorSelectionViewModel.Cleanup();

      this.YarnCarrierTypes.Clear();

      // Pairs with the subscription made in the constructor.
      this.machineData.Attrib.SupportedYc.DataChanged -= this.SupportedYcMachineDataChanged;

      // Done last: the setter detaches the bound item's three events and resets both selectors to
      // the empty key.
      this.TableItemYcViewModel = null;
    }

    private short GetMaxCabinetWidth()
    {
      // Uses the machine's maximum cabinet width for the bound type when editing is enabled and a
      // limit exists; otherwise short.MaxValue leaves the upper bound effectively open.
      if (
          (this.TableItemYcViewModel is not null) &&
          this.IsCabinetWidthEnabled &&
          this.YcDomainTechPresetViewModel.TableYcViewModel.MachineAttributesOfYcTypesHasKey(this.TableItemYcViewModel.YarnCarrierType))
      {
        short? value = this.YcDomainTechPresetViewModel.TableYcViewModel.GetMaxCabinetWidthInMM(
            this.TableItemYcViewModel.YarnCarrierType);

        if (value.HasValue)
        {
          return value.Value;
        }
      }

      return short.MaxValue;
    }

    private double GetMaxEngagingWidth()
    {
      // Same pattern for engaging width, except that the open fallback is ushort.MaxValue, 65535,
      // returned as a double.
      if (
          (this.TableItemYcViewModel is not null) &&
          this.IsEngagingWidthEnabled &&
          this.YcDomainTechPresetViewModel.TableYcViewModel.MachineAttributesOfYcTypesHasKey(this.TableItemYcViewModel.YarnCarrierType))
      {
        double? value =
            this.YcDomainTechPresetViewModel.TableYcViewModel.GetMaxEngagingWidthInMM(
                this.TableItemYcViewModel.YarnCarrierType);

        if (value.HasValue)
        {
          return value.Value;
        }
      }

      return ushort.MaxValue;
    }

    private short GetMinCabinetWidth()
    {
      // When no machine limit applies, short.MinValue leaves the lower bound effectively open.
      if (
          (this.TableItemYcViewModel is not null) &&
          this.IsCabinetWidthEnabled &&
          this.YcDomainTechPresetViewModel.TableYcViewModel.MachineAttributesOfYcTypesHasKey(this.TableItemYcViewModel.YarnCarrierType))
      {
        short? value = this.YcDomainTechPresetViewModel.TableYcViewModel.GetMinCabinetWidthInMM(
            this.TableItemYcViewModel.YarnCarrierType);

        if (value.HasValue)
        {
          return value.Value;
        }
      }

      return short.MinValue;
    }

    private double GetMinEngagingWidth()
    {
      // Unlike the cabinet width, the lower bound falls back to 0.0 instead of an open value when
      // no machine limit applies.
      if (
          (this.TableItemYcViewModel is not null) &&
          this.IsEngagingWidthEnabled &&
          this.YcDomainTechPresetViewModel.TableYcViewModel.MachineAttributesOfYcTypesHasKey(this.TableItemYcViewModel.YarnCarrierType))
      {
        double? value =
            this.YcDomainTechPresetViewModel.TableYcViewModel.GetMinEngagingWidthInMM(
                this.TableItemYcViewModel.YarnCarrierType);

        if (value.HasValue)
        {
          return value.Value;
        }
      }

      return 0.0;
    }

    private void OnRemoveTechnicalColorCommandExecute(ITableItemColorViewModel obj)
    {
      // Clears the carrier assignment of the color whose key matches the command argument.
      // Temporary tables keep technic colors on the bound item, so that table is searched;
      // otherwise the machine's base table is searched. A missing match changes nothing in either
      // case, and in the temporary case so does an unbound carrier.
      if (this.YcDomainTechPresetViewModel.TableYcViewModel.IsTemporaryTable)
      {
        // First check the local YC items
        var itemRefTechnicColor = this.TableItemYcViewModel?.TechnicYarnDataViewModel.TableTechnicColor.FirstOrDefault(
            x => x.Key.Key == obj.Key.Key);
        if (itemRefTechnicColor is not null)
        {
          itemRefTechnicColor.AssignedYarnCarrierKey = Key16.Empty;
        }
      }
      else
      {
        var itemRefTechnicColor = this.PatternProjectDataViewModel.PatternCollectionViewModel?
            .MachineDataViewModel.MachineData.Attrib.BaseData.TableTechnicColor.FirstOrDefault(x => x.Key.Key == obj.Key.Key);
        if (itemRefTechnicColor is not null)
        {
          itemRefTechnicColor.AssignedYarnCarrierKey = Key16.Empty;
        }

      }
    }

    private void OnChangeTechnicalColor(object sender, EventArgs<Key16> e)
    {
      // Reassigns technic colors after a pick. A key already among the carrier's presets changes
      // nothing. An empty key releases one preset, and any other key takes the color over from
      // other carriers before assigning it to the bound carrier. TechnicType is notified in every
      // case, even with no bound carrier.
      var techColorKey = e.Argument;
      if (this.TableItemYcViewModel is not null)
      {
        if (!this.TableItemYcViewModel.TechnicYarnDataViewModel.TechnicColorPresets.Contains(techColorKey))
        {
          if (techColorKey == Key16.Empty)
          {
            // The permanent case edits the machine's base technic color table, the temporary case
            // the bound item's own table; both follow the same steps.
            if (!this.YcDomainTechPresetViewModel.TableYcViewModel.IsTemporaryTable)
            {
              // With an empty pick, presets {A, B} release B, presets {A} release A, and no
              // presets release nothing.
              if (this.TableItemYcViewModel.TechnicYarnDataViewModel.TechnicColorPresets.Count > 1)
              {
                var removedKey = this.TableItemYcViewModel.TechnicYarnDataViewModel.TechnicColorPresets.Last();
                var itemRefTechnicColor =
                    this.PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel
                        .MachineData.Attrib.BaseData.TableTechnicColor[removedKey];
                if (itemRefTechnicColor != null)
                {
                  itemRefTechnicColor.AssignedYarnCarrierKey = Key16.Empty;
                }
              }
              else if (this.TableItemYcViewModel.TechnicYarnDataViewModel.TechnicColorPresets.Count == 1)
              {
                var removedKey = this.TableItemYcViewModel.TechnicYarnDataViewModel.TechnicColorPresets.First();
                var itemRefTechnicColor =
                    this.PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel
                        .MachineData.Attrib.BaseData.TableTechnicColor[removedKey];
                if (itemRefTechnicColor != null)
                {
                  itemRefTechnicColor.AssignedYarnCarrierKey = Key16.Empty;
                }
              }
            }
            else
            {
              if (this.TableItemYcViewModel.TechnicYarnDataViewModel.TechnicColorPresets.Count > 1)
              {
                var removedKey = this.TableItemYcViewModel.TechnicYarnDataViewModel.TechnicColorPresets.Last();
                var itemRefTechnicColor =
                    this.TableItemYcViewModel?.TechnicYarnDataViewModel.TableTechnicColor[removedKey];
                if (itemRefTechnicColor != null)
                {
                  itemRefTechnicColor.AssignedYarnCarrierKey = Key16.Empty;
                }
              }
              else if (this.TableItemYcViewModel.TechnicYarnDataViewModel.TechnicColorPresets.Count == 1)
              {
                var removedKey = this.TableItemYcViewModel.TechnicYarnDataViewModel.TechnicColorPresets.First();
                var itemRefTechnicColor =
                    this.TableItemYcViewModel?.TechnicYarnDataViewModel.TableTechnicColor[removedKey];
                if (itemRefTechnicColor != null)
                {
                  itemRefTechnicColor.AssignedYarnCarrierKey = Key16.Empty;
                }
              }
            }
          }
          else
          {
            if (!this.YcDomainTechPresetViewModel.TableYcViewModel.IsTemporaryTable)
            {
              // The bound carrier is never among these items, because the outer check found the
              // key absent from its presets.
              var ycItems = this.YcDomainTechPresetViewModel.TableYcViewModel.Items.Where(
                  item => item.TechnicYarnDataViewModel.TechnicColorPresets.Contains(techColorKey));

              foreach (var ycItem in ycItems)
              {
                // Matches by assigned carrier, not by color key: the first color in the table
                // assigned to that carrier has its assignment cleared.
                var itemRefTechnicColor =
                    this.PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel
                        .MachineData.Attrib.BaseData.TableTechnicColor.FirstOrDefault(
                            x => x.AssignedYarnCarrierKey.Key == ycItem.Key.Key);
                if (itemRefTechnicColor != null)
                {
                  itemRefTechnicColor.AssignedYarnCarrierKey = Key16.Empty;
                }
              }

              // Indexer lookup by the picked key; a null result leaves the color unassigned.
              var newItemRefTechnicColor = this.PatternProjectDataViewModel.PatternCollectionViewModel?
                  .MachineDataViewModel.MachineData.Attrib.BaseData.TableTechnicColor[techColorKey];

              if (newItemRefTechnicColor != null)
              {
                newItemRefTechnicColor.AssignedYarnCarrierKey =
                    this.TableItemYcViewModel.Key;
              }
            }
            else
            {
              // Same steps against the bound item's own technic color table.
              var ycItems = this.YcDomainTechPresetViewModel.TableYcViewModel.Items.Where(
                  item => item.TechnicYarnDataViewModel.TechnicColorPresets.Contains(techColorKey));

              foreach (var ycItem in ycItems)
              {
                var itemRefTechnicColor =
                    this.TableItemYcViewModel?.TechnicYarnDataViewModel.TableTechnicColor.FirstOrDefault(
                        x => x.AssignedYarnCarrierKey.Key == ycItem.Key.Key);
                if (itemRefTechnicColor != null)
                {
                  itemRefTechnicColor.AssignedYarnCarrierKey = Key16.Empty;
                }
              }

              var newItemRefTechnicColor = this.TableItemYcViewModel?.TechnicYarnDataViewModel.TableTechnicColor[
                  techColorKey];

              if (newItemRefTechnicColor != null)
              {
                newItemRefTechnicColor.AssignedYarnCarrierKey = this.TableItemYcViewModel.Key;
              }
            }
          }
        }
      }

      this.OnPropertyChanged(() => this.TechnicType);
    }

    private void OnYcTechnicYarnChanged(object sender, EventArgs<TableItemRefTechnicColorProperties> e)
    {
      if (false) // other version: e.Argument == TableItemRefTechnicColorProperties.TechnicColorPresets
      {
        this.UpdateTechColors();
        this.OnPropertyChanged(() => this.TechnicType);
      }
    }

    private void OnYcItemChanged(object sender, EventArgs<TableItemRefYcProperties> e)
    {
      // Enabled states and limits are refreshed on every item change, since a type or width change
      // can move them; then only the property named by the argument is notified, and an unlisted
      // argument raises nothing more.
      this.UpdateMachineDependencies();

      switch (e.Argument)
      {
        case TableItemRefYcProperties.CabinetWidth:
          {
            this.OnPropertyChanged(() => this.CabinetWidthInMm);
            break;
          }

        case TableItemRefYcProperties.EngagingWidthLeft:
          {
            this.OnPropertyChanged(() => this.EngagingWidthLeftInMM);
            break;
          }

        case TableItemRefYcProperties.EngagingWidthRight:
          {
            this.OnPropertyChanged(() => this.EngagingWidthRightInMM);
            break;
          }

        case TableItemRefYcProperties.KnitInSetting:
          {
            this.OnPropertyChanged(() => this.KnitInSetting);
            break;
          }

        case TableItemRefYcProperties.NCCValue:
          {
            this.OnPropertyChanged(() => this.CuttingDepth);
            break;
          }

        case TableItemRefYcProperties.YarnCarrierType:
          {
            this.OnPropertyChanged(() => this.YarnCarrierType);
            break;
          }

        case TableItemRefYcProperties.IsKnitInBeforeStart:
          {
            this.OnPropertyChanged(() => this.IsKnitInBeforeStart);
            break;
          }

        case TableItemRefYcProperties.IsKnitInOppositeSide:
          {
            this.OnPropertyChanged(() => this.IsKnitInOppositeSide);
            break;
          }

        case TableItemRefYcProperties.IsFloatFFTransition:
          {
            this.OnPropertyChanged(() => this.IsFloatFFTransition);
            break;
          }

        case TableItemRefYcProperties.IsFullyFashionBasePosition:
          {
            this.OnPropertyChanged(() => this.IsFullyFashionBasePosition);
            break;
          }

        case TableItemRefYcProperties.IsForceUseForMachine:
          {
            this.OnPropertyChanged(() => this.IsForceUseForMachine);
            break;
          }

        case TableItemRefYcProperties.BasePosition:
          {
            // The base position feeds the composed Position text.
            this.OnPropertyChanged(() => this.Position);
            break;
          }
      }
    }

    private void SupportedYcMachineDataChanged(object sender, EventArgs<SupportedYcProperties> e)
    {
      // Any supported-carrier change rebuilds the type list; the argument is not inspected.
      this.UpdateYarnCarrierTypes();
    }

    private void UpdateMachineDependencies()
    {
      // Enabled flags, bounds and values are notified together so a view never pairs a new limit
      // with a stale value or flag.
      this.OnPropertyChanged(() => this.IsCabinetWidthEnabled);
      this.OnPropertyChanged(() => this.MaxCabinetWidth);
      this.OnPropertyChanged(() => this.MinCabinetWidth);
      this.OnPropertyChanged(() => this.CabinetWidthInMm);
      this.OnPropertyChanged(() => this.IsEngagingWidthEnabled);
      this.OnPropertyChanged(() => this.MaxEngagingWidth);
      this.OnPropertyChanged(() => this.MinEngagingWidth);
      this.OnPropertyChanged(() => this.EngagingWidthLeftInMM);
      this.OnPropertyChanged(() => this.EngagingWidthRightInMM);
    }

    private void UpdateTechColors()
    {
      // Resets the technical color selector to the empty key; this runs whenever the bound carrier
      // or the data mode changes.
      this.TechnicalColorSelectionViewModel.SetSelectedKey(Key16.Empty);
    }

    private void UpdateYarnCarrierTypes()
    {
      // The table's possible types are recomputed from MachineData first, so PossibleYcTypes
      // reflects the current machine before the list is refilled.
      this.YcDomainTechPresetViewModel.TableYcViewModel.UpdatePossibleYcTypeAttributesOfMachine(this.MachineData);
      this.YarnCarrierTypes.Clear();

      var factoryYcTypes = Factory.GetYcTypeViewModel();

      // The machine-supported types in table order (the other version's Reserved entry came first).
      // this.YarnCarrierTypes.Add(factoryYcTypes.Items.First(itm => itm.Value == YcType.Reserved)); (other version: no Reserved type here)

      foreach (var possibleYcType in this.YcDomainTechPresetViewModel.TableYcViewModel.PossibleYcTypes)
      {
        // The list follows the order of PossibleYcTypes; each possible type must have an entry in
        // the factory list, or First throws InvalidOperationException.
        this.YarnCarrierTypes.Add(factoryYcTypes.Items.First(itm => itm.Value == possibleYcType.YcType));
      }

      // Bindings are notified so they resolve the current type against the refilled list and
      // recheck whether a type can be selected.
      this.OnPropertyChanged(() => this.YarnCarrierType);
      this.OnPropertyChanged(() => this.BindingYarnCarrierType);
      this.OnPropertyChanged(() => this.IsYarnCarrierTypeSelectable);
    }
  }
}
