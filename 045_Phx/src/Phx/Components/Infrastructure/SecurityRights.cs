/*
 * Lists rights by name as a plain enum without the Flags attribute, so its 88 members take the
 * values 0 to 87 in declaration order and do not combine as bits. Members up to
 * ShowRowLayerAsStructureShading follow no order; from AdminRights on they are sorted by name.
 */
namespace Phx.Components.Infrastructure
{
    public enum SecurityRights
    {
        /// <summary>
        /// Inserting or moving a member shifts the value of every later one, so a value stored or
        /// compared as a number would then name another right.
        /// </summary>
        DebugOutput,

        ShowKnittingElementGuids,

        ShowTests,

        ToggleVisualTextResources,

        DoNotCheckDensity,

        VisualizerGlobalStatus,

        ShowParameterTableKeys,

        TeamSystem,

        ShowAlwaysHelpId,

        ShowDebugSymbolViewStatusbar,

        ThrowExceptionsOfProcessUnits,

        ShowProcessUnitTypeName,

        SaveKEAsFirmware,

        RasterDumpFiles,

        WriteStatesAfterProcessUnits,

        CheckDuplicatesInCdandNd,

        SaveExpandedState,

        ShowRowUid,

        ShowDumpCa,

        ShowUserInformation,

        ShowDebugAdditionalTooltipInformation,

        ShowTechnicAssistent,

        ShowDetailsInTechnicProcessDialog,

        ShowWarpThread,

        ShowAllControlData,

        Raster5Algorithm,

        SaveAllAutoTestFiles,

        ShowDistanceTableInReplaceStartWithoutShape,

        ShowSelectedLayoutInKnitExplorer,

        ShowDebugInfoForEvidenceMessages,

        CheckSeparationFormFlags,

        EnableMultiPieceKnittingEightPieces,

        CheckSrcRowSrcNeedleEntries,

        DebugM1PlusSpfm1ExportImportFiles,

        CheckKeCaMaForValidDataAfterHitPointApply,

        ShowRowLayerAsStructureShading,

        /// <summary>
        /// AdminRights is value 36; the enum itself ties no right to another, so no member stands
        /// for a group of others.
        /// </summary>
        AdminRights,

        AssistantOrHigher,

        AuthoringRights,

        /// <summary>
        /// Despite its name, this is the single value 39, not a bit mask.
        /// </summary>
        BackendManagerMachinesMask,

        BanalStitchReductionBedAccessTrxStitchRedDistFromMiddleNeedlesRule,

        Builder,

        CanChangeYarnCarrierStartPosition,

        CanEditFirmwareFlag,

        CanShowPatternElementUid,

        CheckMessageCode,

        ClaimFirmware,

        CreatePattern,

        DebugHelp,

        /// <summary>
        /// Distinct from ShowDebugInfoForEvidenceMessages (value 29); similar names here still mean
        /// separate values.
        /// </summary>
        DebugInfoEvidenceMessage,

        DemoVisible,

        DeveloperTransferShapeModule,

        EditFirmware,

        Entw,

        Expert,

        ExpertGroup,

        Export,

        FirmwareCrm,

        Flag18,

        FunctionToolProgram,

        ImpersonateOtherUser,

        IndependentOfFeatures,

        IsFirmwareCheckBoxEnabled,

        ItemIsFirmware,

        KeyUnique,

        LayoutChange,

        NavigateCPSOnlyModulesOnLocalPattern,

        OemModifier,

        PatternChangeable,

        PatternExpand,

        ProfiDesigner,

        ReadOnlyAllowed,

        ReadTechnicTranslation,

        RefreshId,

        Revision,

        RmodpaProjectDeveloper,

        RowId,

        SDV_TABLE_SHOW_GEOMETRY_ITEM_KEY,

        ScientificMethod,

        ShowKeysInTable,

        ShowPatterElementGuid,

        ShowTechnicalInformation,

        Sintral_Analysis_Patch,

        StaffShu,

        TableKeys,

        TechnicStateDeepInfo,

        Write,

        ZcaExport,
    }
}
