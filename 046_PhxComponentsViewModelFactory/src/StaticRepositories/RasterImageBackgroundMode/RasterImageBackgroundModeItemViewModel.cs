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
            case Native.RasterImageBackgroundMode.UnknownField:
                break;
            case Native.RasterImageBackgroundMode.Background:
                IndicatorIconResource = "KnittingElement16";
                // The white variant is always the normal icon name plus "_White"; both resources
                // must exist under those names.
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.ClampRequired:
                IsAllowedForViewConfiguration = false;
                break;
            // Excluded here because GetItemsForDesignViewConfiguration adds this mode itself at
            // the head of the list; allowing it would list it twice.
            case Native.RasterImageBackgroundMode.TransparentKnittingElement:
                // No white icon is set for this mode, unlike the other modes with an icon.
                IndicatorIconResource = "PUInactive16";
                IsAllowedForViewConfiguration = false;
                break;
            // Excluded from the shared filter so that only the technic configuration appends it.
            case Native.RasterImageBackgroundMode.YarnCarrierColorBase:
                IsAllowedForViewConfiguration = false;
                IndicatorIconResource = "YarnCarrierColorBase16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.YarnSystemColorFront:
                IndicatorIconResource = "YarnColor16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.YarnSystemColorRear:
                IndicatorIconResource = "YarnColor16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.StitchLength:
                IndicatorIconResource = "StitchLength16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.StrokeRowBarGroup:
                IndicatorIconResource = "StrokeCdSubContextRowBar16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.CarriageDirection:
                IndicatorIconResource = "CarriageDirection16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.SystemCarriage:
                IndicatorIconResource = "SystemCarriage16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.MainTakeDown:
                IndicatorIconResource = "MainTakeDown16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.OpenMainTakeDown:
                IndicatorIconResource = "OpenMainTakeDown16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.AuxTakeDown:
                IndicatorIconResource = "AuxTakeDown16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.TakeDownCombEngaged:
                IndicatorIconResource = "TakeDownComb16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.CarriageSpeed:
                IndicatorIconResource = "CarriageSpeed16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.ShrinkFactorField:
                IndicatorIconResource = "ShowRackingCorrection16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            // Shrink factor, racking in motion and racking speed share one icon, so only the label
            // tells them apart.
            case Native.RasterImageBackgroundMode.RackingInMotionField:
                IndicatorIconResource = "ShowRackingCorrection16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.RackingSpeedField:
                IndicatorIconResource = "ShowRackingCorrection16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.YarnCarrierCorrectionYCI:
                IndicatorIconResource = "YarnCarrierCorrectionYCI16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.YarnCarrierLiftingYCLI:
                IndicatorIconResource = "Ycli16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.YarnCarrierStaggeringYDI:
                IndicatorIconResource = "YarnCarrierStaggeringYDI16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.KnittingInRacking:
                IndicatorIconResource = "KnittingInRackingVJA16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.OversizeNeedle:
                IsAllowedForViewConfiguration = false;
                break;
            case Native.RasterImageBackgroundMode.ChangeLines:
                IsAllowedForViewConfiguration = false;
                break;
            case Native.RasterImageBackgroundMode.StrokeRowBarGroupSecond:
                IndicatorIconResource = "ReArrangeNoTransferCdSubContextRowBar16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.MachineSpeedSlowRowBarGroup:
                IndicatorIconResource = "MachineSlowSubCdContextRowBar16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.MachineStopsWithWarningRowBarGroup:
                IndicatorIconResource = "MachineStopCdSubContextRowBar16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.SequenceCountField:
                IsAllowedForViewConfiguration = false;
                break;
            case Native.RasterImageBackgroundMode.NoSystemField:
                IsAllowedForViewConfiguration = false;
                break;
            case Native.RasterImageBackgroundMode.NoSystemRow:
                IndicatorIconResource = "SystemFunction16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.SafeAreaWarrantyField:
                IsAllowedForViewConfiguration = false;
                break;
            case Native.RasterImageBackgroundMode.SafeAreaOptimizedField:
                IsAllowedForViewConfiguration = false;
                break;
            case Native.RasterImageBackgroundMode.XServoAxisSensorRow:
                IndicatorIconResource = "CorrectionStitchLengthGroup16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.YarnCarrierPlatingYPI:
                IndicatorIconResource = "YarnCarrierPlatingYPI16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.StitchLengthSecond:
                IndicatorIconResource = "StitchLengthSecond16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case Native.RasterImageBackgroundMode.SettingSpeed:
                IsAllowedForViewConfiguration = false;
                break;
            case Native.RasterImageBackgroundMode.TransferPrepStaggering:
                IndicatorIconResource = "NeedleBedDistance16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
        }
    }

    #endregion
}
