namespace Phx.Components.SetupEditor.SetupProject
{
    /// <summary>
    /// Names the property of <see cref="SetupDataNpsk"/> that a Changed event reports.
    /// </summary>
    public enum SetupDataNpskProperties
    {
        Value,

        Comment
    }
}
