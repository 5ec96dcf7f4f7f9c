/*
 * Picks the two fill brushes, a top one and a bottom one, for a symbol, using only the numeric
 * value of its SymbolId. One static helper does the work. It first sets both outputs to
 * transparent, then tests the ID against a chain of ranges bounded by enum members, then the
 * literal range 2601–2699, and finally a large numeric switch. The first branch that matches
 * decides both brushes, and nothing after it runs. IDs that match nothing keep the transparent
 * defaults. No instance state of KnitVectorCache2 is read or written, so the call does not depend
 * on any earlier call.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;
using Microsoft.Extensions.DependencyInjection;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.Vectors;

internal partial class KnitVectorCache2 : IKnitVectorCache2
{

    #region Helper

    /// <summary>
    /// Defines <see cref="Brush"/> of <see cref="SymbolId"/>
    /// </summary>
    /// <param name="brushBottom">Bottom-<see cref="Brush"/></param>
    /// <param name="brushTop">Top-<see cref="Brush"/></param>
    /// <param name="symbolId"><see cref="SymbolId"/></param>
    private static void SetBgBrushes(out Brush brushBottom, out Brush brushTop, SymbolId symbolId)
    {
      // Both out parameters get a value before any test runs. This meets the compiler's
      // definite-assignment rule for out parameters and makes transparent the result for every ID
      // that no later branch claims. The two defaults are separate objects, while most matched
      // branches pass one object through both outputs; where that happens, changing the brush from
      // one output also changes the other.
      brushBottom = new SolidColorBrush(Colors.Transparent);
      brushTop = new SolidColorBrush(Colors.Transparent);


      // This palette of locals is shared by several branches below, and each call builds new
      // instances of it. The range branches and cases 2370–2397, 2414 and 2415 use these locals by
      // name, so changing one RGB value here changes all of those results together.
      var bgPink = new SolidColorBrush(Color.FromRgb(105, 107, 252));
      var bgLightPink = new SolidColorBrush(Color.FromRgb(255, 192, 192));

      // bgLightBlue and symbolDarkBlue use the same RGB values, (192,192,192), but they are
      // distinct objects, so each can be used or changed without affecting the other.
      var bgLightBlue = new SolidColorBrush(Color.FromRgb(192, 192, 192));
      var symbolLightBlue = new SolidColorBrush(Color.FromRgb(90, 116, 182));

      var bgDarkBlue = new SolidColorBrush(Color.FromRgb(68, 87, 137));
      var symbolDarkBlue = new SolidColorBrush(Color.FromRgb(192, 192, 192));

      var bgLightGreen = new SolidColorBrush(Color.FromRgb(255, 202, 202));
      var bgLightRed = new SolidColorBrush(Color.FromRgb(235, 172, 172));


      // Each test casts to ushort and compares numbers, so a range covers every ID whose value
      // lies between its two named bounds, inclusive, including IDs declared between them under
      // other names. Reordering or renumbering SymbolId members can silently widen, narrow or
      // empty these ranges. Each branch joins two ranges with ||, so a plain block and its
      // Patternboard block share one colour pair. This chain runs before the switch, so an ID
      // inside any of these ranges never reaches a switch case that lists it.
      if ((ushort)symbolId is >= (ushort)SymbolId.TextLightpink1 and <= (ushort)SymbolId.TextLightpink8 ||
          (ushort)symbolId is >= (ushort)SymbolId.TextLightpink1Patternboard1 and <= (ushort)SymbolId.TextLightpink1Patternboard3)
      {
        // The null-forgiving operator on a newly built brush has no effect at runtime. Top and
        // bottom here are one object, so the cell is a single colour.
        brushTop = bgPink!;
        brushBottom = brushTop;
      }
      else if ((ushort)symbolId is >= (ushort)SymbolId.TextLightblue1 and <= (ushort)SymbolId.TextLightblue8 ||
               (ushort)symbolId is >= (ushort)SymbolId.TextLightblue1Patternboard1 and <= (ushort)SymbolId.TextLightblue1Patternboard3)
      {
        // Top and bottom differ here: bgLightBlue on top and symbolLightBlue below. Switch case
        // 2414 returns the same pair.
        brushTop = bgLightBlue!;
        brushBottom = symbolLightBlue!;
      }
      else if ((ushort)symbolId is >= (ushort)SymbolId.TextDarkblue1 and <= (ushort)SymbolId.TextDarkblue8 ||
               (ushort)symbolId is >= (ushort)SymbolId.TextDarkblue1Patternboard1 and <= (ushort)SymbolId.TextDarkblue1Patternboard3)
      {
        // Top is bgDarkBlue and bottom is symbolDarkBlue, the same pair that case 2415 returns.
        brushTop = bgDarkBlue!;
        brushBottom = symbolDarkBlue!;
      }
      else if ((ushort)symbolId is >= (ushort)SymbolId.TextLightpink21 and <= (ushort)SymbolId.TextLightpink28 ||
               (ushort)symbolId is >= (ushort)SymbolId.TextLightpink21Patternboard1 and <= (ushort)SymbolId.TextLightpink21Patternboard3)
      {
        // A single bgLightPink object serves both outputs, as in the first branch.
        brushTop = bgLightPink!;
        brushBottom = brushTop;
      }
      else if ((ushort)symbolId is >= (ushort)SymbolId.TextGreen1 and <= (ushort)SymbolId.TextGreen8 ||
               (ushort)symbolId is >= (ushort)SymbolId.TextGreen21Patternboard1 and <= (ushort)SymbolId.TextGreen21Patternboard3)
      {
        // The second range here is bounded by TextGreen21Patternboard1 to
        // TextGreen21Patternboard3, so those IDs get the same pair as TextGreen1–TextGreen8.
        brushTop = bgLightBlue!;
        brushBottom = bgLightGreen!;
      }
      else if ((ushort)symbolId is >= (ushort)SymbolId.TextBlue1 and <= (ushort)SymbolId.TextBlue8 ||
               (ushort)symbolId is >= (ushort)SymbolId.TextGreen31Patternboard1 and <= (ushort)SymbolId.TextGreen31Patternboard3)
      {
        // TextBlue1–TextBlue8 and TextGreen31Patternboard1–3 get bgLightRed on top and
        // symbolDarkBlue below.
        brushTop = bgLightRed!;
        brushBottom = symbolDarkBlue!;
      }
      else
        if ((ushort)symbolId is >= 2601 and <= 2699)
        {
          // This literal range is checked before the switch. Every ID from 2601 to 2699 gets this
          // one colour, (226,204,156); for example, 2650 ends here. No switch case lists an ID in
          // this span.
          brushTop = new SolidColorBrush(Color.FromRgb(226, 204, 156));
          brushBottom = brushTop;
        }
        else
        {
          // The switch compares the raw number. Stacked labels share one body, and a label may
          // join constants with or or use relational bounds. The compiler rejects a label that
          // earlier labels fully cover, so an ID cannot be listed twice. Unlisted IDs keep the
          // transparent defaults: 1248 matches the LightBlue group, but 1249 matches nothing and
          // stays transparent. The System.Windows.Media.Brushes values are frozen shared
          // instances, while the SolidColorBrush objects built here are new and unfrozen on each
          // call.
          switch ((ushort)symbolId)
          {
            // The 12xx and 20xx blocks mostly follow the same pattern by offset. For example,
            // 1213–1223 and 2013–2023 are DarkBlue, and 1224 and 2024 fall in the LightBlue group
            // below. They differ at 1200, which is DarkBlue while 2000 is unlisted and so
            // transparent, and at offsets 47–48, which are LightBlue for 1247–1248 but DarkBlue
            // for 2047–2048.
            case >= 1200 and <= 1202:
            case 1205 or 1206:
            case 1209 or 1210:
            case >= 1213 and <= 1223:
            case >= 1225 and <= 1228:
            case >= 1233 and <= 1236:
            case 1241 or 1242:
            case 1245 or 1246:
            case 2001 or 2002:
            case 2005 or 2006:
            case 2009 or 2010:
            case >= 2013 and <= 2023:
            case >= 2025 and <= 2028:
            case >= 2033 and <= 2036:
            case 2041 or 2042:
            case >= 2045 and <= 2048:
            case 2508 or 2509:
              brushTop = System.Windows.Media.Brushes.DarkBlue;
              brushBottom = brushTop;
              break;
            // Cases 2554/2555 and 2557/2558 are mirror images: Gray over DarkBlue for the first
            // pair, DarkBlue over Gray for the second.
            case 2554 or 2555:
              brushTop = System.Windows.Media.Brushes.Gray;
              brushBottom = System.Windows.Media.Brushes.DarkBlue;
              break;
            case 2557 or 2558:
              brushTop = System.Windows.Media.Brushes.DarkBlue;
              brushBottom = System.Windows.Media.Brushes.Gray;
              break;
            // This is the LightBlue half of the 12xx/20xx split. Top and bottom are the shared
            // frozen Brushes.LightBlue, unlike the new (173,216,230) brushes made for 2470–2479.
            case 1203 or 1204:
            case 1207 or 1208:
            case 1211 or 1212:
            case 1224:
            case >= 1229 and <= 1232:
            case >= 1237 and <= 1240:
            case 1243 or 1244:
            case 1247 or 1248:
            case 2003 or 2004:
            case 2007 or 2008:
            case 2011 or 2012:
            case 2024:
            case >= 2029 and <= 2032:
            case >= 2037 and <= 2040:
            case 2043 or 2044:
            case 2506:
              brushTop = System.Windows.Media.Brushes.LightBlue;
              brushBottom = brushTop;
              break;
            // 1341, 1342, 1348 and 1349 get (214,211,173). The neighbouring 1343 and 1350 appear
            // in other groups further down.
            case 1341 or 1342:
            case 1348 or 1349:
              brushTop = new SolidColorBrush(Color.FromRgb(214, 211, 173));
              brushBottom = brushTop;
              break;

            // Each of the single-ID 28xx and 29xx cases builds its own brush, and several share an
            // RGB value. For example, 2869, 2880 and 2883 all give (149,45,68), and 2889, 2908 and
            // 2921 all give (0,0,255), yet each call still returns a separate object. These cases
            // are not in numeric order, so look up an ID by value before adding it; a repeated
            // constant fails to compile.
            case 2846:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 255, 255));
              brushBottom = brushTop;
              break;

            case 2865:
              brushTop = new SolidColorBrush(Color.FromRgb(76, 76, 76));
              brushBottom = brushTop;
              break;

            case 2889:
              brushTop = new SolidColorBrush(Color.FromRgb(0, 0, 255));
              brushBottom = brushTop;
              break;

            case 2884:
              brushTop = new SolidColorBrush(Color.FromRgb(0, 255, 83));
              brushBottom = brushTop;
              break;

            case 2842:
              brushTop = new SolidColorBrush(Color.FromRgb(168, 71, 0));
              brushBottom = brushTop;
              break;

            case 2873:
              brushTop = new SolidColorBrush(Color.FromRgb(238, 0, 238));
              brushBottom = brushTop;
              break;

            case 2843:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 0, 0));
              brushBottom = brushTop;
              break;

            case 2866:
              brushTop = new SolidColorBrush(Color.FromRgb(240, 150, 0));
              brushBottom = brushTop;
              break;

            case 2871:
              brushTop = new SolidColorBrush(Color.FromRgb(142, 142, 0));
              brushBottom = brushTop;
              break;

            case 2872:
              brushTop = new SolidColorBrush(Color.FromRgb(64, 236, 255));
              brushBottom = brushTop;
              break;

            case 2879:
              brushTop = new SolidColorBrush(Color.FromRgb(238, 238, 0));
              brushBottom = brushTop;
              break;

            case 2887:
              brushTop = new SolidColorBrush(Color.FromRgb(189, 0, 189));
              brushBottom = brushTop;
              break;

            case 2890:
              brushTop = new SolidColorBrush(Color.FromRgb(153, 255, 153));
              brushBottom = brushTop;
              break;

            case 2869:
              brushTop = new SolidColorBrush(Color.FromRgb(149, 45, 68));
              brushBottom = brushTop;
              break;

            case 2875:
              brushTop = new SolidColorBrush(Color.FromRgb(87, 0, 70));
              brushBottom = brushTop;
              break;

            case 2876:
              brushTop = new SolidColorBrush(Color.FromRgb(106, 106, 255));
              brushBottom = brushTop;
              break;

            case 2877:
              brushTop = new SolidColorBrush(Color.FromRgb(80, 140, 78));
              brushBottom = brushTop;
              break;

            case 2880:
              brushTop = new SolidColorBrush(Color.FromRgb(149, 45, 68));
              brushBottom = brushTop;
              break;

            case 2881:
              brushTop = new SolidColorBrush(Color.FromRgb(197, 33, 148));
              brushBottom = brushTop;
              break;

            case 2897:
              brushTop = new SolidColorBrush(Color.FromRgb(87, 81, 84));
              brushBottom = brushTop;
              break;

            case 2921:
              brushTop = new SolidColorBrush(Color.FromRgb(0, 0, 255));
              brushBottom = brushTop;
              break;

            case 2916:
              brushTop = new SolidColorBrush(Color.FromRgb(80, 140, 78));
              brushBottom = brushTop;
              break;

            case 2905:
              brushTop = new SolidColorBrush(Color.FromRgb(197, 33, 148));
              brushBottom = brushTop;
              break;

            case 2898:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 109, 21));
              brushBottom = brushTop;
              break;

            case 2903:
              brushTop = new SolidColorBrush(Color.FromRgb(142, 142, 0));
              brushBottom = brushTop;
              break;

            case 2904:
              brushTop = new SolidColorBrush(Color.FromRgb(179, 204, 199));
              brushBottom = brushTop;
              break;

            case 2911:
              brushTop = new SolidColorBrush(Color.FromRgb(238, 238, 0));
              brushBottom = brushTop;
              break;

            case 2919:
              brushTop = new SolidColorBrush(Color.FromRgb(189, 0, 189));
              brushBottom = brushTop;
              break;

            case 2922:
              brushTop = new SolidColorBrush(Color.FromRgb(153, 255, 153));
              brushBottom = brushTop;
              break;

            case 2901:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 255, 255));
              brushBottom = brushTop;
              break;

            case 2907:
              brushTop = new SolidColorBrush(Color.FromRgb(122, 0, 136));
              brushBottom = brushTop;
              break;

            case 2908:
              brushTop = new SolidColorBrush(Color.FromRgb(0, 0, 255));
              brushBottom = brushTop;
              break;

            case 2909:
              brushTop = new SolidColorBrush(Color.FromRgb(0, 255, 83));
              brushBottom = brushTop;
              break;

            case 2912:
              brushTop = new SolidColorBrush(Color.FromRgb(168, 71, 0));
              brushBottom = brushTop;
              break;

            case 2913:
              brushTop = new SolidColorBrush(Color.FromRgb(238, 0, 238));
              brushBottom = brushTop;
              break;

            // 2845 and 2843 both produce (255,0,0), and 2861 matches 2866's (240,150,0). They are
            // separate cases, so changing one leaves the others untouched.
            case 2845:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 0, 0));
              brushBottom = brushTop;
              break;

            case 2861:
              brushTop = new SolidColorBrush(Color.FromRgb(240, 150, 0));
              brushBottom = brushTop;
              break;

            case 2878:
              brushTop = new SolidColorBrush(Color.FromRgb(189, 0, 189));
              brushBottom = brushTop;
              break;

            case 2883:
              brushTop = new SolidColorBrush(Color.FromRgb(149, 45, 68));
              brushBottom = brushTop;
              break;

            case 2888:
              brushTop = new SolidColorBrush(Color.FromRgb(122, 123, 133));
              brushBottom = brushTop;
              break;

            // Every ID in this group gets the shared Brushes.White for both halves. The 4000–4010
            // block is split between this group (4002, 4004, 4008–4010) and the LightGray group
            // further down (4000, 4001, 4003, 4005–4007).
            case 2510 or 2511:
            case 2513:
            case >= 2515 and <= 2518:
            case >= 2580 and <= 2583:
            case >= 2593 and <= 2595:
            case 4002:
            case 4004:
            case >= 4008 and <= 4010:
              brushTop = System.Windows.Media.Brushes.White;
              brushBottom = brushTop;
              break;

            // All 44 IDs from 2300 to 2343 get the shared Brushes.Cyan for both halves.
            case >= 2300 and <= 2343:
              brushTop = System.Windows.Media.Brushes.Cyan;
              brushBottom = brushTop;
              break;

            // 2400–2409 form a ramp. R and G drop by 32 per ID, from (224,224,255) at 2400 to
            // (0,0,255) at 2407. Then B drops to 192 at 2408 and 128 at 2409.
            case 2400:
              brushTop = new SolidColorBrush(Color.FromRgb(224, 224, 255));
              brushBottom = brushTop;
              break;
            case 2401:
              brushTop = new SolidColorBrush(Color.FromRgb(192, 192, 255));
              brushBottom = brushTop;
              break;
            case 2402:
              brushTop = new SolidColorBrush(Color.FromRgb(160, 160, 255));
              brushBottom = brushTop;
              break;
            case 2403:
              brushTop = new SolidColorBrush(Color.FromRgb(128, 128, 255));
              brushBottom = brushTop;
              break;
            case 2404:
              brushTop = new SolidColorBrush(Color.FromRgb(96, 96, 255));
              brushBottom = brushTop;
              break;
            case 2405:
              brushTop = new SolidColorBrush(Color.FromRgb(64, 64, 255));
              brushBottom = brushTop;
              break;
            case 2406:
              brushTop = new SolidColorBrush(Color.FromRgb(32, 32, 255));
              brushBottom = brushTop;
              break;
            case 2407:
              brushTop = new SolidColorBrush(Color.FromRgb(0, 0, 255));
              brushBottom = brushTop;
              break;
            case 2408:
              brushTop = new SolidColorBrush(Color.FromRgb(0, 0, 192));
              brushBottom = brushTop;
              break;
            case 2409:
              brushTop = new SolidColorBrush(Color.FromRgb(0, 0, 128));
              brushBottom = brushTop;
              break;

            // 2410 is the only two-tone case in this run: (120,255,120) on top and (200,0,200)
            // below. 2411 and 2412 give each of those colours alone.
            case 2410:
              brushTop = new SolidColorBrush(Color.FromRgb(120, 255, 120));
              brushBottom = new SolidColorBrush(Color.FromRgb(200, 0, 200));
              break;
            case 2411:
              brushTop = new SolidColorBrush(Color.FromRgb(120, 255, 120));
              brushBottom = brushTop;
              break;
            case 2412:
              brushTop = new SolidColorBrush(Color.FromRgb(200, 0, 200));
              brushBottom = brushTop;
              break;
            // These new brushes have the same RGB values as bgDarkBlue on top and symbolLightBlue
            // below, but they are not the palette objects. Case 2504 builds the same pair again.
            case 2413:
              brushTop = new SolidColorBrush(Color.FromRgb(68, 87, 137));
              brushBottom = new SolidColorBrush(Color.FromRgb(90, 116, 182));
              break;
            // 2414 and 2415 reuse the palette objects, so they return the same pairs as the
            // TextLightblue and TextDarkblue range branches.
            case 2414:
              brushTop = bgLightBlue;
              brushBottom = symbolLightBlue;
              break;
            case 2415:
              brushTop = bgDarkBlue;
              brushBottom = symbolDarkBlue;
              break;
            case 2416:
              brushTop = new SolidColorBrush(Color.FromRgb(220, 180, 180));
              brushBottom = brushTop;
              break;
            case 2417:
              brushTop = new SolidColorBrush(Color.FromRgb(200, 160, 160));
              brushBottom = brushTop;
              break;
            case 2418:
              brushTop = new SolidColorBrush(Color.FromRgb(0, 255, 0));
              brushBottom = brushTop;
              break;
            case 2419:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 0, 0));
              brushBottom = brushTop;
              break;
            // 2431–2442 form a red ramp. G and B drop by 32 per ID, from (255,224,224) at 2431 to
            // (255,0,0) at 2438. Then R drops to 192, 128, 64 and 32. IDs 2420–2430 have no case
            // and stay transparent.
            case 2431:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 224, 224));
              brushBottom = brushTop;
              break;
            case 2432:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 192, 192));
              brushBottom = brushTop;
              break;
            case 2433:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 160, 160));
              brushBottom = brushTop;
              break;
            case 2434:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 128, 128));
              brushBottom = brushTop;
              break;
            case 2435:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 96, 96));
              brushBottom = brushTop;
              break;
            case 2436:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 64, 64));
              brushBottom = brushTop;
              break;
            case 2437:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 32, 32));
              brushBottom = brushTop;
              break;
            case 2438:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 0, 0));
              brushBottom = brushTop;
              break;
            case 2439:
              brushTop = new SolidColorBrush(Color.FromRgb(192, 0, 0));
              brushBottom = brushTop;
              break;
            case 2440:
              brushTop = new SolidColorBrush(Color.FromRgb(128, 0, 0));
              brushBottom = brushTop;
              break;
            case 2441:
              brushTop = new SolidColorBrush(Color.FromRgb(64, 0, 0));
              brushBottom = brushTop;
              break;
            case 2442:
              brushTop = new SolidColorBrush(Color.FromRgb(32, 0, 0));
              brushBottom = brushTop;
              break;
            // This group mixes 1343 with several 25xx IDs; all of them get a new (160,160,160)
            // brush for both halves.
            case 1343:
            case 2512:
            case 2514:
            case >= 2524 and <= 2527:
            case 2546:
            case 2584 or 2585:
            case 2590 or 2591:
              brushTop = new SolidColorBrush(Color.FromRgb(160, 160, 160));
              brushBottom = brushTop;
              break;
            // 2520 and 2521 get the same RGB as bgPink, (105,107,252), but in a new object, not
            // the palette one.
            case 2520 or 2521:
              brushTop = new SolidColorBrush(Color.FromRgb(105, 107, 252));
              brushBottom = brushTop;
              break;
            case 2522:
            case 2528 or 2529:
              brushTop = System.Windows.Media.Brushes.Yellow;
              brushBottom = brushTop;
              break;
            case 2530:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 128, 128));
              brushBottom = brushTop;
              break;
            case 2531:
            case >= 2537 and <= 2545:
              brushTop = new SolidColorBrush(Color.FromRgb(200, 200, 0));
              brushBottom = brushTop;
              break;
            case 2504:
              brushTop = new SolidColorBrush(Color.FromRgb(68, 87, 137));
              brushBottom = new SolidColorBrush(Color.FromRgb(90, 116, 182));
              break;
            case 1350:
            case 2534 or 2535:
            case 2547:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 128, 0));
              brushBottom = brushTop;
              break;
            case 2507:
              brushTop = new SolidColorBrush(Color.FromRgb(166, 160, 58));
              brushBottom = brushTop;
              break;
            // 2553 and 2556 are mirror images: White over (166,160,58), and (166,160,58) over
            // White. 2507 uses that olive tone for both halves.
            case 2553:
              brushTop = System.Windows.Media.Brushes.White;
              brushBottom = new SolidColorBrush(Color.FromRgb(166, 160, 58));
              break;
            case 2556:
              brushTop = new SolidColorBrush(Color.FromRgb(166, 160, 58));
              brushBottom = System.Windows.Media.Brushes.White;
              break;
            // These IDs get the shared Brushes.LightGray for both halves. This group holds the
            // remaining members of the 4000–4010 block.
            case 2533:
            case 2536:
            case 2575:
            case 4000 or 4001:
            case 4003:
            case >= 4005 and <= 4007:
              brushTop = System.Windows.Media.Brushes.LightGray;
              brushBottom = brushTop;
              break;
            // 2470–2479 get (173,216,230), which is the RGB of the WPF LightBlue colour. These
            // brushes are still new unfrozen objects, unlike the shared Brushes.LightBlue used for
            // the 12xx/20xx group.
            case >= 2470 and <= 2479:
              brushTop = new SolidColorBrush(Color.FromRgb(173, 216, 230));
              brushBottom = brushTop;
              break;
            case 2563:
              brushTop = new SolidColorBrush(Color.FromRgb(81, 180, 178));
              brushBottom = brushTop;
              break;
            case 2564:
              brushTop = new SolidColorBrush(Color.FromRgb(181, 245, 141));
              brushBottom = brushTop;
              break;
            case 2565:
              brushTop = new SolidColorBrush(Color.FromRgb(114, 237, 39));
              brushBottom = brushTop;
              break;
            case 2566:
              brushTop = new SolidColorBrush(Color.FromRgb(90, 211, 18));
              brushBottom = brushTop;
              break;
            case >= 2568 and <= 2572:
            case 2576:
              brushTop = new SolidColorBrush(Color.FromRgb(249, 196, 153));
              brushBottom = brushTop;
              break;
            case 2573:
              brushTop = new SolidColorBrush(Color.FromRgb(193, 132, 132));
              brushBottom = brushTop;
              break;
            case 2586:
              brushTop = new SolidColorBrush(Color.FromRgb(229, 184, 255));
              brushBottom = brushTop;
              break;
            case 2587:
              brushTop = new SolidColorBrush(Color.FromRgb(249, 208, 153));
              brushBottom = brushTop;
              break;
            // 2480–2489 share one colour, (255,201,14), built as a new brush for each call.
            case >= 2480 and <= 2489:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 201, 14));
              brushBottom = brushTop;
              break;
            case 2588:
              brushTop = new SolidColorBrush(Color.FromRgb(198, 117, 57));
              brushBottom = brushTop;
              break;
            case 2589:
              brushTop = new SolidColorBrush(Color.FromRgb(96, 142, 159));
              brushBottom = brushTop;
              break;
            case 2592:
              brushTop = new SolidColorBrush(Color.FromRgb(206, 194, 113));
              brushBottom = brushTop;
              break;
            // The 2370–2397 span splits into halves. 2370–2381, 2394, 2395 and 2503 get a
            // transparent top over symbolLightBlue. 2382–2393, 2396, 2397 and 2505 get bgDarkBlue
            // on top and a transparent bottom. These are the only cases where one half is
            // transparent and the other is not.
            case >= 2370 and <= 2381:
            case 2394 or 2395:
            case 2503:
              brushTop = System.Windows.Media.Brushes.Transparent;
              brushBottom = symbolLightBlue;
              break;
            case >= 2382 and <= 2393:
            case 2396 or 2397:
            case 2505:
              brushTop = bgDarkBlue;
              brushBottom = System.Windows.Media.Brushes.Transparent;
              break;
            // 4201–4230 are two runs of fifteen colours, and each entry in the second run sits
            // close to its partner in the first. For example, 4201 is (222,180,10) and 4216 is
            // (232,190,20). 4231 stands alone with (160,170,220). IDs above 4231 have no case and
            // stay transparent.
            case 4201:
              brushTop = new SolidColorBrush(Color.FromRgb(222, 180, 10));
              brushBottom = brushTop;
              break;
            case 4202:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 153, 51));
              brushBottom = brushTop;
              break;
            case 4203:
              brushTop = new SolidColorBrush(Color.FromRgb(227, 92, 47));
              brushBottom = brushTop;
              break;
            case 4204:
              brushTop = new SolidColorBrush(Color.FromRgb(155, 255, 102));
              brushBottom = brushTop;
              break;
            case 4205:
              brushTop = new SolidColorBrush(Color.FromRgb(102, 204, 51));
              brushBottom = brushTop;
              break;
            case 4206:
              brushTop = new SolidColorBrush(Color.FromRgb(49, 164, 49));
              brushBottom = brushTop;
              break;
            case 4207:
              brushTop = new SolidColorBrush(Color.FromRgb(0, 102, 0));
              brushBottom = brushTop;
              break;
            case 4208:
              brushTop = new SolidColorBrush(Color.FromRgb(155, 204, 255));
              brushBottom = brushTop;
              break;
            case 4209:
              brushTop = new SolidColorBrush(Color.FromRgb(0, 155, 255));
              brushBottom = brushTop;
              break;
            case 4210:
              brushTop = new SolidColorBrush(Color.FromRgb(0, 102, 204));
              brushBottom = brushTop;
              break;
            case 4211:
              brushTop = new SolidColorBrush(Color.FromRgb(0, 50, 152));
              brushBottom = brushTop;
              break;
            case 4212:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 255, 155));
              brushBottom = brushTop;
              break;
            case 4213:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 255, 0));
              brushBottom = brushTop;
              break;
            case 4214:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 204, 0));
              brushBottom = brushTop;
              break;
            case 4215:
              brushTop = new SolidColorBrush(Color.FromRgb(80, 131, 0));
              brushBottom = brushTop;
              break;
            case 4216:
              brushTop = new SolidColorBrush(Color.FromRgb(232, 190, 20));
              brushBottom = brushTop;
              break;
            case 4217:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 168, 66));
              brushBottom = brushTop;
              break;
            case 4218:
              brushTop = new SolidColorBrush(Color.FromRgb(237, 102, 57));
              brushBottom = brushTop;
              break;
            case 4219:
              brushTop = new SolidColorBrush(Color.FromRgb(170, 255, 117));
              brushBottom = brushTop;
              break;
            case 4220:
              brushTop = new SolidColorBrush(Color.FromRgb(112, 214, 61));
              brushBottom = brushTop;
              break;
            case 4221:
              brushTop = new SolidColorBrush(Color.FromRgb(59, 174, 59));
              brushBottom = brushTop;
              break;
            case 4222:
              brushTop = new SolidColorBrush(Color.FromRgb(10, 112, 10));
              brushBottom = brushTop;
              break;
            case 4223:
              brushTop = new SolidColorBrush(Color.FromRgb(170, 219, 255));
              brushBottom = brushTop;
              break;
            case 4224:
              brushTop = new SolidColorBrush(Color.FromRgb(15, 170, 255));
              brushBottom = brushTop;
              break;
            case 4225:
              brushTop = new SolidColorBrush(Color.FromRgb(10, 112, 214));
              brushBottom = brushTop;
              break;
            case 4226:
              brushTop = new SolidColorBrush(Color.FromRgb(10, 60, 162));
              brushBottom = brushTop;
              break;
            case 4227:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 255, 185));
              brushBottom = brushTop;
              break;
            case 4228:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 255, 30));
              brushBottom = brushTop;
              break;
            case 4229:
              brushTop = new SolidColorBrush(Color.FromRgb(255, 219, 15));
              brushBottom = brushTop;
              break;
            case 4230:
              brushTop = new SolidColorBrush(Color.FromRgb(90, 141, 10));
              brushBottom = brushTop;
              break;
            case 4231:
              brushTop = new SolidColorBrush(Color.FromRgb(160, 170, 220));
              brushBottom = brushTop;
              break;
          }
        }
    }

    #endregion
}
