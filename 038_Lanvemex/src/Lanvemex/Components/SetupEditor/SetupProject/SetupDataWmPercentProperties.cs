namespace Phx.Components.SetupEditor.SetupProject
{
    /// <summary>
    /// Names the property of <see cref="SetupDataWmPercent"/> that a Changed event reports.
    /// </summary>
    public enum SetupDataWmPercentProperties
    {
        ValueWmP,

        CommentWmP,

        ValueWmKP,

        CommentWmKP
    }
}
