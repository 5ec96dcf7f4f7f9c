namespace SetupAccess.SetupData
{
    /// <summary>
    /// A take-down belt (WBF) entry, found by its name.
    /// </summary>
    public class WBFElement : SetupElementBase
    {
    }
}
