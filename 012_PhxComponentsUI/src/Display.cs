namespace Phx.Components.UI
{
    /// <summary>
    /// The part of a print page that an <see cref="OutlinesOrderingPanel"/> lays out; its name is
    /// the panel's Display text.
    /// </summary>
    internal enum Display
    {
        Header,
        Content,
        Footer
    }
}
