namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// Names the property of <see cref="SetupTableItemCarriageSpeed"/> that a Changed event reports.
    /// </summary>
    public enum SetupTableItemCarriageSpeedProperties
    {
        ItemType,

        Speed
    }
}
