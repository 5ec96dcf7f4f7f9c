/*
 * View model for one check-area yarn-carrier offset entry. It exposes the entry's kind and needle
 * offset for editing, and an icon, colour and translated text for display. It edits the
 * CheckAreaYcOffsetData object it was given in place and passes changes to the parent item's
 * control data. Display properties are derived from the kind by SetLanguageDependentProperties and
 * then SetFixedProperties, which the constructor and the kind setter both run in that order.
 */
using System.Windows.Media;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;

// ReSharper disable once CheckNamespace
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CheckAreaYcOffset
{
  #region Using directives

  using static Phx.Components.Data.PatternData.State.IControlDataEnums;

  #endregion

  public class CheckAreaYcOffsetDataViewModel : RepositoryItem, ICheckAreaYcOffsetDataViewModel
  {
    #region Constructor & Destructor

    /// <summary>
    /// Both arguments are kept by reference, so edits made here change the given data object and
    /// are then written into the parent's control data.
    /// </summary>
    public CheckAreaYcOffsetDataViewModel(CheckAreaYcOffsetData checkAreaYcOffsetData,
      ControlDataItemCheckAreaYcOffsetViewModel parentVm)
    {
      this.checkAreaYcOffsetData = checkAreaYcOffsetData;
      this.parentVm = parentVm;

      SetLanguageDependentProperties();
      SetFixedProperties();
    }

    #endregion

    #region Properties

    /// <summary>
    /// These three are get-only and initialised to string.Empty, so they stay empty for the
    /// object's lifetime.
    /// </summary>
    public string IndicatorValue { get; } = string.Empty;

    public string DisplayTextWithValue { get; } = string.Empty;

    public string IndicatorText { get; } = string.Empty;

    public CheckAreaYcOffsetKind CheckAreaYcOffsetKind
    {
      get => checkAreaYcOffsetData.CheckAreaYcOffsetKind;

      set
      {
        // The object is taken out of the parent's control data before its kind changes and added
        // back afterwards. The collection therefore sees a removal and an addition rather than a
        // change to an object it still holds.
        if (checkAreaYcOffsetData.CheckAreaYcOffsetKind != value)
        {
          parentVm.ControlData.Remove(checkAreaYcOffsetData);
          checkAreaYcOffsetData.CheckAreaYcOffsetKind = value;
          parentVm.ControlData.Add(checkAreaYcOffsetData);

          SetLanguageDependentProperties();
          SetFixedProperties();

          OnPropertyChanged(() => IndicatorColor);
          OnPropertyChanged(() => IndicatorIconResource);
          OnAutoPropertyChanged();
        }
      }
    }

    public byte OffsetNeedles
    {
      get => checkAreaYcOffsetData.OffsetNeedles;

      set
      {
        if (checkAreaYcOffsetData.OffsetNeedles != value)
        {
          checkAreaYcOffsetData.OffsetNeedles = value;
          parentVm.ControlData.Add(checkAreaYcOffsetData);
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// The editor's bounds come from ValueRanges. The OffsetNeedles setter itself does not clamp to
    /// them.
    /// </summary>
    public byte MinOffsetNeedles => ValueRanges.Cd_CheckAreaYcOffset_MinValue;

    public byte MaxOffsetNeedles => ValueRanges.Cd_CheckAreaYcOffset_MaxValue;

    #endregion

    /// <summary>
    /// There is nothing to release.
    /// </summary>
    public override void Cleanup()
    {
    }

    public override void ChangeLanguage()
    {
      // The text is rebuilt for the new language before the base class handles the change.
      SetLanguageDependentProperties();
      base.ChangeLanguage();
    }

    #region IIndicatorWithIconResourceAndValueAndDisplayTextViewModel Members

    private string displayText;

    public string DisplayText
    {
      get => displayText;

      set
      {
        // Notifies only when the text actually changes.
        if (DisplayText != value)
        {
          displayText = value;
          OnAutoPropertyChanged();
        }
      }
    }

    #endregion

    #region IIndicatorViewModel Members

    private Color indicatorColor;

    public Color IndicatorColor => indicatorColor;

    #endregion

    #region IIndicatorWithIconResourceViewModel Members

    private string indicatorIconResource;

    public string IndicatorIconResource => indicatorIconResource;

    private string indicatorWhiteIconResource;

    public string IndicatorWhiteIconResource => indicatorWhiteIconResource;

    #endregion

    #region Private Properties

    private CheckAreaYcOffsetData checkAreaYcOffsetData;

    /// <summary>
    /// Internal accessor that the parent item uses to hand the underlying record to its control
    /// data on Add and Remove.
    /// </summary>
    internal CheckAreaYcOffsetData Data => checkAreaYcOffsetData;

    private ControlDataItemCheckAreaYcOffsetViewModel parentVm;

    protected void SetLanguageDependentProperties()
    {
      var valueString = string.Empty;
      // Each kind maps to one translation key. For a kind not listed here, no key is chosen.
      switch (Data.CheckAreaYcOffsetKind)
      {
        case CheckAreaYcOffsetKind.NoMoveYc:
          valueString = "SymbolView_MenuItem_CdCheckAreaYcOffsetNoMoveYc";
          break;
        case CheckAreaYcOffsetKind.KnitOverFloatYcOffset:
          valueString = "SymbolView_MenuItem_CdCheckAreaYcOffsetKnitOverFloatYcOffset";
          break;
        case CheckAreaYcOffsetKind.KnitOverYcBack:
          valueString = "SymbolView_MenuItem_CdCheckAreaYcOffsetKnitOverYcBack";
          break;
        case CheckAreaYcOffsetKind.TransferFloatingYcOffset:
          valueString = "SymbolView_MenuItem_CdCheckAreaYcOffsetTransferFloatingYcOffset";
          break;
        case CheckAreaYcOffsetKind.TransferFloatingYcBack:
          valueString = "SymbolView_MenuItem_CdCheckAreaYcOffsetTransferFloatingYcBack";
          break;
      }

      DisplayText = Translation[valueString].ToString();
    }

    /// <summary>
    /// The colour comes from the default colour table keyed by kind. Icon names are set per kind,
    /// and the white variant appends "_White": for example, "CdYarnCarrierDoNotKick16" gives
    /// "CdYarnCarrierDoNotKick16_White". An unlisted kind keeps the previous icon names.
    /// </summary>
    protected void SetFixedProperties()
    {
      var colors = ApplicationSettings.DefaultColors.CheckAreaYcOffsetKind;
      indicatorColor = colors[Data.CheckAreaYcOffsetKind];

      switch (Data.CheckAreaYcOffsetKind)
      {
        case CheckAreaYcOffsetKind.NoMoveYc:
          indicatorIconResource = "CdYarnCarrierDoNotKick16";
          indicatorWhiteIconResource = indicatorIconResource + "_White";
          break;
        case CheckAreaYcOffsetKind.KnitOverFloatYcOffset:
          indicatorIconResource = "CdYarnCarrierMoveWithFloat16";
          indicatorWhiteIconResource = indicatorIconResource + "_White";
          break;
        case CheckAreaYcOffsetKind.KnitOverYcBack:
          indicatorIconResource = "CdYarnCarrierKickedBackWithFloat16";
          indicatorWhiteIconResource = indicatorIconResource + "_White";
          break;
        case CheckAreaYcOffsetKind.TransferFloatingYcOffset:
          indicatorIconResource = "CdYarnCarrierMoveWithTransferOverFloat16";
          indicatorWhiteIconResource = indicatorIconResource + "_White";
          break;
        case CheckAreaYcOffsetKind.TransferFloatingYcBack:
          indicatorIconResource = "CdYarnCarrierKickedBackWithTransferOverFloat16";
          indicatorWhiteIconResource = indicatorIconResource + "_White";
          break;
      }

      // The backing fields were written directly, so listeners are told about the icon and colour
      // here.
      OnPropertyChanged(() => IndicatorIconResource);
      OnPropertyChanged(() => IndicatorColor);
    }

    #endregion
  }
}
