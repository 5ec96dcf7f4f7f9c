namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// Names the property of <see cref="SetupTableItemCycle"/> that a Changed event reports.
    /// </summary>
    public enum SetupTableItemCycleProperties
    {
        Value
    }
}
