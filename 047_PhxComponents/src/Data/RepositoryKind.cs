namespace Phx.Components.Data
{
    /// <summary>
    /// Which repository an item comes from. The first member is 0 and is therefore the default.
    /// </summary>
    public enum RepositoryKind
    {
        Dalranix,
        Customer,
        Team,
        Share,

        /// <summary>No repository; an item read with this kind is taken as a customer item.</summary>
        None = -1
    }
}
