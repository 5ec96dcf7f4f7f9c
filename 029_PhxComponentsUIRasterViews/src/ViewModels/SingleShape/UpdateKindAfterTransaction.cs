using System;

namespace Phx.Components.UI.RasterViews.ViewModels.SingleShape
{
    /// <summary>
    /// describes the updatable elements of a RasterShape after every transaction
    /// </summary>
    [Flags]
    public enum UpdateKindAfterTransaction : Int16
    {
        /// <summary>RasterShape lines can be updated lazily</summary>
        Ignore = 0,
        /// <summary>RasterShape lines can be updated instantly for seamless pattern transactions</summary>
        ShapeLines = 1,
        /// <summary>RasterShape colorarrangement (markers) can be updated lazily</summary>
        ShapeMarks = 2,
        /// <summary>RasterShape grading dimensions can be updated lazily</summary>
        GradingDimensions = 4,
        /// <summary>RasterShape control dimensions can be updated lazily</summary>
        ControlDimensions = 8,
        /// <summary>RasterShape knitting range placement can be updated lazily and decorator 'Trick' stitches'</summary>
        KnittingRangePlacement = 16,
        /// <summary>RasterShape size boxes can be updated lazily</summary>
        ShapeSizes = 32,
        /// <summary>RasterShape fabric pieces can be updated lazily</summary>
        FabricPieces = 64,
        /// <summary>RasterShape stepping info start can be updated lazily</summary>
        SteppingInfoStart = 128,
        /// <summary>RasterShape stepping info summary can be updated lazily</summary>
        SteppingInfoSummary = 256,
        /// <summary>RasterShape background images (yptt, bpps, fabric pieces, swatchtest images) can be updated lazily</summary>
        BackgroundImages = 512,
        /// <summary>RasterShape background image scale factor can be updated lazily</summary>
        BackgroundImageScaleFactor = 1024,
        /// <summary>RasterShape start data can be updated lazily</summary>
        StartData = 2048,
        /// <summary>RasterShape element drawing data can be updated lazily (irrelevant: this is always updated <i>seamless</i>)</summary>
        ShapeElements = 4096,
        /// <summary>RasterShape pending area drawing data can be updated lazily</summary>
        PendingFormAnchor = 8192,
        /// <summary>shape layer can be updated instantly when camera view mode has changed</summary>
        SetShapeLayerVisible = 16384
    }
}
