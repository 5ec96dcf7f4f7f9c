/*
 * Lists the sources a raster image can select for cell backgrounds: knitting element colors, a
 * user color (paired with BackgroundUserColor), yarn carrier or yarn colors, stitch length values,
 * a disabled mode, and one ControlData value per control data kind. The members have no explicit
 * values, so they are numbered by position from KnittingElementColors = 0 to ControlDataYpi = 38.
 * Inserting a member shifts every later number, which matters wherever the integer is stored or
 * passed to native code.
 */
namespace Phx.Components.Native
{
    public enum RasterImageBackgroundMode
    {
        KnittingElementColors,
        UserColor,
        YarnCarrierColor,
        YarnColor,
        YarnColorMain,
        StitchLengthNpj,
        SecondStitchLength,
        StitchLengthGroup,
        Disabled,
        ControlDataCarriageDirection,
        ControlDataCarriageSpeed,
        ControlDataComb,
        ControlDataKnittingInRacking,
        ControlDataKnittingOut,
        ControlDataKnittingSystem,
        ControlDataLockBorderFixation,
        ControlDataLockRearrangeRow,
        ControlDataSeparateKnitAndTransfer,
        ControlDataFournisseur,
        ControlDataMachineSlow,
        ControlDataMachineStop,
        ControlDataRackingCorrection,
        ControlDataRackingRearType,
        ControlDataRackingRearValue,
        ControlDataRowNumberVisual,
        ControlDataSintralFunction,
        ControlDataStroke,
        ControlDataSystemFunction,
        ControlDataTakeDownAuxiliary,
        ControlDataTakeDownMain,
        ControlDataTakeDownMainOpen,
        ControlDataTransferCastingOffCombine,
        ControlDataTransferSurrounding,
        ControlDataYci,
        ControlDataYcli,
        ControlDataNeedlebedGap,
        ControlDataYdi,
        ControlDataYlc,
        ControlDataYpi
    }
}
