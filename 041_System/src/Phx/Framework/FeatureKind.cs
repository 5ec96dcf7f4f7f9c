/*
 * Names the features that can be switched on. It is one plain enum with no explicit values and no
 * Flags attribute, so each member is a single distinct number rather than a combinable bit.
 */
namespace Phx.Framework
{
    /// <summary>
    /// The features that are unlocked by a feature code (see <see cref="Features"/>).
    /// </summary>
    public enum FeatureKind
    {
        /// <summary>
        /// Members take implicit values counted from 0 in declaration order, so ActiveDesignPattern
        /// is 0 and _003_01_109_100 is 41. Inserting or reordering a member shifts the number of
        /// every member after it, which matters wherever a value is stored or compared as a number.
        /// </summary>
        ActiveDesignPattern,
        AsconMeasuredMode,
        Backup,
        CaFileBackup,
        CanAdressAllOptions,
        CpsEditorManager,
        CreateBackupFile,
        DebugMode,
        EnableMachineClassKwWithoutFrontBay,
        FeatCameFlatbedKit8Shapes,
        FixMear10181FrontNeedleBed,
        IKA10469_CowlCamModificationValidation,
        InstructionCharts,
        Intarsia2,
        IntarsiaThreadingInlayKw,
        IntegratedSintralYarnMaster,
        IsaCoTHH2dFunctionEnabled,
        JSYForwardNeedleActions,
        K4_DriveOffset,
        KeywayByte,
        KnitAndWear,
        KnittingLaboratoryJacquardKw,
        MachineFileBackupOnSave,
        Max2Machines,
        MaxFourShapesOnPattern,
        ModuleArrangementFileBackup,
        MultiFabricPieces,
        MultiplePendingFormSupport,
        NewSintralCheck,
        NoSnapIn,
        OrgaPlatformV2,
        PatternFileNameAsRollback,
        QType,
        RemoteCollaboration,
        ReportsApp,
        ShapeGrading,
        SwBackup,
        Warp,
        WearTour,
        YCLowPrese,
        YcType_SMPLXb,
        _003_01_109_100
    }
}
