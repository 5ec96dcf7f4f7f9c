namespace Phx.Components.Business
{
    /// <summary>
    /// How a raster form is built and which layers of a doubled (Kw) fabric it covers. The layer
    /// modes carry the names of the knitting layers (KwLayer), with which callers compare them by
    /// name.
    /// </summary>
    public enum RasterFormMode
    {
        /// <summary>The base form of a doubled fabric.</summary>
        Base,

        /// <summary>The form of one fabric piece on layer 0.</summary>
        F1,

        /// <summary>The form of one fabric piece on layer 1.</summary>
        F2,

        /// <summary>The form of the whole fabric.</summary>
        FF,

        L0,

        L1,

        L0L1,

        L1L0,

        L0Kw,

        L1Kw,

        /// <summary>The form is rasterized from the shape.</summary>
        Rasterize,

        /// <summary>The form follows the stitches.</summary>
        Stitch,

        /// <summary>The form is taken from the pattern.</summary>
        TakeFromPattern,
    }
}
