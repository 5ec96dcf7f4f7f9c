namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// Names the property of <see cref="SetupTableItemStitchLengthSecond"/> that a Changed event reports.
    /// </summary>
    public enum SetupTableItemStitchLengthSecondProperties
    {
        Value
    }
}
