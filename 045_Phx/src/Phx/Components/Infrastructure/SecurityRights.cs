namespace Phx.Components.Infrastructure
{
    /// <summary>
    /// Rights are plain sequential values, not flags, so they cannot be combined with bitwise OR.
    /// Reordering renumbers every right after the change.
    /// </summary>
    public enum SecurityRights
    {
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
    }
}
