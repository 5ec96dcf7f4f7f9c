namespace Phx.Components.SetupEditor.SetupProject
{
    /// <summary>
    /// Names the property of <see cref="SetupDataSFYGA"/> that a Changed event reports.
    /// </summary>
    public enum SetupDataSFYGAProperties
    {
    }
}
