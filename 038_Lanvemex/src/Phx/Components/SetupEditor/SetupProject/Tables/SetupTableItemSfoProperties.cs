namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// Names the property of <see cref="SetupTableItemSfo"/> that a Changed event reports.
    /// </summary>
    public enum SetupTableItemSfoProperties
    {
        FournisseurGroup,

        WorkingCorrection,

        IsWorkingCorrectionEmpty,

        LoweringCorrection,

        IsLoweringCorrectionEmpty,

        CommuteCorrection,

        IsCommuteCorrectionEmpty,

        OperationMode,

        IsOperationModeEmpty,

        REC,

        IsRECEmpty,

        PREC,

        IsPRECEmpty
    }
}
