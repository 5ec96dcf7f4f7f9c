using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.RasterImageBackgroundMode;

/// <summary>
/// One selectable background mode for raster image views, with its translated label, indicator
/// icons and whether view configurations may offer it.
/// </summary>
public class RasterImageBackgroundModeItemViewModel : StaticRepositoryItem<Native.RasterImageBackgroundMode>,
    IRasterImageBackgroundModeItemViewModel
{
    #region Constructors and Destructor

    /// <summary>
    /// Value must be set before the two setters run, since both read it to pick the label key and
    /// icons.
    /// </summary>
    public RasterImageBackgroundModeItemViewModel(Native.RasterImageBackgroundMode rasterImageBackgroundMode)
    {
        Value = rasterImageBackgroundMode;

        SetLanguageDependentProperties();
        SetFixedProperties();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Defaults to true; SetFixedProperties clears it for modes that view configurations must not
    /// list by default.
    /// </summary>
    public bool IsAllowedForViewConfiguration { get; set; } = true;

    #endregion

    #region Abstract and Virtual Methods

    protected sealed override void SetLanguageDependentProperties()
    {
        // The translation key is built from the enum member name, so renaming a member also
        // requires renaming its translation entry.
        DisplayText = Translation[$"RasterImageBackgroundMode_{Value.ToString()}"].ToString();
    }

    protected sealed override void SetFixedProperties()
    {
        // Members not listed here keep no icon and stay allowed for view configuration.
        switch (Value)
        {
            // UnknownField gets no icon but stays allowed, so it appears in the view configuration
            // lists.
            // case Native.RasterImageBackgroundMode.UnknownField: (other version)
            //     break;
            case Native.RasterImageBackgroundMode.KnittingElementColors:
                IndicatorIconResource = "KnittingElement16";
                // The white variant is always the normal icon name plus "_White"; both resources
                // must exist under those names.
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            // case Native.RasterImageBackgroundMode.ClampRequired: (other version)
            //     IsAllowedForViewConfiguration = false;
            //     break;
            // Excluded here because GetItemsForDesignViewConfiguration adds this mode itself at
            // the head of the list; allowing it would list it twice.
            // case Native.RasterImageBackgroundMode.TransparentKnittingElement: (other version)
            //     // No white icon is set for this mode, unlike the other modes with an icon.
            //     IndicatorIconResource = "PUInactive16";
            //     IsAllowedForViewConfiguration = false;
            //     break;
            // Excluded from the shared filter so that only the technic configuration appends it.
            // case Native.RasterImageBackgroundMode.YarnCarrierColorBase: (other version)
            //     IsAllowedForViewConfiguration = false;
            //     IndicatorIconResource = "YarnCarrierColorBase16";
            //     IndicatorWhiteIconResource = IndicatorIconResource + "_White";
            //     break;
            // case Native.RasterImageBackgroundMode.YarnSystemColorFront: (other version)
            //     IndicatorIconResource = "YarnColor16";
            //     IndicatorWhiteIconResource = IndicatorIconResource + "_White";
            //     break;
            // case Native.RasterImageBackgroundMode.YarnSystemColorRear: (other version)
            //     IndicatorIconResource = "YarnColor16";
            //     IndicatorWhiteIconResource = IndicatorIconResource + "_White";
            //     break;
            // case Native.RasterImageBackgroundMode.StitchLength: (other version)
            //     IndicatorIconResource = "StitchLength16";
            //     IndicatorWhiteIconResource = IndicatorIconResource + "_White";
            //     break;
            case Native.RasterImageBackgroundMode.ControlDataStroke:
                IndicatorIconResource = "StrokeCdSubContextRowBar16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.ControlDataCarriageDirection:
                IndicatorIconResource = "CarriageDirection16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.ControlDataKnittingSystem:
                IndicatorIconResource = "SystemCarriage16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.ControlDataTakeDownMain:
                IndicatorIconResource = "MainTakeDown16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.ControlDataTakeDownMainOpen:
                IndicatorIconResource = "OpenMainTakeDown16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.ControlDataTakeDownAuxiliary:
                IndicatorIconResource = "AuxTakeDown16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.ControlDataComb:
                IndicatorIconResource = "TakeDownComb16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.ControlDataCarriageSpeed:
                IndicatorIconResource = "CarriageSpeed16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            // case Native.RasterImageBackgroundMode.ShrinkFactorField: (other version)
            //     IndicatorIconResource = "ShowRackingCorrection16";
            //     IndicatorWhiteIconResource = IndicatorIconResource + "_White";
            //     break;
            // Shrink factor, racking in motion and racking speed share one icon, so only the label
            // tells them apart.
            // case Native.RasterImageBackgroundMode.RackingInMotionField: (other version)
            //     IndicatorIconResource = "ShowRackingCorrection16";
            //     IndicatorWhiteIconResource = IndicatorIconResource + "_White";
            //     break;
            // case Native.RasterImageBackgroundMode.RackingSpeedField: (other version)
            //     IndicatorIconResource = "ShowRackingCorrection16";
            //     IndicatorWhiteIconResource = IndicatorIconResource + "_White";
            //     break;
            case Native.RasterImageBackgroundMode.ControlDataYci:
                IndicatorIconResource = "YarnCarrierCorrectionYCI16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.ControlDataYcli:
                IndicatorIconResource = "Ycli16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.ControlDataYdi:
                IndicatorIconResource = "YarnCarrierStaggeringYDI16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.ControlDataKnittingInRacking:
                IndicatorIconResource = "KnittingInRackingVJA16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            // case Native.RasterImageBackgroundMode.OversizeNeedle: (other version)
            //     IsAllowedForViewConfiguration = false;
            //     break;
            // case Native.RasterImageBackgroundMode.ChangeLines: (other version)
            //     IsAllowedForViewConfiguration = false;
            //     break;
            // case Native.RasterImageBackgroundMode.StrokeRowBarGroupSecond: (other version)
            //     IndicatorIconResource = "ReArrangeNoTransferCdSubContextRowBar16";
            //     IndicatorWhiteIconResource = IndicatorIconResource + "_White";
            //     break;
            case Native.RasterImageBackgroundMode.ControlDataMachineSlow:
                IndicatorIconResource = "MachineSlowSubCdContextRowBar16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.ControlDataMachineStop:
                IndicatorIconResource = "MachineStopCdSubContextRowBar16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            // case Native.RasterImageBackgroundMode.SequenceCountField: (other version)
            //     IsAllowedForViewConfiguration = false;
            //     break;
            // case Native.RasterImageBackgroundMode.NoSystemField: (other version)
            //     IsAllowedForViewConfiguration = false;
            //     break;
            // case Native.RasterImageBackgroundMode.NoSystemRow: (other version)
            //     IndicatorIconResource = "SystemFunction16";
            //     IndicatorWhiteIconResource = IndicatorIconResource + "_White";
            //     break;
            // case Native.RasterImageBackgroundMode.SafeAreaWarrantyField: (other version)
            //     IsAllowedForViewConfiguration = false;
            //     break;
            // case Native.RasterImageBackgroundMode.SafeAreaOptimizedField: (other version)
            //     IsAllowedForViewConfiguration = false;
            //     break;
            // case Native.RasterImageBackgroundMode.XServoAxisSensorRow: (other version)
            //     IndicatorIconResource = "CorrectionStitchLengthGroup16";
            //     IndicatorWhiteIconResource = IndicatorIconResource + "_White";
            //     break;
            case Native.RasterImageBackgroundMode.ControlDataYpi:
                IndicatorIconResource = "YarnCarrierPlatingYPI16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.SecondStitchLength:
                IndicatorIconResource = "StitchLengthSecond16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            // case Native.RasterImageBackgroundMode.SettingSpeed: (other version)
            //     IsAllowedForViewConfiguration = false;
            //     break;
            // case Native.RasterImageBackgroundMode.TransferPrepStaggering: (other version)
            //     IndicatorIconResource = "NeedleBedDistance16";
            //     IndicatorWhiteIconResource = IndicatorIconResource + "_White";
            //     break;
        }
    }

    #endregion
}
