namespace SetupAccess.SetupData
{
    /// <summary>
    /// A SFYGA entry of one yarn feeder, found by its name.
    /// </summary>
    public class SFYGAElement : SetupElementBase
    {
    }
}
