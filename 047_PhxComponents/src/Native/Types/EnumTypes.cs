namespace Phx.Components.Native.Types
{
    /// <summary>Color modes.</summary>
    public enum ColorModeCpp
    {
        /// <summary>
        /// Every member has an explicit number, so adding or reordering members never shifts the
        /// values of the others.
        /// </summary>
        Design = 0,
        Flow = 1,
        Magazine = 2,
        /// <summary>
        /// The colour mode the yarn carrier debug view sets when its rendering starts.
        /// </summary>
        Pattern = 3,
    }

    /// <summary>Display modes.</summary>
    public enum DisplayModeCpp
    {
        Expanded = 0,
        Collapsed = 1,
        Relaxed = 2,
        ShapeAdjusted = 3,
        RelaxedSteps = 4,
    }

    /// <summary>Export file formats.</summary>
    public enum ExportFileFormatCpp
    {
        /// <summary>
        /// Numbers are fixed explicitly; keep them stable, because the numeric value is what
        /// identifies a member.
        /// </summary>
        Png = 0,
        Jpeg = 1,
        Tiff = 2,
        Gif = 3,
        Bmp = 4,
    }

    /// <summary>Export size options.</summary>
    public enum ExportSizeOptionCpp
    {
        Dpi = 0,
        Pixel = 1,
    }

    /// <summary>Export sources.</summary>
    public enum ExportSourceCpp
    {
        CompletePattern = 0,
        SelectedPart = 1,
        CurrentView = 2,
    }

    /// <summary>Kinds of objects under the mouse.</summary>
    public enum MouseOverTypeCpp
    {
        None = 0,
        YarnArea = 1,
        KnitOut = 2,
        Border = 3,
    }

    /// <summary>Reference point actions.</summary>
    public enum ReferencePointActionCpp
    {
        Nothing = 0,
        Create = 1,
        Remove = 2,
        Override = 3,
    }

    /// <summary>Size adjustments.</summary>
    public enum SizeAdjustmentCpp
    {
        None = 0,
        WidthFromHeight = 1,
        HeightFromWidth = 2,
        HeightAndWidthFromDpi = 3,
        SourceChange = 4,
        /// <summary>
        /// The requested width and height both bound the image (the predefined distortion
        /// thumbnail asks for 512 x 512 and takes what the fabric's proportions leave).
        /// </summary>
        ByBothSides = 5,
    }
}
