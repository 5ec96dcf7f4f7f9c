/*
 * Picks the fill brush for each knitting symbol and loads each symbol's vector outline from
 * resources embedded in the running assembly. SetVectorBrush maps a SymbolId to a colour through a
 * single switch and otherwise hands back the brush it was given. LoadVector resolves an outline by
 * trying a chain of resource names through FindStream until one exists. Both helpers are static
 * and keep no state, so they can be called in any order. The only instance member here is a small
 * read-only table of displacement factors keyed by an integer.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using DefaultColors = Phx.Components.Infrastructure.ApplicationSettings.DefaultColors;

namespace Phx.Components.Data.Vectors
{
    using Phx.Extensions.UI;

    internal partial class KnitVectorCache2 : IKnitVectorCache2
    {
        /// <summary>
        /// Returns the brush a symbol should be filled with: each listed case overwrites the
        /// brushSymbol parameter, and the method returns whatever that parameter holds at the end.
        /// A SymbolId that no case lists therefore comes back with the caller's own brushSymbol
        /// unchanged. brushBackground is read only by the last group, which copies the background
        /// colour onto the symbol.
        /// </summary>
        private static Brush SetVectorBrush(SymbolId symbolId, Brush brushSymbol, Brush brushBackground)
        {
            // The regions below are grouped by fill colour, and C# rejects duplicate case labels,
            // so a SymbolId can sit in only one case. To move a symbol to another colour, delete
            // it from its current group.
            switch (symbolId)
            {
                #region Symbols filled with Green
                // Where a symbol and its Reverse-prefixed form are both listed, they share a
                // group: for example, Knit and ReverseKnit are both green, and Purl and
                // ReversePurl are both red. Keep such pairs together when regrouping.
                case SymbolId.Knit:
                case SymbolId.EasyLFSymbolRight:
                case SymbolId.EasyLFSymbolLeft:
                case SymbolId.AlticollSymbolRight:
                case SymbolId.AlticollSymbolLeft:
                case SymbolId.Manipulation:
                case SymbolId.NongarterManipulationSymbol:
                case SymbolId.SlashRight:
                case SymbolId.SlashLeft:
                case SymbolId.ReverseKnit:
                case SymbolId.ReverseEasyLFSymbolRight:
                case SymbolId.ReverseEasyLFSymbolLeft:
                case SymbolId.ReverseAlticollSymbolRight:
                case SymbolId.ReverseAlticollSymbolLeft:
                case SymbolId.ReverseManipulation:
                case SymbolId.ReverseNongarterManipulationSymbol:
                case SymbolId.ReverseSlashRight:
                case SymbolId.ReverseSlashLeft:
                case SymbolId.EasyLFSymbolDecY41:
                case SymbolId.EasyLFSymbolIncY31:
                case SymbolId.EasyLFSymbolYarnBack:
                case SymbolId.EasyLFSymbolYarnForward:
                case SymbolId.ReverseEasyLFSymbolDecY41:
                case SymbolId.ReverseEasyLFSymbolIncY31:
                case SymbolId.ReverseEasyLFSymbolYarnBack:
                case SymbolId.ReverseEasyLFSymbolYarnForward:
                case SymbolId.SlowKnittingRunStart:
                case SymbolId.TriggerStructureMarkDyei:
                case SymbolId.TriggerStructureMarkDyeii:
                case SymbolId.PatternEndMarker:
                case SymbolId.MirrorCenterMarker:
                case SymbolId.PatternStart:
                case SymbolId.ContractIsNotDisplayable:
                case SymbolId.AlternativePatternStart:
                case SymbolId.PatternEnd:
                case SymbolId.SlowKnittingMarkEnd:
                case SymbolId.CenterMarker1:
                case SymbolId.CenterMarker2:
                case SymbolId.CenterFrontMarkerLeft:
                case SymbolId.CenterBackMarkerLeft:
                case SymbolId.CenterFrontMarkerRight:
                case SymbolId.CenterBackMarkerRight:
                case SymbolId.IntarsiaTransferLineBackgroundGreenLeft:
                case SymbolId.IntarsiaTransferLineBackgroundGreenRight:
                case SymbolId.AdditionalInformationForCarriageYellow:
                case SymbolId.AdditionalInformationForIntarsiaYellow:
                case SymbolId.AdditionalInformationForCarriageGreen:
                case SymbolId.AdditionalInformationForIntarsiaGreen:
                case SymbolId.Balken:
                case SymbolId.Rahmen:
                case SymbolId.Reverserahmen:
                case SymbolId.Waggons:
                case SymbolId.K16x1Zweisatz:
                case SymbolId.K16x2Zweisatz:
                case SymbolId.K16x3Zweisatz:
                case SymbolId.K16x5Zweisatz:
                case SymbolId.K20x1Zweisatz:
                case SymbolId.K20x2Zweisatz:
                case SymbolId.K20x3Zweisatz:
                case SymbolId.K20x5Zweisatz:
                case SymbolId.K16x1Dreisatz:
                case SymbolId.K16x2Dreisatz:
                case SymbolId.K16x3Dreisatz:
                case SymbolId.K16x5Dreisatz:
                case SymbolId.K12x1Dreisatz:
                case SymbolId.K12x2Dreisatz:
                case SymbolId.K12x3Dreisatz:
                case SymbolId.K12x5Dreisatz:
                    // Brushes.Green and the other Brushes members are shared, frozen WPF
                    // instances, so assigning them allocates nothing, and any attempt to modify
                    // the returned brush throws.
                    brushSymbol = Brushes.Green;
                    break;
                #endregion

                #region Symbols filled with Red
                // More symbols receive this same Brushes.Red further down under special colours,
                // such as Start2501 and the red Infelt start markers.
                case SymbolId.Purl:
                case SymbolId.EasyLFSymbolDecY42:
                case SymbolId.EasyLFSymbolIncY32:
                case SymbolId.EasyLFSymbolNoYarn:
                case SymbolId.ReversePurl:
                case SymbolId.ReverseEasyLFSymbolDecY42:
                case SymbolId.ReverseEasyLFSymbolIncY32:
                case SymbolId.ReverseEasyLFSymbolNoYarn:
                case SymbolId.XfR:
                case SymbolId.XfL:
                case SymbolId.ReverseXfR:
                case SymbolId.ReverseXfL:
                case SymbolId.I:
                case SymbolId.K:
                case SymbolId.O:
                case SymbolId.P:
                case SymbolId.KII:
                case SymbolId.KIII:
                case SymbolId.AlticollXfR:
                case SymbolId.AlticollXfL:
                case SymbolId.Punktierung:
                case SymbolId.Zierlochung:
                case SymbolId.Kabelpunktierung:
                case SymbolId.ReverseAlticollXfR:
                case SymbolId.ReverseAlticollXfL:
                case SymbolId.StitchPunchXfR:
                case SymbolId.StitchPunchXfL:
                case SymbolId.ReverseStitchPunchXfR:
                case SymbolId.ReverseStitchPunchXfL:
                case SymbolId.GrayStructureStripe:
                case SymbolId.CarriageUsedMarker:
                case SymbolId.EndOfPatternSequenceMarkerYellow:
                case SymbolId.EndOfPatternRepetitionMarkerYellow:
                case SymbolId.StructureRepeat:
                case SymbolId.NeedleMirrorMarker:
                case SymbolId.HatchedStructStripeVertical:
                case SymbolId.HatchedStructStripeHorizontal:
                case SymbolId.SmartNonMemorizingFeedingKCSym:
                case SymbolId.SmartNonMemorizingFeedingKCSym2:
                    brushSymbol = Brushes.Red;
                    break;

                #endregion

                #region Symbols filled with White
                // The PerCarriage carriage markers further down also end up with Brushes.White.
                case SymbolId.RuhR:
                case SymbolId.RuhL:
                case SymbolId.LaceRacker:
                case SymbolId.WinkelskizzeRuhR:
                case SymbolId.WinkelskizzeRuhL:
                    brushSymbol = Brushes.White;
                    break;
                #endregion

                #region Symbols filled with Gray
                // Only these two symbols are drawn gray.
                case SymbolId.DkX:
                case SymbolId.NonOperatingSymbol:
                    brushSymbol = Brushes.Gray;
                    break;
                #endregion

                #region Symbols filled with Black
                // The largest group resolves to Brushes.Black: scripting symbols, delta symbols,
                // auxiliary knitting markers, intarsia transfer symbols and the black Infelt start
                // and end markers.
                case SymbolId.ScriptingCast:
                case SymbolId.ScriptingKnit:
                case SymbolId.ScriptingSkip:
                case SymbolId.ScriptingTransfer:
                case SymbolId.ScriptingKnob:
                case SymbolId.ScriptingIdentifier:
                case SymbolId.ScriptingEnd:
                case SymbolId.ScriptingConditional:
                case SymbolId.ScriptingCount:
                case SymbolId.ScriptingPlaceholder:
                case SymbolId.ScriptingStop:
                case SymbolId.StartClosedStructure:
                case SymbolId.End:
                case SymbolId.EndClosedStructure:
                case SymbolId.AdditionalInformationForCarriageBlack:
                case SymbolId.AdditionalInformationForIntarsiaBlack:
                case SymbolId.StartOpenStructure:
                case SymbolId.PickupMark:
                case SymbolId.DeltaRight:
                case SymbolId.DeltaLeft:
                case SymbolId.ReverseDeltaRight:
                case SymbolId.ReverseDeltaLeft:
                case SymbolId.DeltaFullBackground:
                case SymbolId.DeltaHalfRight:
                case SymbolId.DeltaHalfLeft:
                case SymbolId.ReverseDeltaHalfRight:
                case SymbolId.ReverseDeltaHalfLeft:
                case SymbolId.DeltaHalfSecondRight:
                case SymbolId.DeltaHalfSecondLeft:
                case SymbolId.ReverseDeltaHalfSecondRight:
                case SymbolId.ReverseDeltaHalfSecondLeft:
                case SymbolId.CenterStitch:
                case SymbolId.ReverseCenterStitch:
                case SymbolId.NeedleBedCenter:
                case SymbolId.ManualAdjustmentRequiredMarker:
                case SymbolId.End2001:
                case SymbolId.AuxKnit16x1:
                case SymbolId.AuxKnit16x2:
                case SymbolId.AuxKnit16x3:
                case SymbolId.AuxKnit16x5:
                case SymbolId.AuxKnit20x1:
                case SymbolId.AuxKnit20x2:
                case SymbolId.AuxKnit20x3:
                case SymbolId.AuxKnit20x5:
                case SymbolId.AuxKnit16x1_3:
                case SymbolId.AuxKnit16x2_3:
                case SymbolId.AuxKnit16x3_3:
                case SymbolId.AuxKnit16x5_3:
                case SymbolId.AuxKnit12x1_3:
                case SymbolId.AuxKnit12x2_3:
                case SymbolId.AuxKnit12x3_3:
                case SymbolId.AuxKnit12x5_3:
                case SymbolId.AddOnCarriageOutline:
                case SymbolId.AddOnCarriageOutlineInverted:
                case SymbolId.AddOnCarriageInvertedCarriageCrossed:
                case SymbolId.Tilde:
                case SymbolId.Ignore:
                case SymbolId.AddOnCarriageDot1:
                case SymbolId.AddOnCarriageDot2:
                case SymbolId.AddOnCarriageDot3:
                case SymbolId.HookKeys:
                case SymbolId.Swallowtail:
                case SymbolId.Ampersand:
                case SymbolId.StartMarker:
                case SymbolId.StandardLaceSymbol:
                case SymbolId.LaceWithTensionCarriageRightLeft:
                case SymbolId.LaceWithTensionCarriageLeftRight:
                case SymbolId.LaceWithoutTensionCarriageRightLeft:
                case SymbolId.LaceWithoutTensionCarriageLeftRight:
                case SymbolId.Percentage:
                case SymbolId.Asterisk:
                case SymbolId.IntarsiaTransfer4OuterLine:
                case SymbolId.IntarsiaTransfer5OuterLine:
                case SymbolId.IntarsiaTransfer1_2:
                case SymbolId.IntarsiaTransfer0_3:
                case SymbolId.IntarsiaTransfer0_2:
                case SymbolId.IntarsiaTransfer0_1:
                case SymbolId.IntarsiaTransfer1:
                case SymbolId.IntarsiaTransfer2:
                case SymbolId.IntarsiaTransfer3:
                case SymbolId.IntarsiaTransfer4:
                case SymbolId.IntarsiaTransfer5:
                case SymbolId.IntarsiaTransferIregular:
                case SymbolId.ClosedPattern:
                case SymbolId.ClosedPatternWithoutContour:
                case SymbolId.OpenPattern:
                case SymbolId.End2541:
                case SymbolId.End2544:
                case SymbolId.StartMarkerInfelt1Black:
                case SymbolId.StartMarkerInfelt2:
                case SymbolId.StartMarkerInfelt3:
                case SymbolId.StartMarkerInfelt0_3:
                case SymbolId.StartMarkerInfelt0_2:
                case SymbolId.StartMarkerInfelt0_1:
                case SymbolId.StartMarkerInfelt9:
                case SymbolId.StartMarkerInfelt8:
                case SymbolId.StartMarkerInfelt7:
                case SymbolId.StartMarkerInfelt6:
                case SymbolId.StartMarkerInfelt5:
                case SymbolId.StartMarkerInfelt4Black:
                case SymbolId.EndMarkerInfelt1Black:
                case SymbolId.EndMarkerInfelt2:
                case SymbolId.EndMarkerInfelt3:
                case SymbolId.EndMarkerInfelt0_3:
                case SymbolId.EndMarkerInfelt0_2:
                case SymbolId.EndMarkerInfelt0_1:
                case SymbolId.EndMarkerInfelt9:
                case SymbolId.EndMarkerInfelt8:
                case SymbolId.EndMarkerInfelt7:
                case SymbolId.EndMarkerInfelt6:
                case SymbolId.EndMarkerInfelt5:
                case SymbolId.EndMarkerInfelt4Black:
                case SymbolId.WriteInDirect:
                case SymbolId.WriteInStretched:
                case SymbolId.WriteInShort:
                case SymbolId.WriteInRowStrecher:
                case SymbolId.WriteInWriteColumn:
                case SymbolId.WriteInWriteColumnCarriageLeftFirst:
                case SymbolId.WriteInWriteColumnCarriageSametime:
                case SymbolId.WriteInZigZag:
                case SymbolId.WriteInZigZagMirrored:
                case SymbolId.WriteInZigZagCarriageLeftFirst:
                case SymbolId.WriteInZigZagCarriageSametime:
                case SymbolId.InterruptTemporarily:
                case SymbolId.InterruptKnittingAfterPattern:
                case SymbolId.IntarsiaSprungNachKurz:
                case SymbolId.IntarsiaSprungNachLang:
                case SymbolId.IntarsiaSprungVorKurz:
                case SymbolId.IntarsiaSprungVorLang:
                case SymbolId.ClosingKnittingGarment:
                case SymbolId.QuickClosingKnittingGarment:
                case SymbolId.ThreadCutter:
                case SymbolId.TransferOnly:
                case SymbolId.StartOfPatternSequenceMarkerBlack:
                case SymbolId.EndOfPatternSequenceMarkerBlack:
                case SymbolId.PatternSequenceMarkerInfinity:
                case SymbolId.FreeKnittingRange:
                case SymbolId.TriggerStructureDot:
                case SymbolId.IntarsiaTransfer0_3TopLeft:
                case SymbolId.IntarsiaTransfer0_3BottomLeft:
                case SymbolId.IntarsiaTransfer0_2TopLeft:
                case SymbolId.IntarsiaTransfer0_2BottomLeft:
                case SymbolId.IntarsiaTransfer0_1TopLeft:
                case SymbolId.IntarsiaTransfer0_1BottomLeft:
                case SymbolId.IntarsiaTransfer0_3TopRight:
                case SymbolId.IntarsiaTransfer0_3BottomRight:
                case SymbolId.IntarsiaTransfer0_2TopRight:
                case SymbolId.IntarsiaTransfer0_2BottomRight:
                case SymbolId.IntarsiaTransfer0_1TopRight:
                case SymbolId.IntarsiaTransfer0_1BottomRight:
                case SymbolId.IntarsiaTransferWideStrip:
                    brushSymbol = Brushes.Black;
                    break;
                #endregion

                #region Symbols filled with special colors
                // Unlike the named colours above, this case builds a new, unfrozen SolidColorBrush
                // from explicit byte values on every call. Color.FromRgb sets alpha to 255, so the
                // fill is fully opaque.
                case SymbolId.IntarsiaTransferLineBackgroundDkihydLeft:
                    brushSymbol = new SolidColorBrush(Color.FromRgb(0xa6, 0xa0, 0x3a));
                    break;

                // These symbols get the same Brushes.Red as the red group above, so the result is
                // the same as if they were listed there.
                case SymbolId.Start2501:
                case SymbolId.Start2523:
                case SymbolId.IntarsiaTransferLineBackgroundDkihydRight:
                case SymbolId.IntarsiaTransferTriangleFillingRedRight:
                case SymbolId.IntarsiaTransferTriangleFillingRedLeft:
                case SymbolId.StartMarkerInfelt3Red:
                case SymbolId.StartMarkerInfelt2Red:
                case SymbolId.StartMarkerInfelt1Red:
                case SymbolId.StartMarkerInfelt0Red:
                    brushSymbol = Brushes.Red;
                    break;

                // Colours taken from DefaultColors are wrapped in a new SolidColorBrush on each
                // call, so two calls for the same symbol return distinct brush instances.
                case SymbolId.CarriageUsedMarkerInfelt:
                    brushSymbol = new SolidColorBrush(DefaultColors.ColorNeedleRangeMarkOccupancyGroup1);
                    break;

                case SymbolId.CarriageUsedMarkerInfeltWithIo:
                    brushSymbol = new SolidColorBrush(DefaultColors.ColorNeedleRangeMarkOccupancyGroup2);
                    break;

                // All four per-carriage markers are filled white, whatever direction or carriage
                // number their names carry.
                case SymbolId.PerCarriageCarriageUsedMarkerInfeltRightLeftCarriage1:
                case SymbolId.PerCarriageCarriageUsedMarkerInfeltLeftRightCarriage1:
                case SymbolId.PerCarriageCarriageUsedMarkerInfeltRightLeftCarriage2:
                case SymbolId.PerCarriageCarriageUsedMarkerInfeltLeftRightCarriage2:
                    brushSymbol = Brushes.White;
                    break;

                // Only the plain colour changer carriage marker is blue. Its Width18 and Width6
                // variants instead take the background colour in the last group.
                case SymbolId.ColorChangerCarriageMarker:
                    brushSymbol = Brushes.Blue;
                    break;

                // Start, first repeat and second repeat range markers each read their own
                // DefaultColors entry. The colour comes from that setting, not from the Green or
                // Blue in the symbol's name.
                case SymbolId.ColorChangerStartOfRangeMarkerGreen:
                    brushSymbol = new SolidColorBrush(DefaultColors.ColorNeedleRangeMarkStartRange);
                    break;

                case SymbolId.ColorChangerRepeatRangeMarkerBlue1:
                    brushSymbol = new SolidColorBrush(DefaultColors.ColorNeedleRangeMarkRepeatRange1);
                    break;

                case SymbolId.ColorChangerRepeatRangeMarkerBlue2:
                    brushSymbol = new SolidColorBrush(DefaultColors.ColorNeedleRangeMarkRepeatRange2);
                    break;

                // End-of-range and stop markers read one shared setting, so they are always drawn
                // in the same colour.
                case SymbolId.ColorChangerEndOfRangeMarkerGreen:
                case SymbolId.ColorChangerStopMarkerGreen:
                    brushSymbol = new SolidColorBrush(DefaultColors.ColorNeedleRangeMarkEndRange);
                    break;

                // 0xff in all three channels gives opaque white, the same colour as Brushes.White
                // but as a new, modifiable brush instance.
                case SymbolId.ExtraSlowMarker:
                    brushSymbol = new SolidColorBrush(Color.FromRgb(0xff, 0xff, 0xff));
                    break;

                // The start and end of a needle-action change range use separate settings, so they
                // can be coloured differently.
                case SymbolId.ChangeNeedlyActionRangeStart:
                    brushSymbol = new SolidColorBrush(DefaultColors.ColorNeedleRangeMarkChangeNeedleActionStart);
                    break;

                case SymbolId.ChangeNeedlyActionRangeEnd:
                    brushSymbol = new SolidColorBrush(DefaultColors.ColorNeedleRangeMarkChangeNeedleActionEnd);
                    break;

                // All three PrioritizedTasks widths share one explicit opaque RGB colour, rebuilt
                // as a new brush on every call.
                case SymbolId.PrioritizedTasks:
                case SymbolId.PrioritizedTasksWidth18:
                case SymbolId.PrioritizedTasksWidth6:
                    brushSymbol = new SolidColorBrush(Color.FromRgb(88, 128, 179));
                    break;

                // Every horizontal-intarsia dot is filled opaque white, regardless of the Red or
                // Blue, Left or Right, Repeat or NoRepeat and width parts of its name.
                case SymbolId.DotForHorizontalIntarsiaRightRedRepeat:
                case SymbolId.DotForHorizontalIntarsiaRightRedRepeat18:
                case SymbolId.DotForHorizontalIntarsiaRightRedRepeat6:
                case SymbolId.DotForHorizontalIntarsiaRightBlueRepeat:
                case SymbolId.DotForHorizontalIntarsiaRightBlueRepeat18:
                case SymbolId.DotForHorizontalIntarsiaRightBlueRepeat6:
                case SymbolId.DotForHorizontalIntarsiaLeftRedRepeat:
                case SymbolId.DotForHorizontalIntarsiaLeftRedRepeat18:
                case SymbolId.DotForHorizontalIntarsiaLeftRedRepeat6:
                case SymbolId.DotForHorizontalIntarsiaLeftBlueRepeat:
                case SymbolId.DotForHorizontalIntarsiaLeftBlueRepeat18:
                case SymbolId.DotForHorizontalIntarsiaLeftBlueRepeat6:
                case SymbolId.DotForHorizontalIntarsiaRightRedNoRepeat:
                case SymbolId.DotForHorizontalIntarsiaRightRedNoRepeat18:
                case SymbolId.DotForHorizontalIntarsiaRightRedNoRepeat6:
                case SymbolId.DotForHorizontalIntarsiaRightBlueNoRepeat:
                case SymbolId.DotForHorizontalIntarsiaRightBlueNoRepeat18:
                case SymbolId.DotForHorizontalIntarsiaRightBlueNoRepeat6:
                case SymbolId.DotForHorizontalIntarsiaLeftRedNoRepeat:
                case SymbolId.DotForHorizontalIntarsiaLeftRedNoRepeat18:
                case SymbolId.DotForHorizontalIntarsiaLeftRedNoRepeat6:
                case SymbolId.DotForHorizontalIntarsiaLeftBlueNoRepeat:
                case SymbolId.DotForHorizontalIntarsiaLeftBlueNoRepeat18:
                case SymbolId.DotForHorizontalIntarsiaLeftBlueNoRepeat6:
                    brushSymbol = new SolidColorBrush(Color.FromRgb(0xff, 0xff, 0xff));
                    break;

                // For this group, the symbol takes its fill colour from brushBackground, so symbol
                // and background are painted in the same colour. No other group reads
                // brushBackground.
                case SymbolId.MeggingsStripeMarker:
                case SymbolId.MeggingsGeoStripe3:
                case SymbolId.MeggingsGeoStripe2:
                case SymbolId.MeggingsGeoStripe1:
                case SymbolId.Xj3:
                case SymbolId.Xj5:
                case SymbolId.ColorChangerCarriageMarkerWidth18:
                case SymbolId.ColorChangerCarriageMarkerWidth6:
                case SymbolId.LinePerSlideWidth18:
                case SymbolId.LinePerSlideWidth6:
                    // The type pattern fails for a null brush and for any non-solid brush, such as
                    // a gradient; in that case brushSymbol keeps the value the caller passed in.
                    // For a solid background, the background's colour is turned into a brush
                    // through GetBrush.
                    if (brushBackground is SolidColorBrush background)
                    {
                        brushSymbol = background.Color.GetBrush();
                    }
                    break;
                    #endregion
            }
            // Reached for every SymbolId, listed or not. For an unlisted one, this is the caller's
            // original brush.
            return brushSymbol;
        }

        /// <summary>
        /// Loads a symbol's outline as a frozen Geometry from an embedded text resource whose first
        /// line holds WPF path markup. Names are tried in this order: AuxSymbols by numeric enum
        /// value, SpecialSymbols by enum name, SpecialSymbols by a shortened name for one numeric
        /// range, and finally a fixed AuxSymbols resource. A symbol with no resource of its own
        /// therefore still gets a shape.
        /// </summary>
        private static Geometry LoadVector(SymbolId symbolId)
        {
            Geometry gm;
            // Casting to ushort uses the enum's number rather than its name, so a value of 42
            // would look for a resource containing AuxSymbols.42.dat.
            Stream stream = FindStream("AuxSymbols." + ((ushort)symbolId) + ".dat");

            if (stream != null)
            {
                using (var sr = new StreamReader(stream))
                {
                    // Only the first line is parsed, so anything after it in the resource is
                    // ignored. Freezing makes the geometry read-only, which lets one instance be
                    // cached and shared, including across threads.
                    gm = Geometry.Parse(sr.ReadLine());
                    gm.Freeze();
                }
                stream.Close();
                return gm;
            }
            // The second attempt keys on the enum name, so renaming a SymbolId member breaks this
            // lookup unless the resource is renamed to match.
            stream = FindStream("SpecialSymbols." + symbolId.ToString() + ".dat");
            if (stream != null)
            {
                using (var sr = new StreamReader(stream))
                {
                    gm = Geometry.Parse(sr.ReadLine());
                    gm.Freeze();
                }
                stream.Close();
                return gm;
            }
            // The comparison uses the underlying numeric values, so it covers every value numbered
            // from End2370 up to Start2397 in SymbolId, not only members whose names look alike.
            if (symbolId >= SymbolId.End2370 && symbolId <= SymbolId.Start2397)
            {
                string symbolName = symbolId.ToString();
                // Drops the last two characters of the name, so End2370 becomes End23. Members
                // whose names differ only in those final two characters therefore resolve to the
                // same resource name.
                symbolName = symbolName.Remove(symbolName.Length - 2, 2);
                stream = FindStream("SpecialSymbols." + symbolName + ".dat");
                if (stream != null)
                {
                    using (var sr = new StreamReader(stream))
                    {
                        gm = Geometry.Parse(sr.ReadLine());
                        gm.Freeze();
                    }
                    stream.Close();
                    return gm;

                }
            }
            // Last resort when no lookup above found a resource: every remaining symbol receives
            // the same outline, read from one fixed numeric AuxSymbols resource name.
            ushort symbolIdDefault = 1199;
            stream = FindStream("AuxSymbols." + symbolIdDefault.ToString() + ".dat");
            using (var sr = new StreamReader(stream))
            {
                gm = Geometry.Parse(sr.ReadLine());
                gm.Freeze();
            }
            stream.Close();
            return gm;
        }

        /// <summary>
        /// Returns an open stream for the first embedded resource of the executing assembly whose
        /// full name contains url, or null if none does. Because matching is by substring, callers
        /// need not give the namespace prefix of the resource name. If several names contain url,
        /// the first in GetManifestResourceNames order wins. The caller owns the returned stream
        /// and must dispose it.
        /// </summary>
        private static Stream FindStream(string url)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            string fileName = assembly.GetManifestResourceNames().FirstOrDefault(x => x.Contains(url));
            Stream stream = null;
            // A null fileName means nothing matched, and the method then returns null instead of
            // throwing. The first three lookups in LoadVector test for that null before parsing.
            if (fileName != null)
                stream = assembly.GetManifestResourceStream(fileName);
            return stream;
        }

        /// <summary>
        /// Maps an integer key to a displacement factor; each factor times its key comes to about
        /// 20, for example 12 × 1.6666 ≈ 20 and 6 × 3.3333 ≈ 20. readonly fixes only the field's
        /// reference, so entries can still be added or changed through it.
        /// </summary>
        private readonly Dictionary<int, double> _verticalVectorDisplacement = new Dictionary<int, double>
        {
            {12, 1.6666 },
            {18, 1.1111 },
            {6, 3.3333 }
        };
    }
}
