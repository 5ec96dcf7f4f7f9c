namespace Phx.Components.SetupEditor.SetupProject
{
    /// <summary>
    /// Names the property of <see cref="SetupDataNpk"/> that a Changed event reports.
    /// </summary>
    public enum SetupDataNpkProperties
    {
        Value,

        Comment
    }
}
