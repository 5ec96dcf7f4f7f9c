namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// Names the property of <see cref="SetupTableItemStitchLengthGroup"/> that a Changed event reports.
    /// </summary>
    public enum SetupTableItemStitchLengthGroupProperties
    {
        NpValue,

        MmValue
    }
}
