namespace SetupAccess.SetupData
{
    /// <summary>
    /// A auxiliary take-down (WpF) entry, found by its name.
    /// </summary>
    public class WpFElement : SetupElementBase
    {
    }
}
