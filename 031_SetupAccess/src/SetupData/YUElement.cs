namespace SetupAccess.SetupData
{
    /// <summary>
    /// A yarn carrier (YU) entry, found by its name.
    /// </summary>
    public class YUElement : SetupElementBase
    {
    }
}
