namespace Phx.Components.Business
{
    /// <summary>
    /// The repeat mode of a U3M texture; written and read by its name.
    /// </summary>
    public enum RepeatMode
    {
        normal
    }
}
