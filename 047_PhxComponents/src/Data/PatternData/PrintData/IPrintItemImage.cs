namespace Phx.Components.Data.PatternData.PrintData
{
    /// <summary>
    /// An image print item. It holds only a pool key, not pixel data.
    /// </summary>
    public interface IPrintItemImage : IPrintItemBase
    {
        /// <summary>
        /// Image Key im ImagePool (im ReferenceLayout)
        /// </summary>
        Key16 Image { get; }

        /// <summary>
        /// Returns a writable copy. Changes take effect only after IPrintItems.Set.
        /// </summary>
        IPrintItemImageRw GetWritable();
    }
}
