namespace SetupAccess.SetupData
{
    /// <summary>
    /// A SFOINIT entry, found by its name.
    /// </summary>
    public class SFOINITElement : SetupElementBase
    {
    }
}
