namespace SetupAccess.SetupData
{
    /// <summary>
    /// A yarn carrier correction (YCI, YCI2) entry, found by its name.
    /// </summary>
    public class YCElement : SetupElementBase
    {
    }
}
