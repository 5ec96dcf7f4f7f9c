/*
 * Bit flags for what to update after a transaction. Each member is its own power of two, so
 * members combine with bitwise OR, and zero means ignore.
 */
using System;

namespace Phx.Components.UI.GksViews.Common.ViewModels;

[Flags]
public enum UpdateKindAfterTransaction : short
{
    Ignore = 0,
    ShapeLines = 1,
    ShapeMarks = 2,
    GradingDimensions = 4,
    ControlDimensions = 8,
    KnittingRangePlacement = 16,
    ShapeSizes = 32,
    FabricPieces = 64,
    SteppingInfoStart = 128,
    SteppingInfoSummary = 256,
    BackgroundImages = 512,
    BackgroundImageScaleFactor = 1024,
    StartData = 2048,
    ShapeElements = 4096,
    GradingPointsGroups = 8192
}
