namespace Phx.Components.Native
{
    /// <summary>
    /// Switches needle masking on the raster image on and off.
    /// </summary>
    public interface IRasterImageMask
    {
        void DisableMasking();

        /// <summary>
        /// If the user creates a multiregion model, it is important not to touch the needles which are knitting the multiregion elements.
        /// </summary>
        void EnableMaskingForMultiRegionKnittingElements();
    }
}
