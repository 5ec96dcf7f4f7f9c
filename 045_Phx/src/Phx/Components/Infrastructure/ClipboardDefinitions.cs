/*
 * Collects the constant strings named as clipboard formats for pattern, arrangement and knitting
 * elements, table items, repository items, yarns, machines and shapes. Each string drops the CF_
 * prefix, the underscores and any TableItem part of its constant name, so
 * CF_Table_TableItemCycle_Counter holds "TableCycleCounter"; the exceptions are marked below. All
 * the strings differ, so no two kinds of data share one format name.
 */
namespace Phx.Components.Infrastructure
{
    /// <summary>
    /// As const fields, the strings are copied into each calling assembly when it compiles, so a
    /// changed value reaches other assemblies only after they are rebuilt.
    /// </summary>
    public static class ClipboardDefinitions
    {
        /// <summary>
        /// Single-item formats pair with a collection format whose string is the single string plus
        /// "Collection"; the same holds for knitting elements, yarn types, yarn textures and
        /// machines below.
        /// </summary>
        public const string CF_PatternElement = "PatternElement";

        public const string CF_PatternElementCollection = "PatternElementCollection";

        public const string CF_ColorArrangeElement = "ColorArrangeElement";

        public const string CF_ColorArrangeElementCollection = "ColorArrangeElementCollection";

        public const string CF_ModuleArrangeElement = "ModuleArrangeElement";

        public const string CF_ModuleArrangeElementCollection = "ModuleArrangeElementCollection";

        public const string CF_KnittingElement = "KnittingElement";

        public const string CF_KnittingElementCollection = "KnittingElementCollection";

        /// <summary>
        /// Table item formats come in an index or a direct form, and most also have a region node
        /// twin whose string just appends "RegionNode"; the cycle table has cycle switch and
        /// counter forms in place of an index form.
        /// </summary>
        public const string CF_Table_TableItemCycle_CycleSwitch = "TableCycleCycleSwitch";

        public const string CF_Table_TableItemCycle_CycleSwitchRegionNode = "TableCycleCycleSwitchRegionNode";

        public const string CF_Table_TableItemCycle_Counter = "TableCycleCounter";

        public const string CF_Table_TableItemCycle_CounterRegionNode = "TableCycleCounterRegionNode";

        public const string CF_Table_TableItemCycle_Direct = "TableCycleDirect";

        public const string CF_Table_TableItemCycle_DirectRegionNode = "TableCycleDirectRegionNode";

        public const string CF_Table_TableItemTakeDownMain_Index = "TableTakeDownMainIndex";

        public const string CF_Table_TableItemTakeDownMain_IndexRegionNode = "TableTakeDownMainIndexRegionNode";

        public const string CF_Table_TableItemTakeDownMain_Direct = "TableTakeDownMainDirect";

        public const string CF_Table_TableItemTakeDownMain_DirectRegionNode = "TableTakeDownMainDirectRegionNode";

        public const string CF_Table_TableItemTakeDownAuxiliary_Index = "TableTakeDownAuxiliaryIndex";

        public const string CF_Table_TableItemTakeDownAuxiliary_IndexRegionNode = "TableTakeDownAuxiliaryIndexRegionNode";

        public const string CF_Table_TableItemTakeDownAuxiliary_Direct = "TableTakeDownAuxiliaryDirect";

        public const string CF_Table_TableItemTakeDownAuxiliary_DirectRegionNode = "TableTakeDownAuxiliaryDirectRegionNode";

        public const string CF_Table_TableItemCarriageSpeed_Index = "TableCarriageSpeedIndex";

        public const string CF_Table_TableItemCarriageSpeed_IndexRegionNode = "TableCarriageSpeedIndexRegionNode";

        public const string CF_Table_TableItemCarriageSpeed_Direct = "TableCarriageSpeedDirect";

        public const string CF_Table_TableItemCarriageSpeed_DirectRegionNode = "TableCarriageSpeedDirectRegionNode";

        public const string CF_Table_TableItemStitchLength_Index = "TableStitchLengthIndex";

        public const string CF_Table_TableItemStitchLength_IndexRegionNode = "TableStitchLengthIndexRegionNode";

        public const string CF_Table_TableItemStitchLength_Direct = "TableStitchLengthDirect";

        public const string CF_Table_TableItemStitchLength_DirectRegionNode = "TableStitchLengthDirectRegionNode";

        /// <summary>
        /// The Sintral print table and both Sintral function call tables have an index form only,
        /// with no region node or direct form.
        /// </summary>
        public const string CF_Table_TableItemSintralPrint_Index = "TableSintralPrintIndex";

        public const string CF_Table_TableItemRowSintralFunctionCall_Index = "TableRowSintralFunctionCallIndex";

        public const string CF_Table_TableItemGlobalSintralFunctionCall_Index = "TableGlobalSintralFunctionCallIndex";

        public const string CF_Table_TableItemRackingCorrection_Index = "TableRackingCorrectionIndex";

        public const string CF_Table_TableItemRackingCorrection_IndexRegionNode = "TableRackingCorrectionIndexRegionNode";

        public const string CF_Table_TableItemRackingCorrection_Direct = "TableRackingCorrectionDirect";

        public const string CF_Table_TableItemRackingCorrection_DirectRegionNode = "TableRackingCorrectionDirectRegionNode";

        public const string CF_Table_TableItemStitchLengthSecond_Index = "TableStitchLengthSecondIndex";

        public const string CF_Table_TableItemStitchLengthSecond_IndexRegionNode = "TableStitchLengthSecondIndexRegionNode";

        public const string CF_Table_TableItemStitchLengthSecond_Direct = "TableStitchLengthSecondDirect";

        public const string CF_Table_TableItemStitchLengthSecond_DirectRegionNode = "TableStitchLengthSecondDirectRegionNode";

        public const string CF_Table_TableItemReclaiming_Index = "TableReclaimingIndex";

        public const string CF_Table_TableItemReclaiming_IndexRegionNode = "TableReclaimingIndexRegionNode";

        public const string CF_Table_TableItemReclaiming_Direct = "TableReclaimingDirect";

        public const string CF_Table_TableItemReclaiming_DirectRegionNode = "TableReclaimingDirectRegionNode";

        /// <summary>
        /// Ypi has an index form and its region node twin, but no direct form.
        /// </summary>
        public const string CF_Table_TableItemYpi_Index = "TableYpiIndex";

        public const string CF_Table_TableItemYpi_IndexRegionNode = "TableYpiIndexRegionNode";

        /// <summary>
        /// Row range marks, yarns, yarn measure wheels and yarn-to-colour assignments have a bare
        /// index form only, as do the colour, colour parameter, YcReport and needle bed distance
        /// tables further down.
        /// </summary>
        public const string CF_Table_TableItemRowRangeMark_Index = "TableRowRangeMarkIndex";

        public const string CF_Table_TableItemYarn_Index = "TableYarnIndex";

        public const string CF_Table_TableItemYarnMeasureWheel_Index = "TableYarnMeasureWheelIndex";

        public const string CF_Table_TableItemYarnToColorAssignment_Index = "TableYarnToColorAssignmentIndex";

        public const string CF_Table_TableItemYdi_Index = "TableYdiIndex";

        public const string CF_Table_TableItemYdi_IndexRegionNode = "TableYdiIndexRegionNode";

        public const string CF_Table_TableItemYdi_Direct = "TableYdiDirect";

        public const string CF_Table_TableItemYdi_DirectRegionNode = "TableYdiDirectRegionNode";

        public const string CF_Table_TableItemYci_Index = "TableYciIndex";

        public const string CF_Table_TableItemYci_IndexRegionNode = "TableYciIndexRegionNode";

        public const string CF_Table_TableItemYci_Direct = "TableYciDirect";

        public const string CF_Table_TableItemYci_DirectRegionNode = "TableYciDirectRegionNode";

        /// <summary>
        /// Beside its index and direct forms, Yci has a yarn carrier form; Ycli further down has
        /// one too, but no direct form.
        /// </summary>
        public const string CF_Table_TableItemYci_YarnCarrier = "TableYciYarnCarrier";

        public const string CF_Table_TableItemColor_Index = "TableColorIndex";

        public const string CF_Table_TableItemColorParameter_Index = "TableColorParameterIndex";

        /// <summary>
        /// Repository items pair as "RepositoryItem" and "RepositoryItemCollection", without the
        /// "Table" prefix that every table item string carries.
        /// </summary>
        public const string CF_RepositoryItem = "RepositoryItem";

        public const string CF_RepositoryItemCollection = "RepositoryItemCollection";

        /// <summary>
        /// This string and the hold down one below leave out the "Index" suffix that the other
        /// index forms carry, so the value cannot be rebuilt from the constant name; refer to the
        /// constant itself.
        /// </summary>
        public const string CF_Table_TableItemStitchLengthGroup_Index = "TableStitchLengthGroup";

        public const string CF_Table_TableItemStitchLengthGroup_IndexRegionNode = "TableStitchLengthGroupRegionNode";

        public const string CF_Table_TableItemHoldDown_Index = "TableHoldDown";

        public const string CF_Table_TableItemHoldDown_IndexRegionNode = "TableHoldDownRegionNode";

        /// <summary>
        /// The shape element format has no "ShapeElementCollection" counterpart in this class.
        /// </summary>
        public const string CF_ShapeElement = "ShapeElement";

        public const string CF_Table_TableItemPresserFootCorrection_Index = "TablePresserFootCorrectionIndex";

        public const string CF_Table_TableItemPresserFootCorrection_IndexRegionNode = "TablePresserFootCorrectionIndexRegionNode";

        public const string CF_Table_TableItemYcReport_Index = "TableYcReportIndex";

        public const string CF_YarnType = "YarnType";

        public const string CF_YarnTypeCollection = "YarnTypeCollection";

        public const string CF_YarnTexture = "YarnTexture";

        public const string CF_YarnTextureCollection = "YarnTextureCollection";

        /// <summary>
        /// Yarn elements have only a collection format, with no single "YarnElement" string.
        /// </summary>
        public const string CF_YarnElementCollection = "YarnElementCollection";

        public const string CF_Table_TableItemNeedleBedDistance_Index = "TableNeedleBedDistanceIndex";

        public const string CF_Table_TableItemYcli_Index = "TableYcliIndex";

        public const string CF_Table_TableItemYcli_IndexRegionNode = "TableYcliIndexRegionNode";

        public const string CF_Table_TableItemYcli_YarnCarrier = "TableYcliYarnCarrier";

        public const string CF_Machine = "Machine";

        public const string CF_MachineCollection = "MachineCollection";

        /// <summary>
        /// The line and grading shape formats are followed by shape collection formats whose
        /// strings do not follow the single-plus-Collection pattern.
        /// </summary>
        public const string CF_LineShape = "LineShape";

        public const string CF_ShapeCollection = "ShapeCollection";

        public const string CF_GradingShape = "GradingShape";

        public const string CF_ShapeCollectionGrading = "ShapeCollectionGrading";
    }
}
