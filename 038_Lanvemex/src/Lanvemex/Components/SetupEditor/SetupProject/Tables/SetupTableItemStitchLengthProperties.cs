namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// Names the property of <see cref="SetupTableItemStitchLength"/> that a Changed event reports.
    /// </summary>
    public enum SetupTableItemStitchLengthProperties
    {
        NpValue,

        MmValue,

        IsProtect,

        TableItemStitchLengthGroupKey
    }
}
