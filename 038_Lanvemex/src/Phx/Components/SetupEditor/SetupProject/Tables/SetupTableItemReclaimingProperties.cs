namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// Names the property of <see cref="SetupTableItemReclaiming"/> that a Changed event reports.
    /// </summary>
    public enum SetupTableItemReclaimingProperties
    {
        Value
    }
}
