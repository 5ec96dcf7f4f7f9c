namespace SetupAccess.SetupData
{
    /// <summary>
    /// A take-down main (WMF) entry, found by its name.
    /// </summary>
    public class WMFElement : SetupElementBase
    {
    }
}
