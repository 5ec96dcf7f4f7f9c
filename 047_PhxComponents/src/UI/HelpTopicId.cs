namespace Phx.Components.UI
{
    /// <summary>
    /// The help topic id.
    /// </summary>
    public enum HelpTopicId
    {
        /// <summary>
        /// Initial value.
        /// </summary>
        NoValue = 0,

        // DIALOGS (0x1000 ... 0x2000 - 1)

        /// <summary>
        /// Dialog_NewPattern.
        /// </summary>
        Dialog_NewPattern = 0x1000,

        /// <summary>
        /// Dialog_Property.
        /// </summary>
        Dialog_Property = 0x1002,

        /// <summary>
        /// Dialog_StitchDensity.
        /// </summary>
        Dialog_StitchDensity = 0x1003,

        /// <summary>
        /// Dialog_ColorSelection.
        /// </summary>
        Dialog_ColorSelection = 0x1006,

        /// <summary>
        /// Dialog_Options.
        /// </summary>
        Dialog_Options = 0x1007,

        /// <summary>
        /// Dialog_GridOptions.
        /// </summary>
        Dialog_GridOptions = 0x1008,

        /// <summary>
        /// Dialog_ImportStateSelection.
        /// </summary>
        Dialog_ImportStateSelection = 0x1009,

        /// <summary>
        /// Dialog_ItemSelection.
        /// </summary>
        Dialog_ItemSelection = 0x100a,

        /// <summary>
        /// Dialog_MachineSelection.
        /// </summary>
        Dialog_MachineSelection = 0x100b,

        /// <summary>
        /// Dialog_KnittingElementProperties.
        /// </summary>
        Dialog_KnittingElementProperties = 0x100c,

        /// <summary>
        /// Dialog_NewKnittingElement.
        /// </summary>
        Dialog_NewKnittingElement = 0x100d,

        /// <summary>
        /// Dialog_Info.
        /// </summary>
        Dialog_Info = 0x100e,

        /// <summary>
        /// Dialog_ImageImport.
        /// </summary>
        Dialog_ImageImport = 0x100f,

        /// <summary>
        /// Dialog_ReplaceStart.
        /// </summary>
        Dialog_ReplaceStart = 0x1010,

        /// <summary>
        /// Dialog_YarnCarrier.
        /// </summary>
        Dialog_YarnCarrier = 0x1020,

        /// <summary>
        /// Dialog_RegionManagement.
        /// </summary>
        Dialog_RegionManagement = 0x1021,

        /// <summary>
        /// Dialog_MultiStepNarrowingDistances.
        /// </summary>
        Dialog_MultiStepNarrowingDistances = 0x1023,

        /// <summary>
        /// Dialog_GradingShapeToPattern.
        /// </summary>
        Dialog_GradingShapeToPattern = 0x1027,

        /// <summary>
        /// Dialog_NewGradingShape.
        /// </summary>
        Dialog_NewGradingShape = 0x1028,

        /// <summary>
        /// Dialog_NewShape.
        /// </summary>
        Dialog_NewShape = 0x1029,

        /// <summary>
        /// Dialog_NewShapeSizeDialog.
        /// </summary>
        Dialog_NewShapeSizeDialog = 0x102a,

        /// <summary>
        /// Dialog_NewShapeSizesDialog.
        /// </summary>
        Dialog_NewShapeSizesDialog = 0x102b,

        /// <summary>
        /// Dialog_GoreKnittingOptions.
        /// </summary>
        Dialog_GoreKnittingOptions = 0x102d,

        /// <summary>
        /// Dialog_FabricPieceProperties.
        /// </summary>
        Dialog_FabricPieceProperties = 0x102e,

        /// <summary>
        /// Dialog_SoftwareUpdate.
        /// </summary>
        Dialog_SoftwareUpdate = 0x1031,

        /// <summary>
        /// Dialog_AdjustShapeType.
        /// </summary>
        Dialog_AdjustShapeType = 0x1032,

        /// <summary>
        /// Dialog_PrintCustomerLayout.
        /// </summary>
        Dialog_PrintCustomerLayout = 0x1033,

        /// <summary>
        /// Dialog_PrintStandardLayout.
        /// </summary>
        Dialog_PrintStandardLayout = 0x1034,

        /// <summary>
        /// Dialog_PrintPrintPreview.
        /// </summary>
        Dialog_PrintPrintPreview = 0x1035,

        /// <summary>
        /// Dialog_NewDimensioning.
        /// </summary>
        Dialog_NewDimensioning = 0x1036,

        /// <summary>
        /// Dialog_MultiStepWideningDistances.
        /// </summary>
        Dialog_MultiStepWideningDistances = 0x1037,

        /// <summary>
        /// Dialog_SetupSelection.
        /// </summary>
        Dialog_SetupSelection = 0x1038,

        /// <summary>
        /// Dialog_GoreTemplatesSelection.
        /// </summary>
        Dialog_GoreTemplatesSelection = 0x1039,

        /// <summary>
        /// Dialog_StartupGks.
        /// </summary>
        Dialog_StartupGks = 0x103a,

        /// <summary>
        /// Dialog_JacquardColorSelection.
        /// </summary>
        Dialog_JacquardColorSelection = 0x103b,

        /// <summary>
        /// Dialog_JacquardDialog.
        /// </summary>
        Dialog_JacquardDialog = 0x103c,

        /// <summary>
        /// Dialog_JacquardBorderDialog = 0x103d.
        /// </summary>
        Dialog_JacquardBorderDialog = 0x103d,

        /// <summary>
        /// Dialog_CompoundFabricPieces.
        /// </summary>
        Dialog_CompoundFabricPieces = 0x103e,

        /// <summary>
        /// Dialog_PlatingBorderDialog = 0x1041.
        /// </summary>
        Dialog_PlatingBorderDialog = 0x1041,

        /// <summary>
        /// Dialog_ToolTipConfig.
        /// </summary>
        Dialog_ToolTipConfig = 0x1042,

        /// <summary>
        /// Dialog_NewSinglePattern.
        /// </summary>
        Dialog_NewSinglePattern = 0x1044,

        /// <summary>
        /// Dialog_OrderProperties.
        /// </summary>
        Dialog_OrderProperties = 0x1045,

        /// <summary>
        /// Dialog_SelectionInsert.
        /// </summary>
        Dialog_SelectionInsert = 0x1046,

        /// <summary>
        /// Dialog_SelectionDelete.
        /// </summary>
        Dialog_SelectionDelete = 0x1047,

        /// <summary>
        /// Dialog_DuplicateSinglePattern.
        /// </summary>
        Dialog_DuplicateSinglePattern = 0x1048,

        /// <summary>
        /// Dialog_SelectionBorder.
        /// </summary>
        Dialog_SelectionBorder = 0x1049,

        /// <summary>
        /// Dialog_RequestFeature.
        /// </summary>
        Dialog_RequestFeature = 0x104a,

        /// <summary>
        /// Dialog_WebRequestLicense.
        /// </summary>
        Dialog_WebRequestLicense = 0x104b,

        /// <summary>
        /// Dialog_ResizePattern.
        /// </summary>
        Dialog_ResizePattern = 0x104c,

        /// <summary>
        /// Dialog_ResizeDesignPattern.
        /// </summary>
        Dialog_ResizeDesignPattern = 0x104d,

        /// <summary>
        /// Dialog_ResizeShape.
        /// </summary>
        Dialog_ResizeShape = 0x104e,

        /// <summary>
        /// Dialog_CreateShapeFromPattern.
        /// </summary>
        Dialog_CreateShapeFromPattern = 0x104f,

        /// <summary>
        /// Dialog_AddMissingShapeSymbols.
        /// </summary>
        Dialog_AddMissingShapeSymbols = 0x1050,

        /// <summary>
        /// Dialog_OwnMachineProperties.
        /// </summary>
        Dialog_OwnMachineProperties = 0x1051,

        /// <summary>
        /// Dialog_JacquardBorderBlockDialog.
        /// </summary>
        Dialog_JacquardBorderBlockDialog = 0x1052,

        /// <summary>
        /// Dialog_ChangeYarnCarrierColorsDialog.
        /// </summary>
        Dialog_ChangeYarnCarrierColorsDialog = 0x1053,

        /// <summary>
        /// Dialog_AssignColorArrangementsDialog.
        /// </summary>
        Dialog_AssignColorArrangementsDialog = 0x1054,

        /// <summary>
        /// Dialog_ReportDesignerDialog.
        /// </summary>
        Dialog_ReportDesignerDialog = 0x1055,

        /// <summary>
        /// Dialog_ReportPreviewDialog.
        /// </summary>
        Dialog_ReportPreviewDialog = 0x1056,

        /// <summary>
        /// Dialog_ColorCombinationCompareDialog.
        /// </summary>
        Dialog_ColorCombinationCompareDialog = 0x1057,

        /// <summary>
        /// Dialog_DxfImportDialog.
        /// </summary>
        Dialog_DxfImportDialog = 0x1058,

        /// <summary>
        /// Dialog_LayoutManagementDialog.
        /// </summary>
        Dialog_LayoutManagementDialog = 0x1059,

        /// <summary>
        /// Dialog_DesignToPattern.
        /// </summary>
        Dialog_DesignToPattern = 0x105a,

        /// <summary>
        /// Dialog_GoToLineDialog.
        /// </summary>
        Dialog_GoToLineDialog = 0x105b,

        /// <summary>
        /// Dialog_MachineCreationDialog.
        /// </summary>
        Dialog_MachineCreationDialog = 0x105c,

        /// <summary>
        /// Dialog_SinglePatternProperty.
        /// </summary>
        Dialog_SinglePatternProperty = 0x105d,

        /// <summary>
        /// Dialog_SinglePatternSelectionDialog.
        /// </summary>
        Dialog_SinglePatternSelectionDialog = 0x105e,

        /// <summary>
        /// Dialog_SinglePatternSintralNameCorrectionDialog.
        /// </summary>
        Dialog_SinglePatternSintralNameCorrectionDialog = 0x105f,

        /// <summary>
        /// Dialog_ImageToPatternElementDialog.
        /// </summary>
        Dialog_ImageToPatternElementDialog = 0x1060,

        /// <summary>
        /// Dialog_ChangeMirrorKindDialog.
        /// </summary>
        Dialog_ChangeMirrorKindDialog = 0x1061,

        /// <summary>
        /// Dialog_ExportShapeDialog.
        /// </summary>
        Dialog_ExportShapeDialog = 0x1062,

        /// <summary>
        /// Dialog_ImportShapeDialog.
        /// </summary>
        Dialog_ImportShapeDialog = 0x1063,

        /// <summary>
        /// Dialog_RegradingSizeDialog.
        /// </summary>
        Dialog_RegradingSizeDialog = 0x1064,

        /// <summary>
        /// Dialog_ShapeFormulaEditorDialog.
        /// </summary>
        Dialog_ShapeFormulaEditorDialog = 0x1065,

        /// <summary>
        /// Dialog_ShapeToDesignPattern.
        /// </summary>
        Dialog_ShapeToDesignPattern = 0x1066,

        /// <summary>
        /// Dialog_NewMcJacquardDialog.
        /// </summary>
        Dialog_NewMcJacquardDialog = 0x1067,

        /// <summary>
        /// Dialog_ShapeElementPropertiesDialog.
        /// </summary>
        Dialog_ShapeElementPropertiesDialog = 0x1068,

        /// <summary>
        /// Dialog_MirroringDialog.
        /// </summary>
        Dialog_MirroringDialog = 0x1069,

        /// <summary>
        /// Dialog_RequestLicense.
        /// </summary>
        Dialog_RequestLicense = 0x106a,

        /// <summary>
        /// Dialog_DesignJacquardDialog.
        /// </summary>
        Dialog_DesignJacquardDialog = 0x106b,

        /// <summary>
        /// Dialog_DesignOptions.
        /// </summary>
        Dialog_DesignOptions = 0x106c,

        /// <summary>
        /// Dialog_DesignReplaceStart.
        /// </summary>
        Dialog_DesignReplaceStart = 0x106d,

        /// <summary>
        /// Dialog_DesignRegionManagement.
        /// </summary>
        Dialog_DesignRegionManagement = 0x106e,

        /// <summary>
        /// Dialog_NewDesignPatternPattern.
        /// </summary>
        Dialog_NewDesignPatternPattern = 0x106f,

        /// <summary>
        /// Dialog_DesignRenderFabricPiece.
        /// </summary>
        Dialog_DesignRenderFabricPiece = 0x1070,

        /// <summary>
        /// Dialog_ExportAsImageFile.
        /// </summary>
        Dialog_ExportAsImageFile = 0x1071,

        /// <summary>
        /// Dialog_DesignImageImport.
        /// </summary>
        Dialog_DesignImageImport = 0x1072,

        /// <summary>
        /// Dialog_MainWindowDxfImport.
        /// </summary>
        Dialog_MainWindowDxfImport = 0x1073,

        /// <summary>
        /// Dialog_ExportTemplate.
        /// </summary>
        Dialog_ExportTemplate = 0x1074,

        /// <summary>
        /// Dialog_ColorArrangeElementProperties.
        /// </summary>
        Dialog_ColorArrangeElementProperties = 0x1075,

        /// <summary>
        /// Dialog_KnittingArrangeElementProperties.
        /// </summary>
        Dialog_KnittingArrangeElementProperties = 0x1076,

        /// <summary>
        /// Dialog_PatternElementProperties.
        /// </summary>
        Dialog_PatternElementProperties = 0x1077,

        /// <summary>
        /// Dialog_DesignPatternElementProperties.
        /// </summary>
        Dialog_DesignPatternElementProperties = 0x1078,

        /// <summary>
        /// Dialog_SingleShapeProperties.
        /// </summary>
        Dialog_SingleShapeProperties = 0x1079,

        /// <summary>
        /// Dialog_DesignSingleShapeProperties.
        /// </summary>
        Dialog_DesignSingleShapeProperties = 0x107a,

        /// <summary>
        /// Dialog_DesignImageToPatternElementDialog.
        /// </summary>
        Dialog_DesignImageToPatternElementDialog = 0x107b,

        /// <summary>
        /// Dialog_GradingOptions.
        /// </summary>
        Dialog_GradingOptions = 0x107c,

        /// <summary>
        /// Dialog_DesignShapeElementPropertiesDialog.
        /// </summary>
        Dialog_DesignShapeElementPropertiesDialog = 0x107d,

        /// <summary>
        /// Dialog_GradingShapeElementPropertiesDialog.
        /// </summary>
        Dialog_GradingShapeElementPropertiesDialog = 0x107e,

        /// <summary>
        /// Dialog_GradingExportShapeDialog.
        /// </summary>
        Dialog_GradingExportShapeDialog = 0x107f,

        /// <summary>
        /// Dialog_LineShapeOptions.
        /// </summary>
        Dialog_LineShapeOptions = 0x1080,

        /// <summary>
        /// Dialog_DesignLineShapeOptions.
        /// </summary>
        Dialog_DesignLineShapeOptions = 0x1081,

        /// <summary>
        /// Dialog_ShapeDataProperties.
        /// </summary>
        Dialog_ShapeDataProperties = 0x1082,

        /// <summary>
        /// Dialog_YarnTypeProperties.
        /// </summary>
        Dialog_YarnTypeProperties = 0x1083,

        /// <summary>
        /// Dialog_YarnTextureProperties.
        /// </summary>
        Dialog_YarnTextureProperties = 0x1084,

        /// <summary>
        /// Dialog_NewShapeKw.
        /// </summary>
        Dialog_NewShapeKw = 0x1085,

        /// <summary>
        /// Dialog_KwShapeToKwPattern.
        /// </summary>
        Dialog_KwShapeToKwPattern = 0x1086,

        /// <summary>
        /// Dialog_DesignSinglePatternProperty.
        /// </summary>
        Dialog_DesignSinglePatternProperty = 0x1087,

        /// <summary>
        /// Dialog_SyntaxTextEditor.
        /// </summary>
        Dialog_SyntaxTextEditor = 0x1088,

        /// <summary>
        /// Dialog_MultiplySwitchableCycles.
        /// </summary>
        Dialog_MultiplySwitchableCycles = 0x1089,

        /// <summary>
        /// Dialog_Argyle
        /// </summary>
        Dialog_Argyle = 0x1090,

        /// <summary>
        /// Dialog_Argyle_Configuration
        /// </summary>
        Dialog_Argyle_Configuration = 0x1091,

        /// <summary>
        /// Dialog_ImportTemplate.
        /// </summary>
        Dialog_ImportTemplate = 0x1092,

        /// <summary>
        /// Dialog_SendToMachine.
        /// </summary>
        Dialog_SendToMachine = 0x1093,

        // USER CONTROLS (0x2000 ... 0x3000 - 1)

        /// <summary>
        /// TableControl_Color.
        /// </summary>
        TableControl_Color = 0x2000,

        /// <summary>
        /// TableControl_StitchLength.
        /// </summary>
        TableControl_StitchLength = 0x2001,

        /// <summary>
        /// TableControl_CarriageSpeed.
        /// </summary>
        TableControl_CarriageSpeed = 0x2003,

        /// <summary>
        /// TableControl_Cycles.
        /// </summary>
        TableControl_Cycles = 0x2005,

        /// <summary>
        /// TableControl_TakeDownMain.
        /// </summary>
        TableControl_TakeDownMain = 0x2007,

        /// <summary>
        /// TableControl_TakeDownAuxiliary.
        /// </summary>
        TableControl_TakeDownAuxiliary = 0x2009,

        /// <summary>
        /// TableControl_RackingCorrection.
        /// </summary>
        TableControl_RackingCorrection = 0x2011,

        /// <summary>
        /// TableControl_Reclaiming.
        /// </summary>
        TableControl_Reclaiming = 0x2013,

        /// <summary>
        /// TableControl_Ydi.
        /// </summary>
        TableControl_Ydi = 0x2015,

        /// <summary>
        /// TableControl_Yci.
        /// </summary>
        TableControl_Yci = 0x2017,

        /// <summary>
        /// TableControl_Ypi.
        /// </summary>
        TableControl_Ypi = 0x2019,

        /// <summary>
        /// TableControl_StitchLengthSecond.
        /// </summary>
        TableControl_StitchLengthSecond = 0x2021,

        /// <summary>
        /// TableControl_ShapeLine.
        /// </summary>
        TableControl_ShapeLine = 0x2024,

        /// <summary>
        /// TableControl_RowRangeMark.
        /// </summary>
        TableControl_RowRangeMark = 0x2025,

        /// <summary>
        /// TableControl_SintralPrint.
        /// </summary>
        TableControl_SintralPrint = 0x2027,

        /// <summary>
        /// TableControl_SintralFunction.
        /// </summary>
        TableControl_SintralFunction = 0x2028,

        /// <summary>
        /// TableControl_ShapeMeasure.
        /// </summary>
        TableControl_ShapeMeasure = 0x2030,

        /// <summary>
        /// TableControl_StitchDensity.
        /// </summary>
        TableControl_StitchDensity = 0x2033,

        /// <summary>
        /// TableControl_YarnDefinition.
        /// </summary>
        TableControl_YarnDefinition = 0x2034,

        /// <summary>
        /// TableControl_KnittingRangeType.
        /// </summary>
        TableControl_KnittingRangeType = 0x2035,

        /// <summary>
        /// TableControl_Jacquard.
        /// </summary>
        TableControl_Jacquard = 0x2036,

        /// <summary>
        /// TableControl_YarnToPatternColor.
        /// </summary>
        TableControl_YarnToPatternColor = 0x2037,

        /// <summary>
        /// TableControl_YarnMeasureWheel.
        /// </summary>
        TableControl_YarnMeasureWheel = 0x2038,

        /// <summary>
        /// TableControl_YarnMeasureWheelNp.
        /// </summary>
        TableControl_YarnMeasureWheelNp = 0x2039,

        /// <summary>
        /// TableControl_YcWidth.
        /// </summary>
        TableControl_YcWidth = 0x203a,

        /// <summary>
        /// TableControl_Yc.
        /// </summary>
        TableControl_Yc = 0x203b,

        /// <summary>
        /// TableControl_StitchLengthGroup.
        /// </summary>
        TableControl_StitchLengthGroup = 0x203c,

        /// <summary>
        /// TableControl_GroupRelation.
        /// </summary>
        TableControl_GroupRelation = 0x203d,

        /// <summary>
        /// TableControl_YarnMeasureYarnData.
        /// </summary>
        TableControl_YarnMeasureYarnData = 0x203e,

        /// <summary>
        /// TableControl_SfoInit.
        /// </summary>
        TableControl_SfoInit = 0x203f,

        /// <summary>
        /// TableControl_Sfo.
        /// </summary>
        TableControl_Sfo = 0x2040,

        /// <summary>
        /// TableControl_FormBorderColor.
        /// </summary>
        TableControl_FormBorderColor = 0x2041,

        /// <summary>
        /// TableControl_FormMarks.
        /// </summary>
        TableControl_FormMarks = 0x2042,

        /// <summary>
        /// TableControl_PlatingColor.
        /// </summary>
        TableControl_PlatingColor = 0x2043,

        /// <summary>
        /// TableControl_MultiSystemColor.
        /// </summary>
        TableControl_MultiSystemColor = 0x2044,

        /// <summary>
        /// TableControl_YarnFeeding.
        /// </summary>
        TableControl_YarnFeeding = 0x2045,

        /// <summary>
        /// TableControl_PresserFootCorrection.
        /// </summary>
        TableControl_PresserFootCorrection = 0x2046,

        /// <summary>
        /// TableControl_GlobalSintralFunction.
        /// </summary>
        TableControl_GlobalSintralFunction = 0x2047,

        /// <summary>
        /// TableControl_DesignColor.
        /// </summary>
        TableControl_DesignColor = 0x2048,

        /// <summary>
        /// TableControl_DesignYarnToPatternColor.
        /// </summary>
        TableControl_DesignYarnToPatternColor = 0x2049,

        /// <summary>
        /// TableControl_DesignStitchLength.
        /// </summary>
        TableControl_DesignStitchLength = 0x204a,

        /// <summary>
        /// TableControl_DesignJacquard.
        /// </summary>
        TableControl_DesignJacquard = 0x204b,

        /// <summary>
        /// TableControl_YarnMeasureWheelCorrection.
        /// </summary>
        TableControl_YarnMeasureWheelCorrection = 0x204c,

        /// <summary>
        /// TableControl_YarnDefinitionGrading.
        /// </summary>
        TableControl_YarnDefinitionGrading = 0x204d,

        /// <summary>
        /// TableControl_StitchDensityGrading.
        /// </summary>
        TableControl_StitchDensityGrading = 0x204e,

        /// <summary>
        /// TableControl_DesignKnittingRangeType.
        /// </summary>
        TableControl_DesignKnittingRangeType = 0x204f,

        /// <summary>
        /// TableControl_GradingKnittingRangeType.
        /// </summary>
        TableControl_GradingKnittingRangeType = 0x2050,

        /// <summary>
        /// TableControl_GradingTakeDown.
        /// </summary>
        TableControl_GradingTakeDown = 0x2051,

        /// <summary>
        /// TableControl_GradingStitchLength.
        /// </summary>
        TableControl_GradingStitchLength = 0x2052,

        /// <summary>
        /// TableControl_GradingPlatingColor.
        /// </summary>
        TableControl_GradingPlatingColor = 0x2053,

        /// <summary>
        /// TableControl_GradingYarnToPatternColor.
        /// </summary>
        TableControl_GradingYarnToPatternColor = 0x2054,

        /// <summary>
        /// TableControl_LineShapeTakeDown.
        /// </summary>
        TableControl_LineShapeTakeDown = 0x2055,

        /// <summary>
        /// TableControl_LineShapeCarriageSpeed.
        /// </summary>
        TableControl_LineShapeCarriageSpeed = 0x2056,

        /// <summary>
        /// TableControl_GradingShapeCarriageSpeed.
        /// </summary>
        TableControl_GradingShapeCarriageSpeed = 0x2057,

        /// <summary>
        /// TableControl_LineShapeStitchLength.
        /// </summary>
        TableControl_LineShapeStitchLength = 0x2058,

        /// <summary>
        /// TableControl_Ycli.
        /// </summary>
        TableControl_Ycli = 0x2059,

        /// <summary>
        /// TableControl_ColumnCycles.
        /// </summary>
        TableControl_ColumnCycles = 0x2060,

        // OWN USER CONTROLS (0x3000 ... 0x4000 - 1)

        /// <summary>
        /// KnittingElementList
        /// </summary>
        Control_KnittingElementList = 0x3000,

        /// <summary>
        /// KnittingElementSymbols.
        /// </summary>
        Control_KnittingElementSymbols = 0x3008,

        /// <summary>
        /// RegionItemsControl.
        /// </summary>
        Control_RegionItemsControl = 0x3009,

        /// <summary>
        /// ImportReport.
        /// </summary>
        Control_ImportReport = 0x300a,

        /// <summary>
        /// NeedleActionSymbols.
        /// </summary>
        Control_NeedleActionSymbols = 0x300f,

        /// <summary>
        /// ShapeAttributeSymbols.
        /// </summary>
        Control_ShapeAttributeSymbols = 0x3010,

        /// <summary>
        /// GlobalStatusMonitor.
        /// </summary>
        Control_GlobalStatusMonitor = 0x3011,

        /// <summary>
        /// KnittingElementProperties.
        /// </summary>
        Control_KnittingElementProperties = 0x3013,

        /// <summary>
        /// ModificationHistoryControl.
        /// </summary>
        Control_ModificationHistoryControl = 0x3014,

        /// <summary>
        /// PatternProperties.
        /// </summary>
        Control_PatternProperties = 0x3019,

        /// <summary>
        /// ShapeProperties.
        /// </summary>
        Control_ShapeProperties = 0x301a,

        /// <summary>
        /// TechnicalProcessingControl.
        /// </summary>
        Control_TechnicalProcessingControl = 0x301b,

        /// <summary>
        /// PatternElementList.
        /// </summary>
        Control_PatternElementList = 0x301d,

        /// <summary>
        /// ShapeEditorControl.
        /// </summary>
        Control_ShapeEditorControl = 0x301f,

        /// <summary>
        /// Configuration.
        /// </summary>
        Control_Configuration = 0x3021,

        /// <summary>
        /// SearchAndReplace.
        /// </summary>
        Control_SearchAndReplace = 0x3024,

        /// <summary>
        /// Control_ShapeFormularEditor.
        /// </summary>
        Control_ShapeFormularEditor = 0x3025,

        /// <summary>
        /// Control_ShapeGradingDescription.
        /// </summary>
        Control_ShapeGradingDescription = 0x3026,

        /// <summary>
        /// Control_ShapeGradingProperties.
        /// </summary>
        Control_ShapeGradingProperties = 0x3027,

        /// <summary>
        /// Control_ShapeList.
        /// </summary>
        Control_ShapeList = 0x3028,

        /// <summary>
        /// Control_SingleShapeProperties.
        /// </summary>
        Control_SingleShapeProperties = 0x302b,

        /// <summary>
        /// Control_ShapeLineProperties.
        /// </summary>
        Control_ShapeLineProperties = 0x302c,
        /// <summary>
        /// Control_ShapeMarkProperties.
        /// </summary>
        Control_ShapeMarkProperties = 0x302d,

        /// <summary>
        /// Control_ShapeGradingDefaults.
        /// </summary>
        Control_ShapeGradingDefaults = 0x3020e,

        /// <summary>
        /// Control_YarnConsumption.
        /// </summary>
        Control_YarnConsumption = 0x30210,

        /// <summary>
        /// Control_MachineConfiguration.
        /// </summary>
        Control_MachineConfiguration = 0x30211,

        /// <summary>
        /// Control_GKSPlatingColor.
        /// </summary>
        Control_GKSPlatingColor = 0x30212,

        /// <summary>
        /// Control_ShapeLineAttribute.
        /// </summary>
        Control_ShapeLineAttribute = 0x30213,

        /// <summary>
        /// Control_ShapeDataConfiguration.
        /// </summary>
        Control_ShapeDataConfiguration = 0x30214,

        /// <summary>
        /// Control_Comments.
        /// </summary>
        Control_Comments = 0x30215,

        /// <summary>
        /// Control_NotSunkenSymbols.
        /// </summary>
        Control_NotSunkenSymbols = 0x30216,

        /// <summary>
        /// Control_YarnElementListViewModel.
        /// </summary>
        Control_YarnElementListViewModel = 0x30217,

        /// <summary>
        /// Control_ColorArrangementViewModel.
        /// </summary>
        Control_ColorArrangementViewModel = 0x30218,

        /// <summary>
        /// Control_ModuleArrangementViewModel.
        /// </summary>
        Control_ModuleArrangementViewModel = 0x30219,

        /// <summary>
        /// Control_KnittingElementViewModel.
        /// </summary>
        Control_KnittingElementViewModel = 0x3021a,

        /// <summary>
        /// Control_DrawingToolsGroup.
        /// </summary>
        Control_DrawingToolsGroup = 0x3021b,

        /// <summary>
        /// Control_DrawingDialogsGroup.
        /// </summary>
        Control_DrawingDialogsGroup = 0x3021c,

        /// <summary>
        /// Control_DrawingFillingGroup.
        /// </summary>
        Control_DrawingFillingGroup = 0x3021d,

        /// <summary>
        /// Control_DrawingModifyGroup.
        /// </summary>
        Control_DrawingModifyGroup = 0x3021e,

        /// <summary>
        /// Control_RibbonParameterGroup.
        /// </summary>
        Control_RibbonParameterGroup = 0x3021f,

        /// <summary>
        /// Control_RibbonToolwindowsGroup.
        /// </summary>
        Control_RibbonToolwindowsGroup = 0x30220,

        /// <summary>
        /// Control_RibbonConfigurationGroup.
        /// </summary>
        Control_RibbonConfigurationGroup = 0x30221,

        /// <summary>
        /// Control_RibbonRegionSelectorGroup.
        /// </summary>
        Control_RibbonRegionSelectorGroup = 0x30222,

        /// <summary>
        /// Control_RibbonPreviewGroup.
        /// </summary>
        Control_RibbonPreviewGroup = 0x30223,

        /// <summary>
        /// Control_RibbonClipboardGroup.
        /// </summary>
        Control_RibbonClipboardGroup = 0x30224,

        /// <summary>
        /// Control_RibbonTechnicGroup.
        /// </summary>
        Control_RibbonTechnicGroup = 0x30225,

        /// <summary>
        /// Control_RibbonSintralGroup.
        /// </summary>
        Control_RibbonSintralGroup = 0x30226,

        /// <summary>
        /// Control_RibbonViewWindowsGroup.
        /// </summary>
        Control_RibbonViewWindowsGroup = 0x30227,

        /// <summary>
        /// Control_RibbonViewKnitExplorerGroup.
        /// </summary>
        Control_RibbonViewKnitExplorerGroup = 0x30228,

        /// <summary>
        /// Control_RibbonViewSintralCheckGroup.
        /// </summary>
        Control_RibbonViewSintralCheckGroup = 0x30229,

        /// <summary>
        /// Control_RibbonViewWindowArrangementGroup.
        /// </summary>
        Control_RibbonViewWindowArrangementGroup = 0x3022a,

        /// <summary>
        /// Control_RibbonViewCreditsGroup.
        /// </summary>
        Control_RibbonViewCreditsGroup = 0x3022b,

        /// <summary>
        /// Control_RibbonSelectionGroup.
        /// </summary>
        Control_RibbonSelectionGroup = 0x3022c,

        /// <summary>
        /// Control_RibbonProtectGroup.
        /// </summary>
        Control_RibbonProtectGroup = 0x3022d,

        /// <summary>
        /// Control_RibbonMulitpleProcessingGroup.
        /// </summary>
        Control_RibbonMulitpleProcessingGroup = 0x3022e,

        /// <summary>
        /// Control_RibbonShapeParameterGroup.
        /// </summary>
        Control_RibbonShapeParameterGroup = 0x3022f,

        /// <summary>
        /// Control_RibbonShapePropertiesGroup.
        /// </summary>
        Control_RibbonShapePropertiesGroup = 0x30230,

        /// <summary>
        /// Control_RibbonRearrangeToolsGroup.
        /// </summary>
        Control_RibbonRearrangeToolsGroup = 0x30231,

        /// <summary>
        /// Control_RibbonNavigationGroup.
        /// </summary>
        Control_RibbonNavigationGroup = 0x30232,

        /// <summary>
        /// Control_RibbonYcYarnCarriersGroup.
        /// </summary>
        Control_RibbonYcYarnCarriersGroup = 0x30233,

        /// <summary>
        /// Control_RibbonYcFunctionGroup.
        /// </summary>
        Control_RibbonYcFunctionGroup = 0x30234,

        /// <summary>
        /// Control_RibbonYcEditGroup.
        /// </summary>
        Control_RibbonYcEditGroup = 0x30235,

        /// <summary>
        /// Control_RibbonDesignChecks.
        /// </summary>
        Control_RibbonDesignChecks = 0x30236,

        /// <summary>
        /// Control_RibbonProductionChecks.
        /// </summary>
        Control_RibbonProductionChecks = 0x30237,

        /// <summary>
        /// Control_RibbonDesignExport.
        /// </summary>
        Control_RibbonDesignExport = 0x30238,

        /// <summary>
        /// Control_RibbonGradingParameter.
        /// </summary>
        Control_RibbonGradingParameter = 0x30239,

        /// <summary>
        /// Control_RibbonGradingProperties.
        /// </summary>
        Control_RibbonGradingProperties = 0x3023a,

        /// <summary>
        /// Control_RibbonGradingDrawingTools.
        /// </summary>
        Control_RibbonGradingDrawingTools = 0x3023b,

        /// <summary>
        /// Control_RibbonGradingGroupingTools.
        /// </summary>
        Control_RibbonGradingGroupingTools = 0x3023c,

        /// <summary>
        /// Control_RibbonGradingNavigation.
        /// </summary>
        Control_RibbonGradingNavigation = 0x3023d,

        /// <summary>
        /// Control_RibbonGradingYarns.
        /// </summary>
        Control_RibbonGradingYarns = 0x3023e,

        /// <summary>
        /// Control_RibbonMcJacquardSettings.
        /// </summary>
        Control_RibbonMcJacquardSettings = 0x3023f,

        /// <summary>
        /// Control_RibbonImageImportExport.
        /// </summary>
        Control_RibbonImageImportExport = 0x30240,

        /// <summary>
        /// Control_RibbonImageImportView.
        /// </summary>
        Control_RibbonImageImportView = 0x30241,

        /// <summary>
        /// Control_RibbonDxfImportRotate.
        /// </summary>
        Control_RibbonDxfImportRotate = 0x30242,

        /// <summary>
        /// Control_RibbonDxfImportMirror.
        /// </summary>
        Control_RibbonDxfImportMirror = 0x30243,

        /// <summary>
        /// Control_RibbonDxfImportMode.
        /// </summary>
        Control_RibbonDxfImportMode = 0x30244,

        /// <summary>
        /// Control_RibbonDxfImportPointReduction.
        /// </summary>
        Control_RibbonDxfImportPointReduction = 0x30245,

        /// <summary>
        /// Control_RibbonDxfImportScale.
        /// </summary>
        Control_RibbonDxfImportScale = 0x30246,

        /// <summary>
        /// Control_RibbonDxfImportStitchDensity.
        /// </summary>
        Control_RibbonDxfImportStitchDensity = 0x30247,

        /// <summary>
        /// Control_RibbonDxfImportCreate.
        /// </summary>
        Control_RibbonDxfImportCreate = 0x30248,

        /// <summary>
        /// Control_RibbonBackstageDesignImport.
        /// </summary>
        Control_RibbonBackstageDesignImport = 0x30249,

        /// <summary>
        /// Control_RibbonBackstageSupport.
        /// </summary>
        Control_RibbonBackstageSupport = 0x3024a,

        /// <summary>
        /// Control_RibbonBackstageStartpage.
        /// </summary>
        Control_RibbonBackstageStartpage = 0x3024b,

        /// <summary>
        /// Control_RibbonBackstageNew.
        /// </summary>
        Control_RibbonBackstageNew = 0x3024c,

        /// <summary>
        /// Control_RibbonBackstageImport.
        /// </summary>
        Control_RibbonBackstageImport = 0x3024e,

        /// <summary>
        /// Control_RibbonBackstageExport.
        /// </summary>
        Control_RibbonBackstageExport = 0x3024f,

        /// <summary>
        /// Control_RibbonBackstageKwImport.
        /// </summary>
        Control_RibbonBackstageKwImport = 0x30250,

        /// <summary>
        /// Control_RibbonBackstageKwExport.
        /// </summary>
        Control_RibbonBackstageKwExport = 0x30251,

        /// <summary>
        /// Control_RibbonReporting.
        /// </summary>
        Control_RibbonReporting = 0x30252,

        /// <summary>
        /// Control_DrawingToolsEsc.
        /// </summary>
        Control_DrawingToolsEsc = 0x30253,

        /// <summary>
        /// Control_DesignDrawingDialogsGroup.
        /// </summary>
        Control_DesignDrawingDialogsGroup = 0x30254,

        /// <summary>
        /// Control_DesignRibbonParameterGroup.
        /// </summary>
        Control_DesignRibbonParameterGroup = 0x30255,

        /// <summary>
        /// Control_DesignRibbonConfigurationGroup.
        /// </summary>
        Control_DesignRibbonConfigurationGroup = 0x30256,

        /// <summary>
        /// Control_DesignRibbonPreviewGroup.
        /// </summary>
        Control_DesignRibbonPreviewGroup = 0x30257,

        /// <summary>
        /// Control_DesignRibbonClipboardGroup.
        /// </summary>
        Control_DesignRibbonClipboardGroup = 0x30258,

        /// <summary>
        /// Control_DesignRibbonViewWindowsGroup.
        /// </summary>
        Control_DesignRibbonViewWindowsGroup = 0x30259,

        /// <summary>
        /// Control_DesignRibbonSelectionGroup.
        /// </summary>
        Control_DesignRibbonSelectionGroup = 0x3025a,

        /// <summary>
        /// Control_DesignRibbonShapeParameterGroup.
        /// </summary>
        Control_DesignRibbonShapeParameterGroup = 0x3025b,

        /// <summary>
        /// Control_DesignNeedleActionSymbols.
        /// </summary>
        Control_DesignNeedleActionSymbols = 0x3025c,

        /// <summary>
        /// Control_SESATakeDownMain.
        /// </summary>
        Control_SESATakeDownMain = 0x3025d,

        /// <summary>
        /// Control_SESATakeDownAuxiliary.
        /// </summary>
        Control_SESATakeDownAuxiliary = 0x3025e,

        /// <summary>
        /// Control_SESATakeDownBelt.
        /// </summary>
        Control_SESATakeDownBelt = 0x3025f,

        /// <summary>
        /// Control_SESAYarnCarrierYDI.
        /// </summary>
        Control_SESAYarnCarrierYDI = 0x30260,

        /// <summary>
        /// Control_SESAYarnCarrierYCI.
        /// </summary>
        Control_SESAYarnCarrierYCI = 0x30261,

        /// <summary>
        /// Control_SESAYarnCarrierYPI.
        /// </summary>
        Control_SESAYarnCarrierYPI = 0x30262,

        /// <summary>
        /// Control_SESAStitchLengthNP.
        /// </summary>
        Control_SESAStitchLengthNP = 0x30263,

        /// <summary>
        /// Control_SESAStitchLengthNPGK.
        /// </summary>
        Control_SESAStitchLengthNPGK = 0x30264,

        /// <summary>
        /// Control_SESAStitchLengthNPS.
        /// </summary>
        Control_SESAStitchLengthNPS = 0x30265,

        /// <summary>
        /// Control_SESACarriageSpeed.
        /// </summary>
        Control_SESACarriageSpeed = 0x30266,

        /// <summary>
        /// Control_SESACycle.
        /// </summary>
        Control_SESACycle = 0x30267,

        /// <summary>
        /// Control_SESARacking.
        /// </summary>
        Control_SESARacking = 0x30268,

        /// <summary>
        /// Control_SESAFeedWheelsSFYGA.
        /// </summary>
        Control_SESAFeedWheelsSFYGA = 0x30269,

        /// <summary>
        /// Control_SESAFeedWheelsSFOInit.
        /// </summary>
        Control_SESAFeedWheelsSFOInit = 0x3026a,

        /// <summary>
        /// Control_SESAFeedWheelsSFOI.
        /// </summary>
        Control_SESAFeedWheelsSFOI = 0x3026b,

        /// <summary>
        /// Control_SESAReclaimingPNP.
        /// </summary>
        Control_SESAReclaimingPNP = 0x3026c,

        /// <summary>
        /// Control_SESAYarnMeasureWheel.
        /// </summary>
        Control_SESAYarnMeasureWheel = 0x3026d,

        /// <summary>
        /// Control_SESAYarnMeasureYarnData.
        /// </summary>
        Control_SESAYarnMeasureYarnData = 0x3026e,

        /// <summary>
        /// Control_SESAYarnMeasureNP.
        /// </summary>
        Control_SESAYarnMeasureNP = 0x3026f,

        /// <summary>
        /// Control_SESAMiscellaneous.
        /// </summary>
        Control_SESAMiscellaneous = 0x30270,

        /// <summary>
        /// Control_DesignBackstageImport.
        /// </summary>
        Control_DesignBackstageImport = 0x30271,

        /// <summary>
        /// Control_DesignColorCombination.
        /// </summary>
        Control_DesignColorCombination = 0x30272,

        /// <summary>
        /// Control_SESAPresserFootCorrection.
        /// </summary>
        Control_SESAPresserFootCorrection = 0x30273,

        /// <summary>
        /// Control_DesignKnittingElementViewModel.
        /// </summary>
        Control_DesignKnittingElementViewModel = 0x30274,

        /// <summary>
        /// Control_DesignYarnElementListViewModel.
        /// </summary>
        Control_DesignYarnElementListViewModel = 0x30275,

        /// <summary>
        /// Control_DesignShapeList.
        /// </summary>
        Control_DesignShapeList = 0x30276,

        /// <summary>
        /// Control_DesignSearchAndReplace.
        /// </summary>
        Control_DesignSearchAndReplace = 0x30277,

        /// <summary>
        /// Control_DesignShapeLineProperties.
        /// </summary>
        Control_DesignShapeLineProperties = 0x30278,

        /// <summary>
        /// Control_GradingShapeLineProperties.
        /// </summary>
        Control_GradingShapeLineProperties = 0x30279,

        /// <summary>
        /// Control_DesignShapeMarkProperties.
        /// </summary>
        Control_DesignShapeMarkProperties = 0x3027a,

        /// <summary>
        /// Control_GradingShapeMarkProperties.
        /// </summary>
        Control_GradingShapeMarkProperties = 0x3027b,

        /// <summary>
        /// Control_RibbonNewProjects.
        /// </summary>
        Control_RibbonNewProjects = 0x3027c,

        /// <summary>
        /// Control_LineShapeRibbonToolwindowsGroup.
        /// </summary>
        Control_LineShapeRibbonToolwindowsGroup = 0x3027d,

        /// <summary>
        /// Control_GradingShapeRibbonToolwindowsGroup.
        /// </summary>
        Control_GradingShapeRibbonToolwindowsGroup = 0x3027e,

        /// <summary>
        /// Control_LineShapeRibbonConfigurationGroup.
        /// </summary>
        Control_LineShapeRibbonConfigurationGroup = 0x3027f,

        /// <summary>
        /// Control_GradingRibbonRearrangeToolsGroup.
        /// </summary>
        Control_GradingRibbonRearrangeToolsGroup = 0x30280,

        /// <summary>
        /// Control_GradingRibbonNewProjects.
        /// </summary>
        Control_GradingRibbonNewProjects = 0x30281,

        /// <summary>
        /// Control_OutputMessageControl.
        /// </summary>
        Control_OutputMessageControl = 0x30382,

        /// <summary>
        /// Control_McJacquardSymbolModules.
        /// </summary>
        Control_McJacquardSymbolModules = 0x30383,

        /// <summary>
        /// Control_RibbonDesignBackstageStartpage.
        /// </summary>
        Control_RibbonDesignBackstageStartpage = 0x30384,

        /// <summary>
        /// Control_RibbonDesignBackstageNew.
        /// </summary>
        Control_RibbonDesignBackstageNew = 0x30385,

        /// <summary>
        /// Control_RibbonLiteBackstageNew.
        /// </summary>
        Control_RibbonLiteBackstageNew = 0x30386,

        /// <summary>
        /// Control_RibbonLiteBackstageStartpage.
        /// </summary>
        Control_RibbonLiteBackstageStartpage = 0x30387,

        // OWN VIEWS (0x4000 ... 0x5000 - 1)

        /// <summary>
        /// View_Startup.
        /// </summary>
        View_Startup = 0x4000,

        /// <summary>
        /// View_Fabric.
        /// </summary>
        View_Fabric = 0x4003,

        /// <summary>
        /// View_StitchNotation.
        /// </summary>
        View_StitchNotation = 0x4005,

        // OWN WINDOWS (0x5000 ... 0x6000 - 1)

        /// <summary>
        /// Window_KnittingElementExplorer.
        /// </summary>
        Window_KnittingElementExplorer = 0x5000,

        /// <summary>
        /// Window_MainWindowGKS.
        /// </summary>
        Window_MainWindowGKS = 0x5001,

        /// <summary>
        /// Window_DesignKnittingElementExplorer.
        /// </summary>
        Window_DesignKnittingElementExplorer = 0x5002,

        /// <summary>
        /// Window_LiteKnittingElementExplorer.
        /// </summary>
        Window_LiteKnittingElementExplorer = 0x5003,

        // TOPICS NAMED BY THE DIALOGS AND VIEWS OF OTHER VERSIONS (0x6000 ... 0x7000 - 1); each
        // gets a topic of its own.

        /// <summary>
        /// AT_SetupEd_Win_Desc_Table_Pnp_Adjustment.
        /// </summary>
        AT_SetupEd_Win_Desc_Table_Pnp_Adjustment = 0x6000,

        /// <summary>
        /// AT_SetupEd_Win_Desc_Table_Sfoinit.
        /// </summary>
        AT_SetupEd_Win_Desc_Table_Sfoinit = 0x6001,

        /// <summary>
        /// ActivePattern_Measures_Shape.
        /// </summary>
        ActivePattern_Measures_Shape = 0x6002,

        /// <summary>
        /// Advanced_Sintral_Settings.
        /// </summary>
        Advanced_Sintral_Settings = 0x6003,

        /// <summary>
        /// ApplicationCommands_Tables_TableSFOI.
        /// </summary>
        ApplicationCommands_Tables_TableSFOI = 0x6004,

        /// <summary>
        /// ApplicationCommands_Tables_TableSFYGA.
        /// </summary>
        ApplicationCommands_Tables_TableSFYGA = 0x6005,

        /// <summary>
        /// Beh_Setup_Table_Fournisseur_SFO_INIT.
        /// </summary>
        Beh_Setup_Table_Fournisseur_SFO_INIT = 0x6006,

        /// <summary>
        /// CaEditor.
        /// </summary>
        CaEditor = 0x6007,

        /// <summary>
        /// CadKnittingElementSymbol.
        /// </summary>
        CadKnittingElementSymbol = 0x6008,

        /// <summary>
        /// Calculating_ShapeKW__ShapeEditor__ShapeMarkPointProperties.
        /// </summary>
        Calculating_ShapeKW__ShapeEditor__ShapeMarkPointProperties = 0x6009,

        /// <summary>
        /// CircularTableTakeDown.
        /// </summary>
        CircularTableTakeDown = 0x600a,

        /// <summary>
        /// ColorParameterTableWindow.
        /// </summary>
        ColorParameterTableWindow = 0x600b,

        /// <summary>
        /// CombClampPage.
        /// </summary>
        CombClampPage = 0x600c,

        /// <summary>
        /// CommonSyntaxTextEditor.
        /// </summary>
        CommonSyntaxTextEditor = 0x600d,

        /// <summary>
        /// ConfigurationFormPage.
        /// </summary>
        ConfigurationFormPage = 0x600e,

        /// <summary>
        /// ConfigurationKnittingArea.
        /// </summary>
        ConfigurationKnittingArea = 0x600f,

        /// <summary>
        /// ConfigurationSection.
        /// </summary>
        ConfigurationSection = 0x6010,

        /// <summary>
        /// ConfigurationYarnCarrierDia.
        /// </summary>
        ConfigurationYarnCarrierDia = 0x6011,

        /// <summary>
        /// Configuration_Jacquard.
        /// </summary>
        Configuration_Jacquard = 0x6012,

        /// <summary>
        /// CorrectionTableYCLI.
        /// </summary>
        CorrectionTableYCLI = 0x6013,

        /// <summary>
        /// DC_Common_SendToMachine.
        /// </summary>
        DC_Common_SendToMachine = 0x6014,

        /// <summary>
        /// DeleteSelectionLibraryDialog.
        /// </summary>
        DeleteSelectionLibraryDialog = 0x6015,

        /// <summary>
        /// DesignToPatternDialogViewModel.
        /// </summary>
        DesignToPatternDialogViewModel = 0x6016,

        /// <summary>
        /// DesignerFreeformElements.
        /// </summary>
        DesignerFreeformElements = 0x6017,

        /// <summary>
        /// DesignerFreeformElementsHomecollection.
        /// </summary>
        DesignerFreeformElementsHomecollection = 0x6018,

        /// <summary>
        /// Designer_PatternReportPreviewDialog.
        /// </summary>
        Designer_PatternReportPreviewDialog = 0x6019,

        /// <summary>
        /// DiaLgDesConfigMoreCont.
        /// </summary>
        DiaLgDesConfigMoreCont = 0x601a,

        /// <summary>
        /// DialogGridOptionsControl.
        /// </summary>
        DialogGridOptionsControl = 0x601b,

        /// <summary>
        /// DialogPrintDefaultLayout.
        /// </summary>
        DialogPrintDefaultLayout = 0x601c,

        /// <summary>
        /// DialogPrintPreview.
        /// </summary>
        DialogPrintPreview = 0x601d,

        /// <summary>
        /// DialogRegradingOfASize.
        /// </summary>
        DialogRegradingOfASize = 0x601e,

        /// <summary>
        /// DialogResizeShape.
        /// </summary>
        DialogResizeShape = 0x601f,

        /// <summary>
        /// DialogTablesRSCycleSwitch.
        /// </summary>
        DialogTablesRSCycleSwitch = 0x6020,

        /// <summary>
        /// Dialog_Insert_Selection.
        /// </summary>
        Dialog_Insert_Selection = 0x6021,

        /// <summary>
        /// DownloadDesign_ColorCombination.
        /// </summary>
        DownloadDesign_ColorCombination = 0x6022,

        /// <summary>
        /// DuplicateSinglePatternDialogViewModel.
        /// </summary>
        DuplicateSinglePatternDialogViewModel = 0x6023,

        /// <summary>
        /// DxfImportDialog.
        /// </summary>
        DxfImportDialog = 0x6024,

        /// <summary>
        /// DxfImport_Help.
        /// </summary>
        DxfImport_Help = 0x6025,

        /// <summary>
        /// EditingInstructionsInsertion.
        /// </summary>
        EditingInstructionsInsertion = 0x6026,

        /// <summary>
        /// EditingInstructionsPlating.
        /// </summary>
        EditingInstructionsPlating = 0x6027,

        /// <summary>
        /// ErrorMessageTableMultiSystemColor.
        /// </summary>
        ErrorMessageTableMultiSystemColor = 0x6028,

        /// <summary>
        /// FabricView.
        /// </summary>
        FabricView = 0x6029,

        /// <summary>
        /// FlatTableTakeDown.
        /// </summary>
        FlatTableTakeDown = 0x602a,

        /// <summary>
        /// GarmentData_ShapeDialog_PropertiesTab.
        /// </summary>
        GarmentData_ShapeDialog_PropertiesTab = 0x602b,

        /// <summary>
        /// GeschwindigkeitenTabelleHilfethemaF1.
        /// </summary>
        GeschwindigkeitenTabelleHilfethemaF1 = 0x602c,

        /// <summary>
        /// GksKnittingRangeType.
        /// </summary>
        GksKnittingRangeType = 0x602d,

        /// <summary>
        /// GlobalStatusMonitor.
        /// </summary>
        GlobalStatusMonitor = 0x602e,

        /// <summary>
        /// GoToLine.
        /// </summary>
        GoToLine = 0x602f,

        /// <summary>
        /// GradingView.
        /// </summary>
        GradingView = 0x6030,

        /// <summary>
        /// HLP_tables.
        /// </summary>
        HLP_tables = 0x6031,

        /// <summary>
        /// HLP_tables_stitch_density.
        /// </summary>
        HLP_tables_stitch_density = 0x6032,

        /// <summary>
        /// HLP_tables_stitch_density_allinone.
        /// </summary>
        HLP_tables_stitch_density_allinone = 0x6033,

        /// <summary>
        /// HT12288.
        /// </summary>
        HT12288 = 0x6034,

        /// <summary>
        /// HelpFileStartpage.
        /// </summary>
        HelpFileStartpage = 0x6035,

        /// <summary>
        /// HelpKeToolwin.
        /// </summary>
        HelpKeToolwin = 0x6036,

        /// <summary>
        /// HelpStartPage.
        /// </summary>
        HelpStartPage = 0x6037,

        /// <summary>
        /// HowTo_CreateEditCounterAndRSTables.
        /// </summary>
        HowTo_CreateEditCounterAndRSTables = 0x6038,

        /// <summary>
        /// IDH_INFOPOINT_EA_TABLE_EDITOR_RACKING_CORRECTION.
        /// </summary>
        IDH_INFOPOINT_EA_TABLE_EDITOR_RACKING_CORRECTION = 0x6039,

        /// <summary>
        /// ImageCuttingColorAllocation.
        /// </summary>
        ImageCuttingColorAllocation = 0x603a,

        /// <summary>
        /// ImportReport.
        /// </summary>
        ImportReport = 0x603b,

        /// <summary>
        /// Index.
        /// </summary>
        Index = 0x603c,

        /// <summary>
        /// JacquardDialogFromSelection.
        /// </summary>
        JacquardDialogFromSelection = 0x603d,

        /// <summary>
        /// KExDesigner.
        /// </summary>
        KExDesigner = 0x603e,

        /// <summary>
        /// KExLite.
        /// </summary>
        KExLite = 0x603f,

        /// <summary>
        /// KExXf.
        /// </summary>
        KExXf = 0x6040,

        /// <summary>
        /// KaFenster.
        /// </summary>
        KaFenster = 0x6041,

        /// <summary>
        /// KeYarnExplorer.
        /// </summary>
        KeYarnExplorer = 0x6042,

        /// <summary>
        /// KnittingElementExplorer.
        /// </summary>
        KnittingElementExplorer = 0x6043,

        /// <summary>
        /// KnittingElementNeedleAction_BasicSymbols.
        /// </summary>
        KnittingElementNeedleAction_BasicSymbols = 0x6044,

        /// <summary>
        /// KnittingElementsListView.
        /// </summary>
        KnittingElementsListView = 0x6045,

        /// <summary>
        /// KwShapeGradingDefaults.
        /// </summary>
        KwShapeGradingDefaults = 0x6046,

        /// <summary>
        /// KwShapesToKwPattern.
        /// </summary>
        KwShapesToKwPattern = 0x6047,

        /// <summary>
        /// LayoutManagementDialog.
        /// </summary>
        LayoutManagementDialog = 0x6048,

        /// <summary>
        /// LbPresserFootCorrection.
        /// </summary>
        LbPresserFootCorrection = 0x6049,

        /// <summary>
        /// MachineConfiguration.
        /// </summary>
        MachineConfiguration = 0x604a,

        /// <summary>
        /// MachineSettingsDialog.
        /// </summary>
        MachineSettingsDialog = 0x604b,

        /// <summary>
        /// Macro_Functions_Tools_Parameter_Setup_Carriage_Speed.
        /// </summary>
        Macro_Functions_Tools_Parameter_Setup_Carriage_Speed = 0x604c,

        /// <summary>
        /// Main.
        /// </summary>
        Main = 0x604d,

        /// <summary>
        /// MainView_Table_CyclesAndCounters.
        /// </summary>
        MainView_Table_CyclesAndCounters = 0x604e,

        /// <summary>
        /// MainWindow_Knittingelement_Toolwindow.
        /// </summary>
        MainWindow_Knittingelement_Toolwindow = 0x604f,

        /// <summary>
        /// MainWindow_Table_Fournisseur.
        /// </summary>
        MainWindow_Table_Fournisseur = 0x6050,

        /// <summary>
        /// ManageStitchLengths.
        /// </summary>
        ManageStitchLengths = 0x6051,

        /// <summary>
        /// ModelLine__SelectionInformation__ShapeMarkPointProperties.
        /// </summary>
        ModelLine__SelectionInformation__ShapeMarkPointProperties = 0x6052,

        /// <summary>
        /// ModificationHistoryControl.
        /// </summary>
        ModificationHistoryControl = 0x6053,

        /// <summary>
        /// ModuleEdit.
        /// </summary>
        ModuleEdit = 0x6054,

        /// <summary>
        /// Module_TakeDown.
        /// </summary>
        Module_TakeDown = 0x6055,

        /// <summary>
        /// MultiStepNarrowingDistancesDialog.
        /// </summary>
        MultiStepNarrowingDistancesDialog = 0x6056,

        /// <summary>
        /// NewPattern.
        /// </summary>
        NewPattern = 0x6057,

        /// <summary>
        /// NewPatternDialog.
        /// </summary>
        NewPatternDialog = 0x6058,

        /// <summary>
        /// NoTopic.
        /// </summary>
        NoTopic = 0x6059,

        /// <summary>
        /// Order00085Tab02St明色針落としGroup07.
        /// </summary>
        Order00085Tab02St明色針落としGroup07 = 0x605a,

        /// <summary>
        /// OutputToolWinDef.
        /// </summary>
        OutputToolWinDef = 0x605b,

        /// <summary>
        /// OverviewTableControls.
        /// </summary>
        OverviewTableControls = 0x605c,

        /// <summary>
        /// PHXCKD_ReplaceStart.
        /// </summary>
        PHXCKD_ReplaceStart = 0x605d,

        /// <summary>
        /// PatStomaExtpatNewSinglepattern.
        /// </summary>
        PatStomaExtpatNewSinglepattern = 0x605e,

        /// <summary>
        /// PatternData_TableJacquardControlViewModel.
        /// </summary>
        PatternData_TableJacquardControlViewModel = 0x605f,

        /// <summary>
        /// PatternManagement.
        /// </summary>
        PatternManagement = 0x6060,

        /// <summary>
        /// PatternRangeTableView.
        /// </summary>
        PatternRangeTableView = 0x6061,

        /// <summary>
        /// Pattern_ColorPaletteProvider.
        /// </summary>
        Pattern_ColorPaletteProvider = 0x6062,

        /// <summary>
        /// Pattern_Control_Message.
        /// </summary>
        Pattern_Control_Message = 0x6063,

        /// <summary>
        /// Pattern_Toolwindow_SinglePatternManagement.
        /// </summary>
        Pattern_Toolwindow_SinglePatternManagement = 0x6064,

        /// <summary>
        /// PluginTables2.
        /// </summary>
        PluginTables2 = 0x6065,

        /// <summary>
        /// PopupWindows_Do_general_settings_for_Yarn.
        /// </summary>
        PopupWindows_Do_general_settings_for_Yarn = 0x6066,

        /// <summary>
        /// PreviewDocumentDialog.
        /// </summary>
        PreviewDocumentDialog = 0x6067,

        /// <summary>
        /// PrintingDialogForCustomerLayout.
        /// </summary>
        PrintingDialogForCustomerLayout = 0x6068,

        /// <summary>
        /// PrintingPatternProperties.
        /// </summary>
        PrintingPatternProperties = 0x6069,

        /// <summary>
        /// PropertiesPattern.
        /// </summary>
        PropertiesPattern = 0x606a,

        /// <summary>
        /// ReportDesignerDialog.
        /// </summary>
        ReportDesignerDialog = 0x606b,

        /// <summary>
        /// RequestFeatureDialog.
        /// </summary>
        RequestFeatureDialog = 0x606c,

        /// <summary>
        /// RequestLicenseDialog.
        /// </summary>
        RequestLicenseDialog = 0x606d,

        /// <summary>
        /// Ribbon_Shape_McJarq_New.
        /// </summary>
        Ribbon_Shape_McJarq_New = 0x606e,

        /// <summary>
        /// ST1_Table_Stitch_Length.
        /// </summary>
        ST1_Table_Stitch_Length = 0x606f,

        /// <summary>
        /// ST1_Table_Stitch_Length_Second.
        /// </summary>
        ST1_Table_Stitch_Length_Second = 0x6070,

        /// <summary>
        /// Scope_Pattern_Shape.
        /// </summary>
        Scope_Pattern_Shape = 0x6071,

        /// <summary>
        /// SearchAndReplaceDialog.
        /// </summary>
        SearchAndReplaceDialog = 0x6072,

        /// <summary>
        /// SearchAndReplaceListControl.
        /// </summary>
        SearchAndReplaceListControl = 0x6073,

        /// <summary>
        /// SetupCycleTable.
        /// </summary>
        SetupCycleTable = 0x6074,

        /// <summary>
        /// SetupOtherTable.
        /// </summary>
        SetupOtherTable = 0x6075,

        /// <summary>
        /// SetupPresserFootCorrectionTable.
        /// </summary>
        SetupPresserFootCorrectionTable = 0x6076,

        /// <summary>
        /// SetupTableYarnMeasureNp.
        /// </summary>
        SetupTableYarnMeasureNp = 0x6077,

        /// <summary>
        /// SetupTakedown_AuxiliaryWindLines.
        /// </summary>
        SetupTakedown_AuxiliaryWindLines = 0x6078,

        /// <summary>
        /// SetupTakedown_Belt.
        /// </summary>
        SetupTakedown_Belt = 0x6079,

        /// <summary>
        /// Setup_Table_YarnMeasureWheel.
        /// </summary>
        Setup_Table_YarnMeasureWheel = 0x607a,

        /// <summary>
        /// ShapeAttributeSymbols.
        /// </summary>
        ShapeAttributeSymbols = 0x607b,

        /// <summary>
        /// ShapeEdit.
        /// </summary>
        ShapeEdit = 0x607c,

        /// <summary>
        /// ShapeEditorDialogNewShape.
        /// </summary>
        ShapeEditorDialogNewShape = 0x607d,

        /// <summary>
        /// ShapeGradingDefaults.
        /// </summary>
        ShapeGradingDefaults = 0x607e,

        /// <summary>
        /// ShapeInformationPane.
        /// </summary>
        ShapeInformationPane = 0x607f,

        /// <summary>
        /// ShapeLineAttribute.
        /// </summary>
        ShapeLineAttribute = 0x6080,

        /// <summary>
        /// ShapeProperties.
        /// </summary>
        ShapeProperties = 0x6081,

        /// <summary>
        /// ShapeToPattern.
        /// </summary>
        ShapeToPattern = 0x6082,

        /// <summary>
        /// ShapesGradingFormulaEditor.
        /// </summary>
        ShapesGradingFormulaEditor = 0x6083,

        /// <summary>
        /// ShapingDialogForInsertSize.
        /// </summary>
        ShapingDialogForInsertSize = 0x6084,

        /// <summary>
        /// SingleShapeProperty.
        /// </summary>
        SingleShapeProperty = 0x6085,

        /// <summary>
        /// Start.
        /// </summary>
        Start = 0x6086,

        /// <summary>
        /// StartNew.
        /// </summary>
        StartNew = 0x6087,

        /// <summary>
        /// Startpage.
        /// </summary>
        Startpage = 0x6088,

        /// <summary>
        /// StitchDensity.
        /// </summary>
        StitchDensity = 0x6089,

        /// <summary>
        /// Symbol2Pattern.
        /// </summary>
        Symbol2Pattern = 0x608a,

        /// <summary>
        /// SymbolView_Dialog_CreateSetupModule_Step2_Step2Page3.
        /// </summary>
        SymbolView_Dialog_CreateSetupModule_Step2_Step2Page3 = 0x608b,

        /// <summary>
        /// T4108UsingDesignMachine.
        /// </summary>
        T4108UsingDesignMachine = 0x608c,

        /// <summary>
        /// TabShape.
        /// </summary>
        TabShape = 0x608d,

        /// <summary>
        /// Table.
        /// </summary>
        Table = 0x608e,

        /// <summary>
        /// TableColor.
        /// </summary>
        TableColor = 0x608f,

        /// <summary>
        /// TableFormMarks.
        /// </summary>
        TableFormMarks = 0x6090,

        /// <summary>
        /// TableGlobalSintralFunctionCall.
        /// </summary>
        TableGlobalSintralFunctionCall = 0x6091,

        /// <summary>
        /// TableGroupRelation.
        /// </summary>
        TableGroupRelation = 0x6092,

        /// <summary>
        /// TableRackingCorrection.
        /// </summary>
        TableRackingCorrection = 0x6093,

        /// <summary>
        /// TableRowRangeMark.
        /// </summary>
        TableRowRangeMark = 0x6094,

        /// <summary>
        /// TableStitchLengthGroup.
        /// </summary>
        TableStitchLengthGroup = 0x6095,

        /// <summary>
        /// TableStitchLengthTemplateEditor_Window.
        /// </summary>
        TableStitchLengthTemplateEditor_Window = 0x6096,

        /// <summary>
        /// TableStitchLengthUsedShape_Window.
        /// </summary>
        TableStitchLengthUsedShape_Window = 0x6097,

        /// <summary>
        /// TableStitchLength_Window.
        /// </summary>
        TableStitchLength_Window = 0x6098,

        /// <summary>
        /// TableTakeDownAuxiliaryControl.
        /// </summary>
        TableTakeDownAuxiliaryControl = 0x6099,

        /// <summary>
        /// TableTakeDownMainDesigner.
        /// </summary>
        TableTakeDownMainDesigner = 0x609a,

        /// <summary>
        /// TableYarnFeedingReport.
        /// </summary>
        TableYarnFeedingReport = 0x609b,

        /// <summary>
        /// Table_StitchLengthSecond.
        /// </summary>
        Table_StitchLengthSecond = 0x609c,

        /// <summary>
        /// Table_YarnToColorAssignment_Garment.
        /// </summary>
        Table_YarnToColorAssignment_Garment = 0x609d,

        /// <summary>
        /// Table_YarnToColorAssignment_Pattern.
        /// </summary>
        Table_YarnToColorAssignment_Pattern = 0x609e,

        /// <summary>
        /// TablesYarnCarrierWidth.
        /// </summary>
        TablesYarnCarrierWidth = 0x609f,

        /// <summary>
        /// TablesYarnToThreadMeasureWheelGrid.
        /// </summary>
        TablesYarnToThreadMeasureWheelGrid = 0x60a0,

        /// <summary>
        /// TheRibbonPlatingColorsPalette.
        /// </summary>
        TheRibbonPlatingColorsPalette = 0x60a1,

        /// <summary>
        /// ToolShapeList.
        /// </summary>
        ToolShapeList = 0x60a2,

        /// <summary>
        /// ToolWindowAddYarns_F_014_R_002_01.
        /// </summary>
        ToolWindowAddYarns_F_014_R_002_01 = 0x60a3,

        /// <summary>
        /// ToolWindowYarns.
        /// </summary>
        ToolWindowYarns = 0x60a4,

        /// <summary>
        /// ToolsV2TablesVMRow.
        /// </summary>
        ToolsV2TablesVMRow = 0x60a5,

        /// <summary>
        /// Top.
        /// </summary>
        Top = 0x60a6,

        /// <summary>
        /// TopPage.
        /// </summary>
        TopPage = 0x60a7,

        /// <summary>
        /// UserControlTools_TableParameterEditor_CarriageSpeed.
        /// </summary>
        UserControlTools_TableParameterEditor_CarriageSpeed = 0x60a8,

        /// <summary>
        /// UserControlTools_TableParameterEditor_SetupCarriageSpeed.
        /// </summary>
        UserControlTools_TableParameterEditor_SetupCarriageSpeed = 0x60a9,

        /// <summary>
        /// V3_Table_YarnTable.
        /// </summary>
        V3_Table_YarnTable = 0x60aa,

        /// <summary>
        /// View2dShapeModificationShapeModification.
        /// </summary>
        View2dShapeModificationShapeModification = 0x60ab,

        /// <summary>
        /// Vmctrl_0008_Yarnconsumption.
        /// </summary>
        Vmctrl_0008_Yarnconsumption = 0x60ac,

        /// <summary>
        /// YPITable.
        /// </summary>
        YPITable = 0x60ad,

        /// <summary>
        /// YarnCarrierTable.
        /// </summary>
        YarnCarrierTable = 0x60ae,

        /// <summary>
        /// YarnCarriersDataViewModel.
        /// </summary>
        YarnCarriersDataViewModel = 0x60af,

        /// <summary>
        /// YarnFeederPositionsTableDI.
        /// </summary>
        YarnFeederPositionsTableDI = 0x60b0,

        /// <summary>
        /// YarnFeederPositionsTableYPI.
        /// </summary>
        YarnFeederPositionsTableYPI = 0x60b1,

        /// <summary>
        /// YarnMeasureWheelTable.
        /// </summary>
        YarnMeasureWheelTable = 0x60b2,

        /// <summary>
        /// Yarncarrier.
        /// </summary>
        Yarncarrier = 0x60b3,

        /// <summary>
        /// Yci_Table__e00a4cc5_71e3_47e5_aa94_acc66bdef188.
        /// </summary>
        Yci_Table__e00a4cc5_71e3_47e5_aa94_acc66bdef188 = 0x60b4,

        /// <summary>
        /// ModuleAttribute_Known.
        /// </summary>
        ModuleAttribute_Known = 0x60b5
    }
}
