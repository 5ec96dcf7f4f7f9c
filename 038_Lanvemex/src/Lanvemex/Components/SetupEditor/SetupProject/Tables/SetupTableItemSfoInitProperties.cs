namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// Names the property of <see cref="SetupTableItemSfoInit"/> that a Changed event reports.
    /// </summary>
    public enum SetupTableItemSfoInitProperties
    {
        WorkingCorrection,

        IsWorkingCorrectionEmpty,

        LoweringCorrection,

        IsLoweringCorrectionEmpty,

        CommuteCorrection,

        IsCommuteCorrectionEmpty,

        OperationMode,

        IsOperationModeEmpty,

        Windings,

        IsWindingsEmpty,

        REC,

        IsRECEmpty,

        PREC,

        IsPRECEmpty
    }
}
