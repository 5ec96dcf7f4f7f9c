namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// Names the property of <see cref="SetupTableItemOther"/> that a Changed event reports.
    /// </summary>
    public enum SetupTableItemOtherProperties
    {
        Name,

        Value,

        Type
    }
}
