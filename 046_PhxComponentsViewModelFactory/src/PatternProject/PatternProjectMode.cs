namespace Phx.Components.ViewModelFactory.PatternProject
{
    /// <summary>
    /// File system modes the PatternProject can operate in.
    /// </summary>
    public enum PatternProjectMode
    {
        /// <summary>
        /// Project, Temporary and SetupEditor are the only file system modes a pattern project can
        /// have.
        /// </summary>
        Project,
        Temporary,
        SetupEditor
    }
}
