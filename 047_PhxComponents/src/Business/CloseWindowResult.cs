namespace Phx.Components.Business
{
    /// <summary>
    /// The user's answer in the close dialog of a knitting element editor: keep the changes in the
    /// project, drop them, or keep the edited element as a new copy.
    /// </summary>
    public enum CloseWindowResult
    {
        SaveChanges,
        Cancel,
        Copy,
    }
}
