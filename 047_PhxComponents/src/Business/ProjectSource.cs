namespace Phx.Components.Business
{
    /// <summary>
    /// Where the projects of a <see cref="PatternProjectGroupDescriptor"/> come from. It is stored
    /// by name in the descriptor's XML.
    /// </summary>
    public enum ProjectSource
    {
        ClipboardCut,

        Database,

        FromCloud,

        ImportedFrom,

        Pattern,

        PreSeries,

        Project,

        Repository,

        Server,

        Session,

        UserV3
    }
}
