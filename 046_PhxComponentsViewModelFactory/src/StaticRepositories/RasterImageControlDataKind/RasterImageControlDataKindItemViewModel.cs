/*
 * Builds the display model for one raster image control data kind. From the kind value it derives
 * a translation key, black and white indicator icon names, an indicator color taken from the
 * matching control data group, and two flags: one decides whether the kind is offered for view
 * configuration, the other whether it can be selected. The constructor stores the value, runs
 * SetFixedProperties to fill the key, icons and flags, and then runs
 * SetLanguageDependentProperties to turn the key into DisplayText. That order matters because the
 * translation reads the key that the first step sets. SetDisplayNameResource and SetIconResource
 * let a caller replace the key or the icons later.
 */
using System.Linq;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.ControlDataGroup;

namespace Phx.Components.ViewModelFactory.StaticRepositories.RasterImageControlDataKind
{
  /// <summary>
  /// The generic argument is a nullable kind, so an item can exist with no kind at all; for a null
  /// Value the group lookup and the switch are both skipped.
  /// </summary>
  public class RasterImageControlDataKindItemViewModel : StaticRepositoryItem<Native.RasterImageControlDataKind?>, IRasterImageControlDataKindItemViewModel
  {
    /// <summary>
    /// Translation key for DisplayText. SetFixedProperties fills it, SetDisplayNameResource can
    /// replace it, and SetLanguageDependentProperties reads it; a null or empty key leaves
    /// DisplayText as it was.
    /// </summary>
    private string resourceName;

    #region Public Properties

    /// <summary>
    /// The initializer runs before the constructor body, so this starts true and SetFixedProperties
    /// only clears it for the kinds that must stay out of the design view configuration list that
    /// GetItemsForDesignViewConfiguration builds.
    /// </summary>
    public bool IsAllowedForViewConfiguration { get; set; } = true;

    #endregion Public Properties

    #region Constructors

    /// <summary>
    /// SetFixedProperties must run first because it reads Value to build the key and icons, and
    /// SetLanguageDependentProperties needs that key to produce DisplayText. Both overrides are
    /// sealed, so these calls reach exactly the versions in this class.
    /// </summary>
    public RasterImageControlDataKindItemViewModel(Native.RasterImageControlDataKind? rasterImageControlDataKind)
    {
      Value = rasterImageControlDataKind;
      SetFixedProperties();
      SetLanguageDependentProperties();
    }

    /// <summary>
    /// Replaces the key chosen by SetFixedProperties and recomputes DisplayText at once. A null or
    /// empty resource stores that key but leaves the current DisplayText unchanged instead of
    /// clearing it.
    /// </summary>
    internal void SetDisplayNameResource(string resource)
    {
      resourceName = resource;
      this.SetLanguageDependentProperties();
    }

    /// <summary>
    /// Overrides both icon names after construction and raises one change notification per
    /// property. The white name is stored as given; it is not derived by appending _White as
    /// SetFixedProperties does.
    /// </summary>
    public void SetIconResource(string icon, string iconWhite)
    {
      this.IndicatorIconResource = icon;
      this.IndicatorWhiteIconResource = iconWhite;
      this.OnPropertyChanged(() => this.IndicatorIconResource);
      this.OnPropertyChanged(() => this.IndicatorWhiteIconResource);
    }

    #endregion Constructors

    #region Protected Methods

    /// <summary>
    /// Translates the current key and touches neither icons nor flags, so it can be rerun whenever
    /// the key changes without disturbing the rest of the item.
    /// </summary>
    protected sealed override void SetLanguageDependentProperties()
    {
      if (!string.IsNullOrEmpty(resourceName))
      {
        // The indexer result goes through ToString, so DisplayText holds the string form of
        // whatever the translation entry returns.
        this.DisplayText = this.Translation[resourceName].ToString();
      }
    }

    /// <summary>
    /// Derives everything that depends only on Value. First the key and icon get defaults, then the
    /// group color is copied, then the switch overrides the key, icons and view configuration flag
    /// per kind, and finally IsSelectable is set. A kind without a case keeps both defaults.
    /// </summary>
    protected sealed override void SetFixedProperties()
    {
      // Enum ToString gives the member name, so for SystemFunction the key becomes
      // RasterImageControlDataKind_SystemFunction. Most cases below replace it, but the cases that
      // set no key keep this value.
      this.resourceName = "RasterImageControlDataKind_" + this.Value.ToString();
      // Fallback icon for kinds that no case replaces. The white icon is not set here, so any kind
      // whose case sets no white icon keeps whatever white icon the item already had.
      this.IndicatorIconResource = "Dummy16";

      // The group lookup needs a concrete kind. For a null Value, ControlDataGroupKind stays at
      // its default and ControlDataGroupKindItemViewModel stays null.
      if (Value != null)
      {
        // Maps the kind to its group kind and stores it, so the lookup below and outside readers
        // use the same result.
        ControlDataGroupKind = Value.Value.GetControlDataGroupKindOfControlDataKind();
        // Takes the first item in the group repository whose Value equals the computed group kind;
        // this is null when none matches, which the next check handles.
        ControlDataGroupKindItemViewModel = ViewModel.Factory.GetControlDataGroupViewModel().Items
          .FirstOrDefault(itm => itm.Value == ControlDataGroupKind);

        if (ControlDataGroupKindItemViewModel != null)
        {
          // Items share their group's indicator color. Without a matching group the color is left
          // as it was.
          this.IndicatorColor = ControlDataGroupKindItemViewModel.IndicatorColor;
        }
      }

      // Checked again because the explicit cast of a nullable to long below would throw on a null
      // value.
      if (Value != null)
      {
        // Cast to long so each case compares the underlying number.
        switch ((long)Value)
        {
          // Jacquard numbers are hidden from view configuration and, through the IsSelectable
          // check at the end, are not selectable either. The white icon is the black name plus
          // _White, here JacNumberCdSubContextRowBar16_White.
          case (long)Native.RasterImageControlDataKind.JacquardNumber:
            // Clearing the flag removes the kind from GetItemsForDesignViewConfiguration; nothing
            // in this class sets it back to true.
            this.IsAllowedForViewConfiguration = false;
            resourceName = "ShowJacNumberCdSubContextRowBar";
            this.IndicatorIconResource = "JacNumberCdSubContextRowBar16";
            this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.Stroke:
            resourceName = "ShowStrokeCdSubContextRowBar";
            this.IndicatorIconResource = "StrokeCdSubContextRowBar16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          // Unlike its neighbors, this case sets no white icon, so IndicatorWhiteIconResource
          // keeps the value it had before SetFixedProperties ran.
          case (long)Native.RasterImageControlDataKind.CarriageDirection:
            resourceName = "ShowDirectionCdSubContextRowBar";
            this.IndicatorIconResource = "CarriageDirection16";
            break;

          case (long)Native.RasterImageControlDataKind.KnittingSystem:
            resourceName = "ShowSystemCdSubContextRowBar";
            this.IndicatorIconResource = "SystemCarriage16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          // case (long)Native.RasterImageControlDataKind.WazType: (other version)
          //   resourceName = "SymbolView_Tooltip_TitleWazTypeUndefined";
          //   this.IndicatorIconResource = "TakeDownModuleCd16";
          //   this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
          //   break;

          case (long)Native.RasterImageControlDataKind.TakeDownMain:
            resourceName = "ShowOpenTakeDownMainCdSubContextRowBar";
            this.IndicatorIconResource = "OpenMainTakeDown16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.TakeDownAuxiliary:
            resourceName = "ShowTakeDownAuxiliaryCdSubContextRowBar";
            this.IndicatorIconResource = "AuxTakeDown16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.TakeDownFabricSensor:
            resourceName = "ShowFabricSensorCdSubContextRowBar";
            this.IndicatorIconResource = "FabricSensor16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.Comb:
            resourceName = "ShowCombCdSubContextRowBar";
            this.IndicatorIconResource = "TakeDownComb16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.CollectionChamberMonitoring:
            resourceName = "ShowCollectingAreaCdSubContextRowBar";
            this.IndicatorIconResource = "CollectingAreaMonitoring16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.CarriageSpeed:
            resourceName = "ShowCarriageSpeedCdSubContextRowBar";
            this.IndicatorIconResource = "CarriageSpeed16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.MachineSlow:
            resourceName = "ShowMachineSlowSubCdContextRowBar";
            this.IndicatorIconResource = "MachineSlowSubCdContextRowBar16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.MachineStop:
            resourceName = "ShowMachineStopCdSubContextRowBar";
            this.IndicatorIconResource = "MachineStopCdSubContextRowBar16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          // The Sintral print and function kinds get their own keys and icons but are both
          // excluded from view configuration.
          case (long)Native.RasterImageControlDataKind.SintralPrint:
            resourceName = "ShowSintralPrintCdSubContextRowBar";
            this.IsAllowedForViewConfiguration = false;
            this.IndicatorIconResource = "SintralPrint16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.SintralFunction:
            resourceName = "ShowSintralFunctionsCdSubContextRowBar";
            this.IsAllowedForViewConfiguration = false;
            this.IndicatorIconResource = "SintralFunction16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.TransferSurrounding:
            resourceName = "ShowTransferSurroundCdSubContextRowBar";
            this.IndicatorIconResource = "TransferSurroundCdSubContextRowBar16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.TransferMultiSystem:
            resourceName = "ShowTransferMultiSystemCdSubContextRowBar";
            this.IndicatorIconResource = "TransferMultiSystemCdSubContextRowBar16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.TransferCastingOffCombine:
            resourceName = "ShowCombineCastOffTransferCdSubContextRowBar";
            this.IndicatorIconResource = "CombineCastOffTransferCdSubContextRowBar16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          // Excluded from view configuration, while the other transfer kinds above stay allowed.
          case (long)Native.RasterImageControlDataKind.TransferSeparateKw:
            resourceName = "ShowKwTransferCdSubContextRowBar";
            this.IsAllowedForViewConfiguration = false;
            this.IndicatorIconResource = "KwTransferCdSubContextRowBar16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          // This key lacks the CdSubContextRowBar suffix that most cases use, so its translation
          // entry must exist under exactly ShowSeparateKnitAndTransfer.
          case (long)Native.RasterImageControlDataKind.SeparateKnitAndTransfer:
            resourceName = "ShowSeparateKnitAndTransfer";
            this.IndicatorIconResource = "StitchSeparateTransfer16";
            this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.LockRearrangeRow:
            resourceName = "ShowReArrangeTransferCdSubContextRowBar";
            this.IndicatorIconResource = "ReArrangeTransferCdSubContextRowBar16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.PresserFootE:
            resourceName = "ShowPresserFootECdSubContextRowBar";
            this.IndicatorIconResource = "PresserFootECdSubContextRowBar16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.PresserFootW:
            resourceName = "ShowPresserFootWCdSubContextRowBar";
            this.IndicatorIconResource = "PresserFootWCdSubContextRowBar16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          // The icon here is PresserCdSubContextRowBar16, not built from the PresserFootS name as
          // the E and W icons are built from theirs; the strings must match the icon resources
          // exactly as written.
          case (long)Native.RasterImageControlDataKind.PresserFootS:
            resourceName = "ShowPresserFootSCdSubContextRowBar";
            this.IndicatorIconResource = "PresserCdSubContextRowBar16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.PresserFootCorrection:
            resourceName = "ShowPresserFootCorrectionSubContextRowBar";
            this.IndicatorIconResource = "PresserFootCorrection16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.HoldDownFront:
            resourceName = "ShowHoldingDownFrontCdSubContextRowBar";
            this.IndicatorIconResource = "HoldingDownFrontCdSubContextRowBar16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.HoldDownRear:
            resourceName = "ShowHoldingDownRearCdSubContextRowBar";
            this.IndicatorIconResource = "HoldingDownRearCdSubContextRowBar16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.StitchLengthFront:
            resourceName = "ShowStitchlengthFrontCdSubContextRowBar";
            this.IndicatorIconResource = "StitchLengthFront16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.StitchLengthRear:
            resourceName = "ShowStitchlengthRearCdSubContextRowBar";
            this.IndicatorIconResource = "StitchLengthRear16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          // The key uses Nps while the icon uses StitchLengthSecond. Each is a literal resource
          // name that must match its own table.
          case (long)Native.RasterImageControlDataKind.StitchLengthSecondFront:
            resourceName = "ShowNpsFrontCdSubContextRowBar";
            this.IndicatorIconResource = "StitchLengthSecondFront16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.StitchLengthSecondRear:
            resourceName = "ShowNpsRearCdSubContextRowBar";
            this.IndicatorIconResource = "StitchLengthSecondRear16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.ReclaimingFront:
            resourceName = "ShowReclaimingFrontCdSubContextRowBar";
            this.IndicatorIconResource = "ReclaimingFront16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.ReclaimingRear:
            resourceName = "ShowReclaimingRearCdSubContextRowBar";
            this.IndicatorIconResource = "ReclaimingRear16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.Ydi:
            resourceName = "ShowYdiCdSubContextRowBar";
            this.IndicatorIconResource = "YarnCarrierStaggeringYDI16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.Cycles:
            resourceName = "ShowCyclesCdSubContextRowBar";
            this.IndicatorIconResource = "Cycle16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.RowRangeMarks:
            resourceName = "ShowRowMarkSubContextRowBar";
            this.IndicatorIconResource = "RowRangeMark16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.MA:
            resourceName = "ShowMaCdSubContextRowBar";
            this.IndicatorIconResource = "KaCdSubContextRowBar16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.CA:
            resourceName = "ShowCaCdSubContextRowBar";
            this.IndicatorIconResource = "CaCdSubContextRowBar16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.RackingCorrection:
            resourceName = "ShowRackingCorrectionCdSubContextRowBar";
            this.IndicatorIconResource = "RackingCorrection16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.RackingRearType:
            resourceName = "ShowRackingRearTypeCdSubContextRowBar";
            this.IndicatorIconResource = "RackingRearTypeCdSubContextRowBar16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.RackingRearValue:
            resourceName = "ShowRackingRearValueCdSubContextRowBar";
            this.IndicatorIconResource = "RackingRearValue16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          // The flag is cleared after the icons are set; the order inside a case has no effect,
          // because nothing in the case reads any of these values.
          case (long)Native.RasterImageControlDataKind.RackingAdditionalFrontValue:
            resourceName = "ShowRackingAdditionalFrontValueCdSubContextRowBar";
            this.IndicatorIconResource = "RackingAdditionalFrontValueCdSubContextRowBar16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            this.IsAllowedForViewConfiguration = false;
            break;

          case (long)Native.RasterImageControlDataKind.RackingAdditionalRearValue:
            resourceName = "ShowRackingAdditionalRearValueCdSubContextRowBar";
            this.IndicatorIconResource = "RackingAdditionalRearValueCdSubContextRowBar16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            this.IsAllowedForViewConfiguration = false;
            break;

          // The yarn carrier kind keeps its key and icons but is excluded from view configuration.
          case (long)Native.RasterImageControlDataKind.Ycs:
            this.IsAllowedForViewConfiguration = false;
            resourceName = "ShowYarnCarrierCdSubContextRowBar";
            this.IndicatorIconResource = "YarnCarrier16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          // Excluded from view configuration, like the Sintral and Kw transfer kinds.
          case (long)Native.RasterImageControlDataKind.KwLayer:
            resourceName = "ShowLayerCdSubContextRowBar";
            this.IsAllowedForViewConfiguration = false;
            this.IndicatorIconResource = "LayerCdSubContextRowBar16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.IntarsiaBinding:
            resourceName = "ShowIntarsiaBindCdSubContextRowBar";
            this.IndicatorIconResource = "IntarsiaBindCdSubContextRowBar16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.KnittingInRacking:
            resourceName = "ShowVjaCdSubContextRowBar";
            this.IndicatorIconResource = "KnittingInRackingVJA16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          // Excluded from view configuration. It remains selectable, because IsSelectable only
          // excludes the four row and number kinds.
          case (long)Native.RasterImageControlDataKind.KnittingOut:
            this.IsAllowedForViewConfiguration = false;
            resourceName = "ShowKnitOutCdSubContextRowBar";
            this.IndicatorIconResource = "KnitOutCdSubContextRowBar16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          // These kinds keep the generated default key and the fallback icon; only the view
          // configuration flag changes.
          // case (long)Native.RasterImageControlDataKind.YarnCarrierCorrectSt: (other version)
          //   this.IsAllowedForViewConfiguration = false;
          //   break;

          // case (long)Native.RasterImageControlDataKind.YarnCarrierCorrectOp: (other version)
          //   this.IsAllowedForViewConfiguration = false;
          //   break;

          case (long)Native.RasterImageControlDataKind.Ypi:
            resourceName = "ShowYpiCdSubContextRowBar";
            this.IndicatorIconResource = "YarnCarrierPlatingYPI16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.Yci:
            resourceName = "ShowYarnCarrierCorrectCdSubContextRowBar";
            this.IndicatorIconResource = "YarnCarrierCorrectionYCI16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.Ylc:
            resourceName = "ShowYlcCdSubContextRowBar";
            this.IndicatorIconResource = "YlcWheel16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.Fournisseur:
            resourceName = "ShowFournisseurCdSubContextRowBar";
            this.IndicatorIconResource = "FournisseurLinks16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.YcPreset:
            resourceName = "ShowYarnCarrierPresettingCdSubContextRowBar";
            this.IndicatorIconResource = "YarnCarrierPresetting16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          // Excluded from view configuration and, through the IsSelectable check at the end, not
          // selectable either.
          case (long)Native.RasterImageControlDataKind.StrokeNumber:
            resourceName = "ShowStrokeNumberCdSubContextRowBar";
            this.IsAllowedForViewConfiguration = false;
            this.IndicatorIconResource = "StrokeNumber16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          // The key comes from the context menu resources instead of the row bar ones. This kind
          // is excluded from view configuration and is also one of the unselectable kinds.
          case (long)Native.RasterImageControlDataKind.SintralRowNo:
            resourceName = "CdContextMenu_MenuItem_ShowSintralRowNo";
            this.IsAllowedForViewConfiguration = false;
            this.IndicatorIconResource = "CdSintralRowNumber16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.CheckAreaYcOffset:
            resourceName = "ShowCheckAreaYcOffsetCdSubContextRowBar";
            this.IndicatorIconResource = "CdYarnCarrierMove16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          // No key is set, so the default from the start of the method stays, and Translation is
          // asked for RasterImageControlDataKind_SystemFunction.
          case (long)Native.RasterImageControlDataKind.SystemFunction:
            this.IndicatorIconResource = "SystemFunction16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          // Again no key is set, so the key stays RasterImageControlDataKind_LockBorderFixation
          // and only the icons change.
          case (long)Native.RasterImageControlDataKind.LockBorderFixation:
            this.IndicatorIconResource = "CdBorderFixation16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;
          case (long)Native.RasterImageControlDataKind.CollectionClamp:
            // nameof turns the resource member's name into the key string, so renaming that member
            // fails at compile time instead of breaking the lookup at run time.
            resourceName = nameof(Resource.ViewModelFactory_ControlDataCollectionClamp_Header);
            this.IndicatorIconResource = "ClampTableHeaderBlack16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          // case (long)Native.RasterImageControlDataKind.MaColumn: (other version)
          //   resourceName = "ShowPatternRowCdSubContextRowBar";
          //   this.IsAllowedForViewConfiguration = false;
          //   this.IndicatorIconResource = "RowNumberSubContextRowBar16";
          //   this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
          //   break;

          // case (long)Native.RasterImageControlDataKind.Reihennummer: (other version)
          //   resourceName = "ShowRowNumberSubContextRowBar";
          //   this.IsAllowedForViewConfiguration = false;
          //   this.IndicatorIconResource = "RowNumberSubContextRowBar16";
          //   this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
          //   break;

          case (long)Native.RasterImageControlDataKind.RowNumber:
            // Only the flag changes. The key stays RasterImageControlDataKind_RowNumber, the icon
            // stays Dummy16, and RowNumber is also made unselectable below.
            this.IsAllowedForViewConfiguration = false;
            break;

          case (long)Native.RasterImageControlDataKind.WarpCamElementFront:
            // The nameof result, RasterImageControlDataKind_WarpCamElementFront, equals the
            // default key for this kind, so the resource member name and the generated key agree.
            resourceName = nameof(Resource.RasterImageControlDataKind_WarpCamElementFront);
            this.IndicatorIconResource = "WarpCamElementFront16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.WarpCamElementRear:
            resourceName = nameof(Resource.RasterImageControlDataKind_WarpCamElementRear);
            this.IndicatorIconResource = "WarpCamElementRear16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.NeedleBedDistance:
            resourceName = nameof(Resource.RasterImageControlDataKind_NeedleBedDistance);
            this.IndicatorIconResource = "NeedleBedDistance16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          case (long)Native.RasterImageControlDataKind.Ycli:
            // The key here differs from the default:
            // RasterImageControlDataKind_WarpYarnCarrierCorrection replaces
            // RasterImageControlDataKind_Ycli.
            resourceName = nameof(Resource.RasterImageControlDataKind_WarpYarnCarrierCorrection);
            this.IndicatorIconResource = "Ycli16";
            this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
            break;

          // case (long)Native.RasterImageControlDataKind.WarpStitch: (other version)
          // case (long)Native.RasterImageControlDataKind.WarpMainStitch:
          //   this.IsAllowedForViewConfiguration = false;
          //   break;
        }
      }

      // Kinds that are not selectable: the row and number columns. This list is separate from
      // IsAllowedForViewConfiguration.
      this.IsSelectable = !(Value == Native.RasterImageControlDataKind.RowNumber || Value == Native.RasterImageControlDataKind.JacquardNumber
        || false /* Value == Native.RasterImageControlDataKind.MaColumn: other version */ || false /* Value == Native.RasterImageControlDataKind.Reihennummer: other version */
        || Value == Native.RasterImageControlDataKind.StrokeNumber || Value == Native.RasterImageControlDataKind.SintralRowNo);
    }

    #endregion Protected Methods

    #region Public Properties

    /// <summary>
    /// Set only at the end of SetFixedProperties. It is false for RowNumber, JacquardNumber,
    /// StrokeNumber and SintralRowNo, and true for every other kind and for a null Value, since
    /// each lifted comparison with null is false.
    /// </summary>
    public bool IsSelectable { get; private set; }

    /// <summary>
    /// Null when Value is null or no group item matched the computed group kind.
    /// </summary>
    public IControlDataGroupKindItemViewModel ControlDataGroupKindItemViewModel { get; private set; }

    /// <summary>
    /// Computed from Value; it stays at the enum default when Value is null.
    /// </summary>
    public ControlDataGroupKind ControlDataGroupKind { get; private set; }

    #endregion Public Properties
  }
}
