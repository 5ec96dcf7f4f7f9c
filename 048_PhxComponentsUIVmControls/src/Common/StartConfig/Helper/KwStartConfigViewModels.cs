/*
 * View models back the start configuration. KwStartTypeViewModel wraps a KwStartType and sets up a
 * knitting action selector limited to start elements. The subtypes the selector allows depend on
 * the start number and on the tube kinds. Choices made in the selector flow back into the model
 * and trigger the parent's UpdateStartProperties. KwTubeViewModel writes its edits straight into a
 * KwStartTubeData, reports its selection to the parent, and can choose another of the parent's
 * tubes as a source for settings.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using KwStartTubeData = Phx.Components.Business.KwStartTubeData;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.Project.Pattern.Data.FileData;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Translation;

namespace Phx.Components.UI.VmControls.Common.StartConfig.Helper
{
  public class KwStartTypeViewModel : BindingBase, ICleanup
  {
    public KwStartTypeViewModel(KwStartType kwStartTubeData, int numberOfStart, KwStartConfigControlViewModel parentViewModel)
    {
      KwStartType = kwStartTubeData;
      ParentViewModel = parentViewModel;

      var allowedSubTypes = new List<ModuleSubTypes>();

      // For example, numberOfStart 1 with a SingleColorIntermediate kind allows the two hem
      // subtypes. Without that kind it allows only the low-elongation hem, and any other number
      // allows the two bind-off subtypes.
      if( numberOfStart == 1 )
      {
        if( KwStartType.StartTubeKindList.Any( a => a == KwStartTubeKind.SingleColorIntermediate ) )
        {
          allowedSubTypes.Add(ModuleSubTypes.StartHemSingleColor);
          allowedSubTypes.Add(ModuleSubTypes.StartHemSingleColorLowerSide);
        }
        else
        {
          allowedSubTypes.Add(ModuleSubTypes.StartHemLowElongationSingleColor);
        }
      }
      else
      {
        allowedSubTypes.Add(ModuleSubTypes.StartBindOffWithRollingSingleColor);
        allowedSubTypes.Add(ModuleSubTypes.StartBindOffASingleColor);
      }

      // ParentViewModel must already be assigned, because the selector is built from the parent's
      // PatternProjectDataViewModel.
      StartKnittingActionSelectorViewModel = new KnittingActionSelectorViewModel(ParentViewModel.PatternProjectDataViewModel)
      {
        AllowedKnittingElementTypes = new List<ModuleTypes> { ModuleTypes.StartElement },
        AllowedKnittingElementSubTypes = allowedSubTypes
      };

      StartKnittingActionSelectorViewModel.SelectionChanged += OnStartKnittingElementChanged;
      StartKnittingActionSelectorViewModel.SetFolderId(ConstantId.StartKwFolderId);
      StartKnittingActionSelectorViewModel.KeyOrId = StartElementKeyOrId;

      // A stored key that is empty is swapped for the default start module and written back
      // through the setter. That setter also calls the parent's UpdateStartProperties during
      // construction. A null key is left alone.
      if( StartElementKeyOrId.HasValue )
      {
        if ( StartElementKeyOrId.Value.IsEmpty )
        {
          StartElementKeyOrId = new Data.PatternData.UnionKeKeyOrId(ConstantId.DefaultKwStartModule);
          StartKnittingActionSelectorViewModel.KeyOrId = StartElementKeyOrId;
        }
      }

      NumberOfStart = numberOfStart;
    }

    public List<KwStartTubeKind> KwStartTubeKinds => KwStartType.StartTubeKindList;

    public Data.PatternData.UnionKeKeyOrId? StartElementKeyOrId
    {
      get => KwStartType.StartElementKeyOrId;
      set
      {
        // The guard keeps re-selecting the same element from notifying HasStart or calling the
        // parent again.
        if(StartElementKeyOrId != value)
        {
          KwStartType.StartElementKeyOrId = value;
          OnPropertyChanged( () => HasStart );
          ParentViewModel.UpdateStartProperties();
          OnAutoPropertyChanged();
        }
      }
    }

    public ushort MinimalWaistHeight
    {
      get => KwStartType.MinimalWaistHeight;
      set
      {
        if (MinimalWaistHeight != value)
        {
          KwStartType.MinimalWaistHeight = value;
          OnAutoPropertyChanged();
        }
      }
    }

    public int NumberOfStart { get; }

    private bool isLast;
    public bool IsLast
    {
      get => isLast;
      set
      {
        if (IsLast != value)
        {
          isLast = value;

          OnAutoPropertyChanged();
        }
      }
    }

    public KnittingActionSelectorViewModel StartKnittingActionSelectorViewModel { get; }

    /// <summary>
    /// HasStart reads the selector's KeyOrId rather than the model. The constructor and
    /// OnStartKnittingElementChanged keep the two in step.
    /// </summary>
    public bool HasStart => StartKnittingActionSelectorViewModel.KeyOrId != null && !StartKnittingActionSelectorViewModel.KeyOrId.Value.IsEmpty;

    #region Properties

    public KwStartType KwStartType { get; }
    internal KwStartConfigControlViewModel ParentViewModel { get; }

    #endregion

    #region Methods

    private void OnStartKnittingElementChanged(object sender, Data.PatternData.UnionKeKeyOrId? e)
    {
      // A null selection is ignored, so the model keeps its previous start element.
      if (e.HasValue && StartElementKeyOrId != e.Value)
      {
        StartElementKeyOrId = e.Value;
      }
    }

    public void Cleanup()
    {
      // Unsubscribing first stops the selector from writing into this model while it is being
      // cleaned up.
      StartKnittingActionSelectorViewModel.SelectionChanged -= OnStartKnittingElementChanged;

      StartKnittingActionSelectorViewModel.Cleanup();
    }
    #endregion
  }

  public class KwTubeViewModel : BindingBase
  {
    public KwTubeViewModel( KwStartTubeData kwStartTubeData, bool isApplySettingsFromOtherTubePossible, KwStartConfigControlViewModel parentViewModel)
    {
      KwStartTubeData = kwStartTubeData;
      IsApplySettingsFromOtherTubePossible = isApplySettingsFromOtherTubePossible;
      ParentViewModel = parentViewModel;
    }

    /// <summary>
    /// The name is translated on every read. PossibleKwTubesToApply compares these translated
    /// names, so any tube whose name translates the same as this one is left out.
    /// </summary>
    public string StartTubeName => TranslationManager.GetTextByGID(KwStartTubeData.StartTubeName);

    public int WidthReduction
    {
      get => KwStartTubeData.WidthReduction;
      set
      {
        if (WidthReduction != value)
        {
          KwStartTubeData.WidthReduction = value;
          OnAutoPropertyChanged();
        }
      }
    }

    public int SkipRowsPercentage
    {
      get => KwStartTubeData.SkipRowsPercentage;
      set
      {
        if (SkipRowsPercentage != value)
        {
          KwStartTubeData.SkipRowsPercentage = value;
          OnAutoPropertyChanged();
        }
      }
    }
 
    private bool applySettingsFromOtherTube;
    public bool ApplySettingsFromOtherTube
    {
      get => applySettingsFromOtherTube;
      set
      {
        if (ApplySettingsFromOtherTube != value)
        {
          applySettingsFromOtherTube = value;
          // This runs after the field is set because CheckAndApplyFirstTube reads
          // ApplySettingsFromOtherTube.
          CheckAndApplyFirstTube();
          OnAutoPropertyChanged();
        }
      }
    }

    public bool IsApplySettingsFromOtherTubePossible { get; set; }

    private bool isSelected;
    public bool IsSelected
    {
      get => isSelected;
      set
      {
        if (IsSelected != value)
        {
          isSelected = value;
          // Only selecting a tube updates the parent; deselecting leaves the parent's
          // SelectedTubeViewModel unchanged.
          if(value) { ParentViewModel.SelectedTubeViewModel = this; } 
          OnAutoPropertyChanged();
          // The candidate list is recomputed from the parent's Tubes on each read, so raising this
          // notification makes the view fetch it again.
          OnPropertyChanged(() => PossibleKwTubesToApply);
        }
      }
    }

    public List<KwTubeViewModel> PossibleKwTubesToApply => ParentViewModel.Tubes.Where(x => x.StartTubeName != StartTubeName).ToList();

    private KwTubeViewModel selectedTubeToApplyFrom;
    public KwTubeViewModel SelectedTubeToApplyFrom
    {
      get => selectedTubeToApplyFrom;
      set
      {
        if (SelectedTubeToApplyFrom != value)
        {
          selectedTubeToApplyFrom = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// This value lives only in the view model and is not written into KwStartTubeData.
    /// </summary>
    private KwStartTubeKind startTubeKind;
    public KwStartTubeKind StartTubeKind
    {
      get => startTubeKind;
      set
      {
        if (startTubeKind != value)
        {
          startTubeKind = value;
          OnAutoPropertyChanged();
        }
      }
    }

    public IStartData StartData => KwStartTubeData.StartData;    

    public KwStartTubeData KwStartTubeData { get; }
    internal KwStartConfigControlViewModel ParentViewModel { get; }

    private void CheckAndApplyFirstTube()
    {
      // A source is chosen only when copying is allowed and switched on and no source has been
      // picked yet. An earlier choice is kept.
      if(IsApplySettingsFromOtherTubePossible && ApplySettingsFromOtherTube && SelectedTubeToApplyFrom == null)
      {
        // The first other tube becomes the default source. First throws if the parent has no other
        // tube.
        SelectedTubeToApplyFrom = PossibleKwTubesToApply.First();
      }
    }
  }

}
