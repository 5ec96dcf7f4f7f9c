namespace SetupAccess.SetupData
{
    /// <summary>
    /// A yarn measure wheel (YLC) entry, found by its name.
    /// </summary>
    public class YLCElement : SetupElementBase
    {
    }
}
