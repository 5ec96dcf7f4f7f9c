/*
 * Exposes the minimum, maximum and step of each numeric setup field as static expression-bodied
 * properties, evaluated on every read and holding no state. Limits forward to ValueRanges, so
 * changing a limit there moves the setup field with it. The steps are literals kept here, apart
 * from a few properties that forward to another property of this class. Several groups reuse
 * another group's limits rather than reading their own. Minimums and maximums are typed short,
 * ushort or double field by field, while every step is a double.
 */
using Phx.Components.Infrastructure;

namespace Phx.Framework;

/// <summary>
/// The limits and steps of the setup editor's fields. A setup holds the same values as the
/// pattern's tables, so each limit is the one of the matching pattern table in
/// <see cref="ValueRanges"/>, and each step the one the pattern's table columns use.
/// </summary>
public static class SetupRanges
{
    /// <summary>
    /// Ka, Kb, Kia and Kib share one shape: limits read from the YCI members of ValueRanges and a
    /// step of 0.5, so allowed values lie half a unit apart.
    /// </summary>
    public static short Table_YarnCarrier_YCI_Ka_MinValue => ValueRanges.Table_Yci_Ka_MinValue;
    public static ushort Table_YarnCarrier_YCI_Ka_MaxValue => ValueRanges.Table_Yci_Ka_MaxValue;
    public static double Table_YarnCarrier_YCI_Ka_Increment => 0.5;

    public static short Table_YarnCarrier_YCI_Kb_MinValue => ValueRanges.Table_Yci_Kb_MinValue;
    public static ushort Table_YarnCarrier_YCI_Kb_MaxValue => ValueRanges.Table_Yci_Kb_MaxValue;
    public static double Table_YarnCarrier_YCI_Kb_Increment => 0.5;

    public static short Table_YarnCarrier_YCI_Kia_MinValue => ValueRanges.Table_Yci_Kia_MinValue;
    public static ushort Table_YarnCarrier_YCI_Kia_MaxValue => ValueRanges.Table_Yci_Kia_MaxValue;
    /// <summary>
    /// The four groups differ only in the ValueRanges members they read. Each step is its own
    /// literal, so changing one leaves the other three as they are.
    /// </summary>
    public static double Table_YarnCarrier_YCI_Kia_Increment => 0.5;

    public static short Table_YarnCarrier_YCI_Kib_MinValue => ValueRanges.Table_Yci_Kib_MinValue;
    public static ushort Table_YarnCarrier_YCI_Kib_MaxValue => ValueRanges.Table_Yci_Kib_MaxValue;
    public static double Table_YarnCarrier_YCI_Kib_Increment => 0.5;

    /// <summary>
    /// The YCI engaging width has no limits of its own here. It reads the YPI mesh-width-to-left
    /// members, so changing those in ValueRanges changes both fields. Its 0.1 step matches the YPI
    /// mesh width step further down.
    /// </summary>
    public static short Table_YarnCarrier_YCI_EngagingWidth_MinValue => ValueRanges.Table_Ypi_MeshWidthToLeft_MinValue;
    public static ushort Table_YarnCarrier_YCI_EngagingWidth_MaxValue => ValueRanges.Table_Ypi_MeshWidthToLeft_MaxValue;
    public static double Table_YarnCarrier_YCI_EngagingWidth_Increment => 0.1;

    /// <summary>
    /// Likewise, the YCI height offset reads the YPI height-offset-to-left limits, and its 0.1 step
    /// equals Table_YarnCarrier_YCI_HeightOffset's YPI counterpart.
    /// </summary>
    public static short Table_YarnCarrier_YCI_HeightOffset_MinValue => ValueRanges.Table_Ypi_HeightOffsetToLeft_MinValue;
    public static ushort Table_YarnCarrier_YCI_HeightOffset_MaxValue => ValueRanges.Table_Ypi_HeightOffsetToLeft_MaxValue;
    public static double Table_YarnCarrier_YCI_HeightOffset_Increment => 0.1;

    /// <summary>
    /// The MSEC minimum is typed ushort here and the maximum double. A step of 0.05 gives speeds
    /// with two decimals, such as 0.80, 0.85 and 0.90.
    /// </summary>
    public static ushort Table_YarnCarrier_YCI_MSEC_MinValue => ValueRanges.Table_Yci_Msec_MinValue;
    public static double Table_YarnCarrier_YCI_MSEC_MaxValue => ValueRanges.Table_Yci_Msec_MaxValue;
    public static double Table_YarnCarrier_YCI_MSEC_Increment => 0.05;

    /// <summary>
    /// V steps by 1, so starting from the minimum only whole-number offsets are reached.
    /// </summary>
    public static ushort Table_YarnCarrier_YCI_V_MinValue => ValueRanges.Table_Yci_V_MinValue;
    public static ushort Table_YarnCarrier_YCI_V_MaxValue => ValueRanges.Table_Yci_V_MaxValue;
    public static double Table_YarnCarrier_YCI_V_Increment => 1;

    /// <summary>
    /// Raised and Lowered each step by 0.1, finer than the 0.5 of Ka to Kib, and each reads its own
    /// pair of YCI members.
    /// </summary>
    public static short Table_YarnCarrier_YCI_CorrectionValueRaised_MinValue => ValueRanges.Table_Yci_CorrectionValueRaised_MinValue;
    public static ushort Table_YarnCarrier_YCI_CorrectionValueRaised_MaxValue => ValueRanges.Table_Yci_CorrectionValueRaised_MaxValue;
    public static double Table_YarnCarrier_YCI_CorrectionValueRaised_Increment => 0.1;

    public static short Table_YarnCarrier_YCI_CorrectionValueLowered_MinValue => ValueRanges.Table_Yci_CorrectionValueLowered_MinValue;
    public static ushort Table_YarnCarrier_YCI_CorrectionValueLowered_MaxValue => ValueRanges.Table_Yci_CorrectionValueLowered_MaxValue;
    public static double Table_YarnCarrier_YCI_CorrectionValueLowered_Increment => 0.1;

    /// <summary>
    /// The autarkic speed keeps the 0.05 MSEC step, but it reads its own CarriageSpeedAutarkic
    /// members rather than the MSEC ones. Its minimum is a double here, unlike the ushort MSEC
    /// minimum.
    /// </summary>
    public static double Table_YarnCarrier_YCI_MSECAutarkic_MinValue => ValueRanges.Table_Yci_CarriageSpeedAutarkic_MinValue;
    public static ushort Table_YarnCarrier_YCI_MSECAutarkic_MaxValue => ValueRanges.Table_Yci_CarriageSpeedAutarkic_MaxValue;
    public static double Table_YarnCarrier_YCI_MSECAutarkic_Increment => 0.05;

    /// <summary>
    /// WMTurnBack and BeltValueRelieve define only limits; no Increment property exists for these
    /// two.
    /// </summary>
    public static ushort Table_MainTakeDown_WMTurnBack_MinValue => ValueRanges.Table_TakeDownMain_WmTurnBack_MinValue;
    public static ushort Table_MainTakeDown_WMTurnBack_MaxValue => ValueRanges.Table_TakeDownMain_WmTurnBack_MaxValue;

    /// <summary>
    /// The belt value reads the Wb limits of the main take-down table and steps by 0.1.
    /// </summary>
    public static ushort Table_MainTakeDown_BeltValue_MinValue => ValueRanges.Table_TakeDownMain_BeltValue_Wb_MinValue;
    public static ushort Table_MainTakeDown_BeltValue_MaxValue => ValueRanges.Table_TakeDownMain_BeltValue_Wb_MaxValue;
    public static double Table_MainTakeDown_BeltValue_Increment => 0.1;

    public static ushort Table_MainTakeDown_BeltValueRelieve_MinValue => ValueRanges.Table_TakeDownMain_BeltValue_WbRelieve_MinValue;
    public static ushort Table_MainTakeDown_BeltValueRelieve_MaxValue => ValueRanges.Table_TakeDownMain_BeltValue_WbRelieve_MaxValue;

    /// <summary>
    /// WMMin and WMMax step by 0.1, while the counter fields that follow step by whole units.
    /// </summary>
    public static double Table_MainTakeDown_WMMin_MinValue => ValueRanges.Table_TakeDownMain_WmMin_MinValue;
    public static double Table_MainTakeDown_WMMin_MaxValue => ValueRanges.Table_TakeDownMain_WmMin_MaxValue;
    public static double Table_MainTakeDown_WMMin_Increment => 0.1;

    public static double Table_MainTakeDown_WMMax_MinValue => ValueRanges.Table_TakeDownMain_WmMax_MinValue;
    public static double Table_MainTakeDown_WMMax_MaxValue => ValueRanges.Table_TakeDownMain_WmMax_MaxValue;
    public static double Table_MainTakeDown_WMMax_Increment => 0.1;

    /// <summary>
    /// NMin, NMax, WMI, WMC, WMPlusC and WMKPlusC all step by 1, and each forwards its limits to
    /// the matching TakeDownMain member of ValueRanges.
    /// </summary>
    public static double Table_MainTakeDown_NMin_MinValue => ValueRanges.Table_TakeDownMain_NMin_MinValue;
    public static double Table_MainTakeDown_NMin_MaxValue => ValueRanges.Table_TakeDownMain_NMin_MaxValue;
    public static double Table_MainTakeDown_NMin_Increment => 1;

    public static double Table_MainTakeDown_NMax_MinValue => ValueRanges.Table_TakeDownMain_NMax_MinValue;
    public static double Table_MainTakeDown_NMax_MaxValue => ValueRanges.Table_TakeDownMain_NMax_MaxValue;
    public static double Table_MainTakeDown_NMax_Increment => 1;

    public static double Table_MainTakeDown_WMI_MinValue => ValueRanges.Table_TakeDownMain_Wmi_MinValue;
    public static double Table_MainTakeDown_WMI_MaxValue => ValueRanges.Table_TakeDownMain_Wmi_MaxValue;
    public static double Table_MainTakeDown_WMI_Increment => 1;

    public static double Table_MainTakeDown_WMC_MinValue => ValueRanges.Table_TakeDownMain_Wmc_MinValue;
    public static double Table_MainTakeDown_WMC_MaxValue => ValueRanges.Table_TakeDownMain_Wmc_MaxValue;
    public static double Table_MainTakeDown_WMC_Increment => 1;

    public static double Table_MainTakeDown_WMPlusC_MinValue => ValueRanges.Table_TakeDownMain_WmPlusC_MinValue;
    public static double Table_MainTakeDown_WMPlusC_MaxValue => ValueRanges.Table_TakeDownMain_WmPlusC_MaxValue;
    public static double Table_MainTakeDown_WMPlusC_Increment => 1;

    public static double Table_MainTakeDown_WMKPlusC_MinValue => ValueRanges.Table_TakeDownMain_WmkPlusC_MinValue;
    public static double Table_MainTakeDown_WMKPlusC_MaxValue => ValueRanges.Table_TakeDownMain_WmkPlusC_MaxValue;
    public static double Table_MainTakeDown_WMKPlusC_Increment => 1;

    /// <summary>
    /// Despite the MainTakeDown prefix, these three read the TakeDownAuxiliary limits of
    /// ValueRanges, and each steps by 1.
    /// </summary>
    public static double Table_MainTakeDown_Auxiliary_Wplus_MinValue => ValueRanges.Table_TakeDownAuxiliary_Wplus_MinValue;
    public static double Table_MainTakeDown_Auxiliary_Wplus_MaxValue => ValueRanges.Table_TakeDownAuxiliary_Wplus_MaxValue;
    public static double Table_MainTakeDown_Auxiliary_Wplus_Increment => 1;

    public static double Table_MainTakeDown_Auxiliary_WplusP_MinValue => ValueRanges.Table_TakeDownAuxiliary_WplusP_MinValue;
    public static double Table_MainTakeDown_Auxiliary_WplusP_MaxValue => ValueRanges.Table_TakeDownAuxiliary_WplusP_MaxValue;
    public static double Table_MainTakeDown_Auxiliary_WplusP_Increment => 1;

    public static double Table_MainTakeDown_Auxiliary_WplusC_MinValue => ValueRanges.Table_TakeDownAuxiliary_WplusC_MinValue;
    public static double Table_MainTakeDown_Auxiliary_WplusC_MaxValue => ValueRanges.Table_TakeDownAuxiliary_WplusC_MaxValue;
    public static double Table_MainTakeDown_Auxiliary_WplusC_Increment => 1;

    /// <summary>
    /// A cycle's value is the cycle count, whose limits the pattern's cycle nodes take from the
    /// Max column of the cycle table.
    /// </summary>
    public static double Table_Cycle_Value_MinValue => ValueRanges.Table_Cycle_Max_MinValue;
    /// <summary>
    /// The maximum follows the Max column too. With a step of 1, only whole cycle counts are
    /// reachable.
    /// </summary>
    public static double Table_Cycle_Value_MaxValue => ValueRanges.Table_Cycle_Max_MaxValue;
    public static double Table_Cycle_Value_Increment => 1;

    /// <summary>
    /// The carriage speed table holds the MSEC speeds (m/s, two decimals), so its limits and step
    /// are those of the MSEC column of the yarn carrier table.
    /// </summary>
    public static double Table_CarriageSpeed_Speed_MinValue => ValueRanges.Table_Yci_Msec_MinValue;
    /// <summary>
    /// This reads the same members as the YCI MSEC limits above, so the two fields always share one
    /// range, though the types differ.
    /// </summary>
    public static double Table_CarriageSpeed_Speed_MaxValue => ValueRanges.Table_Yci_Msec_MaxValue;
    /// <summary>
    /// The 0.05 step is a literal, not a read of Table_YarnCarrier_YCI_MSEC_Increment, so changing
    /// one leaves the other as it is.
    /// </summary>
    public static double Table_CarriageSpeed_Speed_Increment => 0.05;
    /// <summary>
    /// The MSEC0 and MSEC1 items hold MSEC speeds too (the pattern's carriage speed nodes ask for
    /// their limits by item type): the same limits and step.
    /// </summary>
    public static double Table_CarriageSpeed_Speed0_MinValue => Table_CarriageSpeed_Speed_MinValue;
    /// <summary>
    /// Speed0 and Speed1 forward to the Speed properties rather than to ValueRanges, so any change
    /// to the Speed limits or step carries over to both.
    /// </summary>
    public static double Table_CarriageSpeed_Speed0_MaxValue => Table_CarriageSpeed_Speed_MaxValue;
    public static double Table_CarriageSpeed_Speed0_Increment => Table_CarriageSpeed_Speed_Increment;
    public static double Table_CarriageSpeed_Speed1_MinValue => Table_CarriageSpeed_Speed_MinValue;
    public static double Table_CarriageSpeed_Speed1_MaxValue => Table_CarriageSpeed_Speed_MaxValue;
    public static double Table_CarriageSpeed_Speed1_Increment => Table_CarriageSpeed_Speed_Increment;

    /// <summary>
    /// The setup shows stitch lengths with two decimals, the pattern tables' step for them.
    /// </summary>
    public static double Table_StitchLength_NP_MinValue => ValueRanges.Table_StitchLength_Np_MinValue;
    /// <summary>
    /// NP limits come from the stitch length table. With a step of 0.05, a value of 10.00 is
    /// followed by 10.05 and then 10.10.
    /// </summary>
    public static double Table_StitchLength_NP_MaxValue => ValueRanges.Table_StitchLength_Np_MaxValue;
    public static double Table_StitchLength_NP_Increment => 0.05;

    /// <summary>
    /// The NP and mm group corrections use the same 0.05 step as NP itself, each with its own
    /// limits from the stitch length group members.
    /// </summary>
    public static double Table_StitchLengthGroup_NPCorrectionValue_MinValue => ValueRanges.Table_StitchLengthGroup_NpCorrectionValue_MinValue;
    public static double Table_StitchLengthGroup_NPCorrectionValue_MaxValue => ValueRanges.Table_StitchLengthGroup_NpCorrectionValue_MaxValue;
    public static double Table_StitchLengthGroup_NPCorrectionValue_Increment => 0.05;

    public static double Table_StitchLengthGroup_MmCorrectionValue_MinValue => ValueRanges.Table_StitchLengthGroup_MmCorrectionValue_MinValue;
    public static double Table_StitchLengthGroup_MmCorrectionValue_MaxValue => ValueRanges.Table_StitchLengthGroup_MmCorrectionValue_MaxValue;
    public static double Table_StitchLengthGroup_MmCorrectionValue_Increment => 0.05;

    /// <summary>
    /// The NPK value of the configuration data also steps by 0.05, with limits from the
    /// ConfigurationData members rather than from a table.
    /// </summary>
    public static double ConfigurationData_ValueNpk_MinValue => ValueRanges.ConfigurationData_ValueNpk_MinValue;
    public static double ConfigurationData_ValueNpk_MaxValue => ValueRanges.ConfigurationData_ValueNpk_MaxValue;
    public static double ConfigurationData_ValueNpk_Increment => 0.05;

    /// <summary>
    /// The four YPI fields step by 0.1. Left and right read separate ValueRanges members, so the
    /// two sides may have different limits.
    /// </summary>
    public static double Table_YarnCarrier_YPI_MeshWidthToLeft_MinValue => ValueRanges.Table_Ypi_MeshWidthToLeft_MinValue;
    public static double Table_YarnCarrier_YPI_MeshWidthToLeft_MaxValue => ValueRanges.Table_Ypi_MeshWidthToLeft_MaxValue;
    public static double Table_YarnCarrier_YPI_MeshWidthToLeft_Increment => 0.1;

    public static double Table_YarnCarrier_YPI_MeshWidthToRight_MinValue => ValueRanges.Table_Ypi_MeshWidthToRight_MinValue;
    public static double Table_YarnCarrier_YPI_MeshWidthToRight_MaxValue => ValueRanges.Table_Ypi_MeshWidthToRight_MaxValue;
    public static double Table_YarnCarrier_YPI_MeshWidthToRight_Increment => 0.1;

    public static double Table_YarnCarrier_YPI_HeightOffsetToLeft_MinValue => ValueRanges.Table_Ypi_HeightOffsetToLeft_MinValue;
    public static double Table_YarnCarrier_YPI_HeightOffsetToLeft_MaxValue => ValueRanges.Table_Ypi_HeightOffsetToLeft_MaxValue;
    public static double Table_YarnCarrier_YPI_HeightOffsetToLeft_Increment => 0.1;

    public static double Table_YarnCarrier_YPI_HeightOffsetToRight_MinValue => ValueRanges.Table_Ypi_HeightOffsetToRight_MinValue;
    public static double Table_YarnCarrier_YPI_HeightOffsetToRight_MaxValue => ValueRanges.Table_Ypi_HeightOffsetToRight_MaxValue;
    public static double Table_YarnCarrier_YPI_HeightOffsetToRight_Increment => 0.1;

    /// <summary>
    /// The engaging widths Ua/Ub and the clamping depth (Ncc) of the yarn carriers, as the pattern's
    /// yarn carrier table limits them.
    /// </summary>
    public static double Table_YarnCarrier_Engaging_Ua_MinValue => 11.5;
    /// <summary>
    /// Ua and Ub are the only limits given as literals here rather than read from ValueRanges. From
    /// 11.5 to 35 in steps of 0.5 is (35 − 11.5) / 0.5 = 47 steps, so 48 values.
    /// </summary>
    public static double Table_YarnCarrier_Engaging_Ua_MaxValue => 35;
    public static double Table_YarnCarrier_Engaging_Ua_Increment => 0.5;

    /// <summary>
    /// Ub repeats Ua's literals, so changing one side leaves the other unchanged.
    /// </summary>
    public static double Table_YarnCarrier_Engaging_Ub_MinValue => 11.5;
    public static double Table_YarnCarrier_Engaging_Ub_MaxValue => 35;
    public static double Table_YarnCarrier_Engaging_Ub_Increment => 0.5;

    /// <summary>
    /// The clamping depth reads the Ncc limits of the yarn carrier table and steps by whole units.
    /// </summary>
    public static double Table_YarnCarrier_Engaging_ClampingDepth_MinValue => ValueRanges.Table_Yc_Ncc_MinValue;
    public static double Table_YarnCarrier_Engaging_ClampingDepth_MaxValue => ValueRanges.Table_Yc_Ncc_MaxValue;
    public static double Table_YarnCarrier_Engaging_ClampingDepth_Increment => 1;

    /// <summary>
    /// Each racking correction value (the base one and the additional front/rear ones) has the
    /// limits of its column in the pattern's racking correction table, in whole steps.
    /// </summary>
    public static double Table_RackingCorrection_Correction_MinValue => ValueRanges.Table_RackingCorrection_Correction_MinValue;
    /// <summary>
    /// The base correction forwards to ValueRanges. The AdditionalFront and AdditionalRear entries
    /// below read the very same members, so all three always share one range.
    /// </summary>
    public static double Table_RackingCorrection_Correction_MaxValue => ValueRanges.Table_RackingCorrection_Correction_MaxValue;
    public static double Table_RackingCorrection_Correction_Increment => 1;
    public static double Table_RackingCorrection_Correction_AdditionalFront_MinValue => ValueRanges.Table_RackingCorrection_Correction_MinValue;
    public static double Table_RackingCorrection_Correction_AdditionalFront_MaxValue => ValueRanges.Table_RackingCorrection_Correction_MaxValue;
    public static double Table_RackingCorrection_Correction_AdditionalFront_Increment => 1;
    public static double Table_RackingCorrection_Correction_AdditionalRear_MinValue => ValueRanges.Table_RackingCorrection_Correction_MinValue;
    public static double Table_RackingCorrection_Correction_AdditionalRear_MaxValue => ValueRanges.Table_RackingCorrection_Correction_MaxValue;
    public static double Table_RackingCorrection_Correction_AdditionalRear_Increment => 1;

    /// <summary>
    /// All four speed entries (base, Additional, AdditionalFront and AdditionalRear) read the same
    /// Speed limits and step by 1. They can only diverge if each property is edited.
    /// </summary>
    public static double Table_RackingCorrection_Speed_MinValue => ValueRanges.Table_RackingCorrection_Speed_MinValue;
    public static double Table_RackingCorrection_Speed_MaxValue => ValueRanges.Table_RackingCorrection_Speed_MaxValue;
    public static double Table_RackingCorrection_Speed_Increment => 1;
    public static double Table_RackingCorrection_Speed_Additional_MinValue => ValueRanges.Table_RackingCorrection_Speed_MinValue;
    public static double Table_RackingCorrection_Speed_Additional_MaxValue => ValueRanges.Table_RackingCorrection_Speed_MaxValue;
    public static double Table_RackingCorrection_Speed_Additional_Increment => 1;
    public static double Table_RackingCorrection_Speed_AdditionalFront_MinValue => ValueRanges.Table_RackingCorrection_Speed_MinValue;
    public static double Table_RackingCorrection_Speed_AdditionalFront_MaxValue => ValueRanges.Table_RackingCorrection_Speed_MaxValue;
    public static double Table_RackingCorrection_Speed_AdditionalFront_Increment => 1;
    public static double Table_RackingCorrection_Speed_AdditionalRear_MinValue => ValueRanges.Table_RackingCorrection_Speed_MinValue;
    public static double Table_RackingCorrection_Speed_AdditionalRear_MaxValue => ValueRanges.Table_RackingCorrection_Speed_MaxValue;
    public static double Table_RackingCorrection_Speed_AdditionalRear_Increment => 1;

    /// <summary>
    /// Overracking follows the same pattern: the base entry and both additional ones share one pair
    /// of ValueRanges members and a step of 1.
    /// </summary>
    public static double Table_RackingCorrection_Overracking_MinValue => ValueRanges.Table_RackingCorrection_Overracking_MinValue;
    public static double Table_RackingCorrection_Overracking_MaxValue => ValueRanges.Table_RackingCorrection_Overracking_MaxValue;
    public static double Table_RackingCorrection_Overracking_Increment => 1;
    public static double Table_RackingCorrection_Overracking_AdditionalFront_MinValue => ValueRanges.Table_RackingCorrection_Overracking_MinValue;
    public static double Table_RackingCorrection_Overracking_AdditionalFront_MaxValue => ValueRanges.Table_RackingCorrection_Overracking_MaxValue;
    public static double Table_RackingCorrection_Overracking_AdditionalFront_Increment => 1;
    public static double Table_RackingCorrection_Overracking_AdditionalRear_MinValue => ValueRanges.Table_RackingCorrection_Overracking_MinValue;
    public static double Table_RackingCorrection_Overracking_AdditionalRear_MaxValue => ValueRanges.Table_RackingCorrection_Overracking_MaxValue;
    public static double Table_RackingCorrection_Overracking_AdditionalRear_Increment => 1;
}
