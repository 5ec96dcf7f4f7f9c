namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// Names the property of <see cref="SetupTableItemPresserFootCorrection"/> that a Changed event reports.
    /// </summary>
    public enum SetupTableItemPresserFootCorrectionProperties
    {
        WPresserFootDownCorrectionNic32,

        WPresserFootUpCorrectionNic32,

        EPresserFootDownCorrectionNic32,

        EPresserFootUpCorrectionNic32
    }
}
