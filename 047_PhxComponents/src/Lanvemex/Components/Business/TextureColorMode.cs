namespace Phx.Components.Business
{
    /// <summary>
    /// How a U3M texture colour is blended; written and read by its name.
    /// </summary>
    public enum TextureColorMode
    {
        multiply
    }
}
