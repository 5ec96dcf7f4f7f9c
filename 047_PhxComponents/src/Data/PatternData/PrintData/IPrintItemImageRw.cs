namespace Phx.Components.Data.PatternData.PrintData
{
    /// <summary>
    /// The image key must exist in the ImagePool. Otherwise lookups there return null.
    /// </summary>
    public interface IPrintItemImageRw : IPrintItemBaseRw
    {
        /// <summary>
        /// Image Key im ImagePool (im ReferenceLayout)
        /// </summary>
        Key16 Image { get; set; }
    }
}
