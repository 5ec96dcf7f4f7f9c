using Phx.Components.Infrastructure;

namespace Phx.Components;

/// <summary>
/// The limits and steps of the setup editor's fields. A setup holds the same values as the
/// pattern's tables, so each limit is the one of the matching pattern table in
/// <see cref="ValueRanges"/>, and each step the one the pattern's table columns use.
/// </summary>
public static class SetupRanges
{
    public static short Table_YarnCarrier_YCI_Ka_MinValue => ValueRanges.Table_Yci_Ka_MinValue;
    public static ushort Table_YarnCarrier_YCI_Ka_MaxValue => ValueRanges.Table_Yci_Ka_MaxValue;
    public static double Table_YarnCarrier_YCI_Ka_Increment => 0.5;

    public static short Table_YarnCarrier_YCI_Kb_MinValue => ValueRanges.Table_Yci_Kb_MinValue;
    public static ushort Table_YarnCarrier_YCI_Kb_MaxValue => ValueRanges.Table_Yci_Kb_MaxValue;
    public static double Table_YarnCarrier_YCI_Kb_Increment => 0.5;

    public static short Table_YarnCarrier_YCI_Kia_MinValue => ValueRanges.Table_Yci_Kia_MinValue;
    public static ushort Table_YarnCarrier_YCI_Kia_MaxValue => ValueRanges.Table_Yci_Kia_MaxValue;
    public static double Table_YarnCarrier_YCI_Kia_Increment => 0.5;

    public static short Table_YarnCarrier_YCI_Kib_MinValue => ValueRanges.Table_Yci_Kib_MinValue;
    public static ushort Table_YarnCarrier_YCI_Kib_MaxValue => ValueRanges.Table_Yci_Kib_MaxValue;
    public static double Table_YarnCarrier_YCI_Kib_Increment => 0.5;

    public static short Table_YarnCarrier_YCI_EngagingWidth_MinValue => ValueRanges.Table_Ypi_MeshWidthToLeft_MinValue;
    public static ushort Table_YarnCarrier_YCI_EngagingWidth_MaxValue => ValueRanges.Table_Ypi_MeshWidthToLeft_MaxValue;
    public static double Table_YarnCarrier_YCI_EngagingWidth_Increment => 0.1;

    public static short Table_YarnCarrier_YCI_HeightOffset_MinValue => ValueRanges.Table_Ypi_HeightOffsetToLeft_MinValue;
    public static ushort Table_YarnCarrier_YCI_HeightOffset_MaxValue => ValueRanges.Table_Ypi_HeightOffsetToLeft_MaxValue;
    public static double Table_YarnCarrier_YCI_HeightOffset_Increment => 0.1;

    public static ushort Table_YarnCarrier_YCI_MSEC_MinValue => ValueRanges.Table_Yci_Msec_MinValue;
    public static double Table_YarnCarrier_YCI_MSEC_MaxValue => ValueRanges.Table_Yci_Msec_MaxValue;
    public static double Table_YarnCarrier_YCI_MSEC_Increment => 0.05;

    public static ushort Table_YarnCarrier_YCI_V_MinValue => ValueRanges.Table_Yci_V_MinValue;
    public static ushort Table_YarnCarrier_YCI_V_MaxValue => ValueRanges.Table_Yci_V_MaxValue;
    public static double Table_YarnCarrier_YCI_V_Increment => 1;

    public static short Table_YarnCarrier_YCI_CorrectionValueRaised_MinValue => ValueRanges.Table_Yci_CorrectionValueRaised_MinValue;
    public static ushort Table_YarnCarrier_YCI_CorrectionValueRaised_MaxValue => ValueRanges.Table_Yci_CorrectionValueRaised_MaxValue;
    public static double Table_YarnCarrier_YCI_CorrectionValueRaised_Increment => 0.1;

    public static short Table_YarnCarrier_YCI_CorrectionValueLowered_MinValue => ValueRanges.Table_Yci_CorrectionValueLowered_MinValue;
    public static ushort Table_YarnCarrier_YCI_CorrectionValueLowered_MaxValue => ValueRanges.Table_Yci_CorrectionValueLowered_MaxValue;
    public static double Table_YarnCarrier_YCI_CorrectionValueLowered_Increment => 0.1;

    public static double Table_YarnCarrier_YCI_MSECAutarkic_MinValue => ValueRanges.Table_Yci_CarriageSpeedAutarkic_MinValue;
    public static ushort Table_YarnCarrier_YCI_MSECAutarkic_MaxValue => ValueRanges.Table_Yci_CarriageSpeedAutarkic_MaxValue;
    public static double Table_YarnCarrier_YCI_MSECAutarkic_Increment => 0.05;

    public static ushort Table_MainTakeDown_WMTurnBack_MinValue => ValueRanges.Table_TakeDownMain_WmTurnBack_MinValue;
    public static ushort Table_MainTakeDown_WMTurnBack_MaxValue => ValueRanges.Table_TakeDownMain_WmTurnBack_MaxValue;

    public static ushort Table_MainTakeDown_BeltValue_MinValue => ValueRanges.Table_TakeDownMain_BeltValue_Wb_MinValue;
    public static ushort Table_MainTakeDown_BeltValue_MaxValue => ValueRanges.Table_TakeDownMain_BeltValue_Wb_MaxValue;
    public static double Table_MainTakeDown_BeltValue_Increment => 0.1;

    public static ushort Table_MainTakeDown_BeltValueRelieve_MinValue => ValueRanges.Table_TakeDownMain_BeltValue_WbRelieve_MinValue;
    public static ushort Table_MainTakeDown_BeltValueRelieve_MaxValue => ValueRanges.Table_TakeDownMain_BeltValue_WbRelieve_MaxValue;
}
