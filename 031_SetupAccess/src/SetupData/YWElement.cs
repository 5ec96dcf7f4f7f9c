namespace SetupAccess.SetupData
{
    /// <summary>
    /// A yarn carrier width (YW) entry, found by its name.
    /// </summary>
    public class YWElement : SetupElementBase
    {
    }
}
