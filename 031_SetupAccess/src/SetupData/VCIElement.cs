namespace SetupAccess.SetupData
{
    /// <summary>
    /// A racking correction (VCI) entry, found by its name.
    /// </summary>
    public class VCIElement : SetupElementBase
    {
    }
}
