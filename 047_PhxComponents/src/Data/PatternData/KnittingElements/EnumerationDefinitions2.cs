namespace Phx.Components.Data.PatternData.KnittingElements;

/// <summary>
/// Undefined is the first member and therefore default(JacquardTypes).
/// </summary>
public enum JacquardTypes
{
    Undefined,
    Empty,
    NetFull,
    Net1x1,
    Net1x2,
    Net1x3,
    Net1x4,
    StripeTwill,
}

/// <summary>
/// Identifiers used when metadata properties change; the derived enums repeat these names at the
/// same positions.
/// </summary>
public enum KnittingElementMetaBaseDataProperties
{
    Name,
    FilePath,
    FabricType,
    IsOutOfDate,
    Variant,
    IsFirmware,
    IsFromDb,
    ValidOfVersion,
    ModificationHistory,
    Description,
    Color,
    IsHiddenCps,
    IsHiddenCpsDesign,
    IsHiddenCpsLite,
}

/// <summary>
/// Edit-mode collections only add or remove; the main collections also report Exchanged.
/// </summary>
public enum ModuleArrangementCollectionInEditModeChangeType
{
    Added,
    Removed
}

/// <summary>
/// Passed with the Changed event of IModuleArrangementData.
/// </summary>
public enum ModuleArrangementDataProperties
{
    Id,
    Key
}

public enum ModuleArrangementMetaDataProperties
{
    Name,
    FilePath,
    FabricType,
    IsOutOfDate,
    Variant,
    IsFirmware,
    IsFromDb,
    ValidOfVersion,
    ModificationHistory,
    Description,
    Color,
    IsHiddenCps,
    IsHiddenCpsDesign,
    IsHiddenCpsLite,
    SortIndexForToolWindowsInProject,
}

public enum ModuleArrangementsCollectionChangeType
{
    Added,
    Removed,
    Exchanged
}

public enum ModuleCollectionChangeType
{
    Added,
    Removed,
    Exchanged
}

public enum ModuleCollectionInEditModeChangeType
{
    Added,
    Removed
}

/// <summary>
/// Passed with the Changed event of IModuleData.
/// </summary>
public enum ModuleDataProperties
{
    Id,
    Key,
    ModuleSubType,
    ModuleType,
    IsCastOffDelayedForBindOffModules,
    CastOffDelayedPatternRows,
    /// <summary>The module's knitting direction changed: its view refreshes the apply state and check (nothing raises it here).</summary>
    KnittingDirection,
    /// <summary>The module's number of layers changed: its view refreshes the apply state and check (nothing raises it here).</summary>
    NumberOfLayers,
    /// <summary>The module's start column changed: its view refreshes the apply state and check (nothing raises it here).</summary>
    StartColumn,
    /// <summary>The module's start layer changed: its view refreshes the apply state and check (nothing raises it here).</summary>
    StartLayer,
}

/// <summary>
/// The first fourteen members match KnittingElementMetaBaseDataProperties; append new members at
/// the end to keep the numeric values.
/// </summary>
public enum ModuleMetaDataProperties
{
    Name,
    FilePath,
    FabricType,
    IsOutOfDate,
    Variant,
    IsFirmware,
    IsFromDb,
    ValidOfVersion,
    ModificationHistory,
    Description,
    Color,
    IsHiddenCps,
    IsHiddenCpsDesign,
    IsHiddenCpsLite,
    ActiveRegionKind,
    ActiveFormFlags,
    KnittingTechnologyKw,
    HasConnections,
    IsRepetition,
    IsAttribTransfer1x1,
    IsAttribTransferSurrounding,
    IsAttribCombineCastOffAndTransfer,
    IsAttribKwTransferLayerSeparation,
    IsAttribKwNoMoveOverLayers,
    FabricImageData,
    SortIndexForToolWindowsInProject,
    IsCheckLayers,
    IsConnectionPointsHandledTogether,
}
public enum PatternElementCollectionInEditModeChangeType
{
    Added,
    Removed
}

/// <summary>
/// Also covers the Jacquard fields of IMcJacquardPatternElementData.
/// </summary>
public enum PatternElementDataProperties
{
    Id,
    Key,
    JacquardStartLine,
    JacquardEndingLine,
    JacquardUseEndingLine,
    JacquardStepWidth
}

/// <summary>
/// Starts with the base metadata names followed by the pattern element fields; append new names at
/// the end.
/// </summary>
public enum PatternElementMetaDataProperties
{
    Name,
    FilePath,
    FabricType,
    IsOutOfDate,
    Variant,
    IsFirmware,
    IsFromDb,
    ValidOfVersion,
    ModificationHistory,
    Description,
    Color,
    IsHiddenCps,
    IsHiddenCpsDesign,
    IsHiddenCpsLite,
    SortIndexForToolWindowsInProject,
    KnittingTechnology,
    KnittingTechnologyKw,
    IsRepetition,
    IsCreatedWithForcedCopyOfAllControlData,
    Source,
    SourceStateKind,
    SourcePatternProjectId,
    LoadedSchemaVersion,
}

public enum PatternElementsCollectionChangeType
{
    Added,
    Removed,
    Exchanged
}
