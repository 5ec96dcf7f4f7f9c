/*
 * Chooses the drawing color for a pattern symbol: SetVectorBrush2 switches on a SymbolId and
 * returns a System.Drawing.Color for it. Most groups of identifiers get a fixed named color or a
 * fixed RGB value. Several range-mark and occupancy identifiers get a color read from
 * ApplicationSettings.DefaultColors. The ComplementaryColorSymbol identifiers get a color that
 * ColorComplementary derives from the background color. Any identifier not listed keeps the
 * caller's brushSymbol argument, which therefore acts as the default, and the method holds no
 * state of its own between calls.
 */
namespace Phx.Components.Data.Vectors;

using System.Drawing;
using System.Drawing.Imaging;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions.UI;

public static partial class KnitVectorCache3
{
    /// <summary>
    /// Returns the color for symbolId, with brushSymbol as the fallback. Color is a struct passed
    /// by value, so the reassignments inside the switch change only the local copy, and callers see
    /// the result only through the return value. brushBackground is read solely by the
    /// ComplementaryColorSymbol cases and is ignored for every other identifier. Example:
    /// SymbolId.InterlockCamsBlack50p with brushSymbol Color.Yellow returns Color.Green, while an
    /// identifier absent from every case label, given Color.Yellow, returns Color.Yellow.
    /// </summary>
    private static Color SetVectorBrush2(SymbolId symbolId, Color brushSymbol, Color brushBackground)
    {
        // There is no default label, so unmatched identifiers leave brushSymbol as it was passed
        // in. C# rejects the same constant in two case labels of one switch, so each identifier
        // belongs to exactly one group and case order has no effect on the result. To give an
        // identifier another color, remove it from its current group instead of adding a second
        // label.
        switch (symbolId)
        {
            // Every Black and Ornament interlock cam variant listed here is drawn green. Unlike
            // the Red and White groups below, no 0p variant of either family appears in this
            // group.
            case SymbolId.InterlockCamsBlack50p:
            case SymbolId.InterlockCamsBlack100p:
            case SymbolId.InterlockCamsBlack25p:
            case SymbolId.InterlockCamsBlack75p:
            case SymbolId.InterlockCamsBlack101p:
            case SymbolId.InterlockCamsBlack202p:
            case SymbolId.InterlockCamsBlack203p:
            case SymbolId.InterlockCamsBlack303p:
            case SymbolId.InterlockCamsBlack403p:
            case SymbolId.InterlockCamsBlack503p:
            case SymbolId.InterlockCamsBlack104p:
            case SymbolId.InterlockCamsBlack105p:
            case SymbolId.InterlockCamsBlack106p:
            case SymbolId.InterlockCamsBlack205p:
            case SymbolId.InterlockCamsBlack305p:
            case SymbolId.InterlockCamsBlack405p:
            case SymbolId.InterlockCamsBlack505p:
            case SymbolId.InterlockCamsBlack605p:
            case SymbolId.InterlockCamsOrnament50p:
            case SymbolId.InterlockCamsOrnament100p:
            case SymbolId.InterlockCamsOrnament25p:
            case SymbolId.InterlockCamsOrnament75p:
            case SymbolId.InterlockCamsOrnament101p:
            case SymbolId.InterlockCamsOrnament202p:
            case SymbolId.InterlockCamsOrnament203p:
            case SymbolId.InterlockCamsOrnament303p:
            case SymbolId.InterlockCamsOrnament403p:
            case SymbolId.InterlockCamsOrnament503p:
            case SymbolId.InterlockCamsOrnament104p:
            case SymbolId.InterlockCamsOrnament105p:
            case SymbolId.InterlockCamsOrnament106p:
            case SymbolId.InterlockCamsOrnament205p:
            case SymbolId.InterlockCamsOrnament305p:
            case SymbolId.InterlockCamsOrnament405p:
            case SymbolId.InterlockCamsOrnament505p:
            case SymbolId.InterlockCamsOrnament605p:
                brushSymbol = Color.Green;
                break;
            // The eighth cams, both weave eighth cams, every listed Red and OrnamentRed interlock
            // cam variant (including 0p, 102p, 204p and 304p), and the transfer-position triangle
            // and transfer-gripper needle identifiers all share Color.Red.
            case SymbolId.CamsEighthA:
            case SymbolId.CamsEighthB:
            case SymbolId.CamsEighthC:
            case SymbolId.InterlockCamsRed0p:
            case SymbolId.InterlockCamsRed50p:
            case SymbolId.InterlockCamsRed100p:
            case SymbolId.InterlockCamsRed25p:
            case SymbolId.InterlockCamsRed75p:
            case SymbolId.InterlockCamsRed101p:
            case SymbolId.InterlockCamsRed202p:
            case SymbolId.InterlockCamsRed203p:
            case SymbolId.InterlockCamsRed303p:
            case SymbolId.InterlockCamsRed403p:
            case SymbolId.InterlockCamsRed503p:
            case SymbolId.InterlockCamsRed104p:
            case SymbolId.InterlockCamsRed105p:
            case SymbolId.InterlockCamsRed106p:
            case SymbolId.InterlockCamsRed205p:
            case SymbolId.InterlockCamsRed305p:
            case SymbolId.InterlockCamsRed405p:
            case SymbolId.InterlockCamsRed505p:
            case SymbolId.InterlockCamsRed605p:
            case SymbolId.InterlockCamsRed102p:
            case SymbolId.InterlockCamsRed204p:
            case SymbolId.InterlockCamsRed304p:
            case SymbolId.CamsEighthAWeave:
            case SymbolId.CamsEighthBWeave:
            case SymbolId.InterlockCamsOrnamentRed0p:
            case SymbolId.InterlockCamsOrnamentRed50p:
            case SymbolId.InterlockCamsOrnamentRed100p:
            case SymbolId.InterlockCamsOrnamentRed25p:
            case SymbolId.InterlockCamsOrnamentRed75p:
            case SymbolId.InterlockCamsOrnamentRed101p:
            case SymbolId.InterlockCamsOrnamentRed202p:
            case SymbolId.InterlockCamsOrnamentRed203p:
            case SymbolId.InterlockCamsOrnamentRed303p:
            case SymbolId.InterlockCamsOrnamentRed403p:
            case SymbolId.InterlockCamsOrnamentRed503p:
            case SymbolId.InterlockCamsOrnamentRed104p:
            case SymbolId.InterlockCamsOrnamentRed105p:
            case SymbolId.InterlockCamsOrnamentRed106p:
            case SymbolId.InterlockCamsOrnamentRed205p:
            case SymbolId.InterlockCamsOrnamentRed305p:
            case SymbolId.InterlockCamsOrnamentRed405p:
            case SymbolId.InterlockCamsOrnamentRed505p:
            case SymbolId.InterlockCamsOrnamentRed605p:
            case SymbolId.InterlockCamsOrnamentRed102p:
            case SymbolId.InterlockCamsOrnamentRed204p:
            case SymbolId.InterlockCamsOrnamentRed304p:
            // The drawn and NotDrawn triangle identifiers receive the same red, so this method
            // does not express the not-drawn distinction through color.
            case SymbolId.NeedleInTransferPosTriangleStart:
            case SymbolId.NeedleInTransferPosTriangleStartNotDrawn:
            case SymbolId.NeedleDrawingActiveTransferGripper:
            case SymbolId.NeedleInTransferPosTriangleEnd:
            case SymbolId.NeedleInTransferPosTriangleEndNotDrawn:
            case SymbolId.NeedleDrawingInactiveTransferGripper:
                brushSymbol = Color.Red;
                break;
            // White interlock cam variants and three transfer drawings get Color.White. Of the
            // transfer drawings, only the active and inactive Left pair and the active Right
            // identifier are listed here.
            case SymbolId.InterlockCamsWhite0p:
            case SymbolId.InterlockCamsWhite50p:
            case SymbolId.InterlockCamsWhite100p:
            case SymbolId.InterlockCamsWhite25p:
            case SymbolId.InterlockCamsWhite75p:
            case SymbolId.InterlockCamsWhite101p:
            case SymbolId.InterlockCamsWhite202p:
            case SymbolId.InterlockCamsWhite203p:
            case SymbolId.InterlockCamsWhite303p:
            case SymbolId.InterlockCamsWhite403p:
            case SymbolId.InterlockCamsWhite503p:
            case SymbolId.InterlockCamsWhite104p:
            case SymbolId.InterlockCamsWhite105p:
            case SymbolId.InterlockCamsWhite106p:
            case SymbolId.InterlockCamsWhite205p:
            case SymbolId.InterlockCamsWhite305p:
            case SymbolId.InterlockCamsWhite405p:
            case SymbolId.InterlockCamsWhite505p:
            case SymbolId.InterlockCamsWhite605p:
            case SymbolId.NeedleDrawingActiveTransferLeft:
            case SymbolId.NeedleDrawingInactiveTransferLeft:
            case SymbolId.NeedleDrawingActiveTransferRight:
                brushSymbol = Color.White;
                break;
            // The white ornament 0p cam is drawn gray together with NeedleDrawingNothing, even
            // though its name contains White. This sets it apart from the White group above.
            case SymbolId.InterlockCamsWhiteOrnament0p:
            case SymbolId.NeedleDrawingNothing:
                brushSymbol = Color.Gray;
                break;
            // Every listed Filigran line identifier is drawn Color.Black, including the Red-named
            // ones, so the Black or Red part of these names does not change the color returned
            // here. The letter suffixes grow with the digit: the 2 series stops at N without M,
            // the 3 series adds M, the 4 series adds O, and the 5 series adds P.
            case SymbolId.FiligranBlackLine2A:
            case SymbolId.FiligranBlackLine2F:
            case SymbolId.FiligranBlackLine2C:
            case SymbolId.FiligranBlackLine2D:
            case SymbolId.FiligranBlackLine2E:
            case SymbolId.FiligranBlackLine2B:
            case SymbolId.FiligranBlackLine2I:
            case SymbolId.FiligranBlackLine2G:
            case SymbolId.FiligranBlackLine2H:
            case SymbolId.FiligranBlackLine2N:
            case SymbolId.FiligranBlackLine2J:
            case SymbolId.FiligranBlackLine2L:
            case SymbolId.FiligranBlackLine2K:
            case SymbolId.FiligranRedLine2A:
            case SymbolId.FiligranRedLine2F:
            case SymbolId.FiligranRedLine2C:
            case SymbolId.FiligranRedLine2D:
            case SymbolId.FiligranRedLine2E:
            case SymbolId.FiligranRedLine2B:
            case SymbolId.FiligranRedLine2I:
            case SymbolId.FiligranRedLine2G:
            case SymbolId.FiligranRedLine2H:
            case SymbolId.FiligranRedLine2N:
            case SymbolId.FiligranRedLine2J:
            case SymbolId.FiligranRedLine2L:
            case SymbolId.FiligranRedLine2K:
            case SymbolId.FiligranBlackLine3A:
            case SymbolId.FiligranBlackLine3F:
            case SymbolId.FiligranBlackLine3C:
            case SymbolId.FiligranBlackLine3D:
            case SymbolId.FiligranBlackLine3E:
            case SymbolId.FiligranBlackLine3B:
            case SymbolId.FiligranBlackLine3I:
            case SymbolId.FiligranBlackLine3G:
            case SymbolId.FiligranBlackLine3H:
            case SymbolId.FiligranBlackLine3N:
            case SymbolId.FiligranBlackLine3J:
            case SymbolId.FiligranBlackLine3L:
            case SymbolId.FiligranBlackLine3K:
            case SymbolId.FiligranBlackLine3M:
            case SymbolId.FiligranRedLine3A:
            case SymbolId.FiligranRedLine3F:
            case SymbolId.FiligranRedLine3C:
            case SymbolId.FiligranRedLine3D:
            case SymbolId.FiligranRedLine3E:
            case SymbolId.FiligranRedLine3B:
            case SymbolId.FiligranRedLine3I:
            case SymbolId.FiligranRedLine3G:
            case SymbolId.FiligranRedLine3H:
            case SymbolId.FiligranRedLine3N:
            case SymbolId.FiligranRedLine3J:
            case SymbolId.FiligranRedLine3L:
            case SymbolId.FiligranRedLine3K:
            case SymbolId.FiligranRedLine3M:
            case SymbolId.FiligranBlackLine4A:
            case SymbolId.FiligranBlackLine4F:
            case SymbolId.FiligranBlackLine4C:
            case SymbolId.FiligranBlackLine4D:
            case SymbolId.FiligranBlackLine4E:
            case SymbolId.FiligranBlackLine4B:
            case SymbolId.FiligranBlackLine4I:
            case SymbolId.FiligranBlackLine4G:
            case SymbolId.FiligranBlackLine4H:
            case SymbolId.FiligranBlackLine4N:
            case SymbolId.FiligranBlackLine4J:
            case SymbolId.FiligranBlackLine4L:
            case SymbolId.FiligranBlackLine4K:
            case SymbolId.FiligranBlackLine4M:
            case SymbolId.FiligranBlackLine4O:
            case SymbolId.FiligranRedLine4A:
            case SymbolId.FiligranRedLine4F:
            case SymbolId.FiligranRedLine4C:
            case SymbolId.FiligranRedLine4D:
            case SymbolId.FiligranRedLine4E:
            case SymbolId.FiligranRedLine4B:
            case SymbolId.FiligranRedLine4I:
            case SymbolId.FiligranRedLine4G:
            case SymbolId.FiligranRedLine4H:
            case SymbolId.FiligranRedLine4N:
            case SymbolId.FiligranRedLine4J:
            case SymbolId.FiligranRedLine4L:
            case SymbolId.FiligranRedLine4K:
            case SymbolId.FiligranRedLine4M:
            case SymbolId.FiligranRedLine4O:
            case SymbolId.FiligranBlackLine5A:
            case SymbolId.FiligranBlackLine5F:
            case SymbolId.FiligranBlackLine5C:
            case SymbolId.FiligranBlackLine5D:
            case SymbolId.FiligranBlackLine5E:
            case SymbolId.FiligranBlackLine5B:
            case SymbolId.FiligranBlackLine5I:
            case SymbolId.FiligranBlackLine5G:
            case SymbolId.FiligranBlackLine5H:
            case SymbolId.FiligranBlackLine5N:
            case SymbolId.FiligranBlackLine5J:
            case SymbolId.FiligranBlackLine5L:
            case SymbolId.FiligranBlackLine5K:
            case SymbolId.FiligranBlackLine5M:
            case SymbolId.FiligranBlackLine5O:
            case SymbolId.FiligranBlackLine5P:
            case SymbolId.FiligranRedLine5A:
            case SymbolId.FiligranRedLine5F:
            case SymbolId.FiligranRedLine5C:
            case SymbolId.FiligranRedLine5D:
            case SymbolId.FiligranRedLine5E:
            case SymbolId.FiligranRedLine5B:
            case SymbolId.FiligranRedLine5I:
            case SymbolId.FiligranRedLine5G:
            case SymbolId.FiligranRedLine5H:
            case SymbolId.FiligranRedLine5N:
            case SymbolId.FiligranRedLine5J:
            case SymbolId.FiligranRedLine5L:
            case SymbolId.FiligranRedLine5K:
            case SymbolId.FiligranRedLine5M:
            case SymbolId.FiligranRedLine5O:
            case SymbolId.FiligranRedLine5P:
            // The sixteen multiple-pattern-row latching transfer identifiers and five of the
            // partly drawn ones also resolve to black. PartlyDrawn401 and PartlyDrawn271 are
            // handled by their own cases below.
            case SymbolId.LatchingTransferPositiveMultiplePatternRow1:
            case SymbolId.LatchingTransferPositiveMultiplePatternRow2:
            case SymbolId.LatchingTransferPositiveMultiplePatternRow3:
            case SymbolId.LatchingTransferPositiveMultiplePatternRow4:
            case SymbolId.LatchingTransferPositiveMultiplePatternRow5:
            case SymbolId.LatchingTransferPositiveMultiplePatternRow6:
            case SymbolId.LatchingTransferPositiveMultiplePatternRow7:
            case SymbolId.LatchingTransferPositiveMultiplePatternRow8:
            case SymbolId.LatchingTransferPositiveMultiplePatternRow9:
            case SymbolId.LatchingTransferPositiveMultiplePatternRow10:
            case SymbolId.LatchingTransferPositiveMultiplePatternRow11:
            case SymbolId.LatchingTransferPositiveMultiplePatternRow12:
            case SymbolId.LatchingTransferPositiveMultiplePatternRow13:
            case SymbolId.LatchingTransferPositiveMultiplePatternRow14:
            case SymbolId.LatchingTransferPositiveMultiplePatternRow15:
            case SymbolId.LatchingTransferPositiveMultiplePatternRow16:
            case SymbolId.LatchingTransferPositivePartlyDrawn191:
            case SymbolId.LatchingTransferPositivePartlyDrawn192:
            case SymbolId.LatchingTransferPositivePartlyDrawn381:
            case SymbolId.LatchingTransferPositivePartlyDrawn382:
            case SymbolId.LatchingTransferPositivePartlyDrawn402:
                brushSymbol = Color.Black;
                break;
            // PartlyDrawn401 uses a fixed RGB triple. The three-argument FromArgb overload sets
            // alpha to 255, so the color is fully opaque.
            case SymbolId.LatchingTransferPositivePartlyDrawn401:
                brushSymbol = Color.FromArgb(166, 160, 58);
                break;
            // These two identifiers return the same Color.Red as the large red group above but are
            // kept in a separate case. Moving them into that group would not change the result.
            case SymbolId.LatchingTransferPositivePartlyDrawn271:
            case SymbolId.NeedlePreselectionAction1a:
                brushSymbol = Color.Red;
                break;
            // The occupancy identifiers take their colors from ApplicationSettings.DefaultColors,
            // converted with ToDrawingColor. The setting is read on every call that reaches this
            // case, and nothing is cached in this method.
            case SymbolId.LatchingTransferPositiveWithOccupancyMedium:
                brushSymbol = ApplicationSettings.DefaultColors.ColorNeedleRangeMarkOccupancyGroup1.ToDrawingColor();
                break;
            // The critical occupancy identifier reads the Group2 occupancy setting, while the
            // medium one above reads Group1.
            case SymbolId.LatchingTransferPositiveWithOccupancyCritical:
                brushSymbol = ApplicationSettings.DefaultColors.ColorNeedleRangeMarkOccupancyGroup2.ToDrawingColor();
                break;
            // Single-pattern-row latching transfers for rows 1 to 4, plus the inactive transfer
            // start and circular knitting prep drawings, also get Color.White. They do so through
            // a case separate from the white group above.
            case SymbolId.LatchingTransferPositiveSinglePatternRow1:
            case SymbolId.LatchingTransferPositiveSinglePatternRow2:
            case SymbolId.LatchingTransferPositiveSinglePatternRow3:
            case SymbolId.LatchingTransferPositiveSinglePatternRow4:
            case SymbolId.NeedleDrawingInactiveTransferStart:
            case SymbolId.NeedleDrawingInactiveTransferMultiplePatternStart:
            case SymbolId.NeedleDrawingInactiveTransferCircularKnittingPrep:
            case SymbolId.NeedleDrawingInactiveTransferMultiplePatternStartCircularKnittingPrep:
                brushSymbol = Color.White;
                break;
            case SymbolId.NeedleDrawingBlueTriangle:
                brushSymbol = Color.Blue;
                break;
            // Each needle range mark identifier reads its own setting from
            // ApplicationSettings.DefaultColors, so these colors are configured outside this
            // method. The two EndRange identifiers below share one setting.
            case SymbolId.NeedleRangeMarkStartRange:
                brushSymbol = ApplicationSettings.DefaultColors.ColorNeedleRangeMarkStartRange.ToDrawingColor();
                break;
            case SymbolId.NeedleRangeMarkRepeatRange1:
                brushSymbol = ApplicationSettings.DefaultColors.ColorNeedleRangeMarkRepeatRange1.ToDrawingColor();
                break;
            case SymbolId.NeedleRangeMarkRepeatRange2:
                brushSymbol = ApplicationSettings.DefaultColors.ColorNeedleRangeMarkRepeatRange2.ToDrawingColor();
                break;
            case SymbolId.NeedleRangeMarkEndRange:
            case SymbolId.NeedleRangeMarkEndRange2:
                brushSymbol = ApplicationSettings.DefaultColors.ColorNeedleRangeMarkEndRange.ToDrawingColor();
                break;
            // The change-needle-action end range uses a literal white built with FromArgb instead
            // of a setting, unlike its start counterpart just below. Its ARGB value equals that of
            // Color.White, but System.Drawing.Color equality also compares known-color state and
            // name. Comparing this result to Color.White with == therefore yields false.
            case SymbolId.NeedleRangeMarkChangeNeedleActionEndRange:
                brushSymbol = Color.FromArgb(255, 255, 255);
                break;
            case SymbolId.NeedleRangeMarkChangeNeedleActionStartRange:
                brushSymbol = ApplicationSettings.DefaultColors.ColorNeedleRangeMarkChangeNeedleActionStart.ToDrawingColor();
                break;
            // The IsEndRange identifier reads the ChangeNeedleActionEnd setting. This differs from
            // the ChangeNeedleActionEndRange identifier above, which returns a fixed white.
            case SymbolId.NeedleRangeMarkChangeNeedleActionIsEndRange:
                brushSymbol = ApplicationSettings.DefaultColors.ColorNeedleRangeMarkChangeNeedleActionEnd.ToDrawingColor();
                break;
            // Two warning identifiers and lightInfoUniversalRow share one fixed, fully opaque RGB
            // color.
            case SymbolId.SlackNeedleWarning:
            case SymbolId.lightInfoUniversalRow:
            case SymbolId.NotEnoughElectronicNeedlesWarning:
                brushSymbol = Color.FromArgb(88, 128, 179);
                break;
            // The forty ComplementaryColorSymbol identifiers discard the incoming brushSymbol and
            // return a color computed from brushBackground. As a result, the same identifier can
            // yield different colors on different backgrounds.
            case SymbolId.ComplementaryColorSymbol1:
            case SymbolId.ComplementaryColorSymbol2:
            case SymbolId.ComplementaryColorSymbol3:
            case SymbolId.ComplementaryColorSymbol4:
            case SymbolId.ComplementaryColorSymbol5:
            case SymbolId.ComplementaryColorSymbol6:
            case SymbolId.ComplementaryColorSymbol7:
            case SymbolId.ComplementaryColorSymbol8:
            case SymbolId.ComplementaryColorSymbol9:
            case SymbolId.ComplementaryColorSymbol10:
            case SymbolId.ComplementaryColorSymbol11:
            case SymbolId.ComplementaryColorSymbol12:
            case SymbolId.ComplementaryColorSymbol13:
            case SymbolId.ComplementaryColorSymbol14:
            case SymbolId.ComplementaryColorSymbol15:
            case SymbolId.ComplementaryColorSymbol16:
            case SymbolId.ComplementaryColorSymbol17:
            case SymbolId.ComplementaryColorSymbol18:
            case SymbolId.ComplementaryColorSymbol19:
            case SymbolId.ComplementaryColorSymbol20:
            case SymbolId.ComplementaryColorSymbol21:
            case SymbolId.ComplementaryColorSymbol22:
            case SymbolId.ComplementaryColorSymbol23:
            case SymbolId.ComplementaryColorSymbol24:
            case SymbolId.ComplementaryColorSymbol25:
            case SymbolId.ComplementaryColorSymbol26:
            case SymbolId.ComplementaryColorSymbol27:
            case SymbolId.ComplementaryColorSymbol28:
            case SymbolId.ComplementaryColorSymbol29:
            case SymbolId.ComplementaryColorSymbol30:
            case SymbolId.ComplementaryColorSymbol31:
            case SymbolId.ComplementaryColorSymbol32:
            case SymbolId.ComplementaryColorSymbol33:
            case SymbolId.ComplementaryColorSymbol34:
            case SymbolId.ComplementaryColorSymbol35:
            case SymbolId.ComplementaryColorSymbol36:
            case SymbolId.ComplementaryColorSymbol37:
            case SymbolId.ComplementaryColorSymbol38:
            case SymbolId.ComplementaryColorSymbol39:
            case SymbolId.ComplementaryColorSymbol40:
                // Example: ComplementaryColorSymbol7 with brushBackground B returns whatever
                // ColorComplementary.GetColor(B) yields, regardless of the brushSymbol passed in.
                brushSymbol = ColorComplementary.GetColor(brushBackground);
                break;
        }
        // Every identifier reaches this return. Matched cases overwrite the local brushSymbol
        // before their break, and unmatched ones return the argument untouched.
        return brushSymbol;
    }
}
