namespace Phx.Components.Business
{
    /// <summary>
    /// The border value of a raster form that an update changes.
    /// </summary>
    public enum RasterformUpdateTypes
    {
        NarrowingWidth,

        WideningWidth,

        NarrowingOverlappingWidth,

        WideningOverlappingWidth,

        NarrowingLook,

        NarrowingKnittingElement,

        WideningKnittingElement,

        BindOffKnittingElement,

        SteppingDirectionForNarrowingOrWidening,

        FadeOutWidth,

        BorderStitchLengthFrontWidth,

        BorderStitchLengthRearWidth,

        BorderStitchLengthFrontAndRearWidth,
    }
}
