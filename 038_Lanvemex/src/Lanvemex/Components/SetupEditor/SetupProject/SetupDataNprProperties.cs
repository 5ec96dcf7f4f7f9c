namespace Phx.Components.SetupEditor.SetupProject
{
    /// <summary>
    /// Names the property of <see cref="SetupDataNpr"/> that a Changed event reports.
    /// </summary>
    public enum SetupDataNprProperties
    {
        FrontToLeft,

        RearToLeft,

        FrontToRight,

        RearToRight,

        Comment
    }
}
