/*
 * Supplies fixed numeric limits for pattern, table, configuration, dialog and drawing fields:
 * mostly paired lower and upper bounds, plus a few standalone caps and counts and one default.
 * Every member is a static read-only property that returns a literal or another member of this
 * class. Nothing is stored, nothing changes at run time, and calls can come in any order. A few
 * members point at other members, so editing one literal can move more than one bound.
 */
namespace Phx.Components.Infrastructure;

/// <summary>
/// Members use =&gt; rather than const, so none of them is a compile-time constant. They cannot
/// serve as attribute arguments, case labels or optional-parameter defaults. The Min and Max of one
/// field often differ in type, such as short with ushort or ushort with double. In a comparison C#
/// widens both operands to a common type such as int or double, so a mixed pair still works in one
/// range check without casts.
/// </summary>
public static class ValueRanges
{
    /// <summary>
    /// Patterns span 2..50000 rows and 2..2500 needles. All four bounds are ushort, whose ceiling
    /// is 65535, so 50000 fits. A row limit above 65535 would need a wider type here and wherever
    /// the value is kept.
    /// </summary>
    public static ushort Pattern_MinRows => 2;

    public static ushort Pattern_MaxRows => 50000;

    public static ushort Pattern_MinNeedles => 2;

    public static ushort Pattern_MaxNeedles => 2500;

    /// <summary>
    /// These caps have no Min partner, so any lower end comes from the caller. The Old cap (32) is
    /// an independent literal below the current one (40); changing one does not change the other.
    /// </summary>
    public static ushort Pattern_MaxCntYc => 40;

    public static ushort Pattern_MaxCntYcOld => 32;

    public static ushort Pattern_MaxCntYcPerTrack => 4;

    /// <summary>
    /// Needle beds, knitting systems and gauge are likewise single upper caps with no matching
    /// minimum.
    /// </summary>
    public static ushort Pattern_MaxNeedleBeds => 4;

    public static ushort Pattern_MaxKnitSys => 6;

    public static ushort Pattern_MaxGauge => 18;

    /// <summary>
    /// A knitting element may be as small as 1 row by 1 needle and as large as 500 rows by 2500
    /// needles. The 2500 equals Pattern_MaxNeedles but is its own literal, so editing only one lets
    /// the two differ.
    /// </summary>
    public static ushort KnittingElement_MinRows => 1;

    public static ushort KnittingElement_MaxRows => 500;

    public static ushort KnittingElement_MinNeedles => 1;

    public static ushort KnittingElement_MaxNeedles => 2500;

    /// <summary>
    /// Dialog stitch density is limited to 1..999, so zero is excluded.
    /// </summary>
    public static ushort Dialog_StitchDensity_MinValue => 1;

    public static ushort Dialog_StitchDensity_MaxValue => 999;

    /// <summary>
    /// Upper cap only; no Yci index minimum is declared next to it.
    /// </summary>
    public static ushort Table_MaxYciIndex => 20;

    /// <summary>
    /// Sub-item values run from 1 to 99.
    /// </summary>
    public static ushort Table_SubItem_MinValue => 1;

    public static ushort Table_SubItem_MaxValue => 99;

    /// <summary>
    /// The Wm value, Wm min and Wm max each run from a ushort 0 to a double 31.5. The top is double
    /// because it carries a half step that ushort cannot hold. For a double v, the check v &gt;= 0
    /// &amp;&amp; v &lt;= 31.5 widens the 0 to double, so 31.5 passes and 31.6 fails.
    /// </summary>
    public static ushort Table_TakeDownMain_WmValue_MinValue => 0;

    public static double Table_TakeDownMain_WmValue_MaxValue => 31.5;

    public static ushort Table_TakeDownMain_WmMin_MinValue => 0;

    public static double Table_TakeDownMain_WmMin_MaxValue => 31.5;

    public static ushort Table_TakeDownMain_WmMax_MinValue => 0;

    public static double Table_TakeDownMain_WmMax_MaxValue => 31.5;

    /// <summary>
    /// NMin and NMax share the span 0..2000. This class expresses no rule that a chosen NMin stays
    /// below a chosen NMax.
    /// </summary>
    public static ushort Table_TakeDownMain_NMin_MinValue => 0;

    public static ushort Table_TakeDownMain_NMin_MaxValue => 2000;

    public static ushort Table_TakeDownMain_NMax_MinValue => 0;

    public static ushort Table_TakeDownMain_NMax_MaxValue => 2000;

    /// <summary>
    /// Wmi stops at 15 and Wmc at 32, both starting from 0.
    /// </summary>
    public static ushort Table_TakeDownMain_Wmi_MinValue => 0;

    public static ushort Table_TakeDownMain_Wmi_MaxValue => 15;

    public static ushort Table_TakeDownMain_Wmc_MinValue => 0;

    public static ushort Table_TakeDownMain_Wmc_MaxValue => 32;

    public static ushort Table_TakeDownMain_WmPlusC_MinValue => 0;

    public static ushort Table_TakeDownMain_WmPlusC_MaxValue => 100;

    public static ushort Table_TakeDownMain_WmkPlusC_MinValue => 0;

    public static ushort Table_TakeDownMain_WmkPlusC_MaxValue => 100;

    /// <summary>
    /// Unlike its neighbours, this range starts at 9 rather than 0, so 0 through 8 lie outside it.
    /// </summary>
    public static ushort Table_TakeDownMain_WmTurnBack_MinValue => 9;

    public static ushort Table_TakeDownMain_WmTurnBack_MaxValue => 120;

    public static ushort Table_TakeDownMain_BeltValue_Wb_MinValue => 0;

    public static ushort Table_TakeDownMain_BeltValue_Wb_MaxValue => 30;

    /// <summary>
    /// Narrow span: only the three values 1, 2 and 3 lie between these bounds.
    /// </summary>
    public static ushort Table_TakeDownMain_BeltValue_WbRelieve_MinValue => 1;

    public static ushort Table_TakeDownMain_BeltValue_WbRelieve_MaxValue => 3;

    /// <summary>
    /// Wplus starts at 1, while WplusP and WplusC below start at 0.
    /// </summary>
    public static ushort Table_TakeDownAuxiliary_Wplus_MinValue => 1;

    public static ushort Table_TakeDownAuxiliary_Wplus_MaxValue => 15;

    public static ushort Table_TakeDownAuxiliary_WplusP_MinValue => 0;

    public static ushort Table_TakeDownAuxiliary_WplusP_MaxValue => 10;

    public static ushort Table_TakeDownAuxiliary_WplusC_MinValue => 0;

    public static ushort Table_TakeDownAuxiliary_WplusC_MaxValue => 100;

    /// <summary>
    /// The cycle Min field and Max field both accept 0..9999. Any ordering between the two chosen
    /// values is not expressed here.
    /// </summary>
    public static ushort Table_Cycle_Min_MinValue => 0;

    public static ushort Table_Cycle_Min_MaxValue => 9999;

    public static ushort Table_Cycle_Max_MinValue => 0;

    public static ushort Table_Cycle_Max_MaxValue => 9999;

    /// <summary>
    /// The lower end is the whole number 6 (ushort) and the upper end is 22.5 (double), which
    /// allows a half step at the top only. The same 6..22.5 span appears again as separate literals
    /// for ConfigurationData_ValueNpjp and ValueNpjn.
    /// </summary>
    public static ushort Table_StitchLength_Np_MinValue => 6;

    public static double Table_StitchLength_Np_MaxValue => 22.5;

    /// <summary>
    /// Every value in -8..0 is zero or negative. The Min is short because ushort cannot hold -8,
    /// while the Max of 0 fits either type.
    /// </summary>
    public static short Table_StitchLengthSecond_Value_MinValue => -8;

    public static ushort Table_StitchLengthSecond_Value_MaxValue => 0;

    /// <summary>
    /// Symmetric double bounds of -99.99 and 99.99, two decimal places each way.
    /// </summary>
    public static double Table_YarnMeasureWheel_Correction_MinValue => -99.99;

    public static double Table_YarnMeasureWheel_Correction_MaxValue => 99.99;

    public static ushort Table_Yarn_Quality_MinValue => 1;

    public static ushort Table_Yarn_Quality_MaxValue => 10000;

    public static ushort Table_Yarn_ThreadsInYarn_MinValue => 1;

    public static ushort Table_Yarn_ThreadsInYarn_MaxValue => 100;

    /// <summary>
    /// Thread count per yarn-to-color assignment runs 1..32, far below the 1..100 threads allowed
    /// in a yarn.
    /// </summary>
    public static ushort Table_YarnToColorAssignment_ThreadCount_MinValue => 1;

    public static ushort Table_YarnToColorAssignment_ThreadCount_MaxValue => 32;

    /// <summary>
    /// Symmetric ±22.5 in doubles; the magnitude equals the 22.5 top of the Np stitch-length range.
    /// </summary>
    public static double Table_Reclaiming_Value_MinValue => -22.5;

    public static double Table_Reclaiming_Value_MaxValue => 22.5;

    public static ushort Table_RackingCorrection_Correction_MinValue => 0;

    public static ushort Table_RackingCorrection_Correction_MaxValue => 10;

    public static ushort Table_RackingCorrection_Speed_MinValue => 1;

    public static ushort Table_RackingCorrection_Speed_MaxValue => 32;

    /// <summary>
    /// Overracking runs -24..24. The floor is short for its sign and the ceiling is ushort.
    /// </summary>
    public static short Table_RackingCorrection_Overracking_MinValue => -24;

    public static ushort Table_RackingCorrection_Overracking_MaxValue => 24;

    /// <summary>
    /// Each of Ka, Kb, Kia and Kib spans -120..120. In this group the Max is declared above the
    /// Min, the reverse of most earlier pairs, so look members up by name rather than by position.
    /// </summary>
    public static ushort Table_Yci_Ka_MaxValue => 120;

    public static short Table_Yci_Ka_MinValue => -120;

    public static ushort Table_Yci_Kb_MaxValue => 120;

    public static short Table_Yci_Kb_MinValue => -120;

    public static ushort Table_Yci_Kia_MaxValue => 120;

    public static short Table_Yci_Kia_MinValue => -120;

    public static ushort Table_Yci_Kib_MaxValue => 120;

    public static short Table_Yci_Kib_MinValue => -120;

    /// <summary>
    /// Msec runs from a ushort 0 to a double 1.2. The double top allows tenths at the upper end.
    /// </summary>
    public static double Table_Yci_Msec_MaxValue => 1.2;

    public static ushort Table_Yci_Msec_MinValue => 0;

    public static ushort Table_Yci_V_MaxValue => 6;

    public static ushort Table_Yci_V_MinValue => 0;

    /// <summary>
    /// Raised and lowered corrections each allow up to 5 above zero but only 2 below, so the range
    /// -2..5 is not symmetric.
    /// </summary>
    public static ushort Table_Yci_CorrectionValueRaised_MaxValue => 5;

    public static short Table_Yci_CorrectionValueRaised_MinValue => -2;

    public static ushort Table_Yci_CorrectionValueLowered_MaxValue => 5;

    public static short Table_Yci_CorrectionValueLowered_MinValue => -2;

    /// <summary>
    /// This minimum is the double 0.05, so zero falls outside the range, and the top is the whole
    /// number 2. Table_Ycli_CarriageSpeedAutarkic near the end of the class uses 0..2 instead.
    /// </summary>
    public static ushort Table_Yci_CarriageSpeedAutarkic_MaxValue => 2;

    public static double Table_Yci_CarriageSpeedAutarkic_MinValue => 0.05;

    /// <summary>
    /// Left and right Ydi positions share 0..160, the same numbers used for the yarn carrier YdLeft
    /// and YdRight bounds further down.
    /// </summary>
    public static ushort Table_Ydi_PositionLeft_MaxValue => 160;

    public static ushort Table_Ydi_PositionLeft_MinValue => 0;

    public static ushort Table_Ydi_PositionRight_MaxValue => 160;

    public static ushort Table_Ydi_PositionRight_MinValue => 0;

    /// <summary>
    /// Pieces to knit run 1..99, and the left/right distance runs 0..9999.
    /// </summary>
    public static ushort Table_FabricPiece_CountOfPiecesToKnit_MaxValue => 99;

    public static ushort Table_FabricPiece_CountOfPiecesToKnit_MinValue => 1;

    public static ushort Table_FabricPiece_DistanceLeftRight_MaxValue => 9999;

    public static ushort Table_FabricPiece_DistanceLeftRight_MinValue => 0;

    /// <summary>
    /// Mesh widths are symmetric ±100. The height offsets below use -2..5, matching the Yci raised
    /// and lowered corrections.
    /// </summary>
    public static ushort Table_Ypi_MeshWidthToLeft_MaxValue => 100;

    public static short Table_Ypi_MeshWidthToLeft_MinValue => -100;

    public static ushort Table_Ypi_MeshWidthToRight_MaxValue => 100;

    public static short Table_Ypi_MeshWidthToRight_MinValue => -100;

    public static ushort Table_Ypi_HeightOffsetToLeft_MaxValue => 5;

    public static short Table_Ypi_HeightOffsetToLeft_MinValue => -2;

    public static ushort Table_Ypi_HeightOffsetToRight_MaxValue => 5;

    public static short Table_Ypi_HeightOffsetToRight_MinValue => -2;

    /// <summary>
    /// Left home position is limited to 0..4.
    /// </summary>
    public static ushort Table_YarnCarrier_HomeLeftPosition_MaxValue => 4;

    public static ushort Table_YarnCarrier_HomeLeftPosition_MinValue => 0;

    /// <summary>
    /// Both right-hand bounds return the left-hand ones, so editing HomeLeftPosition_MaxValue or
    /// _MinValue moves the right side too. Separate limits for each side would need their own
    /// literals here.
    /// </summary>
    public static ushort Table_YarnCarrier_HomeRightPosition_MaxValue => Table_YarnCarrier_HomeLeftPosition_MaxValue;

    public static ushort Table_YarnCarrier_HomeRightPosition_MinValue => Table_YarnCarrier_HomeLeftPosition_MinValue;

    /// <summary>
    /// Clamp and clamp-open rows both run 1..120, so zero rows is outside the range.
    /// </summary>
    public static ushort Table_YarnCarrier_ClampAfterRow_MaxValue => 120;

    public static ushort Table_YarnCarrier_ClampAfterRow_MinValue => 1;

    public static ushort Table_YarnCarrier_ClampOpenAfterRow_MaxValue => 120;

    public static ushort Table_YarnCarrier_ClampOpenAfterRow_MinValue => 1;

    /// <summary>
    /// Waiting position spans 0..999. The correction and Yd bounds that follow use 0..120 and
    /// 0..160.
    /// </summary>
    public static ushort Table_YarnCarrier_WaitingPosition_MaxValue => 999;

    public static ushort Table_YarnCarrier_WaitingPosition_MinValue => 0;

    public static ushort Table_YarnCarrier_CorrectionLeft_MaxValue => 120;

    public static ushort Table_YarnCarrier_CorrectionLeft_MinValue => 0;

    public static ushort Table_YarnCarrier_CorrectionRight_MaxValue => 120;

    public static ushort Table_YarnCarrier_CorrectionRight_MinValue => 0;

    public static ushort Table_YarnCarrier_YdLeft_MaxValue => 160;

    public static ushort Table_YarnCarrier_YdLeft_MinValue => 0;

    public static ushort Table_YarnCarrier_YdRight_MaxValue => 160;

    public static ushort Table_YarnCarrier_YdRight_MinValue => 0;

    /// <summary>
    /// Both ends are short (±25). Most signed pairs in this class instead pair a short Min with a
    /// ushort Max.
    /// </summary>
    public static short Table_Yc_Ncc_MaxValue => 25;

    public static short Table_Yc_Ncc_MinValue => -25;

    /// <summary>
    /// Not a bound: a default engaging width of 145, with no Min or Max in this class.
    /// </summary>
    public static ushort Table_Yc_EngagingWidth_DefaultValue => 145;

    /// <summary>
    /// Border fixation distance runs 1..999. Here the Max is declared first.
    /// </summary>
    public static ushort Table_Yc_BorderFixationDistance_MaxValue => 999;
    public static ushort Table_Yc_BorderFixationDistance_MinValue => 1;

    /// <summary>
    /// Shape-line fields mostly use 9999 as the ceiling and -9999 as the floor of signed ranges.
    /// 9999 fits ushort and -9999 fits short, whose range is -32768..32767. Fields whose floor is
    /// above zero, such as this repeat factor at 1, reject zero.
    /// </summary>
    public static ushort Table_ShapeLine_FactorRepeat_MinValue => 1;

    public static ushort Table_ShapeLine_FactorRepeat_MaxValue => 99;

    public static short Table_ShapeLine_CoordinateX_MinValue => -9999;

    public static ushort Table_ShapeLine_CoordinateX_MaxValue => 9999;

    public static short Table_ShapeLine_CoordinateY_MinValue => -9999;

    public static ushort Table_ShapeLine_CoordinateY_MaxValue => 9999;

    public static ushort Table_ShapeLine_Coordinate_SteppingFactor_MinValue => 1;

    public static ushort Table_ShapeLine_Coordinate_SteppingFactor_MaxValue => 9999;

    public static ushort Table_ShapeLine_NarrowingWidth_MinValue => 0;

    public static ushort Table_ShapeLine_NarrowingWidth_MaxValue => 9999;

    public static short Table_ShapeLine_NarrowingIncrDecr_MinValue => -9999;

    public static ushort Table_ShapeLine_NarrowingIncrDecr_MaxValue => 9999;

    /// <summary>
    /// Overlap width is capped at 6, far below the 9999 used by the surrounding narrowing fields.
    /// </summary>
    public static ushort Table_ShapeLine_NarrowingOverlapWidth_MinValue => 0;

    public static ushort Table_ShapeLine_NarrowingOverlapWidth_MaxValue => 6;

    public static ushort Table_ShapeLine_MultiStepNarrowingDistanceToCenter_MinValue => 0;

    public static ushort Table_ShapeLine_MultiStepNarrowingDistanceToCenter_MaxValue => 9999;

    public static ushort Table_ShapeLine_SpikeVRibWidth_MinValue => 0;

    public static ushort Table_ShapeLine_SpikeVRibWidth_MaxValue => 9999;

    /// <summary>
    /// Pleat count starts at 1. Pleat overlap below has a floor of 4 and a ceiling of 100, and
    /// pleat distance runs 1..100.
    /// </summary>
    public static ushort Table_ShapeLine_PleatCount_MinValue => 1;

    public static ushort Table_ShapeLine_PleatCount_MaxValue => 9999;

    public static ushort Table_ShapeLine_PleatOverlap_MinValue => 4;

    public static ushort Table_ShapeLine_PleatOverlap_MaxValue => 100;

    public static ushort Table_ShapeLine_PleatDistance_MinValue => 1;

    public static ushort Table_ShapeLine_PleatDistance_MaxValue => 100;

    public static ushort Table_ShapeLine_WideningWidth_MinValue => 0;

    public static ushort Table_ShapeLine_WideningWidth_MaxValue => 9999;

    public static short Table_ShapeLine_WideningIncrDecr_MinValue => -9999;

    public static ushort Table_ShapeLine_WideningIncrDecr_MaxValue => 9999;

    public static ushort Table_ShapeLine_BindOffNarrowingWidth_MinValue => 0;

    public static ushort Table_ShapeLine_BindOffNarrowingWidth_MaxValue => 9999;

    public static short Table_ShapeLine_BindOffNarrowingIncrDecr_MinValue => -9999;

    public static ushort Table_ShapeLine_BindOffNarrowingIncrDecr_MaxValue => 9999;

    public static ushort Table_ShapeLine_FadeOutWidth_MinValue => 0;

    public static ushort Table_ShapeLine_FadeOutWidth_MaxValue => 9999;

    public static ushort Table_ShapeLine_FadeOutHeight_MinValue => 0;

    public static ushort Table_ShapeLine_FadeOutHeight_MaxValue => 9999;

    public static short Table_ShapeLine_FadeOutIncrDecr_MinValue => -9999;

    public static ushort Table_ShapeLine_FadeOutIncrDecr_MaxValue => 9999;

    public static ushort Table_ShapeLine_StitchLengthBorderWidth_MinValue => 0;

    public static ushort Table_ShapeLine_StitchLengthBorderWidth_MaxValue => 9999;

    public static short Table_ShapeLine_MarksDistanceX_MinValue => -9999;

    public static ushort Table_ShapeLine_MarksDistanceX_MaxValue => 9999;

    public static short Table_ShapeLine_MarksDistanceY_MinValue => -9999;

    public static ushort Table_ShapeLine_MarksDistanceY_MaxValue => 9999;

    public static ushort Table_ShapeLine_MarksWidth_MinValue => 1;

    public static ushort Table_ShapeLine_MarksWidth_MaxValue => 9999;

    public static short Table_ShapeLine_MultiStepNarrowing_Distance_MinValue => -9999;

    public static ushort Table_ShapeLine_MultiStepNarrowing_Distance_MaxValue => 9999;

    public static short Table_ShapeLine_MultiStepWidening_Distance_MinValue => -9999;

    public static ushort Table_ShapeLine_MultiStepWidening_Distance_MaxValue => 9999;

    public static ushort Table_ShapeLine_MinStepHeightAtEnd_MinValue => 0;

    public static ushort Table_ShapeLine_MinStepHeightAtEnd_MaxValue => 999;

    /// <summary>
    /// The Fair Isle step count starts at 1 and the step-mark count starts at 2; both stop at 99.
    /// </summary>
    public static ushort Table_ShapeLine_CountStepsFairIsle_MinValue => 1;

    public static ushort Table_ShapeLine_CountStepsFairIsle_MaxValue => 99;

    public static ushort Table_ShapeLine_CountStepMarksFairIsle_MinValue => 2;

    public static ushort Table_ShapeLine_CountStepMarksFairIsle_MaxValue => 99;

    /// <summary>
    /// Step widths and minimum step heights for narrowing and widening all share 0..99.
    /// </summary>
    public static ushort Table_ShapeLine_StepWidthNarrowing_MinValue => 0;

    public static ushort Table_ShapeLine_StepWidthNarrowing_MaxValue => 99;

    public static ushort Table_ShapeLine_StepWidthWidening_MinValue => 0;

    public static ushort Table_ShapeLine_StepWidthWidening_MaxValue => 99;

    public static ushort Table_ShapeLine_MinStepHeightNarrowing_MinValue => 0;

    public static ushort Table_ShapeLine_MinStepHeightNarrowing_MaxValue => 99;

    public static ushort Table_ShapeLine_MinStepHeightWidening_MinValue => 0;

    public static ushort Table_ShapeLine_MinStepHeightWidening_MaxValue => 99;

    /// <summary>
    /// Upper cap only: no minimum is declared for the bind-off width in stitches.
    /// </summary>
    public static ushort Table_ShapeLine_BindOffWidthInStitches_MaxValue => 99;

    public static ushort Table_ShapeLine_StepHeightManual_MinValue => 0;

    public static ushort Table_ShapeLine_StepHeightManual_MaxValue => 9999;

    public static ushort Table_ShapeLine_StepWidthManual_MinValue => 0;

    public static ushort Table_ShapeLine_StepWidthManual_MaxValue => 9999;

    /// <summary>
    /// Height factor allows only 2, 3 or 4. ShapeElementProperties_StartRowHeightFactor further
    /// down allows 1..4.
    /// </summary>
    public static ushort Table_ShapeLine_HeightFactor_MinValue => 2;

    public static ushort Table_ShapeLine_HeightFactor_MaxValue => 4;

    public static ushort Table_ShapeLine_StitchLengthBorderWidthRear_MinValue => 0;

    public static ushort Table_ShapeLine_StitchLengthBorderWidthRear_MaxValue => 9999;

    public static ushort Table_ShapeLine_StitchLengthBorderWidthFront_MinValue => 0;

    public static ushort Table_ShapeLine_StitchLengthBorderWidthFront_MaxValue => 9999;

    /// <summary>
    /// Binding off from step width needs at least 2 and allows up to 9999.
    /// </summary>
    public static ushort Table_ShapeLine_BindingOffFromStepWidth_MinValue => 2;

    public static ushort Table_ShapeLine_BindingOffFromStepWidth_MaxValue => 9999;

    /// <summary>
    /// First and last specific rows share 1..999. No relation between the two chosen rows is
    /// expressed here.
    /// </summary>
    public static ushort Table_RangeAttribute_FirstSpecificRow_MinValue => 1;

    public static ushort Table_RangeAttribute_FirstSpecificRow_MaxValue => 999;

    public static ushort Table_RangeAttribute_LastSpecificRow_MinValue => 1;

    public static ushort Table_RangeAttribute_LastSpecificRow_MaxValue => 999;

    /// <summary>
    /// The function-call index has only a cap. The repeat range below starts at 0, so a repeat of
    /// zero lies inside it.
    /// </summary>
    public static ushort Table_SintralFunctionCall_MaxIndex => 9999;

    public static ushort Table_SintralFunctionCall_Repeat_MaxValue => 9999;

    public static ushort Table_SintralFunctionCall_Repeat_MinValue => 0;

    public static ushort Table_SintralFunction_MaxSubItems => 99;

    /// <summary>
    /// A stitch-density table holds at most 100 items, and each item's needles and rows run
    /// 1..9999.
    /// </summary>
    public static ushort Table_StitchDensity_MaxItems => 100;

    public static ushort Table_StitchDensity_Needles_MinValue => 1;

    public static ushort Table_StitchDensity_Needles_MaxValue => 9999;

    public static ushort Table_StitchDensity_Rows_MinValue => 1;

    public static ushort Table_StitchDensity_Rows_MaxValue => 9999;

    /// <summary>
    /// Shape-measure bounds come in cm and inch forms. The inch cap 590 equals 1500 / 2.54 = 590.55
    /// with the fraction dropped.
    /// </summary>
    public static ushort Table_ShapeMeasure_GroupValue_MaxValue_cm => 1500;

    public static ushort Table_ShapeMeasure_GroupValue_MinValue_cm => 0;

    public static ushort Table_ShapeMeasure_GroupValue_MaxValue_inch => 590;

    public static ushort Table_ShapeMeasure_GroupValue_MinValue_inch => 0;

    /// <summary>
    /// Corrections in linear and in stitch units are symmetric, ±1500 for cm and ±590 for inch. The
    /// floors are short because they are negative, and short holds -1500 easily.
    /// </summary>
    public static ushort Table_ShapeMeasure_GroupValue_CorrectionInLinearUnit_MaxValue_cm => 1500;

    public static short Table_ShapeMeasure_GroupValue_CorrectionInLinearUnit_MinValue_cm => -1500;

    public static ushort Table_ShapeMeasure_GroupValue_CorrectionInLinearUnit_MaxValue_inch => 590;

    public static short Table_ShapeMeasure_GroupValue_CorrectionInLinearUnit_MinValue_inch => -590;

    public static ushort Table_ShapeMeasure_GroupValue_CorrectionInStitchUnit_MaxValue_cm => 1500;

    public static short Table_ShapeMeasure_GroupValue_CorrectionInStitchUnit_MinValue_cm => -1500;

    public static ushort Table_ShapeMeasure_GroupValue_CorrectionInStitchUnit_MaxValue_inch => 590;

    public static short Table_ShapeMeasure_GroupValue_CorrectionInStitchUnit_MinValue_inch => -590;

    /// <summary>
    /// The measure difference is non-negative in both units: 0..1500 cm and 0..590 inch.
    /// </summary>
    public static ushort Table_ShapeMeasure_Difference_MinValue_cm => 0;

    public static ushort Table_ShapeMeasure_Difference_MaxValue_cm => 1500;

    public static ushort Table_ShapeMeasure_Difference_MinValue_inch => 0;

    public static ushort Table_ShapeMeasure_Difference_MaxValue_inch => 590;

    /// <summary>
    /// The floor is Cd_CheckAreaYcOffset_MinValue, a byte that C# widens implicitly to ushort, so
    /// it follows that bound while the 120 ceiling stays a literal. PriorityKnitOut below is tied
    /// to the same member.
    /// </summary>
    public static ushort Table_ColorParameter_PriorityKnitIn_MinValue => Cd_CheckAreaYcOffset_MinValue;

    public static ushort Table_ColorParameter_PriorityKnitIn_MaxValue => 120;

    /// <summary>
    /// Knit-in row offset is short 0..200, while the knit-out row offset below is ushort 0..200:
    /// the same span in different types.
    /// </summary>
    public static short Table_ColorParameter_KnitInRowOffset_MinValue => 0;

    public static short Table_ColorParameter_KnitInRowOffset_MaxValue => 200;

    /// <summary>
    /// Knot column offsets for knit-in and knit-out are both ±20.
    /// </summary>
    public static short Table_ColorParameter_KnotColumnOffsetKnitIn_MinValue => -20;

    public static short Table_ColorParameter_KnotColumnOffsetKnitIn_MaxValue => 20;

    /// <summary>
    /// Knit-out position is short 0..9999, and the knit-out row count below runs 0..1000.
    /// </summary>
    public static short Table_ColorParameter_KnitOutToPosition_MinValue => 0;

    public static short Table_ColorParameter_KnitOutToPosition_MaxValue => 9999;

    public static ushort Table_ColorParameter_RowCountKnitOut_MinValue => 0;

    public static ushort Table_ColorParameter_RowCountKnitOut_MaxValue => 1000;

    public static ushort Table_ColorParameter_PriorityKnitOut_MinValue => Cd_CheckAreaYcOffset_MinValue;

    public static ushort Table_ColorParameter_PriorityKnitOut_MaxValue => 120;

    public static ushort Table_ColorParameter_KnitOutRowOffset_MinValue => 0;

    public static ushort Table_ColorParameter_KnitOutRowOffset_MaxValue => 200;

    public static short Table_ColorParameter_KnotColumnOffsetKnitOut_MinValue => -20;

    public static ushort Table_ColorParameter_KnotColumnOffsetKnitOut_MaxValue => 20;

    /// <summary>
    /// The border and multi-gauge steps are byte-typed, 0..200. A byte can hold up to 255, so the
    /// 200 Max, not the type, is what limits the value.
    /// </summary>
    public static byte Table_ColorParameter_LeftBorderStep_MinValue => 0;

    public static byte Table_ColorParameter_LeftBorderStep_MaxValue => 200;

    public static byte Table_ColorParameter_StepMultiGauge_MinValue => 0;

    public static byte Table_ColorParameter_StepMultiGauge_MaxValue => 200;

    public static byte Table_ColorParameter_RightBorderStep_MinValue => 0;

    public static byte Table_ColorParameter_RightBorderStep_MaxValue => 200;

    /// <summary>
    /// Clamp-in rows run 1..999 as ushort, while clamp-open rows run 1..255 as short.
    /// </summary>
    public static ushort Table_ColorParameter_ClampInXRows_MinValue => 1;

    public static ushort Table_ColorParameter_ClampInXRows_MaxValue => 999;

    public static short Table_ColorParameter_ClampOpenInXRows_MinValue => 1;

    public static short Table_ColorParameter_ClampOpenInXRows_MaxValue => 255;

    public static short Table_ColorParameter_SenWPos_MinValue => 0;

    public static short Table_ColorParameter_SenWPos_MaxValue => 999;

    public static ushort Table_ColorParameter_ColumnsCountKnitIn_MinValue => 0;

    public static ushort Table_ColorParameter_ColumnsCountKnitIn_MaxValue => 999;

    public static ushort Table_ColorParameter_Clamp_RowOffset_MinValue => 1;

    public static ushort Table_ColorParameter_Clamp_RowOffset_MaxValue => 999;

    /// <summary>
    /// Knit-in and knit-out move row offsets are single-digit values, 1..9.
    /// </summary>
    public static ushort Table_ColorParameter_KnitIn_MoveRowOffset_MinValue => 1;

    public static ushort Table_ColorParameter_KnitIn_MoveRowOffset_MaxValue => 9;

    public static ushort Table_ColorParameter_KnitOut_MoveRowOffset_MinValue => 1;

    public static ushort Table_ColorParameter_KnitOut_MoveRowOffset_MaxValue => 9;

    /// <summary>
    /// All four hold-down angles share 0..999.
    /// </summary>
    public static ushort Table_HoldDown_LeftFrontAngle_MinValue => 0;

    public static ushort Table_HoldDown_LeftFrontAngle_MaxValue => 999;

    public static ushort Table_HoldDown_LeftRearAngle_MinValue => 0;

    public static ushort Table_HoldDown_LeftRearAngle_MaxValue => 999;

    public static ushort Table_HoldDown_RightFrontAngle_MinValue => 0;

    public static ushort Table_HoldDown_RightFrontAngle_MaxValue => 999;

    public static ushort Table_HoldDown_RightRearAngle_MinValue => 0;

    public static ushort Table_HoldDown_RightRearAngle_MaxValue => 999;

    /// <summary>
    /// The three jacquard pairs are the only int members in the class. Net-back width runs 0..99
    /// and the X and Y offsets are symmetric ±99.
    /// </summary>
    public static int Table_Jacquard_NetBackNarrowerWidth_MinValue => 0;

    public static int Table_Jacquard_NetBackNarrowerWidth_MaxValue => 99;

    public static int Table_Jacquard_OffsetX_MinValue => -99;

    public static int Table_Jacquard_OffsetX_MaxValue => 99;

    public static int Table_Jacquard_OffsetY_MinValue => -99;

    public static int Table_Jacquard_OffsetY_MaxValue => 99;

    /// <summary>
    /// All four presser-foot corrections share a floor of -120. This W down correction allows up to
    /// 240, while the other three stop at 120.
    /// </summary>
    public static short Table_PresserFootCorrection_WPresserFootDownCorrectionNic32_MinValue => -120;

    public static short Table_PresserFootCorrection_WPresserFootDownCorrectionNic32_MaxValue => 240;

    public static short Table_PresserFootCorrection_WPresserFootUpCorrectionNic32_MinValue => -120;

    public static short Table_PresserFootCorrection_WPresserFootUpCorrectionNic32_MaxValue => 120;

    public static short Table_PresserFootCorrection_EPresserFootDownCorrectionNic32_MinValue => -120;

    public static short Table_PresserFootCorrection_EPresserFootDownCorrectionNic32_MaxValue => 120;

    public static short Table_PresserFootCorrection_EPresserFootUpCorrectionNic32_MinValue => -120;

    public static short Table_PresserFootCorrection_EPresserFootUpCorrectionNic32_MaxValue => 120;

    /// <summary>
    /// The mm correction spans ±10 and the Np correction ±2.
    /// </summary>
    public static short Table_StitchLengthGroup_MmCorrectionValue_MinValue => -10;

    public static short Table_StitchLengthGroup_MmCorrectionValue_MaxValue => 10;

    public static short Table_StitchLengthGroup_NpCorrectionValue_MinValue => -2;

    public static short Table_StitchLengthGroup_NpCorrectionValue_MaxValue => 2;

    /// <summary>
    /// Pattern range factor runs 1..10000 and still fits in ushort.
    /// </summary>
    public static ushort Table_PatternRange_Factor_MinValue => 1;

    public static ushort Table_PatternRange_Factor_MaxValue => 10000;

    /// <summary>
    /// This pair spans the whole byte range, 0..255, so neither bound can reject a byte value. Its
    /// Min is also the floor used by both color-parameter priorities above.
    /// </summary>
    public static byte Cd_CheckAreaYcOffset_MinValue => 0;

    public static byte Cd_CheckAreaYcOffset_MaxValue => 255;

    /// <summary>
    /// Clamp close offsets stop at 120, while clamp open and cut offsets run up to 255.
    /// </summary>
    public static ushort Cd_CollectionClamp_ClampCloseInstructionOffsetRows_MinValue => 0;

    public static ushort Cd_CollectionClamp_ClampCloseInstructionOffsetRows_MaxValue => 120;

    public static ushort Cd_CollectionClamp_ClampOpenInstructionOffsetRows_MinValue => 0;

    public static ushort Cd_CollectionClamp_ClampOpenInstructionOffsetRows_MaxValue => 255;

    public static ushort Cd_CollectionClamp_CutInstructionOffsetRows_MinValue => 0;

    public static ushort Cd_CollectionClamp_CutInstructionOffsetRows_MaxValue => 255;

    /// <summary>
    /// Comb top position is sbyte -22..100, inside sbyte's -128..127.
    /// </summary>
    public static sbyte Cd_Comb_TopPosition_MinValue => -22;

    public static sbyte Cd_Comb_TopPosition_MaxValue => 100;

    /// <summary>
    /// Plain hold-down front and rear allow -4..4. The BMS variants below allow only -4..0, the
    /// non-positive half. All four pairs are sbyte.
    /// </summary>
    public static sbyte Cd_HoldDownFront_MinValue => -4;

    public static sbyte Cd_HoldDownFront_MaxValue => 4;

    public static sbyte Cd_HoldDownFront_BMS_MinValue => -4;

    public static sbyte Cd_HoldDownFront_BMS_MaxValue => 0;

    public static sbyte Cd_HoldDownRear_MinValue => -4;

    public static sbyte Cd_HoldDownRear_MaxValue => 4;

    public static sbyte Cd_HoldDownRear_BMS_MinValue => -4;

    public static sbyte Cd_HoldDownRear_BMS_MaxValue => 0;

    /// <summary>
    /// Machine stop is double 0..8, so fractional values fit between the ends.
    /// </summary>
    public static double Cd_MachineStop_MinValue => 0;

    public static double Cd_MachineStop_MaxValue => 8;

    /// <summary>
    /// Additional front, additional rear and rear racking all span ±36 as sbyte.
    /// </summary>
    public static sbyte Cd_RackingAdditionalFrontValue_MinValue => -36;

    public static sbyte Cd_RackingAdditionalFrontValue_MaxValue => 36;

    public static sbyte Cd_RackingAdditionalRearValue_MinValue => -36;

    public static sbyte Cd_RackingAdditionalRearValue_MaxValue => 36;

    public static sbyte Cd_RackingRearValue_MinValue => -36;

    public static sbyte Cd_RackingRearValue_MaxValue => 36;

    /// <summary>
    /// Additional take-down runs 0..16 (ushort), and the open value below runs 0..21 (byte).
    /// </summary>
    public static ushort Cd_TakeDownMainAdditional_MinValue => 0;

    public static ushort Cd_TakeDownMainAdditional_MaxValue => 16;

    public static byte Cd_TakeDownMainOpen_MinValue => 0;

    public static byte Cd_TakeDownMainOpen_MaxValue => 21;

    /// <summary>
    /// Multi-system transfer distances both run 0..10, while transfer surrounding below runs 1..10.
    /// </summary>
    public static byte Cd_TransferMultiSystem_MaxDistance_MinValue => 0;

    public static byte Cd_TransferMultiSystem_MaxDistance_MaxValue => 10;

    public static byte Cd_TransferMultiSystem_DistanceFromRacking_MinValue => 0;

    public static byte Cd_TransferMultiSystem_DistanceFromRacking_MaxValue => 10;

    public static byte Cd_TransferSurrounding_MinValue => 1;

    public static byte Cd_TransferSurrounding_MaxValue => 10;

    /// <summary>
    /// Clamp offset rows and border position offset needle have ushort.MaxValue (65535) as their
    /// top and 0 as their floor, the whole ushort range, so neither bound can reject a ushort.
    /// Clamp-open offset rows stop at 120.
    /// </summary>
    public static ushort Cd_YcPreset_ClampOffsetRows_MinValue => 0;

    public static ushort Cd_YcPreset_ClampOffsetRows_MaxValue => ushort.MaxValue;

    public static ushort Cd_YcPreset_ClampOpenOffsetRows_MinValue => 0;

    public static ushort Cd_YcPreset_ClampOpenOffsetRows_MaxValue => 120;

    public static ushort Cd_YcPreset_YcBorderPosOffsetNeedle_MinValue => 0;

    public static ushort Cd_YcPreset_YcBorderPosOffsetNeedle_MaxValue => ushort.MaxValue;

    /// <summary>
    /// WmP and WmKP span ±80 with short at both ends.
    /// </summary>
    public static short ConfigurationData_WmP_MinValue => -80;

    public static short ConfigurationData_WmP_MaxValue => 80;

    public static short ConfigurationData_WmKP_MinValue => -80;

    public static short ConfigurationData_WmKP_MaxValue => 80;

    /// <summary>
    /// Optional Yd positions run 1..9.
    /// </summary>
    public static ushort ConfigurationData_YdOptPositions_MinValue => 1;

    public static ushort ConfigurationData_YdOptPositions_MaxValue => 9;

    public static ushort ConfigurationData_MsecKRows_MinValue => 0;

    public static ushort ConfigurationData_MsecKRows_MaxValue => 99;

    /// <summary>
    /// Max is the double 0.5 and Min the ushort 0, declared in that order.
    /// </summary>
    public static double ConfigurationData_ValueMsecC_MaxValue => 0.5;

    public static ushort ConfigurationData_ValueMsecC_MinValue => 0;

    /// <summary>
    /// The six Npk, Npsk and Npr values each span -2..2 with the Max declared above the Min. This
    /// is the same span as the Np correction of the stitch-length group.
    /// </summary>
    public static ushort ConfigurationData_ValueNpk_MaxValue => 2;

    public static short ConfigurationData_ValueNpk_MinValue => -2;

    public static ushort ConfigurationData_ValueNpsk_MaxValue => 2;

    public static short ConfigurationData_ValueNpsk_MinValue => -2;

    public static ushort ConfigurationData_ValueNprRearToRight_MaxValue => 2;

    public static short ConfigurationData_ValueNprRearToRight_MinValue => -2;

    public static ushort ConfigurationData_ValueNprFrontToRight_MaxValue => 2;

    public static short ConfigurationData_ValueNprFrontToRight_MinValue => -2;

    public static ushort ConfigurationData_ValueNprRearToLeft_MaxValue => 2;

    public static short ConfigurationData_ValueNprRearToLeft_MinValue => -2;

    public static ushort ConfigurationData_ValueNprFrontToLeft_MaxValue => 2;

    public static short ConfigurationData_ValueNprFrontToLeft_MinValue => -2;

    /// <summary>
    /// Automatic clamp-open row count runs 0..120.
    /// </summary>
    public static ushort ConfigurationData_AutomaticClampOpenRowCount_MinValue => 0;

    public static ushort ConfigurationData_AutomaticClampOpenRowCount_MaxValue => 120;

    /// <summary>
    /// Npjp and Npjn use the 6..22.5 span of Table_StitchLength_Np as separate literals, again with
    /// a ushort floor and a double top.
    /// </summary>
    public static ushort ConfigurationData_ValueNpjp_MinValue => 6;

    public static double ConfigurationData_ValueNpjp_MaxValue => 22.5;

    public static ushort ConfigurationData_ValueNpjn_MinValue => 6;

    public static double ConfigurationData_ValueNpjn_MaxValue => 22.5;

    public static ushort ConfigurationData_AdditionalDistanceForYcCorrection_MinValue => 0;

    public static ushort ConfigurationData_AdditionalDistanceForYcCorrection_MaxValue => 20;

    /// <summary>
    /// All-wheel correction is ±99 and the maximum deviation per row is double 0..99.9. The
    /// original correction is ±10, and both minimum distances are ±100.
    /// </summary>
    public static short ConfigurationData_YarnLengthControlCorrectionAllWheels_MinValue => -99;

    public static ushort ConfigurationData_YarnLengthControlCorrectionAllWheels_MaxValue => 99;

    public static ushort ConfigurationData_YarnLengthControlMaxDeviationPerRow_MinValue => 0;

    public static double ConfigurationData_YarnLengthControlMaxDeviationPerRow_MaxValue => 99.9;

    public static short ConfigurationData_YarnLengthControlCorrectionOriginal_MinValue => -10;

    public static ushort ConfigurationData_YarnLengthControlCorrectionOriginal_MaxValue => 10;

    public static short ConfigurationData_YarnLengthControlMinDistanceOriginal_MinValue => -100;

    public static ushort ConfigurationData_YarnLengthControlMinDistanceOriginal_MaxValue => 100;

    public static short ConfigurationData_YarnLengthControlMinDistanceOriginalChangedNeedles_MinValue => -100;

    public static ushort ConfigurationData_YarnLengthControlMinDistanceOriginalChangedNeedles_MaxValue => 100;

    /// <summary>
    /// Float binding distance runs 0..30.
    /// </summary>
    public static ushort ConfigurationData_FloatBindingDistance_MinValue => 0;

    public static ushort ConfigurationData_FloatBindingDistance_MaxValue => 30;

    /// <summary>
    /// Start needle runs 1..9999.
    /// </summary>
    public static ushort ConfigurationData_Sen1StartAtNeedle_MinValue => 1;

    public static ushort ConfigurationData_Sen1StartAtNeedle_MaxValue => 9999;

    /// <summary>
    /// Sen distance and fabric-piece distance both run 0.1..999.9 as doubles, so zero is outside
    /// both ranges.
    /// </summary>
    public static double ConfigurationData_SenDistance_MinValue => 0.1;

    public static double ConfigurationData_SenDistance_MaxValue => 999.9;

    public static double ConfigurationData_FabricPieceDistance_MinValue => 0.1;

    public static double ConfigurationData_FabricPieceDistance_MaxValue => 999.9;

    /// <summary>
    /// First-carrier distance, carrier staggering distance and YDF each run 1..20.
    /// </summary>
    public static ushort ConfigurationData_YdDistanceFirstYc_MinValue => 1;

    public static ushort ConfigurationData_YdDistanceFirstYc_MaxValue => 20;

    public static ushort ConfigurationData_YdDistanceYcStaggering_MinValue => 1;

    public static ushort ConfigurationData_YdDistanceYcStaggering_MaxValue => 20;

    public static ushort ConfigurationData_YDF_MinValue => 1;

    public static ushort ConfigurationData_YDF_MaxValue => 20;

    /// <summary>
    /// Needle count for the system split runs 0..999.
    /// </summary>
    public static ushort ConfigurationData_IkatNeedleCountForSystemSplit_MinValue => 0;

    public static ushort ConfigurationData_IkatNeedleCountForSystemSplit_MaxValue => 999;

    /// <summary>
    /// Default float width runs 2..20, with the Max declared first.
    /// </summary>
    public static ushort ConfigurationData_JacquardDefaultFloatWidth_MaxValue => 20;
    public static ushort ConfigurationData_JacquardDefaultFloatWidth_MinValue => 2;

    /// <summary>
    /// Standard machines allow 2..8 repeats. The tandem-async variant declares only a Max of 2,
    /// equal to the standard Min, and no minimum of its own.
    /// </summary>
    public static ushort ConfigurationData_MultiFabricPiecesNumberOfRepeats_StandardMc_MaxValue => 8;
    public static ushort ConfigurationData_MultiFabricPiecesNumberOfRepeats_StandardMc_MinValue => 2;
    public static ushort ConfigurationData_MultiFabricPiecesNumberOfRepeats_TandemAsyncMc_MaxValue => 2;

    /// <summary>
    /// Middle-to-middle distance runs 0.01..60 and the distance between borders 0.01..10, both
    /// doubles that exclude zero.
    /// </summary>
    public static double ConfigurationData_MultiFabricPieces_DistanceFromMiddleToMiddle_MaxValue => 60;
    public static double ConfigurationData_MultiFabricPieces_DistanceFromMiddleToMiddle_MinValue => 0.01;

    public static double ConfigurationData_MultiFabricPieces_DistanceBetweenBorders_MaxValue => 10;
    public static double ConfigurationData_MultiFabricPieces_DistanceBetweenBorders_MinValue => 0.01;

    /// <summary>
    /// Excess widths run 0..999 and the two doubling distances 1..999. The distance members are
    /// declared Min, Min, Max, Max rather than in pairs.
    /// </summary>
    public static ushort StartControl_DoublingExcessWidthLeft_MinValue => 0;

    public static ushort StartControl_DoublingExcessWidthLeft_MaxValue => 999;

    public static ushort StartControl_DoublingExcessWidthRight_MinValue => 0;

    public static ushort StartControl_DoublingExcessWidthRight_MaxValue => 999;

    public static ushort StartControl_DoublingDistanceToMiddle_MinValue => 1;

    public static ushort StartControl_DoublingDistanceToEachMark_MinValue => 1;

    public static ushort StartControl_DoublingDistanceToMiddle_MaxValue => 999;

    public static ushort StartControl_DoublingDistanceToEachMark_MaxValue => 999;

    /// <summary>
    /// Design height runs 1..25 rows and Rs1 runs 1..50.
    /// </summary>
    public static ushort StartControl_DesignHeightInRows_MinValue => 1;

    public static ushort StartControl_DesignHeightInRows_MaxValue => 25;

    public static ushort StartControl_Rs1_MinValue => 1;

    public static ushort StartControl_Rs1_MaxValue => 50;

    /// <summary>
    /// Width reduction is typed short yet spans only the non-negative 0..500.
    /// </summary>
    public static short StartControl_WidthReduction_MinValue => 0;

    public static short StartControl_WidthReduction_MaxValue => 500;

    /// <summary>
    /// Skipped rows are limited to 0..50 percent.
    /// </summary>
    public static ushort StartControl_SkipRowsPercentage_MinValue => 0;

    public static ushort StartControl_SkipRowsPercentage_MaxValue => 50;

    /// <summary>
    /// Jacquard border step widths run 0..99, and net needles and gap rows run 1..99. The plating
    /// border step widths below reuse 0..99 as separate literals.
    /// </summary>
    public static ushort JacquardBorder_StepWidthLeft_MinValue => 0;

    public static ushort JacquardBorder_StepWidthLeft_MaxValue => 99;

    public static ushort JacquardBorder_StepWidthRight_MinValue => 0;

    public static ushort JacquardBorder_StepWidthRight_MaxValue => 99;

    public static ushort JacquardBorder_CountNetNeedles_MinValue => 1;

    public static ushort JacquardBorder_CountNetNeedles_MaxValue => 99;

    public static ushort JacquardBorder_CountGapInRows_MinValue => 1;

    public static ushort JacquardBorder_CountGapInRows_MaxValue => 99;

    public static ushort PlatingBorder_StepWidthLeft_MinValue => 0;

    public static ushort PlatingBorder_StepWidthLeft_MaxValue => 99;

    public static ushort PlatingBorder_StepWidthRight_MinValue => 0;

    public static ushort PlatingBorder_StepWidthRight_MaxValue => 99;

    /// <summary>
    /// Single-pattern piece count runs 0..99, so zero is inside this range.
    /// Table_FabricPiece_CountOfPiecesToKnit starts at 1.
    /// </summary>
    public static ushort SinglePattern_NumberOfPieces_MinValue => 0;

    public static ushort SinglePattern_NumberOfPieces_MaxValue => 99;

    /// <summary>
    /// Stitch and numeric tooltip thresholds share 0..2000.
    /// </summary>
    public static ushort ToolTipConfig_ThresholdStitch_MinValue => 0;

    public static ushort ToolTipConfig_ThresholdStitch_MaxValue => 2000;

    public static ushort ToolTipConfig_ThresholdNumeric_MinValue => 0;

    public static ushort ToolTipConfig_ThresholdNumeric_MaxValue => 2000;

    /// <summary>
    /// New shape size factor runs from the double 0.1 to the ushort 50.
    /// </summary>
    public static double NewShapeSize_Factor_MinValue => 0.1;

    public static ushort NewShapeSize_Factor_MaxValue => 50;

    /// <summary>
    /// Shape-mark X offset spans ±9999. The repetition factors below run 1..999 in both directions.
    /// </summary>
    public static short Table_ShapeMark_OffsetXInStitchesAtShapeLine_MinValue => -9999;

    public static ushort Table_ShapeMark_OffsetXInStitchesAtShapeLine_MaxValue => 9999;

    public static ushort RepetitionElement_RepetitionFactorX_MinValue => 1;

    public static ushort RepetitionElement_RepetitionFactorX_MaxValue => 999;

    public static ushort RepetitionElement_RepetitionFactorY_MinValue => 1;

    public static ushort RepetitionElement_RepetitionFactorY_MaxValue => 999;

    /// <summary>
    /// Grading stitch density in cm runs 1..100, and the inch form below also tops out at 100.
    /// </summary>
    public static ushort GradingProperties_StitchDensity_Cm_MinValue => 1;

    public static ushort GradingProperties_StitchDensity_Cm_MaxValue => 100;

    /// <summary>
    /// This is the only decimal member. C# has no implicit conversion between decimal and double,
    /// so comparing it with a double needs an explicit cast, while ushort and int operands convert
    /// implicitly.
    /// </summary>
    public static decimal GradingProperties_StitchDensity_Inch_MinValue => 0.39m;

    public static ushort GradingProperties_StitchDensity_Inch_MaxValue => 100;

    /// <summary>
    /// Deviation length runs 1..50 in stitches, 0.5..10 in cm and 0.12..3.94 in inch. 3.94 is 10 /
    /// 2.54 = 3.937 rounded to two places.
    /// </summary>
    public static ushort GradingProperties_MaximumDeviationLength_Stitches_MinValue => 1;

    public static ushort GradingProperties_MaximumDeviationLength_Stitches_MaxValue => 50;

    public static double GradingProperties_MaximumDeviationLength_Linear_Cm_MinValue => 0.5;

    public static ushort GradingProperties_MaximumDeviationLength_Linear_Cm_MaxValue => 10;

    public static double GradingProperties_MaximumDeviationLength_Linear_Inch_MinValue => 0.12;

    public static double GradingProperties_MaximumDeviationLength_Linear_Inch_MaxValue => 3.94;

    /// <summary>
    /// Grading stepping widths for narrowing and widening both run 0..99.
    /// </summary>
    public static ushort GradingProperties_SteppingWidthNarrowing_MinValue => 0;

    public static ushort GradingProperties_SteppingWidthNarrowing_MaxValue => 99;

    public static ushort GradingProperties_SteppingWidthWidening_MinValue => 0;

    public static ushort GradingProperties_SteppingWidthWidening_MaxValue => 99;

    /// <summary>
    /// Thickness and dots start at 1 but spaces start at 0; all three stop at 999.
    /// </summary>
    public static ushort DrawingOptions_Thickness_MinValue => 1;

    public static ushort DrawingOptions_Thickness_MaxValue => 999;

    public static ushort DrawingOptions_Dots_MinValue => 1;

    public static ushort DrawingOptions_Dots_MaxValue => 999;

    public static ushort DrawingOptions_Spaces_MinValue => 0;

    public static ushort DrawingOptions_Spaces_MaxValue => 999;

    public static ushort DrawingOptions_SteppingPresetX_MinValue => 1;

    public static ushort DrawingOptions_SteppingPresetX_MaxValue => 99;

    public static ushort DrawingOptions_SteppingPresetY_MinValue => 1;

    public static ushort DrawingOptions_SteppingPresetY_MaxValue => 99;

    public static ushort DrawingOptions_OffsetX_MinValue => 0;

    public static ushort DrawingOptions_OffsetX_MaxValue => 999;

    public static ushort DrawingOptions_OffsetY_MinValue => 0;

    public static ushort DrawingOptions_OffsetY_MaxValue => 999;

    /// <summary>
    /// Both densities run 0..100, and the number of copies below runs 0..9999.
    /// </summary>
    public static ushort DrawingOptions_Density1_MinValue => 0;

    public static ushort DrawingOptions_Density1_MaxValue => 100;

    public static ushort DrawingOptions_Density2_MinValue => 0;

    public static ushort DrawingOptions_Density2_MaxValue => 100;

    public static ushort DrawingOptions_NumberOfCopies_MinValue => 0;

    public static ushort DrawingOptions_NumberOfCopies_MaxValue => 9999;

    /// <summary>
    /// Start positions reach down to -999, but their tops are 2500 for X and 50_000 for Y. These
    /// equal Pattern_MaxNeedles and Pattern_MaxRows but are separate literals, so they do not
    /// follow edits to those members.
    /// </summary>
    public static short DrawingOptions_StartPositionX_MinValue => -999;

    public static ushort DrawingOptions_StartPositionX_MaxValue => 2500;

    public static short DrawingOptions_StartPositionY_MinValue => -999;

    public static ushort DrawingOptions_StartPositionY_MaxValue => 50_000;

    public static short DrawingOptions_HorizontalOffset_MinValue => -999;

    public static ushort DrawingOptions_HorizontalOffset_MaxValue => 999;

    public static short DrawingOptions_VerticalOffset_MinValue => -999;

    public static ushort DrawingOptions_VerticalOffset_MaxValue => 999;

    public static ushort DrawingOptions_InsertCount_MinValue => 1;

    public static ushort DrawingOptions_InsertCount_MaxValue => 999;

    /// <summary>
    /// Angles span -360..360, a full turn either way.
    /// </summary>
    public static short DrawingOptions_Angle_MinValue => -360;

    public static ushort DrawingOptions_Angle_MaxValue => 360;

    /// <summary>
    /// Placement offsets, in both forms, span ±200. The search-and-replace element offsets further
    /// down use the same ±200 with Max declared first.
    /// </summary>
    public static ushort KnittingRangePlacement_OffsetToReferencePoint_MaxValue => 200;

    public static short KnittingRangePlacement_OffsetToReferencePoint_MinValue => -200;

    public static ushort KnittingRangePlacement_OffsetToReferencePointInStitches_MaxValue => 200;

    public static short KnittingRangePlacement_OffsetToReferencePointInStitches_MinValue => -200;

    public static ushort ShapeElementAnchor_HorizontalOffsetInStitches_MaxValue => 9999;

    public static short ShapeElementAnchor_HorizontalOffsetInStitches_MinValue => -9999;

    public static ushort ShapeElementAnchor_VerticalOffsetInStitches_MaxValue => 9999;

    public static short ShapeElementAnchor_VerticalOffsetInStitches_MinValue => -9999;

    /// <summary>
    /// Main grid line distance runs 1..1000, so zero spacing is excluded.
    /// </summary>
    public static ushort GridOption_MainLineDistance_MaxValue => 1000;

    public static ushort GridOption_MainLineDistance_MinValue => 1;

    public static ushort SearchAndReplace_KnittingElementOffsetX_MaxValue => 200;

    public static short SearchAndReplace_KnittingElementOffsetX_MinValue => -200;

    public static ushort SearchAndReplace_KnittingElementOffsetY_MaxValue => 200;

    public static short SearchAndReplace_KnittingElementOffsetY_MinValue => -200;

    /// <summary>
    /// Additional rows on either side run 0..50, and rows inside the gore on either side run 0..10.
    /// </summary>
    public static ushort GoreKnittingOption_NumberOfRowsAdditionalLeft_MaxValue => 50;

    public static ushort GoreKnittingOption_NumberOfRowsAdditionalLeft_MinValue => 0;

    public static ushort GoreKnittingOption_NumberOfRowsAdditionalRight_MaxValue => 50;

    public static ushort GoreKnittingOption_NumberOfRowsAdditionalRight_MinValue => 0;

    public static ushort GoreKnittingOption_NumberOfRowsInGoreLeft_MaxValue => 10;

    public static ushort GoreKnittingOption_NumberOfRowsInGoreLeft_MinValue => 0;

    public static ushort GoreKnittingOption_NumberOfRowsInGoreRight_MaxValue => 10;

    public static ushort GoreKnittingOption_NumberOfRowsInGoreRight_MinValue => 0;

    /// <summary>
    /// Start-row height factor runs 1..4.
    /// </summary>
    public static ushort ShapeElementProperties_StartRowHeightFactor_MaxValue => 4;

    public static ushort ShapeElementProperties_StartRowHeightFactor_MinValue => 1;

    /// <summary>
    /// Fill distances span ±99, and the four border sizes below each run 0..999.
    /// </summary>
    public static ushort ShapeElementProperties_FillDistanceStitchesX_MaxValue => 99;

    public static short ShapeElementProperties_FillDistanceStitchesX_MinValue => -99;

    public static ushort ShapeElementProperties_FillDistanceStitchesY_MaxValue => 99;

    public static short ShapeElementProperties_FillDistanceStitchesY_MinValue => -99;

    public static ushort ShapeElementProperties_BorderWidthLeft_MaxValue => 999;

    public static ushort ShapeElementProperties_BorderWidthLeft_MinValue => 0;

    public static ushort ShapeElementProperties_BorderHeightTop_MaxValue => 999;

    public static ushort ShapeElementProperties_BorderHeightTop_MinValue => 0;

    public static ushort ShapeElementProperties_BorderWidthRight_MaxValue => 999;

    public static ushort ShapeElementProperties_BorderWidthRight_MinValue => 0;

    public static ushort ShapeElementProperties_BorderHeightBottom_MaxValue => 999;

    public static ushort ShapeElementProperties_BorderHeightBottom_MinValue => 0;

    /// <summary>
    /// Design pattern sizes are doubles in both units: 0.1..2500 cm and 0.01..1000 inch.
    /// </summary>
    public static double DesignPattern_MinSizeInCm => 0.1;

    public static double DesignPattern_MaxSizeInCm => 2_500d;

    public static double DesignPattern_MinSizeInInch => 0.01;

    public static double DesignPattern_MaxSizeInInch => 1000d;

    /// <summary>
    /// Working, lowering and commute corrections each have three variant ranges: 0.5..40, 0.2..99.5
    /// and 0.5..100. Each correction repeats these numbers as separate literals, so keeping them
    /// alike means editing all three corrections.
    /// </summary>
    public static double Table_Fournisseur_Memminger_WorkingCorrection_MinValue => 0.5;

    public static double Table_Fournisseur_Memminger_WorkingCorrection_MaxValue => 40d;

    public static double Table_Fournisseur_BTSR_WorkingCorrection_MinValue => 0.2;

    public static double Table_Fournisseur_BTSR_WorkingCorrection_MaxValue => 99.5d;

    public static double Table_Fournisseur_LGL_WorkingCorrection_MaxValue => 100d;

    public static double Table_Fournisseur_LGL_WorkingCorrection_MinValue => 0.5d;

    public static double Table_Fournisseur_Memminger_LoweringCorrection_MinValue => 0.5;

    public static double Table_Fournisseur_Memminger_LoweringCorrection_MaxValue => 40d;

    public static double Table_Fournisseur_BTSR_LoweringCorrection_MinValue => 0.2;

    public static double Table_Fournisseur_BTSR_LoweringCorrection_MaxValue => 99.5;

    public static double Table_Fournisseur_LGL_LoweringCorrection_MinValue => 0.5;

    public static double Table_Fournisseur_LGL_LoweringCorrection_MaxValue => 100d;

    public static double Table_Fournisseur_Memminger_CommuteCorrection_MinValue => 0.5;

    public static double Table_Fournisseur_Memminger_CommuteCorrection_MaxValue => 40d;

    public static double Table_Fournisseur_BTSR_CommuteCorrection_MinValue => 0.2;

    public static double Table_Fournisseur_BTSR_CommuteCorrection_MaxValue => 99.5;

    public static double Table_Fournisseur_LGL_CommuteCorrection_MaxValue => 100d;

    public static double Table_Fournisseur_LGL_CommuteCorrection_MinValue => 0.5d;

    /// <summary>
    /// The two REC variants differ (0..200 and 20..150). PREC allows only 0 and 1 for both, and
    /// windings run 1..40 for both. All are short although none is negative.
    /// </summary>
    public static short Table_Fournisseur_Memminger_REC_MinValue => 0;

    public static short Table_Fournisseur_Memminger_REC_MaxValue => 200;

    public static short Table_Fournisseur_BTSR_REC_MinValue => 20;

    public static short Table_Fournisseur_BTSR_REC_MaxValue => 150;

    public static short Table_Fournisseur_Memminger_PREC_MinValue => 0;

    public static short Table_Fournisseur_Memminger_PREC_MaxValue => 1;

    public static short Table_Fournisseur_BTSR_PREC_MinValue => 0;

    public static short Table_Fournisseur_BTSR_PREC_MaxValue => 1;

    public static short Table_Fournisseur_Memminger_Windings_MinValue => 1;

    public static short Table_Fournisseur_Memminger_Windings_MaxValue => 40;

    public static short Table_Fournisseur_BTSR_Windings_MinValue => 1;

    public static short Table_Fournisseur_BTSR_Windings_MaxValue => 40;

    /// <summary>
    /// There are 6 serial groups and 100 CAN groups. The CAN group bounds below run from 0 to 99,
    /// which counting both ends is exactly 100 values.
    /// </summary>
    public static short Fournisseur_Seriell_Group_Count => 6;

    public static short Fournisseur_CAN_Group_Count => 100;

    /// <summary>
    /// This 0 floor is shared by CAN and serial groups, and both maxima are also byte.
    /// </summary>
    public static byte Cd_FournisseurGroupAll_MinValue => 0;

    public static byte Cd_FournisseurGroupCAN_MaxValue => 99;

    public static byte Cd_FournisseurGroupSerial_MaxValue => 6;

    /// <summary>
    /// Minimum only: no upper bound for this driving width is declared.
    /// </summary>
    public static short YarnCarrierControl_QW_DrivingWidth_MinValue => 137;

    /// <summary>
    /// Adding multiple table entries in one step is limited to 1..100, both ends short.
    /// </summary>
    public static short AddMultipleTableEntriesDialog_MinValue => 1;

    public static short AddMultipleTableEntriesDialog_MaxValue => 100;

    /// <summary>
    /// Kla and Klb span ±10, the vertical correction -4..5, and the swing correction ±30.
    /// </summary>
    public static short Table_Ycli_Kla_MinValue => -10;

    public static ushort Table_Ycli_Kla_MaxValue => 10;

    public static short Table_Ycli_Klb_MinValue => -10;

    public static ushort Table_Ycli_Klb_MaxValue => 10;

    public static short Table_Ycli_CorrectionVertical_MinValue => -4;

    public static ushort Table_Ycli_CorrectionVertical_MaxValue => 5;

    public static short Table_Ycli_CorrectionSwing_MinValue => -30;

    public static ushort Table_Ycli_CorrectionSwing_MaxValue => 30;

    /// <summary>
    /// Unlike Table_Yci_CarriageSpeedAutarkic, both ends here are whole ushort values, 0..2.
    /// </summary>
    public static ushort Table_Ycli_CarriageSpeedAutarkic_MinValue => 0;

    public static ushort Table_Ycli_CarriageSpeedAutarkic_MaxValue => 2;

    /// <summary>
    /// Start needle shift spans ±99, with a short floor and a ushort ceiling.
    /// </summary>
    public static short StartControl_MoveStartNeedle_MinValue => -99;

    public static ushort StartControl_MoveStartNeedle_MaxValue => 99;
}
