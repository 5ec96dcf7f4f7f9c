namespace System.Xml.Linq
{
    /// <summary>
    /// A short name ("t0", "t3") as one number: its letter shifted left by 16 bits plus its index,
    /// the form the used information's Load switches on; -1 for a name without an index.
    /// </summary>
    public static class XNameItem
    {
        extension(XName name)
        {
            public int Item => int.TryParse(name.LocalName.AsSpan(1), out int index) ? (name.LocalName[0] << 16) + index : -1;
        }
    }
}
