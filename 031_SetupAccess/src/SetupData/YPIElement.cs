namespace SetupAccess.SetupData
{
    /// <summary>
    /// A yarn positioning (YPI) entry, found by its name.
    /// </summary>
    public class YPIElement : SetupElementBase
    {
    }
}
