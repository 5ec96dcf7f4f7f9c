namespace SetupAccess.SetupData
{
    /// <summary>
    /// A yarn delivery (YDI) entry, found by its name.
    /// </summary>
    public class YDElement : SetupElementBase
    {
    }
}
