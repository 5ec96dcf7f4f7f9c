namespace Phx.Components.SetupEditor.SetupProject
{
    /// <summary>
    /// Names the property of <see cref="SetupMeta"/> that a Changed event reports.
    /// </summary>
    public enum SetupMetaProperties
    {
        MachineNumber,

        HostName,

        OnlineId,

        HasOtherValues
    }
}
