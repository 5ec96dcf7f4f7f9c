namespace SetupAccess.SetupData
{
    /// <summary>
    /// One entry of a setup group: the XML element name it was read from (the key the lookups of
    /// <see cref="Setup"/> match) and its comment.
    /// </summary>
    public abstract class SetupElementBase
    {
        public string Name { get; set; } = string.Empty;

        public string Comment { get; set; } = string.Empty;
    }
}
