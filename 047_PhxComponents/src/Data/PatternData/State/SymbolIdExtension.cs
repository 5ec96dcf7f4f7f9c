/*
 * Extension methods on SymbolId that answer what the pattern code needs to know about a symbol:
 * the manual counterpart of an automatic symbol, a 24x24 preview image, whether a symbol may be
 * placed in particular CA columns or rows, and whether it stitches front or rear. The membership
 * checks are pure. They compare the id against fixed lists or against inclusive ranges of the
 * enum's numeric order, so reordering SymbolId members changes their answers. GetImageSource is
 * the only method with side effects: it resolves the vector cache through
 * DependencyInjectionFactory and draws through the shared KnitVectorCacheOptions.VectorBitmap.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Components.Data.Vectors;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.State
{
    public static class SymbolIdExtension
    {
        /// <summary>
        /// Maps each automatic symbol to its manual form for ToManual. Several keys share one
        /// value, for example TransferFtoB1x1LeftAuto and TransferFtoB1x1RightAuto both map to
        /// TransferFtoB1x1, so the mapping cannot be inverted. Keys must stay distinct: the
        /// collection initializer calls Add, which throws on a repeated key, and that failure
        /// surfaces when the class is first used.
        /// </summary>
        private static readonly Dictionary<SymbolId, SymbolId> autoManualTable = new Dictionary<SymbolId, SymbolId>
        {
            {SymbolId.StitchFrontAuto, SymbolId.StitchFront},
            {SymbolId.StitchRearAuto, SymbolId.StitchRear},
            {SymbolId.TuckFrontAuto, SymbolId.TuckFront},
            {SymbolId.TuckRearAuto, SymbolId.TuckRear},
            {SymbolId.StitchFrontTuckRearAuto, SymbolId.StitchFrontTuckRear},
            {SymbolId.StitchRearTuckFrontAuto, SymbolId.StitchRearTuckFront},
            {SymbolId.TuckFrontAndRearAuto, SymbolId.TuckFrontAndRear},
            {SymbolId.FloatAuto, SymbolId.Float},
            {SymbolId.StitchFrontAndRearAuto, SymbolId.StitchFrontAndRear},
            {SymbolId.StitchFrontHighAuto, SymbolId.StitchFrontHigh},
            {SymbolId.StitchRearHighAuto, SymbolId.StitchRearHigh},
            {SymbolId.TuckFrontHighAuto, SymbolId.TuckFrontHigh},
            {SymbolId.TuckRearHighAuto, SymbolId.TuckRearHigh},
            {SymbolId.TuckFrontAndRearHighAuto, SymbolId.TuckFrontAndRearHigh},
            {SymbolId.FloatHighAuto, SymbolId.FloatHigh},
            {SymbolId.StitchFrontLeftAuto, SymbolId.StitchFrontLeft},
            {SymbolId.StitchRearLeftAuto, SymbolId.StitchRearLeft},
            {SymbolId.StitchFrontRightAuto, SymbolId.StitchFrontRight},
            {SymbolId.StitchRearRightAuto, SymbolId.StitchRearRight},
            {SymbolId.StitchFrontShortenedAuto, SymbolId.StitchFrontShortened},
            {SymbolId.StitchRearShortenedAuto, SymbolId.StitchRearShortened},
            {SymbolId.StitchFrontAndRearLeftAuto, SymbolId.StitchFrontAndRearLeft},
            {SymbolId.StitchFrontAndRearRightAuto, SymbolId.StitchFrontAndRearRight},
            {SymbolId.StitchFrontNoTlMvHoldingAuto, SymbolId.StitchFrontNoTlMvHolding},
            {SymbolId.StitchRearNoTlMvHoldingAuto, SymbolId.StitchRearNoTlMvHolding},
            {SymbolId.LongStitchFrontAuto, SymbolId.LongStitchFront},
            {SymbolId.LongStitchRearAuto, SymbolId.LongStitchRear},
            {SymbolId.LongStitchFrontLeftAuto, SymbolId.LongStitchFrontLeft},
            {SymbolId.LongStitchRearLeftAuto, SymbolId.LongStitchRearLeft},
            {SymbolId.LongStitchFrontRightAuto, SymbolId.LongStitchFrontRight},
            {SymbolId.LongStitchRearRightAuto, SymbolId.LongStitchRearRight},
            {SymbolId.SplitStitchFrontAuto, SymbolId.SplitStitchFront},
            {SymbolId.SplitStitchRearAuto, SymbolId.SplitStitchRear},
            {SymbolId.SplitStitchFrontLeftAuto, SymbolId.SplitStitchFrontLeft},
            {SymbolId.SplitStitchRearLeftAuto, SymbolId.SplitStitchRearLeft},
            {SymbolId.SplitStitchFrontRightAuto, SymbolId.SplitStitchFrontRight},
            {SymbolId.SplitStitchRearRightAuto, SymbolId.SplitStitchRearRight},
            {SymbolId.SplitStitchFrontHighAuto, SymbolId.SplitStitchFrontHigh},
            {SymbolId.SplitStitchRearHighAuto, SymbolId.SplitStitchRearHigh},
            {SymbolId.SplitStitchFrontLeftHighAuto, SymbolId.SplitStitchFrontLeftHigh},
            {SymbolId.SplitStitchRearLeftHighAuto, SymbolId.SplitStitchRearLeftHigh},
            {SymbolId.SplitStitchFrontRightHighAuto, SymbolId.SplitStitchFrontRightHigh},
            {SymbolId.SplitStitchRearRightHighAuto, SymbolId.SplitStitchRearRightHigh},
            {SymbolId.PlatingStitchFrontAuto, SymbolId.PlatingStitchFront},
            {SymbolId.PlatingStitchRearAuto, SymbolId.PlatingStitchRear},
            {SymbolId.PlatingStitchFrontLeftAuto, SymbolId.PlatingStitchFrontLeft},
            {SymbolId.PlatingStitchRearLeftAuto, SymbolId.PlatingStitchRearLeft},
            {SymbolId.PlatingStitchFrontRightAuto, SymbolId.PlatingStitchFrontRight},
            {SymbolId.PlatingStitchRearRightAuto, SymbolId.PlatingStitchRearRight},
            {SymbolId.PlatingStitchFrontHighAuto, SymbolId.PlatingStitchFrontHigh},
            {SymbolId.PlatingStitchRearHighAuto, SymbolId.PlatingStitchRearHigh},
            {SymbolId.PlatingStitchFrontLeftHighAuto, SymbolId.PlatingStitchFrontLeftHigh},
            {SymbolId.PlatingStitchRearLeftHighAuto, SymbolId.PlatingStitchRearLeftHigh},
            {SymbolId.PlatingStitchFrontRightHighAuto, SymbolId.PlatingStitchFrontRightHigh},
            {SymbolId.PlatingStitchRearRightHighAuto, SymbolId.PlatingStitchRearRightHigh},
            {SymbolId.LongStitchFrontHighAuto, SymbolId.LongStitchFrontHigh},
            {SymbolId.LongStitchRearHighAuto, SymbolId.LongStitchRearHigh},
            {SymbolId.PlatingStitchFrontAndRearAuto, SymbolId.PlatingStitchFrontAndRear},
            {SymbolId.SplitStitchFrontAndRearAuto, SymbolId.SplitStitchFrontAndRear},
            {SymbolId.TransferFtoBAuto, SymbolId.TransferFtoB},
            {SymbolId.TransferFtoB1x1LeftAuto, SymbolId.TransferFtoB1x1},
            {SymbolId.TransferBtoF1x1LeftAuto, SymbolId.TransferBtoF1x1},
            {SymbolId.TransferFtoB1x1RightAuto, SymbolId.TransferFtoB1x1},
            {SymbolId.TransferBtoF1x1RightAuto, SymbolId.TransferBtoF1x1},
            {SymbolId.TransferFtoB1x2LeftAuto, SymbolId.TransferFtoB1x2},
            {SymbolId.TransferBtoF1x2LeftAuto, SymbolId.TransferBtoF1x2},
            {SymbolId.TransferFtoB1x2RightAuto, SymbolId.TransferFtoB1x2},
            {SymbolId.TransferBtoF1x2RightAuto, SymbolId.TransferBtoF1x2},
            {SymbolId.TransferFtoB1x3LeftAuto, SymbolId.TransferFtoB1x3},
            {SymbolId.TransferBtoF1x3LeftAuto, SymbolId.TransferBtoF1x3},
            {SymbolId.TransferFtoB1x3RightAuto, SymbolId.TransferFtoB1x3},
            {SymbolId.TransferBtoF1x3RightAuto, SymbolId.TransferBtoF1x3},
            {SymbolId.TransferFtoB2x1LeftAuto, SymbolId.TransferFtoB2x1},
            {SymbolId.TransferBtoF2x1LeftAuto, SymbolId.TransferBtoF2x1},
            {SymbolId.TransferFtoB2x2LeftAuto, SymbolId.TransferFtoB2x2},
            {SymbolId.TransferBtoF2x2Auto, SymbolId.TransferBtoF2x2},
            {SymbolId.TransferFtoB2x3Auto, SymbolId.TransferFtoB2x3},
            {SymbolId.TransferBtoF2x3Auto, SymbolId.TransferBtoF2x3},
            {SymbolId.TransferFtoB1x4Auto, SymbolId.TransferFtoB1x4},
            {SymbolId.TransferBtoF1x4Auto, SymbolId.TransferBtoF1x4},
            {SymbolId.TransferFtoB2x1RightAuto, SymbolId.TransferFtoB2x1},
            {SymbolId.TransferBtoF2x1RightAuto, SymbolId.TransferBtoF2x1},
            {SymbolId.TransferFtoB2x2RightAuto, SymbolId.TransferFtoB2x2},
            {SymbolId.TransferFtoB2x4Auto, SymbolId.TransferFtoB2x4},
            {SymbolId.TransferFtoBHigh1x1LeftAuto, SymbolId.TransferFtoBHigh1x1},
            {SymbolId.TransferBtoFHigh1x1LeftAuto, SymbolId.TransferBtoFHigh1x1},
            {SymbolId.TransferFtoBHigh1x2LeftAuto, SymbolId.TransferFtoBHigh1x2},
            {SymbolId.TransferBtoFHigh1x2LeftAuto, SymbolId.TransferBtoFHigh1x2},
            {SymbolId.TransferFtoBHigh1x1RightAuto, SymbolId.TransferFtoBHigh1x1},
            {SymbolId.TransferBtoFHigh1x1RightAuto, SymbolId.TransferBtoFHigh1x1},
            {SymbolId.TransferFtoBHigh1x2RightAuto, SymbolId.TransferFtoBHigh1x2},
            {SymbolId.TransferBtoFHigh1x2RightAuto, SymbolId.TransferBtoFHigh1x2},
            {SymbolId.TransferFtoBHigh1x3LeftAuto, SymbolId.TransferFtoBHigh1x3},
            {SymbolId.TransferBtoFHigh1x3LeftAuto, SymbolId.TransferBtoFHigh1x3},
            {SymbolId.TransferFtoBHigh2x1LeftAuto, SymbolId.TransferFtoBHigh2x1},
            {SymbolId.TransferBtoFHigh2x1LeftAuto, SymbolId.TransferBtoFHigh2x1},
            {SymbolId.TransferFtoBHigh1x3RightAuto, SymbolId.TransferFtoBHigh1x3},
            {SymbolId.TransferBtoFHigh1x3RightAuto, SymbolId.TransferBtoFHigh1x3},
            {SymbolId.TransferFtoBHigh2x1RightAuto, SymbolId.TransferFtoBHigh2x1},
            {SymbolId.TransferBtoFHigh2x1RightAuto, SymbolId.TransferBtoFHigh2x1},
            {SymbolId.TransferFtoBHigh2x2LeftAuto, SymbolId.TransferFtoBHigh2x2},
            {SymbolId.TransferBtoFHigh2x2LeftAuto, SymbolId.TransferBtoFHigh2x2},
            {SymbolId.TransferFtoBHigh2x2RightAuto, SymbolId.TransferFtoBHigh2x2},
            {SymbolId.TransferBtoFHigh2x2RightAuto, SymbolId.TransferBtoFHigh2x2},
            {SymbolId.TransferFtoBHigh2x3LeftAuto, SymbolId.TransferFtoBHigh2x3},
            {SymbolId.TransferBtoFHigh2x3LeftAuto, SymbolId.TransferBtoFHigh2x3},
            {SymbolId.TransferFtoBHigh2x3RightAuto, SymbolId.TransferFtoBHigh2x3},
            {SymbolId.TransferBtoFHigh2x3RightAuto, SymbolId.TransferBtoFHigh2x3},
            {SymbolId.TransferFtoBHigh2x4Auto, SymbolId.TransferFtoBHigh2x4},
            {SymbolId.RuntransferFtoB1x1Auto, SymbolId.RuntransferFtoB1x1},
            {SymbolId.RuntransferBtoF1x1Auto, SymbolId.RuntransferBtoF1x1},
            {SymbolId.RuntransferFtoB1x2Auto, SymbolId.RuntransferFtoB1x2},
            {SymbolId.RuntransferBtoF1x2Auto, SymbolId.RuntransferBtoF1x2},
            {SymbolId.PointFtoB1x1Auto, SymbolId.PointFtoB1x1},
            {SymbolId.PointBtoF1x1Auto, SymbolId.PointBtoF1x1},
            {SymbolId.PointFtoB2x1Auto, SymbolId.PointFtoB2x1},
            {SymbolId.PointBtoF2x1Auto, SymbolId.PointBtoF2x1},
            {SymbolId.LoopRightAuto, SymbolId.LoopRight},
            {SymbolId.LoopLeftAuto, SymbolId.LoopLeft},
            {SymbolId.LoopRightHighAuto, SymbolId.LoopRightHigh},
            {SymbolId.LoopLeftHighAuto, SymbolId.LoopLeftHigh},
            {SymbolId.LoopSmallRightAuto, SymbolId.LoopSmallRight},
            {SymbolId.LoopSmallLeftAuto, SymbolId.LoopSmallLeft},
            {SymbolId.LoopSmallRightHighAuto, SymbolId.LoopSmallRightHigh},
            {SymbolId.LoopSmallLeftHighAuto, SymbolId.LoopSmallLeftHigh},
            {SymbolId.LoopXsmallRightAuto, SymbolId.LoopXsmallRight},
            {SymbolId.LoopXsmallLeftAuto, SymbolId.LoopXsmallLeft},
            {SymbolId.LoopXsmallRightHighAuto, SymbolId.LoopXsmallRightHigh},
            {SymbolId.LoopXsmallLeftHighAuto, SymbolId.LoopXsmallLeftHigh},
            {SymbolId.LoopLongRightAuto, SymbolId.LoopLongRight},
            {SymbolId.LoopLongLeftAuto, SymbolId.LoopLongLeft},
            {SymbolId.LoopLongRightHighAuto, SymbolId.LoopLongRightHigh},
            {SymbolId.LoopLongLeftHighAuto, SymbolId.LoopLongLeftHigh},
            {SymbolId.StitchTransferDiagonalLeftFtoBAuto, SymbolId.StitchTransferDiagonalLeftFtoB},
            {SymbolId.StitchTransferDiagonalRightFtoBAuto, SymbolId.StitchTransferDiagonalRightFtoB},
            {SymbolId.StitchTransferDiagonalLeftHighFtoBAuto, SymbolId.StitchTransferDiagonalLeftHighFtoB},
            {SymbolId.StitchTransferDiagonalRightHighFtoBAuto, SymbolId.StitchTransferDiagonalRightHighFtoB},
            {SymbolId.StitchTransferDiagonalFtoBAuto, SymbolId.StitchTransferDiagonalFtoB},
        };

        /// <summary>
        /// Renders the symbol into a new 24x24 bitmap. The brush from the vector cache fills a
        /// rectangle with a 2-pixel dark gray outline, the drawing is rasterised on the shared
        /// VectorBitmap, and its top-left pixels are copied into a fresh WriteableBitmap at the
        /// screen's raw DPI. Each call resolves IKnitVectorCache2 again and returns a new bitmap.
        /// </summary>
        public static ImageSource GetImageSource(this SymbolId symbolId)
        {
            var imageSize = new Size(24, 24);
            var vectorVariants = new VectorCacheDefinition(VectorVariants.Design);
            // The brush is always requested for the Design variant in black; the caller cannot
            // choose either.
            var symbolVector = DependencyInjectionFactory.GetInstance<IKnitVectorCache2>().GetSymbolBrush(symbolId, Colors.Black, vectorVariants);

            // Pixel size is the image size capped at 100. With the fixed 24x24 size, width and
            // height are both 24, so the cap only matters if imageSize grows past 100.
            var width = Math.Min((int)imageSize.Width, 100);
            var height = Math.Min((int)imageSize.Height, 100);

            //* Create visual
            var visual = new DrawingVisual();
            // Closing the DrawingContext at the end of the using block commits the drawing to the
            // visual, so rendering has to come after this block.
            using (var context = visual.RenderOpen())
            {
                // The rectangle spans the full 24x24 area. WPF centres a stroke on the geometry
                // edge, so only the inner half of the 2-pixel outline lands inside the copied
                // region.
                context.DrawRectangle(symbolVector,
                    new Pen(Brushes.DarkGray, 2),
                    new Rect(0, 0, imageSize.Width, imageSize.Height));
            }

            //* Render to bitmap
            KnitVectorCacheOptions.VectorBitmap.Clear();
            KnitVectorCacheOptions.VectorBitmap.Render(visual);

            //* Array for bitmap pixels
            var pixelByte = KnitVectorCacheOptions.VectorBitmap.Format.BitsPerPixel / 8;
            // Bytes per pixel come from the shared bitmap's format. For a 32-bit format this is 4,
            // giving a 2304-byte array (24*24*4) and a stride of 96 bytes per row.
            var pixelArray = new byte[width * height * pixelByte];
            // Copies only the top-left width x height block into the array, so the returned image
            // is a snapshot that does not change when the shared bitmap is reused. Clear, Render
            // and this copy must stay in this order.
            KnitVectorCacheOptions.VectorBitmap.CopyPixels(new Int32Rect(0, 0, width, height), pixelArray, width * pixelByte, 0);

            // The new bitmap is always Pbgra32 at ScreenInformation's raw DPI and is written with
            // the same stride, so the bytes read from the shared bitmap are taken over unchanged.
            var writableBmp = new WriteableBitmap(width, height, ScreenInformation.RawDpiX, ScreenInformation.RawDpiY, PixelFormats.Pbgra32, null);
            writableBmp.WritePixels(new Int32Rect(0, 0, width, height), pixelArray, width * pixelByte, 0);

            return writableBmp;
        }

        /// <summary>
        /// Returns the manual symbol for an automatic one via autoManualTable; any id that is not a
        /// key, including every manual symbol, comes back unchanged. For example,
        /// TransferBtoF1x2RightAuto yields TransferBtoF1x2, while StitchFront yields StitchFront.
        /// </summary>
        public static SymbolId ToManual(this SymbolId automaticSymbolId)
        {
            SymbolId manualSymbolId;
            return autoManualTable.TryGetValue(automaticSymbolId, out manualSymbolId) ? manualSymbolId : automaticSymbolId;
        }

        /// <summary>
        /// True when the id lies in any of several inclusive ranges of the enum's numeric order, or
        /// equals NeedsNothing. The uneven parentheses do not change the result: every group is
        /// joined by ||, and &amp;&amp; binds tighter, so each ungrouped pair such as
        /// FirstFangSymbol to LastFangSymbol is still read as one range. Because the test compares
        /// enum values, inserting a SymbolId member between two bounds makes that member allowed
        /// here.
        /// </summary>
        public static bool IsAllowedInReferenceColumnCa(this SymbolId id)
        {
            return (id >= SymbolId.FirstStitchFrontSymbol
                        && id <= SymbolId.LastStitchFrontSymbol)
                   || (id >= SymbolId.FirstStitchRearSymbol
                        && id <= SymbolId.LastStitchRearSymbol)
                   || (id >= SymbolId.FirstStitchCrossingSymbol
                        && id <= SymbolId.LastStitchCrossingSymbol)
                   || id >= SymbolId.StitchMultipleFing4x4
                        && id <= SymbolId.StitchMultipleFing2x4
                   || (id >= SymbolId.StitchMultipleRing2x4
                        && id <= SymbolId.StitchMultipleRing4x4)
                   || (id >= SymbolId.Rib
                        && id <= SymbolId.Fang2
                   || id >= SymbolId.FirstFangSymbol
                        && id <= SymbolId.LastFangSymbol
                   || (id >= SymbolId.FirstCableStitchSymbol
                        && id <= SymbolId.LastCableStitchSymbol
                   || id >= SymbolId.FirstLoopSymbol
                        && id <= SymbolId.LastLoopSymbol)
                   || (id >= SymbolId.OnCrossingMachine
                        && id <= SymbolId.OnCrossingMachineRiseTuck)
                   || (id >= SymbolId.CrossingMachineLoop
                        && id <= SymbolId.CrossingMachineLoopFeedingPoint
                   || id >= SymbolId.CrossingMachineTuck
                        && id <= SymbolId.CrossingMachineTuckFeedingPoint
                   || id == SymbolId.NeedsNothing));
        }

        /// <summary>
        /// Whitelist for the CA color column: Empty, the two ColorTransferCross variants and a
        /// fixed set of embossed stitches. Every other id, including NeedsNothing, returns false.
        /// </summary>
        public static bool IsAllowedInColorColumnCa(this SymbolId id)
        {
            switch (id)
            {
                case SymbolId.Empty:
                case SymbolId.ColorTransferCross:
                case SymbolId.ColorTransferCrossSmall:
                case SymbolId.EmbossedStitch1x2:
                case SymbolId.EmbossedStitch1x3:
                case SymbolId.EmbossedStitch1x5:
                case SymbolId.EmbossedStitch3x2:
                case SymbolId.EmbossedStitch3bx2:
                case SymbolId.EmbossedStitch3cx2:
                case SymbolId.EmbossedStitch3x2a:
                case SymbolId.EmbossedStitch3bx2a:
                case SymbolId.EmbossedStitch3cx2a:
                case SymbolId.EmbossedStitch1x3r:
                case SymbolId.EmbossedStitch1x3b:
                case SymbolId.EmbossedStitch1x5r:
                case SymbolId.EmbossedStitch1x5b:
                case SymbolId.EmbossedStitch1x7:
                case SymbolId.EmbossedStitch1x2h:
                case SymbolId.EmbossedStitch1x3h:
                case SymbolId.EmbossedStitch1x5h:
                case SymbolId.EmbossedStitch3x2h:
                case SymbolId.EmbossedStitch3bx2h:
                case SymbolId.EmbossedStitch3cx2h:
                case SymbolId.EmbossedStitch3x2ha:
                case SymbolId.EmbossedStitch3bx2ha:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only NeedsNothing, ShapeSymbol8, ShapeSymbol9 and ShapeSymbol10 are accepted; any other
        /// id returns false.
        /// </summary>
        public static bool IsAllowedInShapeColumnCa(this SymbolId id)
        {
            switch (id)
            {
                case SymbolId.NeedsNothing:
                case SymbolId.ShapeSymbol8:
                case SymbolId.ShapeSymbol9:
                case SymbolId.ShapeSymbol10:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Accepts instruction symbols from InstructionSymbolReversalOfRotationDirection up to but
        /// not including LastInstructionSymbol, plus CAReference and NeedsNothing. The upper bound
        /// is exclusive here, whereas IsAllowedInAlternativeExcessWidthRowCa accepts
        /// LastInstructionSymbol itself.
        /// </summary>
        public static bool IsAllowedInRepeatColumnCa(this SymbolId id)
        {
            return (id >= SymbolId.InstructionSymbolReversalOfRotationDirection
                        && id < SymbolId.LastInstructionSymbol
                   || id == SymbolId.CAReference
                   || id == SymbolId.NeedsNothing);
        }

        /// <summary>
        /// Uses the same instruction range as the repeat column, but with LastInstructionSymbol
        /// included. Besides NeedsNothing, the extra allowed value is ColorTransferCross instead of
        /// CAReference.
        /// </summary>
        public static bool IsAllowedInAlternativeExcessWidthRowCa(this SymbolId id)
        {
            return (id >= SymbolId.InstructionSymbolReversalOfRotationDirection
                        && id <= SymbolId.LastInstructionSymbol
                   || id == SymbolId.NeedsNothing
                   || id == SymbolId.ColorTransferCross);
        }

        /// <summary>
        /// True only for the six CASettings symbols listed. The switch has no default, so every
        /// other id falls through to the final return false.
        /// </summary>
        public static bool IsRepeatRowCaReferenceOrShapeColumnDefinition(this SymbolId id)
        {
            switch (id)
            {
                case SymbolId.CASettingsRaiseTakedownRollerDistance:
                case SymbolId.CASettingsCanopyStop:
                case SymbolId.CASettingsGeneralUsageBit1:
                case SymbolId.CASettingsGeneralUsageBit2:
                case SymbolId.CASettingsGeneralUsageBit3:
                case SymbolId.CASettingsGeneralUsageBit4:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts CAReference, NeedsNothing and a subset of the embossed stitches. It is narrower
        /// than IsAllowedInColorColumnCa: EmbossedStitch3x2, EmbossedStitch3bx2,
        /// EmbossedStitch3cx2, EmbossedStitch1x2h, EmbossedStitch1x3h, EmbossedStitch1x5h and
        /// EmbossedStitch3x2h pass the color column check but return false here. There is no range
        /// test, so each new symbol has to be added by name.
        /// </summary>
        public static bool IsRepeatRowCaColorColumnDefinition(this SymbolId id)
        {
            return (id == SymbolId.EmbossedStitch1x2
                    || id == SymbolId.EmbossedStitch1x3
                    || id == SymbolId.EmbossedStitch1x5
                    || id == SymbolId.EmbossedStitch3cx2a
                    || id == SymbolId.EmbossedStitch1x3r
                    || id == SymbolId.EmbossedStitch3x2a
                    || id == SymbolId.EmbossedStitch3x2ha
                    || id == SymbolId.EmbossedStitch1x3b
                    || id == SymbolId.EmbossedStitch1x5r
                    || id == SymbolId.EmbossedStitch3bx2a
                    || id == SymbolId.EmbossedStitch3bx2ha
                    || id == SymbolId.EmbossedStitch1x5b
                    || id == SymbolId.EmbossedStitch3bx2h
                    || id == SymbolId.EmbossedStitch3cx2h
                    || id == SymbolId.CAReference
                    || id == SymbolId.EmbossedStitch1x7
                    || id == SymbolId.NeedsNothing);
        }

        /// <summary>
        /// Union of the two repeat-row checks. The || short-circuits, so the color check runs only
        /// for ids that are not one of the six CASettings symbols. For example, CAReference fails
        /// the first check and passes the second, so it is allowed.
        /// </summary>
        public static bool IsAllowedInRepeatRowCa(this SymbolId id)
        {
            return id.IsRepeatRowCaReferenceOrShapeColumnDefinition() || id.IsRepeatRowCaColorColumnDefinition();
        }

        /// <summary>
        /// Five named symbols are accepted directly. Everything else goes to the default branch,
        /// which accepts the inclusive range UserStitch1 to UserStitch31 by enum order.
        /// </summary>
        public static bool IsAllowedInSearchRowCa(this SymbolId id)
        {
            switch (id)
            {
                case SymbolId.NeedsNothing:
                case SymbolId.ColorTransferCross:
                case SymbolId.ColorTransferCrossRedColor:
                case SymbolId.ColorTransferCrossSmallRedColor:
                case SymbolId.SearchRow:
                    return true;
                default:
                    return (id >= SymbolId.UserStitch1 && id <= SymbolId.UserStitch31);
            }
        }

        /// <summary>
        /// True for the twenty listed ids: ten manual symbols and their Auto forms. For each listed
        /// Auto id the answer therefore matches the answer for its ToManual result. The three
        /// StitchFrontAndRear variants are also listed in IsStitchRear, so both methods return true
        /// for them, while StitchFrontTuckRear is true here only.
        /// </summary>
        public static bool IsStitchFront(this SymbolId id)
        {
            switch (id)
            {
                case SymbolId.StitchFront:
                case SymbolId.StitchFrontTuckRear:
                case SymbolId.StitchFrontAndRear:
                case SymbolId.StitchFrontHigh:
                case SymbolId.StitchFrontLeft:
                case SymbolId.StitchFrontRight:
                case SymbolId.StitchFrontShortened:
                case SymbolId.StitchFrontAndRearLeft:
                case SymbolId.StitchFrontAndRearRight:
                case SymbolId.StitchFrontNoTlMvHolding:
                case SymbolId.StitchFrontAuto:
                case SymbolId.StitchFrontTuckRearAuto:
                case SymbolId.StitchFrontAndRearAuto:
                case SymbolId.StitchFrontHighAuto:
                case SymbolId.StitchFrontLeftAuto:
                case SymbolId.StitchFrontRightAuto:
                case SymbolId.StitchFrontShortenedAuto:
                case SymbolId.StitchFrontAndRearLeftAuto:
                case SymbolId.StitchFrontAndRearRightAuto:
                case SymbolId.StitchFrontNoTlMvHoldingAuto:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Mirror of IsStitchFront, with ten manual rear-stitch symbols and their Auto forms.
        /// StitchRearTuckFront is true here only, and the three StitchFrontAndRear variants return
        /// true here as well as in IsStitchFront.
        /// </summary>
        public static bool IsStitchRear(this SymbolId id)
        {
            switch (id)
            {
                case SymbolId.StitchRear:
                case SymbolId.StitchRearTuckFront:
                case SymbolId.StitchFrontAndRear:
                case SymbolId.StitchRearHigh:
                case SymbolId.StitchRearLeft:
                case SymbolId.StitchRearRight:
                case SymbolId.StitchRearShortened:
                case SymbolId.StitchFrontAndRearLeft:
                case SymbolId.StitchFrontAndRearRight:
                case SymbolId.StitchRearNoTlMvHolding:
                case SymbolId.StitchRearAuto:
                case SymbolId.StitchRearTuckFrontAuto:
                case SymbolId.StitchFrontAndRearAuto:
                case SymbolId.StitchRearHighAuto:
                case SymbolId.StitchRearLeftAuto:
                case SymbolId.StitchRearRightAuto:
                case SymbolId.StitchRearShortenedAuto:
                case SymbolId.StitchFrontAndRearLeftAuto:
                case SymbolId.StitchFrontAndRearRightAuto:
                case SymbolId.StitchRearNoTlMvHoldingAuto:
                    return true;
            }
            return false;
        }
    }
}
