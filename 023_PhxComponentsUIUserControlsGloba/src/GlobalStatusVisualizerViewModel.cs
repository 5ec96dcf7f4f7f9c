using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.IndividualPattern;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.Vectors;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Messaging;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.ImageLibrary;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.StaticRepositories.ClampNRows;
using Phx.Components.ViewModelFactory.StaticRepositories.CounterType;
using Phx.Components.ViewModelFactory.StaticRepositories.Cutter;
using Phx.Components.ViewModelFactory.StaticRepositories.DrawingAttributes;
using Phx.Components.ViewModelFactory.StaticRepositories.NeedleFlagNr;
using Phx.Components.ViewModelFactory.StaticRepositories.PickerEnable;
using Phx.Components.ViewModelFactory.StaticRepositories.PickerState;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageControlDataKind;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeFlag;
using Phx.Components.ViewModelFactory.StaticRepositories.SystemModification;
using Phx.Components.ViewModelFactory.StaticRepositories.ToSen;
using Phx.Components.ViewModelFactory.StaticRepositories.YarnCarrier;
using Phx.Components.ViewModelFactory.StaticRepositories.YarnCarrierNr;
using Phx.Extensions;
using Phx.Types;
using Dalranix.Cps.ImageLibrary;
using Dalranix.Cps.System.Drawing;
using Dalranix.Cps.System.Drawing.Interfaces;
using Dalranix.Cps.Vision.Interfaces;
using System.Windows.Threading;
using Phx.Components.Data.PatternData;

namespace Phx.Components.UI.UserControls.GlobalStatusVisualizer
{
  public partial class GlobalStatusVisualizerViewModel : ViewModelBase, IEventAggregatorConsumer<ConfigurationDataChangedMessage>
  {
    #region Static

    /// <summary>
    /// This array gives the display order of the items. Any kind missing from it sorts before all
    /// listed kinds.
    /// </summary>
    private static readonly DrawingAttributeKind[] SortedDrawingAttributeKinds = new[]
                                                                                 {
                                                                                   // other version: DrawingAttributeKind.NeedleFormStitch, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.NeedleFlag, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.NeedleFlagNr, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.RowFormStitch, (no such kind here)
                                                                                   DrawingAttributeKind.SystemModification,
                                                                                   // other version: DrawingAttributeKind.ShapeFlag, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.InitToSenState, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.InitToSenStateRepeat, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.PatternEnd, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.PatternStart, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.RepeatEnd, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.RepeatStart, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.Yc, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.CounterTypeYarn, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.CounterTypePatternRepetition, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.FollowCounter, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.Sub, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.ClampRow, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.ClampNRows, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.PickerEnable, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.Cutter, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.Picker0State, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.QualityWarning, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.PickerCount, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.RefAlignmentEnd, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.RefAlignmentStart, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.TakeDownSensor, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.TakeDownTrk, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.TensionSensor, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.LowLevelYourn, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.HighLevelYourn, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.ClampAlongOpen, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.ClampAlongPart1, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.ClampAlongPart2, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.ClampAlongPart3, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.AlarmBuzzer, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.CameraFeed, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.SelectedNeedlesDown, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.SelectedNeedlesUp, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.SelectedNeedlesRight, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.SelectedNeedlesLeft, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.SelectedNeedlesFrontLeft, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.SelectedNeedlesFrontMid, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.SelectedNeedlesFrontRight, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.SelectedNeedlesRearLeft, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.SelectedNeedlesRearMid, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.SelectedNeedlesRearRight, (no such kind here)
                                                                                   // other version: DrawingAttributeKind.CpuYnAssignment (no such kind here)
                                                                                 };

    #endregion

    #region Fields

    private readonly Data.Vectors.VectorCacheDefinition cacheDefinition
      = new Data.Vectors.VectorCacheDefinition(VectorVariants.LineEnds);

    private readonly ViewModelFactory.IFactory factory = DependencyInjectionFactory.GetInstance<ViewModelFactory.IFactory>();

    private ActionRibbonCommand alignLeftCommand;
    private ActionRibbonCommand alignRightCommand;

    private HorizontalAlignment horizontalAlignment = HorizontalAlignment.Right;
    private bool isGlobalStatusItemHeaderVisible = true;
    private Thickness margin = new Thickness(0, 60, 20, 0);

    #endregion

    #region Constructors

    public GlobalStatusVisualizerViewModel()
    {
      this.CloseCommand = new ActionCommand<DrawingAttributeItemViewModel>(this.OnCloseCommandExecute);

      this.MinimizeCommand = new ActionRibbonCommand(() => { this.IsGlobalStatusItemHeaderVisible = !this.IsGlobalStatusItemHeaderVisible; },
                                                     this.OnMinimizeCommand_CanExecute,
                                                     true)
                             {
                               LabelTranslationKey  = "GlobalStatusVisualizer_HideHeader"
                             };

      // In the designer nothing is resolved or subscribed, so GlobalStatus stays null and Init
      // returns early.
      if (IsDesignMode)
      {
        return;
      }

      this.GlobalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

      this.GlobalStatus.DrawingAttributes.Changed += this.GlobalStatus_DrawingAttributesChanged;

      EventAggregator.Subscribe(this);

      // Stored settings are loaded last, after the subscriptions, so the saved panel position
      // replaces the field defaults.
      this.LoadLastSettings();
    }

    #endregion

    #region Properties

    public ObservableCollection<DrawingAttributeItemViewModel> DrawingAttributeItems { get; } = new ObservableCollection<DrawingAttributeItemViewModel>();

    public ActionRibbonCommand AlignLeftCommand => this.alignLeftCommand ??= new ActionRibbonCommand(this.AlignLeft)
                                                                             {
                                                                               LabelTranslationKey  = "LayerSwitcher_AlignLeftCommand"
                                                                             };

    public ActionRibbonCommand AlignRightCommand => this.alignRightCommand ??= new ActionRibbonCommand(this.AlignRight)
                                                                               {
                                                                                 LabelTranslationKey  = "LayerSwitcher_AlignRightCommand"
                                                                               };

    [UsedImplicitly]
    public ActionRibbonCommand ApplyAndContinueCommand { get; set; }

    public ActionCommand<DrawingAttributeItemViewModel> CloseCommand { get; }

    public IGlobalStatus GlobalStatus { get; }

    private IDrawingAttribute.IDictionaryDrawingAttributes GlobalStatusDrawingAttributes => this.GlobalStatus.DrawingAttributes;

    public HorizontalAlignment HorizontalAlignment
    {
      get => this.horizontalAlignment;
      set
      {
        if (this.horizontalAlignment.Equals(value))
        {
          return;
        }

        this.horizontalAlignment = value;

        this.SaveLastSettings();

        this.OnAutoPropertyChanged();
      }
    }

    public bool IsGlobalStatusItemHeaderVisible
    {
      get => this.isGlobalStatusItemHeaderVisible;
      set
      {
        // Unlike the other setters, there is no equality check here, so every assignment notifies
        // and persists even when the value is unchanged.
        this.isGlobalStatusItemHeaderVisible = value;

        this.OnAutoPropertyChanged();
        // IsInvolvedUser depends on header visibility, so it has to be notified as well.
        this.OnPropertyChanged(() => this.IsInvolvedUser);

        this.InterProcessData.SetIsGlobalStatusItemHeaderVisible(this.IsGlobalStatusItemHeaderVisible);
      }
    }

    public bool IsGlobalStatusVisualizerVisible => true;

    public bool IsInvolvedUser => Environment.UserName.Equals("devuser") && Debugger.IsAttached && this.IsGlobalStatusItemHeaderVisible;

    public Thickness Margin
    {
      get => this.margin;
      set
      {
        if (this.margin.Equals(value))
        {
          return;
        }

        this.margin = value;

        this.SaveLastSettings();

        this.OnAutoPropertyChanged();
      }
    }

    public ActionRibbonCommand MinimizeCommand { get; }

    public IPatternProjectDataViewModel PatternProjectDataViewModel { get; set; }

    public IRasterImageControlDataKindViewModel RasterImageControlDataKindViewModel=> ViewModel.Factory.GetRasterImageControlDataKindViewModel();

    public IStateBaseViewModel StateDataBaseViewModel { get; private set; }

    #endregion

    #region IEventAggregatorConsumer<ConfigurationDataChangedMessage> Members

    /// <summary>
    /// Only tooling and CAD model projects react here, and only to value changes of CpuYnAssignment
    /// on the current project's own pattern configuration. Messages for any other configuration
    /// object are ignored.
    /// </summary>
    public void Handle(ConfigurationDataChangedMessage message)
    {
      var currentPatternProject = DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel.PatternProjectData;

      if (false /* other version: currentPatternProject?.ProjectKind is PatternProjectKind.Tooling or PatternProjectKind.CadModel (no such project kinds here) */)
      {
        var patternConfiguration = currentPatternProject.PatternCollection?.PatternConfiguration;

        // other version: (no such kind here)
        // if (ReferenceEquals(message.Configuration, patternConfiguration) && message.Value is DrawingAttributeKind.CpuYnAssignment && message.Kind is ConfigurationDataChangedMessage.ChangeKind.Value)
        // {
        //   this.UpdateDrawingAttributeItem(DrawingAttributeKind.CpuYnAssignment);
        // }
      }
    }

    #endregion

    #region Public Methods

    public void AlignLeft()
    {
      this.HorizontalAlignment = HorizontalAlignment.Left;
      // Each alignment has its own mirrored margin with 20 on the near side, and each assignment
      // persists the settings on its own.
      this.Margin              = new Thickness(20, 60, 0, 0);
    }

    public void AlignRight()
    {
      this.HorizontalAlignment = HorizontalAlignment.Right;
      this.Margin              = new Thickness(0, 60, 20, 0);
    }

    public override void Cleanup()
    {
      // The handler is detached before saving so that the disposed view model no longer reacts to
      // global status changes.
      this.GlobalStatus.DrawingAttributes.Changed -= this.GlobalStatus_DrawingAttributesChanged;

      this.SaveLastSettings();

      base.Cleanup();
    }

    public void Init(IPatternProjectDataViewModel patternProjectDataViewModel, IStateBaseViewModel stateDataBaseViewModel)
    {
      this.PatternProjectDataViewModel = patternProjectDataViewModel;
      this.StateDataBaseViewModel      = stateDataBaseViewModel;

      if (this.GlobalStatus is null)
      {
        return;
      }

      // The list is rebuilt from scratch. An absent or empty attribute set produces only the None
      // placeholder.
      this.DrawingAttributeItems.Clear();

      if (this.GlobalStatusDrawingAttributes is null)
      {
        this.UpdateDrawingAttributeItem(DrawingAttributeKind.None);
      }
      else
      {
        if (!this.GlobalStatusDrawingAttributes.Any())
        {
          this.UpdateDrawingAttributeItem(DrawingAttributeKind.None);
        }

        foreach (var drawingAttribute in this.GlobalStatusDrawingAttributes)
        {
          this.UpdateDrawingAttributeItem(drawingAttribute.Key);
        }
      }
    }

    #endregion

    #region Private Methods

    private DrawingAttributeItemViewModel CreateAndAddDrawingAttributeItemViewModel(DrawingAttributeKind kind)
    {
      var item = new DrawingAttributeItemViewModel
                 {
                   DrawingAttributeKind = kind
                 };

      // The None placeholder has no attribute behind it, so it gets no close button.
      if (kind is DrawingAttributeKind.None)
      {
        item.CloseButtonVisibility = Visibility.Collapsed;
      }

      this.DrawingAttributeItems.Add(item);

      // The list is resorted after each insertion by the item's position in
      // SortedDrawingAttributeKinds. Kinds that are not listed get index -1 and therefore sort
      // first, and None is one of them.
      this.DrawingAttributeItems.Sort(x => Array.IndexOf(SortedDrawingAttributeKinds, x.DrawingAttributeKind));

      return item;
    }

    private DrawingAttributeItemViewModel GetDrawingAttributeItemWithCreationIfNotExists(DrawingAttributeKind kind)
    {
      // This returns the first item of the kind only. Later items of the same kind are never
      // returned here.
      var item = this.DrawingAttributeItems.FirstOrDefault(item => item.DrawingAttributeKind.Equals(kind));

      return item ?? this.CreateAndAddDrawingAttributeItemViewModel(kind);
    }

    /// <summary>
    ///   Returns the IconResourceKey of the YcPreset
    /// </summary>
    private static string GetIconResourceKeyOfYcPresetInstruction(IControlDataYcPreset ycPreset)
    {
      if (ycPreset.ClampInstruction is not ClampInstruction.Undefined)
      {
        if (ycPreset.ClampInstruction is ClampInstruction.Clamp)
        {
          return "ClampImmediate16";
        }

        if (ycPreset.ClampInstruction is ClampInstruction.ClampAfterDesignRows)
        {
          return "CdClampAfterNPatternRows16";
        }

        if (ycPreset.ClampInstruction is ClampInstruction.ClampAfterTechnicRows)
        {
          return "CdClampAfterNTechnikRows16";
        }

        if (false /* other version: ycPreset.ClampInstruction is ClampInstruction.CdClampAfterPatternStart (no such instruction here) */)
        {
          return "CdClampAfterPatternStart16";
        }

        if (ycPreset.ClampInstruction is ClampInstruction.DontClamp)
        {
          return "CdDoNotClamp16";
        }

        if (ycPreset.ClampInstruction is ClampInstruction.ClampOnPatternEnd)
        {
          return "ClampAtPatternEnd16";
        }

        // A clamp instruction that is set but has no mapping gets the error icon.
        return "StateError16";
      }

      if (ycPreset.ClampOpenInstruction is not ClampInstruction.Undefined)
      {
        if (ycPreset.ClampOpenInstruction is ClampInstruction.ClampOpen)
        {
          return "CdClampOpenImmediate16";
        }

        if (ycPreset.ClampOpenInstruction is ClampInstruction.ClampOpenAfterRows)
        {
          return "CdClampOpenAfterNPatternRows16";
        }

        if (ycPreset.ClampOpenInstruction is ClampInstruction.ClampDoNotOpen)
        {
          return "CdDoNotClampOpen16";
        }

        return "StateError16";
      }

      // The preset properties are checked in a fixed priority order: clamp, clamp open, swing,
      // exclude from combining, then border position. The first one that is set decides the icon.
      if (ycPreset.IsSwing.HasValue)
      {
        if (ycPreset.IsSwing.HasValue)
        {
          return ycPreset.IsSwing.Value == true ? "YarnCarrierSwivelEnabled16" : "YarnCarrierNormal16";
        }
      }
      else
      {
        if (ycPreset.IsExcludeFromCombining.HasValue)
        {
          if (ycPreset.IsExcludeFromCombining.HasValue)
          {
            return ycPreset.IsExcludeFromCombining.Value == true ? "Dummy16" : "Dummy16_Blue";
          }
        }
        else
        {
          if (true /* other version: ycPreset.YcBorderPos is not IControlDataEnums.YCBorderPos.Middle (no such position here) */)
          {
            if (ycPreset.YcBorderPos is IControlDataEnums.YCBorderPos.SenPos)
            {
              return "ToSenBorder16";
            }

            if (ycPreset.YcBorderPos is IControlDataEnums.YCBorderPos.WPos)
            {
              return "YarnCarrierWaitingPosition16";
            }

            if (false /* other version: ycPreset.YcBorderPos is IControlDataEnums.YCBorderPos.DoesNothing (no such position here) */)
            {
              return "DoNothing16";
            }
          }
        }
      }

      // This is reached when swing and exclude are both unset and the border position is Middle or
      // has no mapping.
      return "StateError16";
    }

    private void GlobalStatus_DrawingAttributesChanged(object sender, EventArgs<DrawingAttributeKind> e)
    {
      if (!this.IsGlobalStatusVisualizerVisible)
      {
        return;
      }

      // The None placeholder is shown while no attribute is active and removed as soon as one
      // appears, so it never sits beside real items.
      if (this.GlobalStatusDrawingAttributes is null || !this.GlobalStatusDrawingAttributes.Any())
      {
        this.UpdateDrawingAttributeItem(DrawingAttributeKind.None);
      }
      else if (this.DrawingAttributeItems.FirstOrDefault(item => item.DrawingAttributeKind == DrawingAttributeKind.None) != null)
      {
        this.DrawingAttributeItems.Remove(this.DrawingAttributeItems.FirstOrDefault(item => item.DrawingAttributeKind == DrawingAttributeKind.None));
      }

      // The changed kind is either still present, in which case its item is refreshed, or gone, in
      // which case every item of that kind is dropped. There can be more than one, as with
      // NeedleFlagNr, so the list is copied with ToArray before removal.
      if (this.GlobalStatusDrawingAttributes?.ContainsKey(e.Argument) == true)
      {
        this.UpdateDrawingAttributeItem(e.Argument);
      }
      else
      {
        this.DrawingAttributeItems.Where(item => item.DrawingAttributeKind == e.Argument).ToArray().ForEach(m => this.DrawingAttributeItems.Remove(m));
      }

      // Special case
      if (false /* other version: e.Argument == DrawingAttributeKind.Yc (no such kind here) */)
      {
        // GlobalStatusDrawingAttributes is dereferenced here without a null check, so this path
        // assumes it is non-null whenever Yc or a carrier number changes.
        // other version: (no such kinds here)
        // if (this.GlobalStatusDrawingAttributes.ContainsKey(DrawingAttributeKind.YarnCarrierNr))
        // {
        //   this.UpdateDrawingAttributeItem(DrawingAttributeKind.YarnCarrierNr);
        // }

        // if (this.GlobalStatusDrawingAttributes.ContainsKey(DrawingAttributeKind.YarnCarrierPlusNr))
        // {
        //   this.UpdateDrawingAttributeItem(DrawingAttributeKind.YarnCarrierPlusNr);
        // }
      }

      // other version: (no such kinds here)
      // if (e.Argument == DrawingAttributeKind.YarnCarrierNr || e.Argument == DrawingAttributeKind.YarnCarrierPlusNr)
      // {
      //   if (this.GlobalStatusDrawingAttributes.ContainsKey(DrawingAttributeKind.Yc))
      //   {
      //     this.UpdateDrawingAttributeItem(DrawingAttributeKind.Yc);
      //   }
      // }

      // An empty property name raises change notification for every bound property at once.
      this.OnPropertyChanged(string.Empty);
    }

    private void LoadLastSettings()
    {
      string data = this.InterProcessData.GetDrawingAttributesPanelPosition();

      if (!string.IsNullOrEmpty(data))
      {
        string[] items = data.Split(';');

        if (items.Length == 2)
        {
          var thickness = new Thickness();

          string[] parts = items[0].Split(',');

          if (parts.Length == 4)
          {
            thickness.Left   = Convert.ToDouble(parts[0]);
            thickness.Top    = Convert.ToDouble(parts[1]);
            thickness.Right  = Convert.ToDouble(parts[2]);
            thickness.Bottom = Convert.ToDouble(parts[3]);
          }

          // The margin fields are written directly so that loading does not save the settings
          // again. If the position string does not have four parts, the margin becomes all zeros.
          this.margin = thickness;

          if (Enum.TryParse(items[1], out HorizontalAlignment horizontalAlignment1))
          {
            this.horizontalAlignment = horizontalAlignment1;
          }
        }
      }

      // Going through the property setter raises notifications and writes the value straight back
      // to InterProcessData.
      this.IsGlobalStatusItemHeaderVisible = this.InterProcessData.GetIsGlobalStatusItemHeaderVisible();
    }

    [SuppressMessage("Style", "IDE0010:Add missing cases", Justification = "default missing")]
    private void OnCloseCommandExecute(DrawingAttributeItemViewModel drawingAttributeItem)
    {
      // Closing an item removes its attribute from the global status; the global status Changed
      // event then rebuilds or drops the matching item, so this method never touches
      // DrawingAttributeItems itself.
      switch (drawingAttributeItem.DrawingAttributeKind)
      {
        // other version: case DrawingAttributeKind.NeedleFlagNr: (no such kind here)
        // {
          // // POST-BUOS Neue Nadelflags und die bisher vorhandenen kombinieren
          // var value = this.GlobalStatus.DrawingAttributes.FirstOrDefault(p => p.Key == obj.DrawingAttributeKind);

          // if (value.Value is IDrawingAttribute.IDrawingAttributeFormNeedleData formNeedleData)
          // {
            // // Several NeedleFlagNr items can share one attribute, one per flag. Closing one of
            // // them only clears that item's flag bits; the attribute itself is removed only when a
            // // single item is left.
            // if (this.DrawingAttributeItems.Count(m => m.DrawingAttributeKind == DrawingAttributeKind.NeedleFlagNr) > 1)
            // {
              // if (obj.ItemDetails is ShapeFlagItemViewModel flagItemViewModel)
              // {
                // if (flagItemViewModel.Value > 0)
                // {
                  // // This clears just the closed item's bits and keeps the rest. Example: FormFlags
                  // // 0b0110 with item Value 0b0010 leaves 0b0100.
                  // var formNeedleConfigurationValue = formNeedleData.FormFlags & ~flagItemViewModel.Value;

                  // formNeedleData.CheckAndSetShapeFlags(formNeedleConfigurationValue);
                // }
                // else
                // {
                  // // Für die Schablone nicht löschen da dies zum DrawingAttributeItems.Count == 1 führt !!!
                  // formNeedleData.DoDelete = false;
                // }
              // }
              // else
              // {
                // // An item without ShapeFlag details stands for the custom flag, so that bit and
                // // its module region host are cleared together.
                // var value1 = formNeedleData.FormFlags & ~FormFlags.CustomDalranix;

                // formNeedleData.CheckAndSetShapeFlags(value1);
                // formNeedleData.ModuleRegionHost = null;
              // }

              // // When other attributes are active, the changed data is merged in with AddAdditive;
              // // when NeedleFlagNr is the only one, Add replaces it outright.
              // if (this.GlobalStatus.DrawingAttributes.Any(p => p.Key != DrawingAttributeKind.NeedleFlagNr))
              // {
                // this.GlobalStatus.DrawingAttributes.AddAdditive(obj.DrawingAttributeKind, formNeedleData);
              // }
              // else
              // {
                // this.GlobalStatus.DrawingAttributes.Add(obj.DrawingAttributeKind, formNeedleData);
              // }
            // }
            // else
            // {
              // this.GlobalStatus.DrawingAttributes.Remove(obj.DrawingAttributeKind);
            // }
          // }

          // break;
        // }
        case DrawingAttributeKind.SystemModification:
        {
          // POST-BUOS Neue SytemModifications und die bisher vorhandenen kombinieren
          if (this.GlobalStatus.DrawingAttributes.TryGetValue(drawingAttributeItem.DrawingAttributeKind, out IDrawingAttribute.IDrawingAttributeSystemModificationNeedleData sysModAttribute))
          {
            if (drawingAttributeItem.ItemDetails is ISystemModificationItemViewModel systemModKindItem)
            {
              // A single item carries either a rear or a front modification. The bits are cleared
              // only on the side that is set; an item with both sides set, or neither, changes
              // nothing here.
              if (systemModKindItem.Value.Rear is not SystemModificationKind.Empty && systemModKindItem.Value.Front == SystemModificationKind.Empty)
              {
                // Going through byte keeps the complement within the enum's byte range before it
                // is masked back onto Rear.
                sysModAttribute.Rear &= (SystemModificationKind)(byte)~systemModKindItem.Value.Rear;
              }

              if (systemModKindItem.Value.Rear == SystemModificationKind.Empty && systemModKindItem.Value.Front is not SystemModificationKind.Empty)
              {
                sysModAttribute.Front &= (SystemModificationKind)(byte)~systemModKindItem.Value.Front;
              }

              // alle Flags zurücksetzen --> Attribut löschen
              if (sysModAttribute.Front is SystemModificationKind.Empty && sysModAttribute.Rear is SystemModificationKind.Empty)
              {
                this.GlobalStatus.DrawingAttributes.Remove(drawingAttributeItem.DrawingAttributeKind);
              }
              else
              {
                // This follows the same merge-or-replace rule as the NeedleFlagNr case above.
                if (this.GlobalStatus.DrawingAttributes.Any(p => p.Key != drawingAttributeItem.DrawingAttributeKind))
                {
                  this.GlobalStatus.DrawingAttributes.AddAdditive(drawingAttributeItem.DrawingAttributeKind, sysModAttribute);
                }
                else
                {
                  this.GlobalStatus.DrawingAttributes.Add(drawingAttributeItem.DrawingAttributeKind, sysModAttribute);
                }
              }
            }
          }

          break;
        }
        // other version: case DrawingAttributeKind.InitToSenState: (no such kinds here)
        // {
          // // The repeat variant is removed together with InitToSenState, so closing the base item
          // // never leaves the repeat active.
          // this.GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.InitToSenStateRepeat);
          // this.GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.InitToSenState);

          // break;
        // }
        default:
        {
          this.GlobalStatus.DrawingAttributes.Remove(drawingAttributeItem.DrawingAttributeKind);

          break;
        }
      }
    }

    private bool OnMinimizeCommand_CanExecute(object obj)
    {
      if (obj is ICheckableCommandParameter commandParameter)
      {
        // The checked state shows a hidden header. Setting Handled tells the ribbon to take this
        // value.
        commandParameter.IsChecked = !this.IsGlobalStatusItemHeaderVisible;
        commandParameter.Handled   = true;
      }

      return true;
    }

    private void SaveLastSettings()
    {
      // The stored format is "left,top,right,bottom;alignment", for example "0,60,20,0;Right".
      // LoadLastSettings parses exactly this layout.
      this.InterProcessData.SetDrawingAttributesPanelPosition($"{this.Margin.Left},{this.Margin.Top},{this.Margin.Right},{this.Margin.Bottom};{this.HorizontalAlignment}");
    }

    private void SetItemDetailsDefaultHandler(object gsObj, DrawingAttributeItemViewModel drawingAttributeItem, IRepositoryDisplayName vm=null)
    {
      // A delete marker and a default marker each replace the details with a fixed icon and
      // tooltip and clear the value list. If the object matches both, the default marker is set
      // second and wins.
      if (gsObj is IDrawingAttribute.IDrawingAttributeDelete)
      {
        drawingAttributeItem.ItemDetails = new IconResourceKeyAndTooltip
                                           {
                                             IconResourceKey = "Delete16",
                                             ToolTip         = this.Translation["GlobalStatusVisualizer_DeleteValue_Tooltip"].ToString()
                                           };

        drawingAttributeItem.Items = null;
      }

      if (gsObj is IDrawingAttribute.IDrawingAttributeDefault)
      {
        drawingAttributeItem.ItemDetails = new IconResourceKeyAndTooltip
                                           {
                                             IconResourceKey =  "CdDrawingAttributeDefaultTypeSpecific16",
                                             ToolTip         =  this.Translation["GlobalStatusVisualizer_DefaultValue_Tooltip"].ToString()
                                           };

        drawingAttributeItem.Items = null;
      }
    }

    #endregion
  }
}
