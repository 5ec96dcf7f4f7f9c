namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// Names the property of <see cref="SetupTableItemYarnMeasureNp"/> that a Changed event reports.
    /// </summary>
    public enum SetupTableItemYarnMeasureNpProperties
    {
        StitchLengthKeyFront,

        StitchLengthKeyRear,

        WheelNumber,

        IsActive
    }
}
