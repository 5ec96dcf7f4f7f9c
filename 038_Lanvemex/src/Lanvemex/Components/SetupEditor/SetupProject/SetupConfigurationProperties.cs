namespace Phx.Components.SetupEditor.SetupProject
{
    /// <summary>
    /// Names the property of <see cref="SetupConfiguration"/> that a Changed event reports.
    /// </summary>
    public enum SetupConfigurationProperties
    {
        Comment,

        Gauge,

        NeedleHookGauge,

        CouplingWidth
    }
}
