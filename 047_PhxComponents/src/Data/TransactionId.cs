namespace Phx.Components.Data;

/// <summary>
/// Each block starts at an explicit value, and every member after it takes the previous value plus
/// one: TMG_SingleShape_NewShapeMarkPoint is 40001 and TMG_SingleShape_NewShapeLinePoint is 40002.
/// Likewise StateData_CreateRegion is 60001, UnNamed is 90001 and UnitTest is 90002. Inserting,
/// removing or reordering a member therefore changes the number of every later member up to the
/// next explicit value, so add new members at the end of a block. Members are simply counted upward
/// and nothing stops a block from running into the next one. Once more than 19999 members follow
/// 40000, or more than 29999 follow 60000, values silently duplicate those of the next block; the
/// compiler accepts this, and two names would then share one number. default(TransactionId) is 0,
/// which matches no member here.
/// </summary>
public enum TransactionId
{
    /// <summary>
    /// only for use of startup component
    /// </summary>
    __ID_RANGE_GKS__ = 40000,

    #region GKS_SingleShape
    /// <summary>
    /// TMG_SingleShape_NewShapeMarkPoint
    /// </summary>
    TMG_SingleShape_NewShapeMarkPoint,
    /// <summary>
    /// TMG_SingleShape_NewShapeLinePoint
    /// </summary>
    TMG_SingleShape_NewShapeLinePoint,
    /// <summary>
    /// TMG_SingleShape_DeleteSingleShapeParts
    /// </summary>
    TMG_SingleShape_DeleteSingleShapeParts,
    /// <summary>
    /// TMG_SingleShape_RemoveSymmetryFromAllShapeLinePoints
    /// </summary>
    TMG_SingleShape_RemoveSymmetryFromAllShapeLinePoints,
    /// <summary>
    /// TMG_SingleShape_RemoveSymmetryFromAllShapeMarkPoints
    /// </summary>
    TMG_SingleShape_RemoveSymmetryFromAllShapeMarkPoints,
    /// <summary>
    /// TMG_SingleShape_RestoreSymmetryOfAllShapeLinePoints
    /// </summary>
    TMG_SingleShape_RestoreSymmetryOfAllShapeLinePoints,
    /// <summary>
    /// TMG_SingleShape_RestoreSymmetryOfAllShapeMarkPoints
    /// </summary>
    TMG_SingleShape_RestoreSymmetryOfAllShapeMarkPoints,
    /// <summary>
    /// TMG_SingleShape_MakeGradingPointSymmetrical
    /// </summary>
    TMG_SingleShape_MakeGradingPointSymmetrical,
    /// <summary>
    /// TMG_SingleShape_AngleGradingPointSymmetrical
    /// </summary>
    TMG_SingleShape_AngleGradingPointSymmetrical,
    /// <summary>
    /// TMG_SingleShape_ChopGradingPointSymmetry
    /// </summary>
    TMG_SingleShape_ChopGradingPointSymmetry,
    /// <summary>
    /// TMG_SingleShape_AlignPoints
    /// </summary>
    TMG_SingleShape_AlignPoints,
    /// <summary>
    /// TMG_SingleShape_RemovePointAlignement
    /// </summary>
    TMG_SingleShape_RemovePointAlignement,
    /// <summary>
    /// TMG_SingleShape_AddKnittingRange
    /// </summary>
    TMG_SingleShape_AddKnittingRange,
    /// <summary>
    /// TMG_SingleShape_AddNewShapeElement
    /// </summary>
    TMG_SingleShape_AddNewShapeElement,
    /// <summary>
    /// TMG_SingleShape_RemoveStart
    /// </summary>
    TMG_SingleShape_RemoveStart,
    /// <summary>
    /// TMG_SingleShape_MirrorSingleShapeVertically
    /// </summary>
    TMG_SingleShape_MirrorSingleShapeVertically,
    #endregion GKS_SingleShape

    #region GKS_FabricPiece
    /// <summary>
    /// TMG_FabricPiece_CombineFabricPieces
    /// </summary>
    TMG_FabricPiece_CombineFabricPieces,
    /// <summary>
    /// TMG_FabricPiece_Rotate
    /// </summary>
    TMG_FabricPiece_Rotate,
    /// <summary>
    /// TMG_FabricPiece_Mirror
    /// </summary>
    TMG_FabricPiece_Mirror,
    /// <summary>
    /// TMG_FabricPiece_Duplicate
    /// </summary>
    TMG_FabricPiece_Duplicate,
    /// <summary>
    /// TMG_FabricPiece_CopyAndDivide
    /// </summary>
    TMG_FabricPiece_CopyAndDivide,
    /// <summary>
    /// TMG_FabricPiece_AssembleFabricPieces
    /// </summary>
    TMG_FabricPiece_AssembleFabricPieces,
    /// <summary>
    /// TMG_FabricPiece_Hide
    /// </summary>
    TMG_FabricPiece_Hide,
    /// <summary>
    /// TMG_FabricPiece_Delete
    /// </summary>
    TMG_FabricPiece_Delete,
    /// <summary>
    /// TMG_FabricPiece_Rename
    /// </summary>
    TMG_FabricPiece_Rename,
    /// <summary>
    /// TMG_FabricPiece_ChangeKnittingTechnology
    /// </summary>
    TMG_FabricPiece_ChangeKnittingTechnology,
    /// <summary>
    /// TMG_FabricPiece_GaugeChanged
    /// </summary>
    TMG_FabricPiece_GaugeChanged,
    /// <summary>
    /// TMG_FabricPiece_StitchDensityChanged
    /// </summary>
    TMG_FabricPiece_StitchDensityChanged,
    /// <summary>
    /// TMG_FabricPiece_PatternColorChanged
    /// </summary>
    TMG_FabricPiece_PatternColorChanged,
    /// <summary>
    /// TMG_FabricPiece_ShapeKindChanged
    /// </summary>
    TMG_FabricPiece_ShapeKindChanged,
    /// <summary>
    /// TMG_FabricPiece_CountOfPiecesToKnitChanged
    /// </summary>
    TMG_FabricPiece_CountOfPiecesToKnitChanged,
    /// <summary>
    /// TMG_FabricPiece_ShapeHalvesDistanceChanged
    /// </summary>
    TMG_FabricPiece_ShapeHalvesDistanceChanged,
    /// <summary>
    /// TMG_FabricPiece_UnevenWidthAvailableChanged
    /// </summary>
    TMG_FabricPiece_UnevenWidthAvailableChanged,
    /// <summary>
    /// TMG_FabricPiece_StartConfigChanged
    /// </summary>
    TMG_FabricPiece_StartConfigChanged,
    /// <summary>
    /// TMG_FabricPiece_ProtectionRowsUssageChanged
    /// </summary>
    TMG_FabricPiece_ProtectionRowsUssageChanged,
    /// <summary>
    /// TMG_FabricPiece_KeProtectionRowsChanged
    /// </summary>
    TMG_FabricPiece_KeProtectionRowsChanged,
    /// <summary>
    /// TMG_FabricPiece_StitchLengthInLinkingRowChanged
    /// </summary>
    TMG_FabricPiece_StitchLengthInLinkingRowChanged,
    /// <summary>
    /// TMG_FabricPiece_LinkingRowPositionChanged
    /// </summary>
    TMG_FabricPiece_LinkingRowPositionChanged,
    /// <summary>
    /// TMG_FabricPiece_AddNew
    /// </summary>
    TMG_FabricPiece_AddNew,
    #endregion GKS_FabricPiece

    #region GKS_ShapeSize
    /// <summary>
    /// TMG_ShapeSize_SetActive
    /// </summary>
    TMG_ShapeSize_SetActive,
    /// <summary>
    /// TMG_ShapeSize_Sort
    /// </summary>
    TMG_ShapeSize_Sort,
    /// <summary>
    /// TMG_ShapeSize_Recalculate
    /// </summary>
    TMG_ShapeSize_Recalculate,
    /// <summary>
    /// TMG_ShapeSize_SetAsBaseShapeSize
    /// </summary>
    TMG_ShapeSize_SetAsBaseShapeSize,
    /// <summary>
    /// TMG_ShapeSize_Delete
    /// </summary>
    TMG_ShapeSize_Delete,
    /// <summary>
    /// TMG_ShapeSize_NameChanged
    /// </summary>
    TMG_ShapeSize_NameChanged,
    /// <summary>
    /// TMG_ShapeSize_CreateAndAddNewSingleshape
    /// </summary>
    TMG_ShapeSize_CreateAndAddNewSingleshape,
    /// <summary>
    /// TMG_ShapeSize_ImportSingleshape
    /// </summary>
    TMG_ShapeSize_ImportSingleshape,
    /// <summary>
    /// TMG_ShapeSize_Duplicate
    /// </summary>
    TMG_ShapeSize_Duplicate,
    #endregion GKS_ShapeSize

    /// <summary>
    /// TMG_TableMeasurement_AssignNewMeasurement
    /// </summary>
    TMG_TableMeasurement_AssignNewMeasurement,
    /// <summary>
    /// TMG_TableMeasurement_AssignNewFormula
    /// </summary>
    TMG_TableMeasurement_AssignNewFormula,
    /// <summary>
    /// TMG_TableMeasurement_NewMeasurement
    /// </summary>
    TMG_TableMeasurement_NewMeasurement,
    /// <summary>
    /// TMG_TableMeasurement_NewFormula
    /// </summary>
    TMG_TableMeasurement_NewFormula,
    /// <summary>
    /// TMG_TableMeasurement_AssignMeasurement
    /// </summary>
    TMG_TableMeasurement_AssignMeasurement,
    /// <summary>
    /// TMG_TableMeasurement_AssignFormula
    /// </summary>
    TMG_TableMeasurement_AssignFormula,
    /// <summary>
    /// TMG_TableMeasurement_CopyDimensioning
    /// </summary>
    TMG_TableMeasurement_CopyDimensioning,
    /// <summary>
    /// TMG_TableMeasurement_AddNewShapeSize
    /// </summary>
    TMG_TableMeasurement_AddNewShapeSize,
    /// <summary>
    /// TMG_TableMeasurement_CorrectionChanged
    /// </summary>
    TMG_TableMeasurement_CorrectionChanged,
    /// <summary>
    /// TMG_TableMeasurement_SizeSpecificLengthChanged
    /// </summary>
    TMG_TableMeasurement_SizeSpecificLengthChanged,
    /// <summary>
    /// TMG_TableMeasurement_SetAsMasterDimension
    /// </summary>
    TMG_TableMeasurement_SetAsMasterDimension,
    /// <summary>
    /// TMG_TableMeasurement_MirrorDimensioning
    /// </summary>
    TMG_TableMeasurement_MirrorDimensioning,
    /// <summary>
    /// TMG_TableMeasurement_FormulaChanged
    /// </summary>
    TMG_TableMeasurement_FormulaChanged,

    /// <summary>
    /// TMG_TableControlDimensioning_NewDimensioning
    /// </summary>
    TMG_TableControlDimensioning_NewDimensioning,

    /// <summary>
    /// RasterShape_MoveRasterShapePart
    /// </summary>
    RasterShape_MoveRasterShapePart,

    /// <summary>
    /// SingleShape_MoveGradingPoint
    /// </summary>
    SingleShape_MoveGradingPoint,

    /// <summary>
    /// SingleShape_GradingPointPropertiesChanged
    /// </summary>
    SingleShape_GradingPointPropertiesChanged,

    /// <summary>
    /// SingleShape_RemoveShapeElement
    /// </summary>
    SingleShape_RemoveShapeElement,

    /// <summary>
    /// SingleShape_DuplicateShapeElement
    /// </summary>
    SingleShape_DuplicateShapeElement,

    /// <summary>
    /// SingleShape_MoveShapeElement
    /// </summary>
    SingleShape_MoveShapeElement,

    /// <summary>
    /// SingleShape_ZIndexOfObjectChanged
    /// </summary>
    SingleShape_ZIndexOfObjectChanged,

    /// <summary>
    /// ShapeElement_ElementAnchorChanged
    /// </summary>
    ShapeElement_ElementAnchorChanged,

    /// <summary>
    /// SingleShape_MirrorShapeElementHorizontal
    /// </summary>
    SingleShape_MirrorShapeElementHorizontal,

    /// <summary>
    /// SingleShape_MirrorShapeElementVertical
    /// </summary>
    SingleShape_MirrorShapeElementVertical,

    /// <summary>
    /// SingleShape_Duplicate
    /// </summary>
    SingleShape_Duplicate,

    /// <summary>
    /// FabricPiece_MirrorVertical
    /// </summary>
    FabricPiece_MirrorVertical,

    /// <summary>
    /// Table_Measurement_ItemAdd
    /// </summary>
    Table_Measurement_ItemAdd,

    /// <summary>
    /// Table_Measurement_ItemChanged
    /// </summary>
    Table_Measurement_ItemChanged,

    /// <summary>
    /// Table_Measurement_ItemRemoved
    /// </summary>
    Table_Measurement_ItemRemoved,

    /// <summary>
    /// Table_Measurement_PasteItem
    /// </summary>
    Table_Measurement_PasteItem,

    /// <summary>
    /// Table_Measurement_MoveItem
    /// </summary>
    Table_Measurement_MoveItem,

    /// <summary>
    /// Table_Measurement_DimensioningOffsetChanged
    /// </summary>
    Table_Measurement_DimensioningOffsetChanged,

    /// <summary>
    /// Table_ControlDimensioning_ItemChanged
    /// </summary>
    Table_ControlDimensioning_ItemChanged,

    /// <summary>
    /// Table_FabricPiece_SetVerticalReferenceGradingPoint
    /// </summary>
    Table_FabricPiece_SetVerticalReferenceGradingPoint,

    /// <summary>
    /// Table_StitchDensity_ItemChanged
    /// </summary>
    Table_StitchDensity_ItemChanged,

    /// <summary>
    /// Table_KnittingRangeType_ItemAdd
    /// </summary>
    Table_KnittingRangeType_ItemAdd,

    /// <summary>
    /// Table_KnittingRangeType_ItemChanged
    /// </summary>
    Table_KnittingRangeType_ItemChanged,

    /// <summary>
    /// Table_KnittingRangeType_ItemRemoved
    /// </summary>
    Table_KnittingRangeType_ItemRemoved,

    /// <summary>
    /// Table_KnittingRangeType_PasteItem
    /// </summary>
    Table_KnittingRangeType_PasteItem,

    /// <summary>
    /// Table_ShapeLine_GksItemAdd
    /// </summary>
    Table_ShapeLine_GksItemAdd,

    /// <summary>
    /// Table_ShapeLine_GksItemChanged
    /// </summary>
    Table_ShapeLine_GksItemChanged,

    /// <summary>
    /// Table_ShapeLine_GksItemRemoved
    /// </summary>
    Table_ShapeLine_GksItemRemoved,

    /// <summary>
    /// Table_ShapeMark_GksItemChanged
    /// </summary>
    Table_ShapeMark_GksItemChanged,

    /// <summary>
    /// Table_ShapeLine_GksCopyProperties
    /// </summary>
    Table_ShapeLine_GksCopyProperties,

    /// <summary>
    /// Table_ShapeLine_GksPaste
    /// </summary>
    Table_ShapeLine_GksPaste,


    /// <summary>
    /// only for use of startup component
    /// </summary>
    __ID_RANGE_UNCONTROLLED__ = 60000,

    /// <summary>
    /// StateData_CreateRegion
    /// </summary>
    StateData_CreateRegion,

    /// <summary>
    /// StateData_RemoveRegion
    /// </summary>
    StateData_RemoveRegion,

    /// <summary>
    /// StateData_DuplicateRegion
    /// </summary>
    StateData_DuplicateRegion,

    /// <summary>
    /// StateData_ChangeKnittingTechnologyOfRegion
    /// </summary>
    StateData_ChangeKnittingTechnologyOfRegion,

    /// <summary>
    /// StateData_SortRegion
    /// </summary>
    StateData_SortRegion,

    /// <summary>
    /// StateData_ClearSelection
    /// </summary>
    StateData_ClearSelection,

    /// <summary>
    /// StateData_SelectAll
    /// </summary>
    StateData_SelectAll,

    /// <summary>
    /// StateData_InvertSelection
    /// </summary>
    StateData_InvertSelection,

    /// <summary>
    /// StateData_ProtectSelection
    /// </summary>
    StateData_ProtectSelection,

    /// <summary>
    /// StateData_UnprotectAll
    /// </summary>
    StateData_UnprotectAll,

    /// <summary>
    /// StateData_UnprotectSelection
    /// </summary>
    StateData_UnprotectSelection,

    /// <summary>
    /// StateData_SelectionFromSearch
    /// </summary>
    StateData_SelectionFromSearch,

    /// <summary>
    /// StateData_RemoveSelectionContent
    /// </summary>
    StateData_RemoveSelectionContent,

    /// <summary>
    /// StateData_SelectionData
    /// </summary>
    StateData_SelectionData,

    /// <summary>
    /// StateData_UpdateColumnSelection
    /// </summary>
    StateData_UpdateColumnSelection,

    /// <summary>
    /// StateData_UpdateControlDataSelection
    /// </summary>
    StateData_UpdateControlDataSelection,

    /// <summary>
    /// StateData_InsertRangeLeft
    /// </summary>
    StateData_InsertRangeLeft,

    /// <summary>
    /// StateData_InsertRangeRight
    /// </summary>
    StateData_InsertRangeRight,
        
    /// <summary>
    /// StateData_InsertRangeUp
    /// </summary>
    StateData_InsertRangeUp,
 
    /// <summary>
    /// StateData_InsertRangeDown
    /// </summary>
    StateData_InsertRangeDown,

    /// <summary>
    /// StateData_RemoveRangeLeft
    /// </summary>
    StateData_RemoveRangeLeft,

    /// <summary>
    /// StateData_RemoveRangeRight
    /// </summary>
    StateData_RemoveRangeRight,

    /// <summary>
    /// StateData_RemoveRangeUp
    /// </summary>
    StateData_RemoveRangeUp,

    /// <summary>
    /// StateData_RemoveRangeDown
    /// </summary>
    StateData_RemoveRangeDown,

    /// <summary>
    /// StateData_InsertRow
    /// </summary>
    StateData_InsertRow,

    /// <summary>
    /// StateData_RemoveRow
    /// </summary>
    StateData_RemoveRow,

    /// <summary>
    /// StateData_GroupRows
    /// </summary>
    StateData_GroupRows,

    /// <summary>
    /// StateData_UngroupRows
    /// </summary>
    StateData_UngroupRows,

    /// <summary>
    /// StateData_RenumberVisualRows
    /// </summary>
    StateData_RenumberVisualRows,

    /// <summary>
    /// StateData_InsertNeedle
    /// </summary>
    StateData_InsertNeedle,

    /// <summary>
    /// StateData_RemoveNeedle
    /// </summary>
    StateData_RemoveNeedle,

    /// <summary>
    /// StateData_ReplaceNeedleData
    /// </summary>
    StateData_ReplaceNeedleData,

    /// <summary>
    /// StateData_PasteNeedleData
    /// </summary>
    StateData_PasteNeedleData,

    /// <summary>
    /// StateData_ApplyControlData
    /// </summary>
    StateData_ApplyControlData,

    /// <summary>
    /// StateData_SetColorArrangementInControlData
    /// </summary>
    StateData_SetColorArrangementInControlData,

    /// <summary>
    /// StateData_CreateColorArrangementFromSelection
    /// </summary>
    StateData_CreateColorArrangementFromSelection,

    /// <summary>
    /// StateData_UpdateSubColorsInColorArrangement
    /// </summary>
    StateData_UpdateSubColorsInColorArrangement,

    /// <summary>
    /// StateData_UpdateSubColorsInColorArrangementAndReplaceInProject
    /// </summary>
    StateData_UpdateSubColorsInColorArrangementAndReplaceInProject,

    /// <summary>
    /// StateData_SetModulArrangementInControlData
    /// </summary>
    StateData_SetModulArrangementInControlData,

    /// <summary>
    /// StateData_CreateModulArrangementFromSelection
    /// </summary>
    StateData_CreateModulArrangementFromSelection,

    /// <summary>
    /// StateData_GenerateControlData
    /// </summary>
    StateData_GenerateControlData,

    /// <summary>
    /// StateData_ApplyColumnControlData
    /// </summary>
    StateData_ApplyColumnControlData,

    /// <summary>
    /// StateData_ApplyDefaultControlData
    /// </summary>
    StateData_ApplyDefaultControlData,

    /// <summary>
    /// StateData_CreateKeRegion
    /// </summary>
    StateData_CreateKeRegion,

    /// <summary>
    /// State_GlobalStatusActiveDrawingSelection
    /// </summary>
    State_GlobalStatusActiveDrawingSelection,

    /// <summary>
    /// State_GlobalStatusActiveDrawingDrawing
    /// </summary>
    State_GlobalStatusActiveDrawingDrawing,

    /// <summary>
    /// StateData_SetNeedleBedCenter
    /// </summary>
    StateData_SetNeedleBedCenter,

    /// <summary>
    /// StateData_RemoveNeedleBedCenter
    /// </summary>
    StateData_RemoveNeedleBedCenter,

    /// <summary>
    /// StateData_ReplaceColor
    /// </summary>
    StateData_ReplaceColor,

    /// <summary>
    /// StateData_ReplaceStart
    /// </summary>
    StateData_ReplaceStart,

    /// <summary>
    /// StateData_MinimizeStart
    /// </summary>
    StateData_MinimizeStart,

    /// <summary>
    /// StateData_ReplacePickupAfterPressOff
    /// </summary>
    StateData_ReplacePickupAfterPressOff,

    /// <summary>
    /// StateData_RecolorDesignStateInYcColor
    /// </summary>
    StateData_RecolorDesignStateInYcColor,

    /// <summary>
    /// StateData_ReplaceKnittingElement
    /// </summary>
    StateData_ReplaceKnittingElement,

    /// <summary>
    /// StateData_AutoTransfer
    /// </summary>
    StateData_AutoTransfer,

    /// <summary>
    /// StateData_BurnInShape
    /// </summary>
    StateData_BurnInShape,

    /// <summary>
    /// StateData_ModifyYcControlData
    /// </summary>
    StateData_ModifyYcControlData,

    /// <summary>
    /// StateData_SetYarnCarriers
    /// </summary>
    StateData_SetYarnCarriers,

    /// <summary>
    /// StateData_DrawingJacquard
    /// </summary>
    StateData_DrawingJacquard,

    /// <summary>
    /// StateData_CreateJacquard
    /// </summary>
    StateData_CreateJacquard,

    /// <summary>
    /// StateData_JacquardToIntarsia
    /// </summary>
    StateData_JacquardToIntarsia,

    /// <summary>
    /// StateData_JacquardBorder
    /// </summary>
    StateData_JacquardBorder,

    /// <summary>
    /// StateData_PlatingBorder
    /// </summary>
    StateData_PlatingBorder,

    /// <summary>
    /// StateData_MakeTransparent
    /// </summary>
    StateData_MakeTransparent,

    /// <summary>
    /// StateData_ApplyDrawingNeedleAndControlData
    /// </summary>
    StateData_ApplyDrawingNeedleAndControlData,

    /// <summary>
    /// StateData_RemoveFormInformation
    /// </summary>
    StateData_RemoveFormInformation,

    /// <summary>
    /// ColorArrangement_AddAlternativeExcessWitdhRow
    /// </summary>
    ColorArrangement_AddAlternativeExcessWitdhRow,

    /// <summary>
    /// ColorArrangement_RemoveAlternativeExcessWitdhRow
    /// </summary>
    ColorArrangement_RemoveAlternativeExcessWitdhRow,

    /// <summary>
    /// ColorArrangement_MirrorOnVerticalAxis_Changed
    /// </summary>
    ColorArrangement_MirrorOnVerticalAxis_Changed,

    /// <summary>
    /// ColorArrangement_MirrorNeedleBedSide_Changed
    /// </summary>
    ColorArrangement_MirrorNeedleBedSide_Changed,

    #region Table related transaction ids

    /// <summary>
    /// Table_AddMainItem
    /// </summary>
    Table_AddMainItem,

    /// <summary>
    /// Table_ItemAdd
    /// </summary>
    Table_ItemAdd,

    /// <summary>
    /// Table_ItemChanged
    /// </summary>
    Table_ItemChanged,

    /// <summary>
    /// Table_ItemsRemoved
    /// </summary>
    Table_ItemsRemoved,

    /// <summary>
    /// Table_ItemRemoved
    /// </summary>
    Table_ItemRemoved,

    /// <summary>
    /// Table_ItemContentRemoved
    /// </summary>
    Table_ItemContentRemoved,

    /// <summary>
    /// Table_Cut
    /// </summary>
    Table_Cut,

    /// <summary>
    /// Table_Paste
    /// </summary>
    Table_Paste,

    /// <summary>
    /// Table_PasteTable
    /// </summary>
    Table_PasteTable,

    /// <summary>
    /// Table_AddSpecificItems
    /// </summary>
    Table_AddSpecificItems,

    /// <summary>
    /// Table_AddSpecificSubItems
    /// </summary>
    Table_AddSpecificSubItems,

    /// <summary>
    /// Table_PasteAsSubItem
    /// </summary>
    Table_PasteAsSubItem,

    /// <summary>
    /// Table_Color_ItemChanged
    /// </summary>
    Table_Color_ItemChanged,

    /// <summary>
    /// Table_Color_ColorChanged
    /// </summary>
    Table_Color_ColorChanged,

    /// <summary>
    /// Table_Color_AddSubColor
    /// </summary>
    Table_Color_AddSubColor,

    /// <summary>
    /// Table_Color_RemovedUnusedSubcolors
    /// </summary>
    Table_Color_RemovedUnusedSubcolors,

    /// <summary>
    /// Table_Color_ImageImportColorItemsAdded
    /// </summary>
    Table_Color_ImageImportColorItemsAdded,

    /// <summary>
    /// Table_Jacquard_PasteCellItem
    /// </summary>
    Table_Jacquard_PasteCellItem,

    /// <summary>
    /// Table_MultiSystemColor_ItemAdd
    /// </summary>
    Table_MultiSystemColor_ItemAdd,

    /// <summary>
    /// Table_MultiSystemColor_ItemRemoved
    /// </summary>
    Table_MultiSystemColor_ItemRemoved,

    /// <summary>
    /// Table_MultiSystemColor_AssignColor
    /// </summary>
    Table_MultiSystemColor_AssignColor,

    /// <summary>
    /// Table_MultiSystemColor_UnusedItemsRemoved
    /// </summary>
    Table_MultiSystemColor_UnusedItemsRemoved,

    /// <summary>
    /// Table_MultiSystemColor_SetMultiSystemKnitting
    /// </summary>
    Table_MultiSystemColor_SetMultiSystemKnitting,

    /// <summary>
    /// Table_MultiSystemColor_SetLastSlideDirection
    /// </summary>
    Table_MultiSystemColor_SetLastSlideDirection,

    /// <summary>
    /// Table_PlatingColor_ItemAdd
    /// </summary>
    Table_PlatingColor_ItemAdd,

    /// <summary>
    /// Table_PlatingColor_ItemRemoved
    /// </summary>
    Table_PlatingColor_ItemRemoved,

    /// <summary>
    /// Table_PlatingColor_AssignColor
    /// </summary>
    Table_PlatingColor_AssignColor,

    /// <summary>
    /// Table_PlatingColor_SetYpiAllocation
    /// </summary>
    Table_PlatingColor_SetYpiAllocation,

    /// <summary>
    /// Table_PlatingColor_DeleteUnusedItem
    /// </summary>
    Table_PlatingColor_DeleteUnusedItem,

    /// <summary>
    /// Table_PlatingColor_DeleteYpiAllocation
    /// </summary>
    Table_PlatingColor_DeleteYpiAllocation,

    /// <summary>
    /// Table_ShapeLine_ChangeCurveParameter
    /// </summary>
    Table_ShapeLine_ChangeCurveParameter,

    /// <summary>
    /// Table_ShapeLine_ItemChanged
    /// </summary>
    Table_ShapeLine_ItemChanged,

    /// <summary>
    /// Table_GlobalSintralFunctionCall_SetUsedFlag
    /// </summary>
    Table_GlobalSintralFunctionCall_SetUsedFlag,

    /// <summary>
    /// Table_MultiStepNarrowingDistance_SetMultinarrows
    /// </summary>
    Table_MultiStepNarrowingDistance_SetMultinarrows,

    /// <summary>
    /// Table_MultiStepWideningDistance_SetMultinarrows
    /// </summary>
    Table_MultiStepWideningDistance_SetMultinarrows,

    /// <summary>
    /// Table_ShapeLine_AddMainLine
    /// </summary>
    Table_ShapeLine_AddMainLine,

    /// <summary>
    /// Table_ShapeLine_AddSubLine
    /// </summary>
    Table_ShapeLine_AddSubLine,

    /// <summary>
    /// Table_ShapeLine_GroupDefined
    /// </summary>
    Table_ShapeLine_GroupDefined,

    /// <summary>
    /// Table_ShapeLine_GroupDetached
    /// </summary>
    Table_ShapeLine_GroupDetached,

    /// <summary>
    /// Table_ShapeLine_DecomposeGroup
    /// </summary>
    Table_ShapeLine_DecomposeGroup,

    /// <summary>
    /// Table_ShapeLine_CalculateCurve
    /// </summary>
    Table_ShapeLine_CalculateCurve,

    /// <summary>
    /// Table_ShapeLine_ItemsRemoved
    /// </summary>
    Table_ShapeLine_ItemsRemoved,

    /// <summary>
    /// Table_ShapeLine_StepsChanged
    /// </summary>
    Table_ShapeLine_StepsChanged,

    /// <summary>
    /// Table_ShapeLine_MirrorLines
    /// </summary>
    Table_ShapeLine_MirrorLines,

    /// <summary>
    /// Table_ShapeElement_ShapeRasterTypeChanged
    /// </summary>
    Table_ShapeElement_ShapeRasterTypeChanged,

    /// <summary>
    /// Table_ShapeMark_ItemAdd
    /// </summary>
    Table_ShapeMark_ItemAdd,

    /// <summary>
    /// Table_ShapeMark_ItemChanged
    /// </summary>
    Table_ShapeMark_ItemChanged,

    /// <summary>
    /// Table_ShapeMark_ItemRemoved
    /// </summary>
    Table_ShapeMark_ItemRemoved,

    /// <summary>
    /// Table_YcTrack_ItemAdd
    /// </summary>
    Table_YcTrack_ItemAdd,

    /// <summary>
    /// Table_YcTrack_ItemChanged
    /// </summary>
    Table_YcTrack_ItemChanged,

    /// <summary>
    /// Table_YcTrack_ItemRemoved
    /// </summary>
    Table_YcTrack_ItemRemoved,

    /// <summary>
    /// Table_Yc_ChangeYcBasePosition
    /// </summary>
    Table_Yc_ChangeYcBasePosition,

    /// <summary>
    /// Table_YarnCarrier_ItemChanged
    /// </summary>
    Table_YarnCarrier_ItemChanged,

    #endregion
    /// <summary>
    /// SearchAndReplace_SelectionFromSearch
    /// </summary>
    SearchAndReplace_SelectionFromSearch,

    /// <summary>
    /// SearchAndReplace_SetSearchHitToSelection
    /// </summary>
    SearchAndReplace_SetSearchHitToSelection,

    /// <summary>
    /// SearchAndReplace_ProtectSearchHits
    /// </summary>
    SearchAndReplace_ProtectSearchHits,

    /// <summary>
    /// SearchAndReplace_UnProtectSearchHits
    /// </summary>
    SearchAndReplace_UnProtectSearchHits,

    /// <summary>
    /// SearchAndReplace_ExchangeAllResults
    /// </summary>
    SearchAndReplace_ExchangeAllResults,

    /// <summary>
    /// SearchAndReplace_ReplaceOnce
    /// </summary>
    SearchAndReplace_ReplaceOnce,

    /// <summary>
    /// SearchAndReplace_ReplaceAll
    /// </summary>
    SearchAndReplace_ReplaceAll,

    /// <summary>
    /// ShapeData_RemoveShapeSize
    /// </summary>
    ShapeData_RemoveShapeSize,

    /// <summary>
    /// ShapeElement_PropertyChanged
    /// </summary>
    ShapeElement_PropertyChanged,

    /// <summary>
    /// SingleShape_ChangeStart
    /// </summary>
    SingleShape_ChangeStart,

    /// <summary>
    /// SingleShape_ReplaceLineShapeStart
    /// </summary>
    SingleShape_ReplaceLineShapeStart,

    /// <summary>
    /// StateData_SelectPartlySelectedModules
    /// </summary>
    StateData_SelectPartlySelectedModules,

    /// <summary>
    /// StateData_DeselectPartlySelectedModules
    /// </summary>
    StateData_DeselectPartlySelectedModules,

    /// <summary>
    /// StateData_ExtendSelectionToRowSelection
    /// </summary>
    StateData_ExtendSelectionToRowSelection,

    /// <summary>
    /// StateData_ExtendSelectionToColumnSelection
    /// </summary>
    StateData_ExtendSelectionToColumnSelection,

    /// <summary>
    /// StateData_SelectionBorder
    /// </summary>
    StateData_SelectionBorder,

    /// <summary>
    /// StateData_SelectionInsert
    /// </summary>
    StateData_SelectionInsert,

    /// <summary>
    /// StateData_SelectionDelete
    /// </summary>
    StateData_SelectionDelete,

    /// <summary>
    /// StateData_SelectSegmentOfPosition
    /// </summary>
    StateData_SelectSegmentOfPosition,

    /// <summary>
    /// KnittingElementCollection_Remove
    /// </summary>
    KnittingElementCollection_Remove,

    /// <summary>
    /// KnittingElementCollection_Add
    /// </summary>
    KnittingElementCollection_Add,

    /// <summary>
    /// KnittingElementCollection_Replace
    /// </summary>
    KnittingElementCollection_Replace,

    /// <summary>
    /// PatternElementCollection_Remove
    /// </summary>
    PatternElementCollection_Remove,

    /// <summary>
    /// PatternElementCollection_Add
    /// </summary>
    PatternElementCollection_Add,

    /// <summary>
    /// PatternElementCollection_Replace
    /// </summary>
    PatternElementCollection_Replace,

    /// <summary>
    /// PatternElement_NameChanged
    /// </summary>
    PatternElement_NameChanged,

    /// <summary>
    /// ConfigurationData_ValueChanged
    /// </summary>
    ConfigurationData_ValueChanged,

    /// <summary>
    /// MachineData_CamFunctionChanged
    /// </summary>
    MachineData_CamFunctionChanged,

    /// <summary>
    /// MachineData_ValueChanged
    /// </summary>
    MachineData_ValueChanged,

    /// <summary>
    /// MachineData_McChanged
    /// </summary>
    MachineData_McChanged,

    /// <summary>
    /// OrderData_DescriptionChanged
    /// </summary>
    OrderData_DescriptionChanged,

    /// <summary>
    /// OrderData_GuidChanged
    /// </summary>
    OrderData_GuidChanged,

    /// <summary>
    /// OrderData_IsRecolorSecureYarnInsertionChanged
    /// </summary>
    OrderData_IsRecolorSecureYarnInsertionChanged,

    /// <summary>
    /// OrderData_MasterSetupChanged
    /// </summary>
    OrderData_MasterSetupChanged,

    /// <summary>
    /// OrderData_NameChanged
    /// </summary>
    OrderData_NameChanged,

    /// <summary>
    /// Order_RecolorFancyModeChanged
    /// </summary>
    Order_RecolorFancyModeChanged,

    /// <summary>
    /// OrderData_SortIndexChanged
    /// </summary>
    OrderData_SortIndexChanged,

    /// <summary>
    /// StateData_ConvertToAbsoluteValue
    /// </summary>
    StateData_ConvertToAbsoluteValue,

        /// <summary>
    /// StateData_ConvertToRelativeValue
    /// </summary>
    StateData_ConvertToRelativeValue,

    /// <summary>
    /// StateData_KnittingElementModified
    /// </summary>
    StateData_KnittingElementModified,

    /// <summary>
    /// StateData_TakeControlDataToDesignRow
    /// </summary>
    StateData_TakeControlDataToDesignRow,

    /// <summary>
    /// ColorArrangement_InsertEmptySegment
    /// </summary>
    ColorArrangement_InsertEmptySegment,

    /// <summary>
    /// ColorArrangement_RemoveSegment
    /// </summary>
    ColorArrangement_RemoveSegment,

    /// <summary>
    /// ColorArrangement_DuplicateSegment
    /// </summary>
    ColorArrangement_DuplicateSegment,

    /// <summary>
    /// KnittingElementCollection_ChangeRegionColor
    /// </summary>
    KnittingElementCollection_ChangeRegionColor,

    /// <summary>
    /// StateData_Modified
    /// </summary>
    StateData_Modified,

    /// <summary>
    /// StateData_ModuleArrangementModified
    /// </summary>
    StateData_ModuleArrangementModified,

    /// <summary>
    /// StateData_ColorArrangementModified
    /// </summary>
    StateData_ColorArrangementModified,

    /// <summary>
    /// StateData_PatternElementModified
    /// </summary>
    StateData_PatternElementModified,

    /// <summary>
    /// SinglePattern_AddPendingForm
    /// </summary>
    SinglePattern_AddPendingForm,

    /// <summary>
    /// SinglePattern_PendingForm_SetLocation
    /// </summary>
    SinglePattern_PendingForm_SetLocation,

    /// <summary>
    /// SinglePattern_RemovePendingForm
    /// </summary>
    SinglePattern_RemovePendingForm,

    /// <summary>
    /// SinglePattern_RemovePendingFormFromAllSinglePatterns
    /// </summary>
    SinglePattern_RemovePendingFormFromAllSinglePatterns,

    /// <summary>
    /// ShapeSize_MoveSingleShape
    /// </summary>
    ShapeSize_MoveSingleShape,

    #region Generated Transaction Ids
    /// <summary>
    /// Table_CarriageSpeed_Speed_Changed
    /// </summary>
    Table_CarriageSpeed_Speed_Changed,

    /// <summary>
    /// Table_CarriageSpeed_MsecIndex_Changed
    /// </summary>
    Table_CarriageSpeed_MsecIndex_Changed,

    /// <summary>
    /// Table_Cycle_Value_Changed
    /// </summary>
    Table_Cycle_Value_Changed,

    /// <summary>
    /// Table_Cycle_CounterName_Changed
    /// </summary>
    Table_Cycle_CounterName_Changed,

    /// <summary>
    /// Table_Cycle_CycleBehavior_Changed
    /// </summary>
    Table_Cycle_CycleBehavior_Changed,

    /// <summary>
    /// Table_Cycle_MaxValue_Changed
    /// </summary>
    Table_Cycle_MaxValue_Changed,

    /// <summary>
    /// Table_Cycle_MinValue_Changed
    /// </summary>
    Table_Cycle_MinValue_Changed,

    /// <summary>
    /// Table_Cycle_RSIndex_Changed
    /// </summary>
    Table_Cycle_RSIndex_Changed,

    /// <summary>
    /// Table_GlobalSintralFunctionCall_InstructionCode_Changed
    /// </summary>
    Table_GlobalSintralFunctionCall_InstructionCode_Changed,

    /// <summary>
    /// Table_GlobalSintralFunctionCall_Name_Changed
    /// </summary>
    Table_GlobalSintralFunctionCall_Name_Changed,

    /// <summary>
    /// Table_GlobalSintralFunctionCall_Position_Changed
    /// </summary>
    Table_GlobalSintralFunctionCall_Position_Changed,

    /// <summary>
    /// Table_GlobalSintralFunctionCall_IsActive_Changed
    /// </summary>
    Table_GlobalSintralFunctionCall_IsActive_Changed,

    /// <summary>
    /// Table_Jacquard_ColorUsage_Changed
    /// </summary>
    Table_Jacquard_ColorUsage_Changed,

    /// <summary>
    /// Table_Jacquard_IndexOfReliefColor_Changed
    /// </summary>
    Table_Jacquard_IndexOfReliefColor_Changed,

    /// <summary>
    /// Table_Jacquard_Color_Changed
    /// </summary>
    Table_Jacquard_Color_Changed,

    /// <summary>
    /// Table_Jacquard_JacquardKnittingElement_Changed
    /// </summary>
    Table_Jacquard_JacquardKnittingElement_Changed,

    /// <summary>
    /// Table_Jacquard_JacquardType_Changed
    /// </summary>
    Table_Jacquard_JacquardType_Changed,

    /// <summary>
    /// Table_Jacquard_KnittingLayer_Changed
    /// </summary>
    Table_Jacquard_KnittingLayer_Changed,

    /// <summary>
    /// Table_Jacquard_NetBackNarrowerKnittingElement_Changed
    /// </summary>
    Table_Jacquard_NetBackNarrowerKnittingElement_Changed,

    /// <summary>
    /// Table_Jacquard_NetBackNarrowerWidth_Changed
    /// </summary>
    Table_Jacquard_NetBackNarrowerWidth_Changed,

    /// <summary>
    /// Table_Jacquard_Offset_Changed
    /// </summary>
    Table_Jacquard_Offset_Changed,

    /// <summary>
    /// Table_Jacquard_SortIndex_Changed
    /// </summary>
    Table_Jacquard_SortIndex_Changed,

    /// <summary>
    /// Table_Jacquard_StitchLengthUsage_Changed
    /// </summary>
    Table_Jacquard_StitchLengthUsage_Changed,

    /// <summary>
    /// Table_Jacquard_UseSecondColorSequence_Changed
    /// </summary>
    Table_Jacquard_UseSecondColorSequence_Changed,

    /// <summary>
    /// Table_Jacquard_PictureSide_Changed
    /// </summary>
    Table_Jacquard_PictureSide_Changed,

    /// <summary>
    /// Table_Jacquard_ColorSequence_ColorKey_Changed
    /// </summary>
    Table_Jacquard_ColorSequence_ColorKey_Changed,

    /// <summary>
    /// Table_Jacquard_ColorSequence_IsColorAddedByUser_Changed
    /// </summary>
    Table_Jacquard_ColorSequence_IsColorAddedByUser_Changed,

    /// <summary>
    /// Table_Jacquard_ColorSequence_SortIndexSequence1_Changed
    /// </summary>
    Table_Jacquard_ColorSequence_SortIndexSequence1_Changed,

    /// <summary>
    /// Table_Jacquard_ColorSequence_SortIndexSequence2_Changed
    /// </summary>
    Table_Jacquard_ColorSequence_SortIndexSequence2_Changed,

    /// <summary>
    /// Table_Jacquard_ColorSequence_StitchLengthFrontKey_Changed
    /// </summary>
    Table_Jacquard_ColorSequence_StitchLengthFrontKey_Changed,

    /// <summary>
    /// Table_Jacquard_ColorSequence_StitchLengthRearKey_Changed
    /// </summary>
    Table_Jacquard_ColorSequence_StitchLengthRearKey_Changed,

    /// <summary>
    /// Table_Jacquard_ColorSequence_Color_Added
    /// </summary>
    Table_Jacquard_ColorSequence_Color_Added,

    /// <summary>
    /// Table_Jacquard_ColorSequence_Color_Removed
    /// </summary>
    Table_Jacquard_ColorSequence_Color_Removed,

    /// <summary>
    /// Table_Jacquard_CombineAllIdenticalJacquards
    /// </summary>
    Table_Jacquard_CombineAllIdenticalJacquards,

    /// <summary>
    /// Table_Jacquard_CombineSelectedJacquards
    /// </summary>
    Table_Jacquard_CombineSelectedJacquards,

    /// <summary>
    /// Table_Jacquard_CreateCopyOfJacquardInSinglePattern
    /// </summary>
    Table_Jacquard_CreateCopyOfJacquardInSinglePattern,

    /// <summary>
    /// Table_Jacquard_CreateCopyOfJacquardInPatternElement
    /// </summary>
    Table_Jacquard_CreateCopyOfJacquardInPatternElement,

    /// <summary>
    /// Table_Jacquard_SelectJacquardInPattern
    /// </summary>
    Table_Jacquard_SelectJacquardInPattern,

    /// <summary>
    /// Table_Jacquard_RemoveSelectedJacquardsFromTableAndPattern
    /// </summary>
    Table_Jacquard_RemoveSelectedJacquardsFromTableAndPattern,

    /// <summary>
    /// Table_MultiSystemColor_Color1Key_Changed
    /// </summary>
    Table_MultiSystemColor_Color1Key_Changed,

    /// <summary>
    /// Table_MultiSystemColor_Color2Key_Changed
    /// </summary>
    Table_MultiSystemColor_Color2Key_Changed,

    /// <summary>
    /// Table_MultiSystemColor_Color3Key_Changed
    /// </summary>
    Table_MultiSystemColor_Color3Key_Changed,

    /// <summary>
    /// Table_MultiSystemColor_Color4Key_Changed
    /// </summary>
    Table_MultiSystemColor_Color4Key_Changed,

    /// <summary>
    /// Table_MultiSystemColor_MultiSystemKnitting_Changed
    /// </summary>
    Table_MultiSystemColor_MultiSystemKnitting_Changed,

    /// <summary>
    /// Table_PlatingColor_Color1Key_Changed
    /// </summary>
    Table_PlatingColor_Color1Key_Changed,

    /// <summary>
    /// Table_PlatingColor_Color2Key_Changed
    /// </summary>
    Table_PlatingColor_Color2Key_Changed,

    /// <summary>
    /// Table_PlatingColor_Color3Key_Changed
    /// </summary>
    Table_PlatingColor_Color3Key_Changed,

    /// <summary>
    /// Table_PlatingColor_Color4Key_Changed
    /// </summary>
    Table_PlatingColor_Color4Key_Changed,

    /// <summary>
    /// Table_PlatingColor_Ypi1Key_Changed
    /// </summary>
    Table_PlatingColor_Ypi1Key_Changed,

    /// <summary>
    /// Table_PlatingColor_Ypi2Key_Changed
    /// </summary>
    Table_PlatingColor_Ypi2Key_Changed,

    /// <summary>
    /// Table_PlatingColor_Ypi3Key_Changed
    /// </summary>
    Table_PlatingColor_Ypi3Key_Changed,

    /// <summary>
    /// Table_PlatingColor_Ypi4Key_Changed
    /// </summary>
    Table_PlatingColor_Ypi4Key_Changed,

    /// <summary>
    /// Table_PlatingColor_IsIkatPlating_Changed
    /// </summary>
    Table_PlatingColor_IsIkatPlating_Changed,

    /// <summary>
    /// Table_RackingCorrection_YciIndex_Changed
    /// </summary>
    Table_RackingCorrection_YciIndex_Changed,

    /// <summary>
    /// Table_RackingCorrection_CorrectionAdditionalBedFront_Changed
    /// </summary>
    Table_RackingCorrection_CorrectionAdditionalBedFront_Changed,

    /// <summary>
    /// Table_RackingCorrection_CorrectionAdditionalBedLeft_Changed
    /// </summary>
    Table_RackingCorrection_CorrectionAdditionalBedLeft_Changed,

    /// <summary>
    /// Table_RackingCorrection_CorrectionAdditionalBedRear_Changed
    /// </summary>
    Table_RackingCorrection_CorrectionAdditionalBedRear_Changed,

    /// <summary>
    /// Table_RackingCorrection_CorrectionAdditionalBedRight_Changed
    /// </summary>
    Table_RackingCorrection_CorrectionAdditionalBedRight_Changed,

    /// <summary>
    /// Table_RackingCorrection_CorrectionNeedleBedRear_Changed
    /// </summary>
    Table_RackingCorrection_CorrectionNeedleBedRear_Changed,

    /// <summary>
    /// Table_RackingCorrection_DirectionAdditionalBedFront_Changed
    /// </summary>
    Table_RackingCorrection_DirectionAdditionalBedFront_Changed,

    /// <summary>
    /// Table_RackingCorrection_DirectionAdditionalBedLeft_Changed
    /// </summary>
    Table_RackingCorrection_DirectionAdditionalBedLeft_Changed,

    /// <summary>
    /// Table_RackingCorrection_DirectionAdditionalBedRear_Changed
    /// </summary>
    Table_RackingCorrection_DirectionAdditionalBedRear_Changed,

    /// <summary>
    /// Table_RackingCorrection_DirectionAdditionalBedRight_Changed
    /// </summary>
    Table_RackingCorrection_DirectionAdditionalBedRight_Changed,

    /// <summary>
    /// Table_RackingCorrection_DirectionNeedleBedRear_Changed
    /// </summary>
    Table_RackingCorrection_DirectionNeedleBedRear_Changed,

    /// <summary>
    /// Table_RackingCorrection_OverrackingAdditionalBedFront_Changed
    /// </summary>
    Table_RackingCorrection_OverrackingAdditionalBedFront_Changed,

    /// <summary>
    /// Table_RackingCorrection_OverrackingAdditionalBedLeft_Changed
    /// </summary>
    Table_RackingCorrection_OverrackingAdditionalBedLeft_Changed,

    /// <summary>
    /// Table_RackingCorrection_OverrackingAdditionalBedRear_Changed
    /// </summary>
    Table_RackingCorrection_OverrackingAdditionalBedRear_Changed,

    /// <summary>
    /// Table_RackingCorrection_OverrackingAdditionalBedRight_Changed
    /// </summary>
    Table_RackingCorrection_OverrackingAdditionalBedRight_Changed,

    /// <summary>
    /// Table_RackingCorrection_OverrackingNeedleBedRear_Changed
    /// </summary>
    Table_RackingCorrection_OverrackingNeedleBedRear_Changed,

    /// <summary>
    /// Table_RackingCorrection_SpeedAdditionalBedDivided_Changed
    /// </summary>
    Table_RackingCorrection_SpeedAdditionalBedDivided_Changed,

    /// <summary>
    /// Table_RackingCorrection_SpeedAdditionalBedFront_Changed
    /// </summary>
    Table_RackingCorrection_SpeedAdditionalBedFront_Changed,

    /// <summary>
    /// Table_RackingCorrection_SpeedAdditionalBedRear_Changed
    /// </summary>
    Table_RackingCorrection_SpeedAdditionalBedRear_Changed,

    /// <summary>
    /// Table_RackingCorrection_SpeedNeedleBedRear_Changed
    /// </summary>
    Table_RackingCorrection_SpeedNeedleBedRear_Changed,

    /// <summary>
    /// Table_SintralPrint_Command_Changed
    /// </summary>
    Table_SintralPrint_Command_Changed,

    /// <summary>
    /// Table_SintralPrint_ExecutionDefinition_Changed
    /// </summary>
    Table_SintralPrint_ExecutionDefinition_Changed,

    /// <summary>
    /// Table_SintralPrint_Instruction_Changed
    /// </summary>
    Table_SintralPrint_Instruction_Changed,

    /// <summary>
    /// Table_Reclaiming_PnpIndex_Changed
    /// </summary>
    Table_Reclaiming_PnpIndex_Changed,

    /// <summary>
    /// Table_Reclaiming_Value_Changed
    /// </summary>
    Table_Reclaiming_Value_Changed,

    /// <summary>
    /// Table_RowSintralFunctionCall_AdditionalInstruction_Changed
    /// </summary>
    Table_RowSintralFunctionCall_AdditionalInstruction_Changed,

    /// <summary>
    /// Table_RowSintralFunctionCall_IsOverwritable_Changed
    /// </summary>
    Table_RowSintralFunctionCall_IsOverwritable_Changed,

    /// <summary>
    /// Table_RowSintralFunctionCall_ExecutionDefinition_Changed
    /// </summary>
    Table_RowSintralFunctionCall_ExecutionDefinition_Changed,

    /// <summary>
    /// Table_RowSintralFunctionCall_InstructionCode_Changed
    /// </summary>
    Table_RowSintralFunctionCall_InstructionCode_Changed,

    /// <summary>
    /// Table_RowSintralFunctionCall_Name_Changed
    /// </summary>
    Table_RowSintralFunctionCall_Name_Changed,

    /// <summary>
    /// Table_RowSintralFunctionCall_Repeat_Changed
    /// </summary>
    Table_RowSintralFunctionCall_Repeat_Changed,

    /// <summary>
    /// Table_StitchLength_NpIndex_Changed
    /// </summary>
    Table_StitchLength_NpIndex_Changed,

    /// <summary>
    /// Table_StitchLength_StitchLengthGroup_Changed
    /// </summary>
    Table_StitchLength_StitchLengthGroup_Changed,

    /// <summary>
    /// Table_StitchLength_IsProtect_Changed
    /// </summary>
    Table_StitchLength_IsProtect_Changed,

    /// <summary>
    /// Table_StitchLength_MmValue_Changed
    /// </summary>
    Table_StitchLength_MmValue_Changed,

    /// <summary>
    /// Table_StitchLength_NpValue_Changed
    /// </summary>
    Table_StitchLength_NpValue_Changed,

    /// <summary>
    /// Table_StitchLength_CorrectionRightCarriage_Changed
    /// </summary>
    Table_StitchLength_CorrectionRightCarriage_Changed,

    /// <summary>
    /// Table_StitchLength_PowerTensionSettings_Changed
    /// </summary>
    Table_StitchLength_PowerTensionSettings_Changed,

    /// <summary>
    /// Table_StitchLengthSecond_NpsIndex_Changed
    /// </summary>
    Table_StitchLengthSecond_NpsIndex_Changed,

    /// <summary>
    /// Table_StitchLengthSecond_Value_Changed
    /// </summary>
    Table_StitchLengthSecond_Value_Changed,

    /// <summary>
    /// Table_TakeDownAuxiliary_WPFIndex_Changed
    /// </summary>
    Table_TakeDownAuxiliary_WPFIndex_Changed,

    /// <summary>
    /// Table_TakeDownAuxiliary_Pressure_Changed
    /// </summary>
    Table_TakeDownAuxiliary_Pressure_Changed,

    /// <summary>
    /// Table_TakeDownAuxiliary_RotationSpeed_Changed
    /// </summary>
    Table_TakeDownAuxiliary_RotationSpeed_Changed,

    /// <summary>
    /// Table_TakeDownAuxiliary_SystemNumber_Changed
    /// </summary>
    Table_TakeDownAuxiliary_SystemNumber_Changed,

    /// <summary>
    /// Table_TakeDownAuxiliary_TakeDownAuxiliaryOpenInstruction_Changed
    /// </summary>
    Table_TakeDownAuxiliary_TakeDownAuxiliaryOpenInstruction_Changed,

    /// <summary>
    /// Table_TakeDownMain_WMFIndex_Changed
    /// </summary>
    Table_TakeDownMain_WMFIndex_Changed,

    /// <summary>
    /// Table_TakeDownMain_IsShowWBFData_Changed
    /// </summary>
    Table_TakeDownMain_IsShowWBFData_Changed,

    /// <summary>
    /// Table_TakeDownMain_IsShowWMFData_Changed
    /// </summary>
    Table_TakeDownMain_IsShowWMFData_Changed,

    /// <summary>
    /// Table_TakeDownMain_BlockingControl_Changed
    /// </summary>
    Table_TakeDownMain_BlockingControl_Changed,

    /// <summary>
    /// Table_TakeDownMain_IsMinNeedlesModifiedByUser_Changed
    /// </summary>
    Table_TakeDownMain_IsMinNeedlesModifiedByUser_Changed,

    /// <summary>
    /// Table_TakeDownMain_IsMaxNeedlesModifiedByUser_Changed
    /// </summary>
    Table_TakeDownMain_IsMaxNeedlesModifiedByUser_Changed,

    /// <summary>
    /// Table_TakeDownMain_CombControl_Changed
    /// </summary>
    Table_TakeDownMain_CombControl_Changed,

    /// <summary>
    /// Table_TakeDownMain_Impulse_Changed
    /// </summary>
    Table_TakeDownMain_Impulse_Changed,

    /// <summary>
    /// Table_TakeDownMain_MaxNeedles_Changed
    /// </summary>
    Table_TakeDownMain_MaxNeedles_Changed,

    /// <summary>
    /// Table_TakeDownMain_MaxValue_Changed
    /// </summary>
    Table_TakeDownMain_MaxValue_Changed,

    /// <summary>
    /// Table_TakeDownMain_BeltAction_Changed
    /// </summary>
    Table_TakeDownMain_BeltAction_Changed,

    /// <summary>
    /// Table_TakeDownMain_BeltWbValue_Changed
    /// </summary>
    Table_TakeDownMain_BeltWbValue_Changed,

    /// <summary>
    /// Table_TakeDownMain_BeltRelieveValue_Changed
    /// </summary>
    Table_TakeDownMain_BeltRelieveValue_Changed,

    /// <summary>
    /// Table_TakeDownMain_MinNeedles_Changed
    /// </summary>
    Table_TakeDownMain_MinNeedles_Changed,

    /// <summary>
    /// Table_TakeDownMain_MinValue_Changed
    /// </summary>
    Table_TakeDownMain_MinValue_Changed,

    /// <summary>
    /// Table_TakeDownMain_StopMotionControl_Changed
    /// </summary>
    Table_TakeDownMain_StopMotionControl_Changed,

    /// <summary>
    /// Table_TakeDownMain_TurnBack_Changed
    /// </summary>
    Table_TakeDownMain_TurnBack_Changed,

    /// <summary>
    /// Table_TakeDownMain_Type_Changed
    /// </summary>
    Table_TakeDownMain_Type_Changed,

    /// <summary>
    /// Table_TakeDownMain_Value_Changed
    /// </summary>
    Table_TakeDownMain_Value_Changed,

    /// <summary>
    /// Table_YarnMeasureWheel_YarnCarrierKey_Changed
    /// </summary>
    Table_YarnMeasureWheel_YarnCarrierKey_Changed,

    /// <summary>
    /// Table_YarnMeasureWheel_Correction_Changed
    /// </summary>
    Table_YarnMeasureWheel_Correction_Changed,

    /// <summary>
    /// Table_Yarn_ImageKey_Changed
    /// </summary>
    Table_Yarn_ImageKey_Changed,

    /// <summary>
    /// Table_Yarn_YarnNumber_Changed
    /// </summary>
    Table_Yarn_YarnNumber_Changed,

    /// <summary>
    /// Table_Yarn_Vendor_Changed
    /// </summary>
    Table_Yarn_Vendor_Changed,

    /// <summary>
    /// Table_Yarn_Producer_Changed
    /// </summary>
    Table_Yarn_Producer_Changed,

    /// <summary>
    /// Table_Yarn_Composition_Changed
    /// </summary>
    Table_Yarn_Composition_Changed,

    /// <summary>
    /// Table_Yarn_ThreadsInYarn_Changed
    /// </summary>
    Table_Yarn_ThreadsInYarn_Changed,

    /// <summary>
    /// Table_Yarn_QualityUnit_Changed
    /// </summary>
    Table_Yarn_QualityUnit_Changed,

    /// <summary>
    /// Table_Yarn_Quality_Changed
    /// </summary>
    Table_Yarn_Quality_Changed,

    /// <summary>
    /// Table_YarnToColorAssignment_YarnKey_Changed
    /// </summary>
    Table_YarnToColorAssignment_YarnKey_Changed,

    /// <summary>
    /// Table_YarnToColorAssignment_ThreadCount_Changed
    /// </summary>
    Table_YarnToColorAssignment_ThreadCount_Changed,

    /// <summary>
    /// Table_YarnToColorAssignment_YarnId_Changed
    /// </summary>
    Table_YarnToColorAssignment_YarnId_Changed,

    /// <summary>
    /// Table_Yci_YciIndex_Changed
    /// </summary>
    Table_Yci_YciIndex_Changed,

    /// <summary>
    /// Table_Yci_CarriageSpeed_Changed
    /// </summary>
    Table_Yci_CarriageSpeed_Changed,

    /// <summary>
    /// Table_Yci_CarriageSpeedAutarkic_Changed
    /// </summary>
    Table_Yci_CarriageSpeedAutarkic_Changed,

    /// <summary>
    /// Table_Yci_CarriageSpeedReduction_Changed
    /// </summary>
    Table_Yci_CarriageSpeedReduction_Changed,

    /// <summary>
    /// Table_Yci_CorrectionValueLeft_Changed
    /// </summary>
    Table_Yci_CorrectionValueLeft_Changed,

    /// <summary>
    /// Table_Yci_CorrectionValueLowered_Changed
    /// </summary>
    Table_Yci_CorrectionValueLowered_Changed,

    /// <summary>
    /// Table_Yci_CorrectionValueRaised_Changed
    /// </summary>
    Table_Yci_CorrectionValueRaised_Changed,

    /// <summary>
    /// Table_Yci_CorrectionValueRight_Changed
    /// </summary>
    Table_Yci_CorrectionValueRight_Changed,

    /// <summary>
    /// Table_Yci_EngagingWidth_Changed
    /// </summary>
    Table_Yci_EngagingWidth_Changed,

    /// <summary>
    /// Table_Yci_HeightOffset_Changed
    /// </summary>
    Table_Yci_HeightOffset_Changed,

    /// <summary>
    /// Table_Yci_IntarsiaCorrectionValueLeft_Changed
    /// </summary>
    Table_Yci_IntarsiaCorrectionValueLeft_Changed,

    /// <summary>
    /// Table_Yci_IntarsiaCorrectionValueRight_Changed
    /// </summary>
    Table_Yci_IntarsiaCorrectionValueRight_Changed,

    /// <summary>
    /// Table_Yci_IsAutomaticAdjust_Changed
    /// </summary>
    Table_Yci_IsAutomaticAdjust_Changed,

    /// <summary>
    /// Table_YcTrack_ChangedTrackForTandemRight_Changed
    /// </summary>
    Table_YcTrack_ChangedTrackForTandemRight_Changed,

    /// <summary>
    /// Table_YcTrack_LeftSideForAllocationLocked_Changed
    /// </summary>
    Table_YcTrack_LeftSideForAllocationLocked_Changed,

    /// <summary>
    /// Table_YcTrack_RightSideForAllocationLocked_Changed
    /// </summary>
    Table_YcTrack_RightSideForAllocationLocked_Changed,

    /// <summary>
    /// Table_YcTrack_Track_Changed
    /// </summary>
    Table_YcTrack_Track_Changed,

    /// <summary>
    /// Table_YcTrack_TrackSplitPositionSen2_Changed
    /// </summary>
    Table_YcTrack_TrackSplitPositionSen2_Changed,

    /// <summary>
    /// Table_YcTrack_TrackSplitPositionSen3_Changed
    /// </summary>
    Table_YcTrack_TrackSplitPositionSen3_Changed,

    /// <summary>
    /// Table_YcTrack_TrackSplitPositionSen4_Changed
    /// </summary>
    Table_YcTrack_TrackSplitPositionSen4_Changed,

    /// <summary>
    /// Table_YcTrack_YcTrackEntryType_Changed
    /// </summary>
    Table_YcTrack_YcTrackEntryType_Changed,

    /// <summary>
    /// Table_Ydi_YdiIndex_Changed
    /// </summary>
    Table_Ydi_YdiIndex_Changed,

    /// <summary>
    /// Table_Ydi_PositionLeft_Changed
    /// </summary>
    Table_Ydi_PositionLeft_Changed,

    /// <summary>
    /// Table_Ydi_PositionRight_Changed
    /// </summary>
    Table_Ydi_PositionRight_Changed,

    /// <summary>
    /// Table_Ypi_YpiIndex_Changed
    /// </summary>
    Table_Ypi_YpiIndex_Changed,

    /// <summary>
    /// Table_Ypi_EngagingWidthLeft_Changed
    /// </summary>
    Table_Ypi_EngagingWidthLeft_Changed,

    /// <summary>
    /// Table_Ypi_EngagingWidthRight_Changed
    /// </summary>
    Table_Ypi_EngagingWidthRight_Changed,

    /// <summary>
    /// Table_Ypi_HeightOffsetToLeft_Changed
    /// </summary>
    Table_Ypi_HeightOffsetToLeft_Changed,

    /// <summary>
    /// Table_Ypi_HeightOffsetToRight_Changed
    /// </summary>
    Table_Ypi_HeightOffsetToRight_Changed,

    /// <summary>
    /// Table_Base_Description_Changed
    /// </summary>
    Table_Base_Description_Changed,

    /// <summary>
    /// Table_Base_Color_Changed
    /// </summary>
    Table_Base_Color_Changed,

    /// <summary>
    /// Table_Base_IsFavorite_Changed
    /// </summary>
    Table_Base_IsFavorite_Changed,

    /// <summary>
    /// Table_Base_IsOverwritable_Changed
    /// </summary>
    Table_Base_IsOverwritable_Changed,

    /// <summary>
    /// Table_Base_SortIndex_Changed
    /// </summary>
    Table_Base_SortIndex_Changed,

    /// <summary>
    /// Table_Base_UserTemplateKind_Changed
    /// </summary>
    Table_Base_UserTemplateKind_Changed,

    /// <summary>
    /// Table_Base_ItemType_Changed
    /// </summary>
    Table_Base_ItemType_Changed,

    /// <summary>
    /// Table_Base_Key_Changed
    /// </summary>
    Table_Base_Key_Changed,

    /// <summary>
    /// Table_Base_IsInSetup_Changed
    /// </summary>
    Table_Base_IsInSetup_Changed,

    /// <summary>
    /// Table_Base_IsUsedInSintralFunction_Changed
    /// </summary>
    Table_Base_IsUsedInSintralFunction_Changed,

    /// <summary>
    /// Table_KnittingRangePlacement_KnittingRangeTableItemKeys_Changed
    /// </summary>
    Table_KnittingRangePlacement_KnittingRangeTableItemKeys_Changed,

    /// <summary>
    /// Table_KnittingRangePlacement_YSteppingsInStitches_Changed
    /// </summary>
    Table_KnittingRangePlacement_YSteppingsInStitches_Changed,

    /// <summary>
    /// Table_KnittingRangePlacement_YSteppingsInCm_Changed
    /// </summary>
    Table_KnittingRangePlacement_YSteppingsInCm_Changed,

    /// <summary>
    /// Table_KnittingRangePlacement_YPositionInCm_Changed
    /// </summary>
    Table_KnittingRangePlacement_YPositionInCm_Changed,

    /// <summary>
    /// Table_KnittingRangePlacement_YPositionInStitches_Changed
    /// </summary>
    Table_KnittingRangePlacement_YPositionInStitches_Changed,

    /// <summary>
    /// Table_KnittingRangePlacement_CalculatedOffsetInCm_Changed
    /// </summary>
    Table_KnittingRangePlacement_CalculatedOffsetInCm_Changed,

    /// <summary>
    /// Table_KnittingRangePlacement_KnittingHeight_Changed
    /// </summary>
    Table_KnittingRangePlacement_KnittingHeight_Changed,

    /// <summary>
    /// Table_KnittingRangePlacement_Id_Changed
    /// </summary>
    Table_KnittingRangePlacement_Id_Changed,

    /// <summary>
    /// Table_KnittingRangePlacement_IsInside_Changed
    /// </summary>
    Table_KnittingRangePlacement_IsInside_Changed,

    /// <summary>
    /// Table_KnittingRangePlacement_IsRoundedOnTours_Changed
    /// </summary>
    Table_KnittingRangePlacement_IsRoundedOnTours_Changed,

    /// <summary>
    /// Table_KnittingRangePlacement_KnittingRangeTableItemKey_Changed
    /// </summary>
    Table_KnittingRangePlacement_KnittingRangeTableItemKey_Changed,

    /// <summary>
    /// Table_KnittingRangePlacement_OffsetStitchesToReferencePoint_Changed
    /// </summary>
    Table_KnittingRangePlacement_OffsetStitchesToReferencePoint_Changed,

    /// <summary>
    /// Table_KnittingRangePlacement_OffsetToReferencePoint_Changed
    /// </summary>
    Table_KnittingRangePlacement_OffsetToReferencePoint_Changed,

    /// <summary>
    /// Table_KnittingRangePlacement_ShapeMarkKey_Changed
    /// </summary>
    Table_KnittingRangePlacement_ShapeMarkKey_Changed,

    /// <summary>
    /// Table_KnittingRangePlacement_IsHeightNegativeError_Changed
    /// </summary>
    Table_KnittingRangePlacement_IsHeightNegativeError_Changed,

    /// <summary>
    /// Table_KnittingRangePlacement_ZIndex_Changed
    /// </summary>
    Table_KnittingRangePlacement_ZIndex_Changed,

    /// <summary>
    /// Table_MeasurementOrFormula_ShapeTypeControlId_Changed
    /// </summary>
    Table_MeasurementOrFormula_ShapeTypeControlId_Changed,

    /// <summary>
    /// Table_SizeSpecificMeasurementOrFormula_LengthInCm_Changed
    /// </summary>
    Table_SizeSpecificMeasurementOrFormula_LengthInCm_Changed,

    /// <summary>
    /// Table_SizeSpecificMeasurementOrFormula_ShapeSizeId_Changed
    /// </summary>
    Table_SizeSpecificMeasurementOrFormula_ShapeSizeId_Changed,

    /// <summary>
    /// Table_PositionInfoBase_AbsolutePositionInStitches_Changed
    /// </summary>
    Table_PositionInfoBase_AbsolutePositionInStitches_Changed,

    /// <summary>
    /// Table_PositionInfoBase_IsAbsolutePositionXFixedForGroupMove_Changed
    /// </summary>
    Table_PositionInfoBase_IsAbsolutePositionXFixedForGroupMove_Changed,

    /// <summary>
    /// Table_PositionInfoBase_IsAbsolutePositionYFixedForGroupMove_Changed
    /// </summary>
    Table_PositionInfoBase_IsAbsolutePositionYFixedForGroupMove_Changed,

    /// <summary>
    /// Table_PositionInfoBase_GroupPositionInPercentage_Changed
    /// </summary>
    Table_PositionInfoBase_GroupPositionInPercentage_Changed,

    /// <summary>
    /// Table_PositionInfoBase_AbsolutePositionInCm_Changed
    /// </summary>
    Table_PositionInfoBase_AbsolutePositionInCm_Changed,

    /// <summary>
    /// Table_PositionInfoBase_AbsolutePositionInternalInCm_Changed
    /// </summary>
    Table_PositionInfoBase_AbsolutePositionInternalInCm_Changed,

    /// <summary>
    /// Table_PositionInfoBase_GradingPointKey_Changed
    /// </summary>
    Table_PositionInfoBase_GradingPointKey_Changed,

    /// <summary>
    /// Table_PositionInfoBase_IsAbsolutePositionXFixedAllSizes_Changed
    /// </summary>
    Table_PositionInfoBase_IsAbsolutePositionXFixedAllSizes_Changed,

    /// <summary>
    /// Table_PositionInfoBase_IsAbsolutePositionXMovedInternal_Changed
    /// </summary>
    Table_PositionInfoBase_IsAbsolutePositionXMovedInternal_Changed,

    /// <summary>
    /// Table_PositionInfoBase_IsAbsolutePositionYFixedAllSizes_Changed
    /// </summary>
    Table_PositionInfoBase_IsAbsolutePositionYFixedAllSizes_Changed,

    /// <summary>
    /// Table_PositionInfoBase_IsAbsolutePositionYMovedInternal_Changed
    /// </summary>
    Table_PositionInfoBase_IsAbsolutePositionYMovedInternal_Changed,

    /// <summary>
    /// Table_PositionInfoBase_LastAbsolutePositionInCm_Changed
    /// </summary>
    Table_PositionInfoBase_LastAbsolutePositionInCm_Changed,

    /// <summary>
    /// Table_PositionInfoBase_TargetPositionInCm_Changed
    /// </summary>
    Table_PositionInfoBase_TargetPositionInCm_Changed,

    /// <summary>
    /// Table_StitchLengthGroup_TableStitchLengthKeys_Changed
    /// </summary>
    Table_StitchLengthGroup_TableStitchLengthKeys_Changed,

    /// <summary>
    /// Table_StitchLengthGroup_MmCorrectionValue_Changed
    /// </summary>
    Table_StitchLengthGroup_MmCorrectionValue_Changed,

    /// <summary>
    /// Table_StitchLengthGroup_NpCorrectionValue_Changed
    /// </summary>
    Table_StitchLengthGroup_NpCorrectionValue_Changed,

    /// <summary>
    /// Table_StitchLengthGroup_NpgkIndex_Changed
    /// </summary>
    Table_StitchLengthGroup_NpgkIndex_Changed,

    /// <summary>
    /// KnittingElement_MetaData_Color_Changed
    /// </summary>
    KnittingElement_MetaData_Color_Changed,

    /// <summary>
    /// KnittingElement_MetaData_FabricType_Changed
    /// </summary>
    KnittingElement_MetaData_FabricType_Changed,

    /// <summary>
    /// KnittingElement_MetaData_Name_Changed
    /// </summary>
    KnittingElement_MetaData_Name_Changed,

    /// <summary>
    /// KnittingElement_MetaData_IsAttribTransfer1x1_Changed
    /// </summary>
    KnittingElement_MetaData_IsAttribTransfer1x1_Changed,

    /// <summary>
    /// KnittingElement_MetaData_IsAttribTransferSurrounding_Changed
    /// </summary>
    KnittingElement_MetaData_IsAttribTransferSurrounding_Changed,

    /// <summary>
    /// KnittingElement_MetaData_IsAttribKwTransferLayerSeparation_Changed
    /// </summary>
    KnittingElement_MetaData_IsAttribKwTransferLayerSeparation_Changed,

    /// <summary>
    /// KnittingElement_MetaData_IsAttribKwNoMoveOverLayers_Changed
    /// </summary>
    KnittingElement_MetaData_IsAttribKwNoMoveOverLayers_Changed,

    /// <summary>
    /// KnittingElement_MetaData_IsAttribCombineCastOffAndTransfer_Changed
    /// </summary>
    KnittingElement_MetaData_IsAttribCombineCastOffAndTransfer_Changed,

    /// <summary>
    /// KnittingElement_MetaData_Description_Changed
    /// </summary>
    KnittingElement_MetaData_Description_Changed,

    /// <summary>
    /// KnittingElement_IsMultiGaugeModule_Changed
    /// </summary>
    KnittingElement_IsMultiGaugeModule_Changed,

    /// <summary>
    /// KnittingElement_IsWarpColorArrangementModule_Changed
    /// </summary>
    KnittingElement_IsWarpColorArrangementModule_Changed,

    /// <summary>
    /// KnittingElement_KnittingElementSubType_Changed
    /// </summary>
    KnittingElement_KnittingElementSubType_Changed,

    /// <summary>
    /// KnittingElement_KnittingElementType_Changed
    /// </summary>
    KnittingElement_KnittingElementType_Changed,

    /// <summary>
    /// KnittingElement_RegionColor_Changed
    /// </summary>
    KnittingElement_RegionColor_Changed,

    /// <summary>
    /// Table_MultiSystemColor_MultiSystemKnitting_Even
    /// </summary>
    Table_MultiSystemColor_MultiSystemKnitting_Even,

    /// <summary>
    /// Table_MultiSystemColor_MultiSystemKnitting_Optimized
    /// </summary>
    Table_MultiSystemColor_MultiSystemKnitting_Optimized,
    /// <summary>
    /// YarnArea_FilledWithYcDefinitionColor
    /// </summary>
    YarnArea_FilledWithYcDefinitionColor,
    #endregion Generated Transaction Ids
    /// <summary>
    /// only for use of startup component
    /// </summary>
    __ID_RANGE_SPECIAL_USAGE__ = 90000,

    /// <summary>
    /// UnNamed
    /// </summary>
    UnNamed,

    /// <summary>
    /// UnitTest Id
    /// </summary>
    UnitTest,

    /// <summary>
    /// RemoveStitchLengthGroupsFromSelection
    /// </summary>
    Table_StitchLengthGroup_RemoveStitchLengthGroupsFromSelection,

    /// <summary>
    /// AddStitchLengthGroupsFromSelection
    /// </summary>
    Table_StitchLengthGroup_AddStitchLengthGroupsFromSelection,

    /// <summary>
    /// Table_HoldDown_IsRightRearAngleEmpty_Changed
    /// </summary>
    Table_HoldDown_IsRightRearAngleEmpty_Changed,

    /// <summary>
    /// Table_HoldDown_RightRearAngle_Changed
    /// </summary>
    Table_HoldDown_RightRearAngle_Changed,

    /// <summary>
    /// Table_HoldDown_LeftFrontAngle_Changed
    /// </summary>
    Table_HoldDown_LeftFrontAngle_Changed,

    /// <summary>
    /// Table_HoldDown_IsLeftFrontAngleEmpty_Changed
    /// </summary>
    Table_HoldDown_IsLeftFrontAngleEmpty_Changed,

    /// <summary>
    /// Table_HoldDown_LeftRearAngle_Changed
    /// </summary>
    Table_HoldDown_LeftRearAngle_Changed,

    /// <summary>
    /// Table_HoldDown_IsLeftRearAngleEmpty_Changed
    /// </summary>
    Table_HoldDown_IsLeftRearAngleEmpty_Changed,

    /// <summary>
    /// Table_HoldDown_RightFrontAngle_Changed
    /// </summary>
    Table_HoldDown_RightFrontAngle_Changed,

    /// <summary>
    /// Table_HoldDown_IsRightFrontAngleEmpty_Changed
    /// </summary>
    Table_HoldDown_IsRightFrontAngleEmpty_Changed,

    /// <summary>
    /// Table_HoldDown_HDIndex_Changed
    /// </summary>
    Table_HoldDown_HDIndex_Changed,

    /// <summary>
    /// Table_HoldDown_UserTemplateKind_Changed
    /// </summary>
    Table_HoldDown_UserTemplateKind_Changed,

    /// <summary>
    /// Table_Base_IsMarkedAsError_Changed
    /// </summary>
    Table_Base_IsMarkedAsError_Changed,

    /// <summary>
    /// Table_Yc_ClampUnit_Changed
    /// </summary>
    Table_Yc_ClampUnit_Changed,

    /// <summary>
    /// Table_ShapeMark_MirrorKind_Changed
    /// </summary>
    Table_ShapeMark_MirrorKind_Changed,

    /// <summary>
    /// Table_ShapeMark_Name_Changed
    /// </summary>
    Table_ShapeMark_Name_Changed,

    /// <summary>
    /// TableItem_ShapeMark_CenterContent
    /// </summary>
    TableItem_ShapeMark_CenterContent,

    /// <summary>
    /// SelectEvidenceMessage
    /// </summary>
    SelectEvidenceMessage,

    /// <summary>
    /// DefaultShapeLine_MultiStepNarrowingShapeNarrowingLook_Changed
    /// </summary>
    DefaultShapeLine_MultiStepNarrowingShapeNarrowingLook_Changed,

    /// <summary>
    /// DefaultShapeLine_MultiStepNarrowingShapeOverlapWidthNarrowing_Changed
    /// </summary>
    DefaultShapeLine_MultiStepNarrowingShapeOverlapWidthNarrowing_Changed,

    /// <summary>
    /// DefaultShapeLine_BindingOffFromStepWidth_Changed
    /// </summary>
    DefaultShapeLine_BindingOffFromStepWidth_Changed,

    /// <summary>
    /// DefaultShapeLine_BindOffKnittingElement_Changed
    /// </summary>
    DefaultShapeLine_BindOffKnittingElement_Changed,

    /// <summary>
    /// DefaultShapeLine_FadeOutFillingUnionKeyOrId_Changed
    /// </summary>
    DefaultShapeLine_FadeOutFillingUnionKeyOrId_Changed,

    /// <summary>
    /// DefaultShapeLine_FadeOutWidth_Changed
    /// </summary>
    DefaultShapeLine_FadeOutWidth_Changed,

    /// <summary>
    /// DefaultShapeLine_FadeOutJacquardFillingUnionKeyOrId_Changed
    /// </summary>
    DefaultShapeLine_FadeOutJacquardFillingUnionKeyOrId_Changed,

    /// <summary>
    /// DefaultShapeLine_FadeOutJacquardWidth_Changed
    /// </summary>
    DefaultShapeLine_FadeOutJacquardWidth_Changed,

    /// <summary>
    /// DefaultShapeLine_MultiStepNarrowingFillingUnionKeyOrId_Changed
    /// </summary>
    DefaultShapeLine_MultiStepNarrowingFillingUnionKeyOrId_Changed,

    /// <summary>
    /// DefaultShapeLine_MultiStepWideningFillingUnionKeyOrId_Changed
    /// </summary>
    DefaultShapeLine_MultiStepWideningFillingUnionKeyOrId_Changed,

    /// <summary>
    /// DefaultShapeLine_NarrowingFillingUnionKeyOrId_Changed
    /// </summary>
    DefaultShapeLine_NarrowingFillingUnionKeyOrId_Changed,

    /// <summary>
    /// DefaultShapeLine_NarrowingIncrease_Changed
    /// </summary>
    DefaultShapeLine_NarrowingIncrease_Changed,

    /// <summary>
    /// DefaultShapeLine_NarrowingShapeNarrowingLook_Changed
    /// </summary>
    DefaultShapeLine_NarrowingShapeNarrowingLook_Changed,

    /// <summary>
    /// DefaultShapeLine_NarrowingWidth_Changed
    /// </summary>
    DefaultShapeLine_NarrowingWidth_Changed,

    /// <summary>
    /// DefaultShapeLine_StitchLengthBorderWidthFront_Changed
    /// </summary>
    DefaultShapeLine_StitchLengthBorderWidthFront_Changed,

    /// <summary>
    /// DefaultShapeLine_StitchLengthBorderWidthRear_Changed
    /// </summary>
    DefaultShapeLine_StitchLengthBorderWidthRear_Changed,

    /// <summary>
    /// DefaultShapeLine_StitchLengthBorderKeyFront_Changed
    /// </summary>
    DefaultShapeLine_StitchLengthBorderKeyFront_Changed,

    /// <summary>
    /// DefaultShapeLine_StitchLengthBorderKeyRear_Changed
    /// </summary>
    DefaultShapeLine_StitchLengthBorderKeyRear_Changed,

    /// <summary>
    /// DefaultShapeLine_SteppingWidthNarrowing_Changed
    /// </summary>
    DefaultShapeLine_SteppingWidthNarrowing_Changed,

    /// <summary>
    /// DefaultShapeLine_SteppingWidthWidening_Changed
    /// </summary>
    DefaultShapeLine_SteppingWidthWidening_Changed,

    /// <summary>
    /// DefaultShapeLine_RibType_Changed
    /// </summary>
    DefaultShapeLine_RibType_Changed,

    /// <summary>
    /// DefaultShapeLine_WideningFillingUnionKeyOrId_Changed
    /// </summary>
    DefaultShapeLine_WideningFillingUnionKeyOrId_Changed,

    /// <summary>
    /// DefaultShapeLine_WideningIncrease_Changed
    /// </summary>
    DefaultShapeLine_WideningIncrease_Changed,

    /// <summary>
    /// DefaultShapeLine_WideningShapeOverlapWidthWidening_Changed
    /// </summary>
    DefaultShapeLine_WideningShapeOverlapWidthWidening_Changed,

    /// <summary>
    /// DefaultShapeLine_WideningWidth_Changed
    /// </summary>
    DefaultShapeLine_WideningWidth_Changed,

    /// <summary>
    /// MultiStepWidening_FillingUnionKeyOrId_Changed
    /// </summary>
    MultiStepWidening_FillingUnionKeyOrId_Changed,

    /// <summary>
    /// MultiStepWideningItem_ShapeOverlapWidthWidening_Changed
    /// </summary>
    MultiStepWideningItem_ShapeOverlapWidthWidening_Changed,

    /// <summary>
    /// MultiStepWideningItem_Index_Changed
    /// </summary>
    MultiStepWideningItem_Index_Changed,

    /// <summary>
    /// MultiStepWideningItem_Distance_Changed
    /// </summary>
    MultiStepWideningItem_Distance_Changed,

    /// <summary>
    /// MultiStepNarrowing_FillingUnionKeyOrId_Changed
    /// </summary>
    MultiStepNarrowing_FillingUnionKeyOrId_Changed,

    /// <summary>
    /// MultiStepNarrowing_PleatDistance_Changed
    /// </summary>
    MultiStepNarrowing_PleatDistance_Changed,

    /// <summary>
    /// MultiStepNarrowing_PleatNumber_Changed
    /// </summary>
    MultiStepNarrowing_PleatNumber_Changed,

    /// <summary>
    /// MultiStepNarrowing_ShapeNarrowingLook_Changed
    /// </summary>
    MultiStepNarrowing_ShapeNarrowingLook_Changed,

    /// <summary>
    /// MultiStepNarrowing_ShapeOverlapWidthNarrowing_Changed
    /// </summary>
    MultiStepNarrowing_ShapeOverlapWidthNarrowing_Changed,

    /// <summary>
    /// MultiStepNarrowing_PleatOverlap_Changed
    /// </summary>
    MultiStepNarrowing_PleatOverlap_Changed,

    /// <summary>
    /// MultiStepNarrowing_SpikeDistance_Changed
    /// </summary>
    MultiStepNarrowing_SpikeDistance_Changed,

    /// <summary>
    /// MultiStepNarrowing_SpikeDistanceToCenter_Changed
    /// </summary>
    MultiStepNarrowing_SpikeDistanceToCenter_Changed,

    /// <summary>
    /// MultiStepNarrowing_SpikeRibWidth_Changed
    /// </summary>
    MultiStepNarrowing_SpikeRibWidth_Changed,

    /// <summary>
    /// MultiStepNarrowing_SpikeType_Changed
    /// </summary>
    MultiStepNarrowing_SpikeType_Changed,

    /// <summary>
    /// MultiStepNarrowing_StepAutoMoveMode_Changed
    /// </summary>
    MultiStepNarrowing_StepAutoMoveMode_Changed,

    /// <summary>
    /// CurveParameter_Recalculate_MultiStepNarrowingSteps
    /// </summary>
    CurveParameter_Recalculate_MultiStepNarrowingSteps,

    /// <summary>
    /// Table_Yc_YarnCarrierSintralName_Changed
    /// </summary>
    Table_Yc_YarnCarrierSintralName_Changed,

    /// <summary>
    /// Table_Jacquard_NetPickupBlockKnittingElement_Changed
    /// </summary>
    Table_Jacquard_NetPickupBlockKnittingElement_Changed,

    /// <summary>
    /// Table_Jacquard_NetEndBlockKnittingElement_Changed
    /// </summary>
    Table_Jacquard_NetEndBlockKnittingElement_Changed,

    /// <summary>
    /// Table_Jacquard_NetPickupIntarsiaKnittingElement_Changed
    /// </summary>
    Table_Jacquard_NetPickupIntarsiaKnittingElement_Changed,

    /// <summary>
    /// Table_Jacquard_NetPickupBlockColorKey_Changed
    /// </summary>
    Table_Jacquard_NetPickupBlockColorKey_Changed,

    /// <summary>
    /// Table_Jacquard_NetEndBlockColorKey_Changed
    /// </summary>
    Table_Jacquard_NetEndBlockColorKey_Changed,

    /// <summary>
    /// Table_TakeDownMain_IsMinValueModifiedByUser_Changed
    /// </summary>
    Table_TakeDownMain_IsMinValueModifiedByUser_Changed,

    /// <summary>
    /// Table_TakeDownMain_IsMaxValueModifiedByUser_Changed
    /// </summary>
    Table_TakeDownMain_IsMaxValueModifiedByUser_Changed,

    /// <summary>
    /// Table_PlatingColor_Color5Key_Changed
    /// </summary>
    Table_PlatingColor_Color5Key_Changed,

    /// <summary>
    /// Table_PlatingColor_Color6Key_Changed
    /// </summary>
    Table_PlatingColor_Color6Key_Changed,

    /// <summary>
    /// Table_PlatingColor_Color7Key_Changed
    /// </summary>
    Table_PlatingColor_Color7Key_Changed,

    /// <summary>
    /// Table_PlatingColor_Color8Key_Changed
    /// </summary>
    Table_PlatingColor_Color8Key_Changed,

    /// <summary>
    /// Table_PlatingColor_Ypi5Key_Changed
    /// </summary>
    Table_PlatingColor_Ypi5Key_Changed,

    /// <summary>
    /// Table_PlatingColor_Ypi6Key_Changed
    /// </summary>
    Table_PlatingColor_Ypi6Key_Changed,

    /// <summary>
    /// Table_PlatingColor_Ypi7Key_Changed
    /// </summary>
    Table_PlatingColor_Ypi7Key_Changed,

    /// <summary>
    /// Table_PlatingColor_Ypi8Key_Changed
    /// </summary>
    Table_PlatingColor_Ypi8Key_Changed,

    /// <summary>
    /// Table_PlatingColor_PresserFootType_Changed
    /// </summary>
    Table_PlatingColor_PresserFootType_Changed,

    /// <summary>
    /// Table_PlatingColor_WeftYarnFlags1_Changed
    /// </summary>
    Table_PlatingColor_WeftYarnFlags1_Changed,

    /// <summary>
    /// Table_PlatingColor_WeftYarnFlags2_Changed
    /// </summary>
    Table_PlatingColor_WeftYarnFlags2_Changed,

    /// <summary>
    /// Table_PlatingColor_WeftYarnFlags3_Changed
    /// </summary>
    Table_PlatingColor_WeftYarnFlags3_Changed,

    /// <summary>
    /// Table_PlatingColor_WeftYarnFlags4_Changed
    /// </summary>
    Table_PlatingColor_WeftYarnFlags4_Changed,

    /// <summary>
    /// Table_PlatingColor_WeftYarnFlags5_Changed
    /// </summary>
    Table_PlatingColor_WeftYarnFlags5_Changed,

    /// <summary>
    /// Table_PlatingColor_WeftYarnFlags6_Changed
    /// </summary>
    Table_PlatingColor_WeftYarnFlags6_Changed,

    /// <summary>
    /// Table_PlatingColor_WeftYarnFlags7_Changed
    /// </summary>
    Table_PlatingColor_WeftYarnFlags7_Changed,

    /// <summary>
    /// Table_PlatingColor_WeftYarnFlags8_Changed
    /// </summary>
    Table_PlatingColor_WeftYarnFlags8_Changed,

    /// <summary>
    /// Table_PresserFootCorrection_WPresserFootDownCorrectionNic32_Changed
    /// </summary>
    Table_PresserFootCorrection_WPresserFootDownCorrectionNic32_Changed,

    /// <summary>
    /// Table_PresserFootCorrection_WPresserFootUpCorrectionNic32_Changed
    /// </summary>
    Table_PresserFootCorrection_WPresserFootUpCorrectionNic32_Changed,

    /// <summary>
    /// Table_PresserFootCorrection_EPresserFootDownCorrectionNic32_Changed
    /// </summary>
    Table_PresserFootCorrection_EPresserFootDownCorrectionNic32_Changed,

    /// <summary>
    /// Table_PresserFootCorrection_EPresserFootUpCorrectionNic32_Changed
    /// </summary>
    Table_PresserFootCorrection_EPresserFootUpCorrectionNic32_Changed,

    /// <summary>
    /// Table_PresserFootCorrection_EsciIndex_Changed
    /// </summary>
    Table_PresserFootCorrection_EsciIndex_Changed,

    /// <summary>
    /// Table_SinglePatternGroup_SortIndex_Changed
    /// </summary>
    Table_SinglePatternGroup_SortIndex_Changed,

    /// <summary>
    /// Table_SinglePatternGroup_Name_Changed
    /// </summary>
    Table_SinglePatternGroup_Name_Changed,

    /// <summary>
    /// Float_Jacquard_Check
    /// </summary>
    Float_Jacquard_Check,

    /// <summary>
    /// Ikat_Check
    /// </summary>
    Ikat_Check,

    /// <summary>
    /// StateData_ResizePattern
    /// </summary>
    StateData_ResizePattern,

    /// <summary>
    /// SingleShape_ResizeShape
    /// </summary>
    SingleShape_ResizeShape,

    /// <summary>
    /// SingleShape_CreateSingleShapeFromPattern
    /// </summary>
    SingleShape_CreateSingleShapeFromPattern,

    /// <summary>
    /// SingleShape_AddMissingShapeSymbols
    /// </summary>
    SingleShape_AddMissingShapeSymbols,

    /// <summary>
    /// ModuleArrangement_CompleteMissingNaColors
    /// </summary>
    ModuleArrangement_CompleteMissingNaColors,

    /// <summary>
    /// StateData_JacquardBorderBlock
    /// </summary>
    StateData_JacquardBorderBlock,

    /// <summary>
    /// StateData_JacquardBorderIntarsia
    /// </summary>
    StateData_JacquardBorderIntarsia,

    /// <summary>
    /// Table_MultiSystemColor_Color5Key_Changed
    /// </summary>
    Table_MultiSystemColor_Color5Key_Changed,

    /// <summary>
    /// Table_MultiSystemColor_Color6Key_Changed
    /// </summary>
    Table_MultiSystemColor_Color6Key_Changed,

    /// <summary>
    /// StateData_ChangeYcColors
    /// </summary>
    StateData_ChangeYcColors,

    /// <summary>
    /// Table_Color_ResetColorPalette
    /// </summary>
    Table_Color_ResetColorPalette,

    /// <summary>
    /// Table_Color_LoadColorPalette
    /// </summary>
    Table_Color_LoadColorPalette,

    /// <summary>
    /// CommmentData_ItemChanged
    /// </summary>
    CommmentData_ItemChanged,

    /// <summary>
    /// StateData_AssignColorArrangements
    /// </summary>
    StateData_AssignColorArrangements,

    /// <summary>
    /// DesignStateData_CreateFinishingState
    /// </summary>
    DesignStateData_CreateFinishingState,

    /// <summary>
    /// DesignStateData_RemoveFinishingState
    /// </summary>
    DesignStateData_RemoveFinishingState,

    /// <summary>
    /// StateData_AddComment
    /// </summary>
    StateData_AddComment,

    /// <summary>
    /// StateData_RemoveComment
    /// </summary>
    StateData_RemoveComment,

    /// <summary>
    /// StateData_CommentData_SetOffset
    /// </summary>
    StateData_CommentData_SetOffset,

    /// <summary>
    /// StateData_CommentData_ResetOffset
    /// </summary>
    StateData_CommentData_ResetOffset,

    /// <summary>
    /// StateData_CommentData_Text
    /// </summary>
    StateData_CommentData_Text,

    /// <summary>
    /// SinglePattern_CreateRasterFormFromLineShape
    /// </summary>
    SinglePattern_CreateRasterFormFromLineShape,

    /// <summary>
    /// StateData_UpdateRasterFormData_Increase
    /// </summary>
    StateData_UpdateRasterFormData_Increase,

    /// <summary>
    /// StateData_UpdateRasterFormData_Decrease
    /// </summary>
    StateData_UpdateRasterFormData_Decrease,

    /// <summary>
    /// StateData_UpdateRasterFormData_Absolut
    /// </summary>
    StateData_UpdateRasterFormData_Absolut,
    
    /// <summary>
    /// StateData_UpdateRasterFormData
    /// </summary>
    StateData_UpdateRasterFormData,

    /// <summary>
    /// YarnElementCollection_Add
    /// </summary>
    YarnElementCollection_Add,

    /// <summary>
    /// YarnElementCollection_Remove
    /// </summary>
    YarnElementCollection_Remove,

    /// <summary>
    /// YarnElementCollection_Replace
    /// </summary>
    YarnElementCollection_Replace,

    /// <summary>
    /// McJacquardPatternElement_JacquardStartLine
    /// </summary>
    McJacquardPatternElement_JacquardStartLine,

    /// <summary>
    /// McJacquardPatternElement_JacquardEndLine
    /// </summary>
    McJacquardPatternElement_JacquardEndLine,

    /// <summary>
    /// McJacquardPatternElement_JacquardUseEndingLine
    /// </summary>
    McJacquardPatternElement_JacquardUseEndingLine,

    /// <summary>
    /// McJacquardPatternElement_JacquardStepWidth
    /// </summary>
    McJacquardPatternElement_JacquardStepWidth,

    /// <summary>
    /// Kw_Delete_Suspend_Rows
    /// </summary>
    Kw_Delete_Suspend_Rows,

    /// <summary>
    /// MultiStepNarrowing_JagNeedlesWithoutSlope_Changed
    /// </summary>
    MultiStepNarrowing_JagNeedlesWithoutSlope_Changed,

    /// <summary>
    /// MultiStepNarrowing_IsAutomatic_Changed
    /// </summary>
    MultiStepNarrowing_IsAutomatic_Changed,

    /// <summary>
    /// MultiStepNarrowing_IsHitTargetPointExactly_Changed
    /// </summary>
    MultiStepNarrowing_IsHitTargetPointExactly_Changed,

    /// <summary>
    /// MultiStepNarrowing_IsJagNarrowingsAtTheOutside_Changed
    /// </summary>
    MultiStepNarrowing_IsJagNarrowingsAtTheOutside_Changed,

    /// <summary>
    /// MultiStepNarrowing_FillingPatternElementKeyOrId_Changed
    /// </summary>
    MultiStepNarrowing_FillingPatternElementKeyOrId_Changed,

    /// <summary>
    /// MultiRenaming_RenameItems
    /// </summary>
    MultiRenaming_RenameItems,

    /// <summary>
    /// YarnElementColorCombinationCollection_Add
    /// </summary>
    YarnElementColorCombinationCollection_Add,

    /// <summary>
    /// YarnElementColorCombinationCollection_Remove
    /// </summary>
    YarnElementColorCombinationCollection_Remove,

    /// <summary>
    /// Table_Ycli_CorrectionValueHorizontalLeft_Changed
    /// </summary>
    Table_Ycli_CorrectionValueHorizontalLeft_Changed,

    /// <summary>
    /// Table_Ycli_CorrectionValueHorizontalRight_Changed
    /// </summary>
    Table_Ycli_CorrectionValueHorizontalRight_Changed,

    /// <summary>
    /// Table_Ycli_CorrectionValueVertical_Changed
    /// </summary>
    Table_Ycli_CorrectionValueVertical_Changed,

    /// <summary>
    /// Table_Ycli_CorrectionValueVerticalLayingStart_Changed
    /// </summary>
    Table_Ycli_CorrectionValueVerticalLayingStart_Changed,

    /// <summary>
    /// Table_Ycli_CorrectionValueVerticalLayingEnd_Changed
    /// </summary>
    Table_Ycli_CorrectionValueVerticalLayingEnd_Changed,

    /// <summary>
    /// Table_Ycli_CorrectionSwing_Changed
    /// </summary>
    Table_Ycli_CorrectionSwing_Changed,

    /// <summary>
    /// Table_Ycli_CorrectionSwingLayingStart_Changed
    /// </summary>
    Table_Ycli_CorrectionSwingLayingStart_Changed,

    /// <summary>
    /// Table_Ycli_CorrectionSwingLayingEnd_Changed
    /// </summary>
    Table_Ycli_CorrectionSwingLayingEnd_Changed,

    /// <summary>
    /// Table_Ycli_AutarcicSpeed_Changed
    /// </summary>
    Table_Ycli_AutarcicSpeed_Changed,

    /// <summary>
    /// Table_Ycli_YcliIndex_Changed
    /// </summary>
    Table_Ycli_YcliIndex_Changed,

    /// <summary>
    /// Table_Jacquard_JacquardSystemWorkflow_Changed
    /// </summary>
    Table_Jacquard_JacquardSystemWorkflow_Changed,

    /// <summary>
    /// KnittingElement_MetaData_IsConnectionPointsHandledTogether_Changed
    /// </summary>
    KnittingElement_MetaData_IsConnectionPointsHandledTogether_Changed,

    /// <summary>
    /// Shape_CombineShapeLines
    /// </summary>
    Shape_CombineShapeLines,

    /// <summary>
    /// KnittingElement_IsCastOffDelayedForBindOffModules_Changed
    /// </summary>
    KnittingElement_IsCastOffDelayedForBindOffModules_Changed,

    /// <summary>
    /// KnittingElement_CastOffDelayedPatternRows_Changed
    /// </summary>
    KnittingElement_CastOffDelayedPatternRows_Changed,

    /// <summary>
    /// Table_Base_LocalizerName_Changed
    /// </summary>
    Table_Base_LocalizerName_Changed,

    /// <summary>
    /// Argyle_UnNamed
    /// </summary>
    Argyle_UnNamed,

    /// <summary>
    /// Argyle_DiamondColorValue
    /// </summary>
    Argyle_DiamondColorValue,

    /// <summary>
    /// Argyle_RepeatWidth
    /// </summary>
    Argyle_RepeatWidth,

    /// <summary>
    /// Argyle_RepeatCount
    /// </summary>
    Argyle_RepeatCount,

    /// <summary>
    /// Argyle_Distance
    /// </summary>
    Argyle_Distance,

    /// <summary>
    /// Argyle_DiamondStepping
    /// </summary>
    Argyle_DiamondStepping,

    /// <summary>
    /// Argyle_UseFancyStitch
    /// </summary>
    Argyle_UseFancyStitch,

    /// <summary>
    /// Argyle_UseRightSideFancyStitchesColor
    /// </summary>
    Argyle_UseRightSideFancyStitchesColor,

    /// <summary>
    /// Argyle_FillingNeedleActions
    /// </summary>
    Argyle_FillingNeedleActions,

    /// <summary>
    /// Argyle_FillingColorKey
    /// </summary>
    Argyle_FillingColorKey,

    /// <summary>
    /// Argyle_FillingModule
    /// </summary>
    Argyle_FillingModule,

    /// <summary>
    /// Argyle_FancyStitchNeedleActions
    /// </summary>
    Argyle_FancyStitchNeedleActions,

    /// <summary>
    /// Argyle_FancyStitchColorKey
    /// </summary>
    Argyle_FancyStitchColorKey,

    /// <summary>
    /// Argyle_FancyStitchModule
    /// </summary>
    Argyle_FancyStitchModule,

    /// <summary>
    /// Argyle_DiamondContourValue
    /// </summary>
    Argyle_DiamondContourValue,

    /// <summary>
    /// Argyle_OffsetFancyStitch
    /// </summary>
    Argyle_OffsetFancyStitch,

    /// <summary>
    /// Argyle_FancyStitchBreakElementKeyOrId
    /// </summary>
    Argyle_FancyStitchBreakElementKeyOrId,

    /// <summary>
    /// Argyle_YarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid
    /// </summary>
    Argyle_YarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid,

    /// <summary>
    /// Argyle_ResetDialog
    /// </summary>
    Argyle_ResetDialog,

    /// <summary>
    /// Argyle_DeactivateFancyStitch
    /// </summary>
    Argyle_DeactivateFancyStitch,

    /// <summary>
    /// Argyle_SetColor
    /// </summary>
    Argyle_SetColor,

    /// <summary>
    /// Argyle_ResetColors
    /// </summary>
    Argyle_ResetColors,

    /// <summary>
    /// Argyle_Initialized
    /// </summary>
    Argyle_Initialized,

    /// <summary>
    /// Argyle_DeactivateFancyModule
    /// </summary>
    Argyle_DeactivateFancyModule,

    #region Named by their callers
    // Transaction ids that the callers name; each counts on from the last member above.
    ActionDefault,
    AddColor1KeyId,
    AddColor2KeyId,
    AddColor3KeyId,
    AddColor4KeyId,
    AddColor5KeyId,
    AddColor6KeyId,
    AddIsAutomaticPlatingColor,
    AddItemFromTableMultiSystemColor,
    AddPlatingColor,
    AddPlatingColorColor5,
    AddPlatingColorColor6,
    AddPlatingColorColor7,
    AddPlatingColorColor8,
    AddPlatingColorWeftYarnFlags5,
    AddPlatingColorWeftYarnFlags6,
    AddPlatingColorWeftYarnFlags7,
    AddPlatingColorWeftYarnFlags8,
    AddPlatingColorYpi5Key,
    AddPlatingColorYpi6Key,
    AddPlatingColorYpi7Key,
    AddPlatingColorYpi8Key,
    ApplyMultiStepNarrowingFromCalculation,
    Argyle_SwapFancyModule,
    AttributeChangesAgg,
    Ausschwang_SetIsAutomatic,
    Boss24TableItemRefYdiIndex,
    Boss24TableItemRefYdiType,
    CCTableItemJacquardColorIsColorAddedByUserPropertyChangedFromTableItemViewModel,
    CCTableItemJacquardColorKeyPropertyChangedFromTableItemViewModel,
    CCTableItemJacquardColorSortIndexSequence1PropertyChangedFromTableItemViewModel,
    CCTableItemJacquardColorSortIndexSequence2PropertyChangedFromTableItemViewModel,
    CCTableItemJacquardColorStitchLengthFrontKeyPropertyChangedFromTableItemViewModel,
    CCTableItemJacquardColorStitchLengthRearKeyPropertyChangedFromTableItemViewModel,
    CenterPatternElement,
    CenterShapeMarkContentToGradingPoint,
    ChangeColor,
    ChangeControlData,
    ChangeDefaultShapeLineValues,
    ChangeFormBorderColorItem,
    ChangeInkoLayerSlot1from8With16Colors,
    ChangeInkoLayerSlot2from8With16Colors,
    ChangeInkoLayerSlot3from8With16Colors,
    ChangeInkoLayerSlot4from8With16Colors,
    ChangeInkoLayerSlot5With8Colors,
    ChangeInkoLayerSlot6With8Colors,
    ChangeInkoLayerSlot7With8Colors,
    ChangeInkoLayerSlot8With8Colors,
    ChangeModelCenterDistance,
    ChangeModelFibreRotationPerTotalTexture,
    ChangeModelFibreThickness,
    ChangeModelIsFibreRotationInverted,
    ChangeModelMaxRadius,
    ChangeModelMinRadius,
    ChangeModelNumberOfLines,
    ChangeModelRandomness,
    ChangeModelStartAngle,
    ChangeMultiStepNarrowingShapeNarrowingLook,
    ChangeMultiStepNarrowingShapeOverlapWidthNarrowing,
    ChangeNarrowingShapeNarrowingLook,
    ChangeShapeCountOfPiecesToKnit,
    ChangeShapeDistance,
    ChangeShapeGauge,
    ChangeShapeIsUnevenFor1x1Change,
    ChangeShapeIsUnevenWidthAvailable,
    ChangeShapeKind,
    ChangeShapeKnittingTechnology,
    ChangeShapeLinkingRowPosition,
    ChangeShapeLinkingRowStitchLengthChange,
    ChangeShapeName,
    ChangeShapePatternColorKey,
    ChangeShapeProperties,
    ChangeShapeStitchDensityPatternKey,
    ChangeShapeYarnCalculationColorKey,
    ChangeStateDataData,
    ChangeStitchLengthSecondValue,
    ChangeTables,
    ChangeTakeDownAuxiliaryItemType,
    ChangeTakeDownAuxiliaryWpfIndex,
    Change_OrderDescription,
    Change_OrderId,
    Change_OrderName,
    Change_OrderSortIndex,
    ClearContentComplete,
    ColorDeleteSubColorsOfSelectedMainColor,
    ColorRefChange,
    ColorRefDescriptionChange,
    ColorTableViewModel_RemoveDataItem,
    ColorTablesChangeColor1,
    ColorTablesChangeColor2,
    ColorTablesChangeColor3,
    ColorTablesChangeColor4,
    CombineShapeLine,
    Comment_DeleteAll,
    Comment_ResetOffsets,
    Common,
    ComponentControls_UI_KnitExplorer_ElementCollection_Duplicate,
    ComponentControls_Yarn_ModifyYarn,
    Components_UI_PatternExplorer_YarnCollection_AddYarnType,
    Components_UI_PatternExplorer_YarnCollection_DeleteYarnType,
    ConfigurationProperties,
    CopyPasteTable,
    CreateCaFromSelection,
    CreateFinishingLayer,
    CreateGradingPoint,
    CreateKaFromSelection,
    CreateNewPlaitingColorInPlaitingColorTable,
    CreateShapeMarkPoint,
    CreateSingleShapeControlDimensions,
    CreateTableEntries,
    CreateVectorizedMixedItemFabricPiece,
    CycleTableChangeCounterName,
    CycleTableChangeCycleItemType,
    CycleTableChangeCycleType,
    CycleTableChangeMaxValue,
    CycleTableChangeMinValue,
    CycleTableChangeRsIndex,
    DataModelExDialog_ApplyPatternElementChanges,
    DefaultChangeValue,
    DefaultExecute,
    DefaultInsert,
    DeleteComment,
    DeleteDrawingEvidences,
    DeleteJacquardColor,
    DeleteKeInKnittingElementList,
    DeleteKnittingRangePlacement,
    DeleteMixedItemFabricPiece,
    DeleteShapeSize,
    DeleteSingleShapePartsCommand,
    DeleteTableItems,
    DeleteUnusedPlatingColorsInPlatingColorTable,
    DesignPattern_CheckFlottJacquardForLongDistances,
    DesignPattern_CheckIkatPlatingForLongDistances,
    DivideFabricPieceConsole,
    DoNotUseToPreventMultipleUndoSteps,
    DrawingBackgroundImage,
    DrawingModCastoffAttributeChange,
    DrawingModCastoffAttributeValueChange,
    DrawingModMultiGaugeChange,
    DrawingModule_StructureChange,
    DuplicateFabricPieceCpsGraded,
    DuplicateKe,
    DxfImport,
    Edit,
    EditGradingPointDependencyVerticalReferencePosition,
    EditGradingPointsGroup_Move,
    EditKnittingRangePlacementDataCalculatedOffsetInCm,
    EditKnittingRangePlacementDataHeight,
    EditKnittingRangePlacementDataId,
    EditKnittingRangePlacementDataIsInside,
    EditKnittingRangePlacementDataIsRoundedOnTours,
    EditKnittingRangePlacementDataKnittingRangeTableItemKey,
    EditKnittingRangePlacementDataOffsetStitchesToReferencePoint,
    EditKnittingRangePlacementDataOffsetToReferencePoint,
    EditKnittingRangePlacementDataShapeMarkKey,
    EditKnittingRangePlacementDataZIndex,
    EditKnittingRangePlacementIsHeightNegativeError,
    EditLineShapePart_Move,
    EditModuleElementColor,
    EditModuleElementDescription,
    EditModuleElementName,
    EditMultiColorProjectDescriptionId,
    EditMultiStepNarrowingItems,
    EditMultiSystemColorDataId,
    EditSizeSpecificMeasurementOrFormulaLength,
    EditSizeSpecificMeasurementOrFormulaShapeSizeId,
    EditTableItemKey,
    EditTableRef,
    EditYarns,
    EditingWithTrunc,
    ElementColor,
    ElementDescription,
    ElementName,
    FABRICPIECE_RESETALLMARKGRADINGPOINTMIRRORING,
    FABRICPIECE_RESETALLSHAPEGRADINGPOINTMIRRORING,
    FABRICPIECE_RESETEACHMARKGRADINGPOINTMIRRORING,
    FABRIC_PIECE_DUPLICATE_SHAPEELEMENT,
    FABRIC_PIECE_MIRROR_SHAPELINES_ON_VERTICAL_ORIGIN_AXIS,
    FabricPieceCloseTransferRowAtEndPropertyChanged,
    FabricPieceColorKeyPropertyChanged,
    FabricPieceDistanceLeftRightPropertyChanged,
    FabricPieceDuplicateShapeElement,
    FabricPieceGaugeIdPropertyChanged,
    FabricPieceMirrorShapeElementHorizontal,
    FabricPieceMirrorShapeElementVertical,
    FabricPieceRemoveShapeElement,
    FabricPieceRename,
    FabricPieceRotation,
    FabricPieceShapeKindPropertyChanged,
    FabricPieceStartDataColorKeyPropertyChanged,
    FormulaEditor,
    FromIntern,
    GadingPointRemoverGetPositionDependency,
    GenericTextBoxChanged,
    GksView_NewFabricPieceCommand,
    GlobalTransaction,
    GradingChangeConfigurationSingleRow,
    GradingDimension_Flip,
    GradingDimension_SetMaster,
    GradingDimension_SetOffset,
    GradingEditor,
    GradingGeneralGradingpointsMirrored,
    GradingPoints_UnGroup,
    GroupGradingPoints,
    GroupRow,
    GroupShapeLines,
    GuiActionId_SearchAndReplaceControlPressReplaceAllButton,
    GuiActionId_SearchAndReplaceControlPressReplaceAndFindNextButton,
    HardChange,
    HashView,
    Id016X0014,
    ImagePool,
    InputDialogFromNewAndInsertButton,
    InsertColumnOrRow,
    InsertObject,
    InsertShapeLine,
    InternalChange,
    IsFavoriteValue,
    IsFromTemplateValue,
    IsInSetupValue,
    IsOverwritableValue,
    IsUsedInSintralFunctionValue,
    ItemCollectionOperation,
    ItemColorChange,
    ItemColorValue,
    ItemIndexValue,
    ItemStitchLengthSecondIndex,
    ItemStitchLengthSecondItemType,
    JacquardColorSwatch,
    JacquardColorTableColorKey,
    JacquardDescription,
    JacquardEndingLineSet,
    JacquardIndexOfReliefColor,
    JacquardKnittingElement,
    JacquardKwLayer,
    JacquardModuleSubType,
    JacquardNetBackNarrowerKnittingElement,
    JacquardNetBackNarrowerWidth,
    JacquardNetEndBlockColorKey,
    JacquardNetEndBlockKnittingElement,
    JacquardNetPickupBlockColorKey,
    JacquardNetPickupBlockKnittingElement,
    JacquardNetPickupIntarsiaKnittingElement,
    JacquardOffset,
    JacquardPictureSide,
    JacquardSortIndex,
    JacquardStartLineSet,
    JacquardStepWidthSet,
    JacquardStitchLengthUsage,
    JacquardSystemWorkflow,
    JacquardUseEndingLineSet,
    JacquardUseSecondColorSequence,
    KNITTING_RANGE_TABLE_ITEM_CHANGE_KEYS,
    KNITTING_RANGE_TABLE_ITEM_CHANGE_Y_POSITION_IN_CM,
    KNITTING_RANGE_TABLE_ITEM_CHANGE_Y_POSITION_IN_STITCH,
    KNITTING_RANGE_TABLE_ITEM_CHANGE_Y_STEPPINGS_IN_CM,
    KNITTING_RANGE_TABLE_ITEM_CHANGE_Y_STEPPINGS_IN_STITCHES,
    KeMetaDataConnectAllPointsChange,
    KeMetaDataDescriptionChange,
    KeMetaDataIsAttribCombineCastOffAndTransferChange,
    KeMetaDataIsAttribKwNoMoveOverLayersChange,
    KeMetaDataIsAttribKwTransferLayerSeparationChange,
    KeMetaDataIsAttribTransfer1X1Change,
    KeMetaDataIsAttribTransferSurroundingChange,
    KeMetaDataNameChange,
    KeStateChanged,
    KeyPropertyChanged,
    KeySinglePatternManagementCanChangeSinglePatternsOnAll,
    KnitExplorer_KeInKeItemsDelete,
    KnitExplorer_KeInKeItemsDuplicate,
    KnitExplorer_Update,
    KnitProgramDuplicateFormPiece,
    KnittingRangeChanged,
    LONG,
    LoadAllStitchLengthFromDalranixTemplate,
    LoadLastPattern,
    LocalizeColorArrangement,
    MachineDataModification,
    MainWindow_KnittingElement_DeleteKnittingElement,
    MainWindow_KnittingElement_DuplicateKnittingelement,
    MainWindow_KnittingElement_Modify,
    ManualStitchDensity,
    MasterTableEditYdi,
    MasterTableEditYdiRight,
    MasterTableEditYpi,
    MatchingValueName,
    MeasurementDescription,
    MeasurementOrFormulaSetupControlId,
    MirrorFabricPieceCommand,
    MirrorPatternElement,
    ModRulerMarkChangeShapeMarkLinePos,
    Modify,
    ModifyKnittingRangeFill,
    ModifyKnittingRangeItem,
    ModifyKnittingRangeName,
    ModifyMachineData,
    ModifyMultiStepNarrowingLine,
    ModifyNode,
    ModifySchraegabkettung,
    ModifyShapeElementDefaultValuesConnecting,
    ModifyShapeElementDefaultValuesFadeout,
    ModifyShapeElementDefaultValuesJacquard,
    ModifyShapeElementDefaultValuesMultiStepNarrowing,
    ModifyShapeElementDefaultValuesMultiStepWidening,
    ModifyShapeElementDefaultValuesNarrowing,
    ModifyShapeElementDefaultValuesWidening,
    ModifyShapeMarkContent,
    ModifyShapeMarkStartingPoint,
    ModuleArrangementChanged,
    ModuleArrangementColoring,
    ModuleRegionColorChanged,
    MoveAdditionalMarkVisual,
    MoveControlDimension,
    MoveFormPieces,
    MoveShapeElementsGradingPoint,
    MoveShapeSizeDown,
    MultiBase,
    MultiStepNarrowing_DartWidth,
    MultiStepNarrowing_IsAutomatic,
    MultiStepNarrowing_IsHitTargetPointExactly,
    MultiStepNarrowing_IsJagNarrowingsAtTheOutside,
    MultiStepNarrowing_JagDistanceToCenter,
    MultiStepNarrowing_JagNeedlesWithoutSlope,
    MultiStepNarrowing_JagType,
    MultiStepNarrowing_PleatWidth,
    MultiStepNarrowing_ShapeNarrowingLook,
    MultiStepNarrowing_ShapeOverlapWidthNarrowing,
    MultiStepNarrowing_StepAutoMoveMode,
    MultiStepNarrowingsInMultiStepNarrowingsDistancesDialogChanged,
    MultiSystemRecolor,
    MultiSystemTable_RemoveAllUnusedItems,
    NEW_SHAPE_MARK_POINT_NLS,
    Ndm_DRW_51320_ControlDataApplicationOfCA,
    NewGradingPoint,
    NewKnittingRangePlacement,
    None,
    Open,
    OpenDocumentOnlyState,
    Order_EditCommand,
    OtherViewCell_To_Static,
    PD_ChangeJacquardColorSequences,
    PD_ConbineAllJacquardsInPattern,
    PD_ConbineSelectedJacquards,
    PD_CreateCopyOfJacquardInPatternElement,
    PD_CreateCopyOfJacquardInSinglePattern,
    PD_RemoveJacquardInSinglePattern,
    PD_RemoveJacquardsInPattern,
    PD_SelectJacquardInPattern,
    PasteAsNewSubItem,
    PasteNewKnittingRangeItem,
    PasteToTable,
    PatternEditCamFunctionStateViewModel,
    PatternElementList_DuplicatePatternElement,
    PatternElementList_RemoveSelectedPatternElement,
    PatternElementList_UpdatePatternElement,
    PatternElementRename,
    PatternElementViewStateDataModified,
    PatternFileChanged,
    PatternJacquardChange,
    PatternJacquardFirstColorSequenceChanged,
    PatternJacquardSecondColorSequenceChanged,
    PatternProject,
    PatternProjectRowSintralFunctionItems,
    PatternProject_Operations,
    PendingFormMoveAnchor,
    PhxMachineAdminUI,
    PnpRefReclaimingItemPnpIndex,
    PnpRefReclaimingItemType,
    PresserFootChangeItemType,
    PresserFootChangeSinglePatternValueIndex,
    PresserFootCorrectionDataSetEditEPresserFootDownCorrectionNic32,
    PresserFootCorrectionDataSetEditEPresserFootUpCorrectionNic32,
    PresserFootCorrectionDataSetEditWPresserFootDownCorrectionNic32,
    PresserFootCorrectionDataSetEditWPresserFootUpCorrectionNic32,
    ProjectMachineYciImportDialog_ImportTableItems,
    ProjectSetupCreation,
    REMOVE_SHAPELINESTARTUPMAPPING,
    RasterImageHitPointChanged,
    RasterViewCreateKERegionExecute,
    RasterViewDetermineFromControlDataToDesignRow,
    RasterViewSetTransparent,
    RemodifyFabricPieceProtectionRows,
    RemodifyFabricPieceStart,
    RemoveFinishingLayer,
    RemoveItemFromTableMultiSystemColor,
    RemoveJoinOfGradingPoints,
    RemoveKnittingRangeItem,
    RemoveShapeMarkDependentLine,
    RemoveSingleShapeFromAllSinglePattern,
    RemoveSymmetryOfGradingPoints,
    RemoveYarnColorCombination,
    RepositionFabricPieces,
    ResetColorAssignments,
    ResetColors,
    ResetCommentOffset,
    ResetSelectedColorRefTable,
    RotateItem,
    Search,
    SearchAndReplace_Exclude_Search_Hits,
    SearchAndReplace_Include_Search_Hits,
    SearchAndReplace_Select_Search_Hits,
    Segment_ViewSingleShape_NarrowingAndWideningLineShape,
    Select,
    SetColorTableColor1Key,
    SetColorTableColor2Key,
    SetColorTableColor3Key,
    SetColorTableColor4Key,
    SetColorTableYpi1Key,
    SetColorTableYpi2Key,
    SetColorTableYpi3Key,
    SetColorTableYpi4Key,
    SetContourAttributeProperty,
    SetDefaultControlDataWithoutBorderExceed,
    SetDistance,
    SetEnabledFlag,
    SetEvenItemsFromTableMultiSystemColor,
    SetFillingPatternElementKeyOrIdToFadeOutVM,
    SetIndex,
    SetMeasurementCorrection,
    SetMeasurementLength,
    SetMultiStepWideningFillingUnionKeyOrId,
    SetOptimzedItemsFromTableMultiSystemColor,
    SetPlatingColorPresserFootType,
    SetPlatingColorWeftYarnFlags1,
    SetPlatingColorWeftYarnFlags2,
    SetPlatingColorWeftYarnFlags3,
    SetPlatingColorWeftYarnFlags4,
    SetPlatingTableIsIkatPlating,
    SetPredefinedStepsPosition,
    SetShapeElement,
    SetShapeLineNodeParameters,
    SetShapeMarkOffsetInStitches,
    SetShapeMarkOffsetInStitchesWithPosition,
    SetShapeOverlapWidthWidening,
    SetStartDataRefProperty,
    SetTableItemRefYarnToColorAssignmentDescription,
    SetTableItemRefYciIndex,
    SetTandemCouplingWidth,
    SetThreadNumberOnYarnCarrier,
    SetUpdateSintralFunction,
    SetXEShapeMultiStepNarrowingDartCount,
    SetXEShapeMultiStepNarrowingPleatWidth,
    SetYCItemType,
    SetYarnElementTransaction,
    SetYarnKeyAtYarnToColorAssignment,
    SetYarnReferenceKeyAtYarnToColorAssignment,
    ShapeBasicsDialogCalculateShapeSize,
    ShapeBasicsDialogScalingShape,
    ShapeControlDimension,
    ShapeEdit,
    ShapeElementFillPatternElementChanged,
    ShapeElement_Duplicate,
    ShapeElement_MirrorHorizontal,
    ShapeElement_MirrorVertical,
    ShapeElement_Remove,
    ShapeLineChange,
    ShapeLineFadeOut_PatternElementKeyOrId,
    ShapeLineMoveStepPoint,
    ShapeLineShapeMarkPointsMirrored,
    ShapeLine_Seamshape_SinglePropertyСhangedOnLine,
    ShapeLine_Seamshape_SinglePropertyСhangedOnLine_MultiStepNarrowingLook,
    ShapeLine_Seamshape_SinglePropertyСhangedOnLine_MultiStepTooLittleNarrowingKind,
    ShapeLine_Seamshape_StepPositionEdited,
    ShapeLine_Seamshape_SteppingPreset,
    ShapeListCreateNewShapeSize,
    ShapeListDeleteShapeSize,
    ShapeListDeleteSingleShape,
    ShapeListDuplicateShapeSize,
    ShapeListNewSingleShape,
    ShapeListSetShapeSizeSortIndex,
    ShapeListSingleShapeDuplicate,
    ShapeMarkChanged,
    ShapeMarkGroupChanged,
    ShapeMarkGroupNameChanged,
    ShapeMarkPointsChanged,
    ShapeMenuItem,
    ShapeRestriction,
    ShapeShadowableModified,
    ShapeSingle_ShapeMenu_GradingPoint_KnittingRangePlacement_KnittingRange_Item_Edited,
    ShapeStepNarrowingPleatDistanceBlock_FillingUnionKeyOrId,
    ShapingExecute,
    ShapingLineMoveHandle,
    ShapingRemoveShapeElement,
    SingleShapeDataViewModel,
    SingleShapeFirstWideningAfterStartPropertyChanged,
    SingleShapeRemovedFromNewState,
    SingleShapeStartDataViewModel,
    SintralFromConfiguration,
    SintralFunctionRefChangeIsAkFunction,
    SintralFunctionRefChangePosition,
    SintralFunctionRefDescriptionChange,
    SintralFunctionRefInstructionCodeChange,
    SintralFunctionRefNameChange,
    SintralProcessModification,
    SortOrders,
    StateModified_WithImageRepaint,
    StdAdd,
    SteppingLengthSingleShapeChange,
    StitchDensityDescriptionChange,
    StitchDensityStitchPropertyChanged,
    StitchGeometry,
    StitchLengthsTable,
    SuspendInsert,
    TABLE_ITEM_CHANGE_DESCRIPTION,
    TABLE_ITEM_CHANGE_GRADING_POINT_ID,
    TABLE_ITEM_CHANGE_GROUP_POSITION_IN_PERCENTAGE,
    TABLE_ITEM_CHANGE_INTERNAL_POSITION,
    TABLE_ITEM_CHANGE_LAST_POSITION,
    TABLE_ITEM_CHANGE_POSITION,
    TABLE_ITEM_CHANGE_POSITION_IN_STITCHES,
    TABLE_ITEM_CHANGE_POSITION_X_MOVED_INTERNAL,
    TABLE_ITEM_CHANGE_POSITION_Y_MOVED_INTERNAL,
    TABLE_ITEM_CHANGE_TARGET_POSITION,
    TABLE_ITEM_FIX_POSITION_X_FOR_ALL_SIZES,
    TABLE_ITEM_FIX_POSITION_X_FOR_GROUP_MOVE,
    TABLE_ITEM_FIX_POSITION_Y_FOR_ALL_SIZES,
    TABLE_ITEM_FIX_POSITION_Y_FOR_GROUP_MOVE,
    TCarriageSpeedIndex,
    TCarriageSpeedSpeed,
    T_MSEC_ITEM,
    TableBaseControlViewModel_PasteItemsFromClipboard,
    TableBaseControlViewModel_Ungroup,
    TableCycleNode_SetValue,
    TableCycle_CycleBehavior,
    TableCycle_SetCounterName,
    TableCycle_SetCycleType,
    TableCycle_SetMaxValue,
    TableCycle_SetMinValue,
    TableCycle_SetRsIndex,
    TableDecorationSetDescriptionEntry,
    TableGlobalSintralFunctionCallControlDuplicateItem,
    TableItemFormulaProperties,
    TableItemNodeStitchLengthGaugeNpMmValueViewModel_MmValue,
    TableItemNodeStitchLengthGaugeNpMmValueViewModel_NpValue,
    TableItemNodeStitchLengthGroupViewModel_MmCorrectionValue,
    TableItemNodeStitchLengthGroupViewModel_NpCorrectionValue,
    TableItemNodeStitchLengthViewModel_CorrectionRightCarriage,
    TableItemNodeStitchLengthViewModel_IsProtect,
    TableItemNodeStitchLengthViewModel_PowerTensionSettings,
    TableItemNodeTakeDownAuxiliaryViewModelPressure,
    TableItemNodeTakeDownAuxiliaryViewModelRotationSpeed,
    TableItemNodeTakeDownAuxiliaryViewModelSystemNumber,
    TableItemNodeTakeDownAuxiliaryViewModelTakeDownAuxiliaryOpenInstruction,
    TableItemRefColorParameter_Description,
    TableItemRefRackingCorrectionP_ItemType,
    TableItemRefRackingCorrectionP_VciIndex,
    TableItemShapeLineViewModelTransaction,
    TableItemStitchLengthGroupViewModel_NpgkIndex,
    TableItemTakeDownMainIndex,
    TableItemTakeDownMainType,
    TableItemYarnCompositionHasBeenChanged,
    TableItemYarnImageKeyIsChanged,
    TableItemYarnItemColorHasBeenChanged,
    TableItemYarnNumberHasBeenChanged,
    TableItemYarnProducerHasBeenChanged,
    TableItemYarnQualityHasBeenChanged,
    TableItemYarnQualityUnitHasBeenChanged,
    TableItemYarnThreadsInYarnHasBeenChanged,
    TableItemYarnVendorHasBeenChanged,
    TableItemYpiViewModel_EngagingWidthLeftForceLossSensing,
    TableItemYpiViewModel_EngagingWidthRightForceLossSensing,
    TableItemYpiViewModel_HeightOffsetToLeftForceLossSensing,
    TableItemYpiViewModel_HeightOffsetToRightForceLossSensing,
    TableLoadValuesFromDalranixTemplate,
    TableNodeYarnMeasureWheelChangeYarnCarrier,
    TablePasteCommandActionWithUndo,
    TablePatternDisplayMask1InformationPaste,
    TableRackingCorrectionCorrectionAdditionalBedFront,
    TableRackingCorrectionCorrectionAdditionalBedLeft,
    TableRackingCorrectionCorrectionAdditionalBedRear,
    TableRackingCorrectionCorrectionAdditionalBedRight,
    TableRackingCorrectionCorrectionNeedleBedRear,
    TableRackingCorrectionDirectionAdditionalBedFront,
    TableRackingCorrectionDirectionAdditionalBedLeft,
    TableRackingCorrectionDirectionAdditionalBedRear,
    TableRackingCorrectionDirectionAdditionalBedRight,
    TableRackingCorrectionDirectionNeedleBedRear,
    TableRackingCorrectionOverrackingAdditionalBedFront,
    TableRackingCorrectionOverrackingAdditionalBedLeft,
    TableRackingCorrectionOverrackingAdditionalBedRear,
    TableRackingCorrectionOverrackingAdditionalBedRight,
    TableRackingCorrectionOverrackingNeedleBedRear,
    TableRackingCorrectionSpeedAdditionalBedDivided,
    TableRackingCorrectionSpeedAdditionalBedFront,
    TableRackingCorrectionSpeedAdditionalBedRear,
    TableRackingCorrectionSpeedNeedleBedRear,
    TableShapeLineChanged,
    TableShapelineControlViewModelBase_RemoveShapelines,
    TableSintralPrintColor,
    TableSintralPrintFavorite,
    TableSintralPrintIsOverwritable,
    TableSintralPrintJMBSortIndex,
    TableTakeDownMainRefIsShowWBFData,
    TableTakeDownMainRefIsShowWMFData,
    TableYarnMeasureWheelSetYarnMeasureWheelNumber,
    TableYcChanged,
    TableYcClampUnit,
    TableYcliAddItemsByOrder,
    TableYcliAddYarnCarrier,
    TableYcliRemoveItems,
    TableYcliSetDetailValues,
    Table_Yci_CarriageSpeed,
    Table_Yci_CarriageSpeedAutarkic,
    Table_Yci_CarriageSpeedReduction,
    Table_Yci_CorrectionValueLeft,
    Table_Yci_CorrectionValueLowered,
    Table_Yci_CorrectionValueRaised,
    Table_Yci_CorrectionValueRight,
    Table_Yci_EngagingWidth,
    Table_Yci_HeightOffset,
    Table_Yci_IntarsiaCorrectionValueLeft,
    Table_Yci_IntarsiaCorrectionValueRight,
    Table_Yci_IsAutomaticAdjust,
    TechnicalModuleColorChange,
    TechnicalSubTypeChange,
    TestEvidenceMessages,
    TextKeyboardChanged,
    ThumbCommentMove,
    ThumbnailIsUserDefined,
    TransEditModelValue,
    TransactionLineEditorControlDimensionSetTextPosition,
    TransactionLineEditorGradingPointMoveLineShape,
    TransactionLineEditorKnittingRangePlacement3dmoving,
    TransactionLineEditorShapeElementMoveShapeElement,
    TransactionRemovePlatingColor,
    TransactionRemoveTableContent,
    TroutStitchLengthKeyShapePropertyChanged,
    UiInput_SintralPrint_MatchingName,
    UiInput_SintralProgram_Command,
    UiInput_SintralProgram_Comment,
    UiInput_SintralProgram_ExecutionDefinition,
    UiInput_SintralProgram_Instruction,
    UiInput___Convert_RackingViewModel_To_Absolute,
    UiInput___Convert_RackingViewModel_To_Relative,
    UltimateExtendedShapeLineDataChange,
    Undefined,
    Undefined_ItemWillBeMoved,
    Undefined_TableContentPasted,
    Undefined_pattern_was_modified,
    UngroupRow,
    UpdateGradingDescription,
    UpdateKnittingElement,
    UpdateMachine,
    UpdateMachineAttribute,
    UpdatePlatingSlotColor,
    UpdateShapeSizeDescription,
    ViewModelChangeActiveColor,
    ViewModelDropDownValueSelection,
    ViewModelFactory,
    ViewModelStateDataSetDefaultControlData,
    Viewmodel,
    WindowActions,
    XShapingNew_NoUndoToolsActions,
    YarnCarrierColorTablesEditModelChange,
    YarnCarrierItemsSetBasePosition,
    YarnCollection,
    YarnCollection_YarnViewModel_YarnTextureColorReferenceViewModel_YarnTextureColorReferencePointViewModel_SetOriginalBitmapXY,
    YarnColorCollection,
    YcSintralName,
    YciTable_AddYarnCarrier,
    YciTable_DeleteYarnCarrier,
    YciTable_PasteYarnCarrier,
    YcliSetAutarcicSpeed,
    YcliSetCorrectionSwing,
    YcliSetCorrectionSwingLayingEnd,
    YcliSetCorrectionSwingLayingStart,
    YcliSetCorrectionValueHorizontalLeft,
    YcliSetCorrectionValueHorizontalRight,
    YcliSetCorrectionValueVertical,
    YcliSetCorrectionValueVerticalLayingEnd,
    YcliSetCorrectionValueVerticalLayingStart,
    _90001,
    GradingPointBusiness_JoinGradingPoints_RelativePosition,
    GradingPointBusiness_MirrorTo,
    StartCalculationNeededTransactionId,
    WideningEdited,
    TransactionFillOption,
    Table_ColorParameter_KnitIn_Edit,
    ColorParameter_Changed,
    SetShapeCollectionMetaData,
    CallAction,
    #endregion

    #region Other names of the ids above
    AddComment = StateData_AddComment,
    ChangeYcBasePosition = Table_Yc_ChangeYcBasePosition,
    DeleteSingleShapeParts = TMG_SingleShape_DeleteSingleShapeParts,
    InsertRangeDown = StateData_InsertRangeDown,
    InsertRangeLeft = StateData_InsertRangeLeft,
    InsertRangeRight = StateData_InsertRangeRight,
    InsertRangeUp = StateData_InsertRangeUp,
    InsertRow = StateData_InsertRow,
    RemoveRangeDown = StateData_RemoveRangeDown,
    RemoveRangeLeft = StateData_RemoveRangeLeft,
    RemoveRangeRight = StateData_RemoveRangeRight,
    RemoveRangeUp = StateData_RemoveRangeUp,
    SearchAndReplaceReplaceAll = SearchAndReplace_ReplaceAll,
    SearchAndReplace_Replace_All = SearchAndReplace_ReplaceAll,
    #endregion
}
