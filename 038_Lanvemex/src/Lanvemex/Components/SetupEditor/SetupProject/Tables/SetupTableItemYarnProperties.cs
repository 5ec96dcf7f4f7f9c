namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// Names the property of <see cref="SetupTableItemYarn"/> that a Changed event reports.
    /// </summary>
    public enum SetupTableItemYarnProperties
    {
        YarnNumber,

        Quality,

        QualityUnit,

        ThreadsInYarn,

        Vendor,

        Producer,

        Composition,

        YarnMeasureWheel,

        ThreadCount,

        IsLeft
    }
}
