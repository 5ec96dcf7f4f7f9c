namespace SetupAccess.SetupData
{
    /// <summary>
    /// A take-down (WM) entry, found by its name.
    /// </summary>
    public class WMElement : SetupElementBase
    {
    }
}
