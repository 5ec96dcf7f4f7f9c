/*
 * Builds fixed groups of selectable symbols: ten get-only properties, each a Collection of
 * SymbolWrapperViewModel filled once in the constructor. Every entry pairs the parent's
 * SelectSymbolCommand with the symbol view model that the inherited GetSymbolViewModel returns for
 * one SymbolId, so every symbol in every group routes selection through the same command on the
 * parent. The base constructor runs first with the parent, then the body builds the groups one
 * after another; no group reads another. After construction nothing here adds, removes or reorders
 * entries, so each group keeps the order written in its initializer.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using System.Collections.ObjectModel;

namespace Phx.Components.UI.VmControls.KnittingElement.KnittingElementSymbols.Tabs
{
    /// <summary>
    /// Adds nothing but the constructor and the ten group properties to SymbolsViewModel. The
    /// KnittingElementSymbolsViewModel property and GetSymbolViewModel are not declared here, so
    /// they come from the base class, and every wrapper built below depends on both being usable by
    /// the time the constructor body runs. To add a symbol, append one more wrapper to the right
    /// initializer; to add a group, build a new Collection the same way and expose it through
    /// another get-only property.
    /// </summary>
    public class DesignSymbolsViewModel : SymbolsViewModel
    {
        /// <summary>
        /// The base(...) call runs before this body, so anything the base constructor prepares is
        /// already in place when the lists read the inherited KnittingElementSymbolsViewModel
        /// property and call GetSymbolViewModel. If that property is null, the first read of
        /// SelectSymbolCommand throws a NullReferenceException and no instance is created;
        /// likewise, if GetSymbolViewModel throws for any id, the whole constructor fails and none
        /// of the groups exist. The body makes 245 GetSymbolViewModel calls and creates 245
        /// wrappers in all, so construction cost grows with the cost of that lookup.
        /// </summary>
        public DesignSymbolsViewModel(KnittingElementSymbolsViewModel knittingElementSymbolsViewModel) : base(knittingElementSymbolsViewModel)
        {
            // Builds 20 entries. The first wraps SymbolId.TransferWithRacking. For one to seven
            // needles a plain entry is followed by its Hop entry, and one plain entry for eight
            // needles comes after those, giving 16 entries before the four Points narrowing or
            // widening entries. Example: index 0 is TransferWithRacking, index 1
            // TransferOneNeedleWithRacking, index 2 TransferOneNeedleHopWithRacking, and index 15
            // TransferEightNeedlesWithRacking. The inner List is wrapped by Collection<T>, not
            // copied, and no other reference to that List is kept, so the Collection is its only
            // access path.
            this.TransferWithRackingSymbols = new Collection<SymbolWrapperViewModel>( new List<SymbolWrapperViewModel>
            {
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferWithRacking)),                            // 1300
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferOneNeedleWithRacking)),                   // 1301
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferOneNeedleHopWithRacking)),                // 1302
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferTwoNeedlesWithRacking)),                  // 1303
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferTwoNeedlesHopWithRacking)),               // 1304
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferThreeNeedlesWithRacking)),                // 1305
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferThreeNeedlesHopWithRacking)),             // 1306
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferFourNeedlesWithRacking)),                 // 1307
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferFourNeedlesHopWithRacking)),              // 1308
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferFiveNeedlesWithRacking)),                 // 1309
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferFiveNeedlesHopWithRacking)),              // 1310
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferSixNeedlesWithRacking)),                  // 1311
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferSixNeedlesHopWithRacking)),               // 1312
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferSevenNeedlesWithRacking)),                // 1313
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferSevenNeedlesHopWithRacking)),             // 1314
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferEightNeedlesWithRacking)),                // 1315
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.PointsNarrowingTo1OrWideningTo1Transfer)),        // 1344
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.PointsNarrowingToOrWideningFrom1Transfer)),       // 1345
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.PointsNarrowingTo3OrWideningTo3Transfer)),        // 1346
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.PointsNarrowingToOrWideningFrom3With1Transfer)),  // 1347
            });

            // Builds 25 entries in a fixed order: two forward transfers, then the row-needles
            // entry, then the TransferPoints size decrease and increase entries, then the
            // three-needle right and left decrease transfers, and last the two five-needle centre
            // decrease transfers. Index 0 is TransferOneNeedleForward and index 24 is
            // TransferFiveNeedlesDecreaseTransferCenterFxB. Every wrapper gets the command read
            // from the parent at this moment, so if the parent later replaced SelectSymbolCommand,
            // these wrappers would still have been given the earlier object.
            this.OtherSymbols = new Collection<SymbolWrapperViewModel>( new List<SymbolWrapperViewModel>
            {
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferOneNeedleForward)),                       // 1316
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferOneNeedleForwardWithRacking)),            // 1317
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferRowNeedlesFormationTrackFlyLines)),       // 1318
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferPointsPUToSOrPLToS)),                     // 1319
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferPointsSizeDecreaseCenterPU)),             // 1320
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferPointsSizeDecreaseCenterPL)),             // 1321
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferPointsSizeDecreaseExterior)),             // 1322
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferPointsSizeIncreaseCenterPU)),             // 1323
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferPointsSizeIncreaseCenterPL)),             // 1324
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferPointsSizeDecreaseCenterSL2)),            // 1325
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferPointsSizeDecreaseCenterSL4)),            // 1326
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferPointsSizeDecreaseCenterSL6)),            // 1327
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferPointsSizeDecreaseCenterSL)),             // 1328
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferPointsSizeDecreaseExteriorL3Wale3Wale)),  // 1329
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferPointsSizeDecreaseExteriorL5Wale3Wale)),  // 1330
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferPointsSizeIncreaseCenterSL2)),            // 1331
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferPointsSizeIncreaseCenterSL4)),            // 1332
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferPointsSizeIncreaseCenterSL6)),            // 1333
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferPointsSizeIncreaseCenterSL)),             // 1334
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferPointsSizeIncreaseExteriorL3Wale3Wale)),  // 1335
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferPointsSizeIncreaseExteriorL5Wale3Wale)),  // 1336
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferThreeNeedlesDecreaseTransferRight)),      // 1337
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferThreeNeedlesDecreaseTransferLeft)),       // 1338
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferFiveNeedlesDecreaseTransferCenter)),      // 1339
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.TransferFiveNeedlesDecreaseTransferCenterFxB)),   // 1340
            });

            // Builds 43 entries: 25 Fixation entries at indices 0 to 24, LoopingThreadFbl and
            // LoopingThreadBkl at 25 and 26, then 16 Float entries from FloatFx1 at 27 to FloatHl8
            // at 42. The Float entries do not follow the ascending order of their trailing
            // comments. Position is decided only by where an entry sits in this initializer, so
            // moving a line here changes what index it has in the group. Names such as
            // FixationLl1Lp are kept exactly as the SymbolId members are spelled, and changing
            // them here would not compile unless the enum changed too.
            this.DesignWithYarnSymbols = new Collection<SymbolWrapperViewModel>( new List<SymbolWrapperViewModel>
            {
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.Fixation)),                                       // 1000
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationFi1)),                                    // 1001
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationLi1)),                                    // 1002
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationKi1)),                                    // 1003
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationLi2)),                                    // 1004
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationFi2)),                                    // 1005
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationFi1LpCare)),                              // 1006
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationLi1LpCare)),                              // 1007
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationKi1LpCare)),                              // 1008
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationLi2LpCare)),                              // 1009
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationFi2LpCare)),                              // 1010
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationFi1LpReInsertHook)),                      // 1011
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationLi1LpReInsertHook)),                      // 1012
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationKi1LpReInsertHook)),                      // 1013
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationLi2LpReInsertHook)),                      // 1014
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationFi2LpReInsertHook)),                      // 1015
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationFi1Lp)),                                  // 1016
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationLl1Lp)),                                  // 1017
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationKi1Lp)),                                  // 1018
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationLi2Lp)),                                  // 1019
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationFi2Lp)),                                  // 1020
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationFi1Tw)),                                  // 1021
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationLi1Tw)),                                  // 1022
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationKi1Tw)),                                  // 1023
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationLi2Tw)),                                  // 1024
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.LoopingThreadFbl)),                               // 1044
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.LoopingThreadBkl)),                               // 1045
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FloatFx1)),                                       // 1059
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FloatEl1)),                                       // 1060
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FloatPl1)),                                       // 1061
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FloatUl1)),                                       // 1062
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FloatAx1)),                                       // 1053
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FloatLx1)),                                       // 1054
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FloatAl2)),                                       // 1069
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FloatLl2)),                                       // 1070
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FloatEl4)),                                       // 1055
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FloatPl4)),                                       // 1056
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FloatAl6)),                                       // 1063
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FloatLl6)),                                       // 1064
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FloatCl8)),                                       // 1065 
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FloatAl8)),                                       // 1066
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FloatRl8)),                                       // 1067
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FloatHl8)),                                       // 1068
            });

            // Builds 50 entries. Indices 0 to 4 hold PlannedColorStich, the two EmptyStitch
            // entries, BoxWithStitchPattern1Byte and Needle. Indices 5 to 8 hold the Points 1, 3,
            // 5 and 7 NeedleFontur entries, and 9 to 12 hold the matching NeedleBac entries. Pick
            // follows at 13. GoDown at 14 opens the front-of-needle GoDown and GoUp family, which
            // runs through index 36. GoDownBackOfNeedle at 37 opens the back-of-needle family,
            // which ends with GoUpPassingPointsBackOfNeedle at 49.
            this.DesignWithoutYarnSymbols = new Collection<SymbolWrapperViewModel>( new List<SymbolWrapperViewModel>
            {
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.PlannedColorStich)),                                    // 1200
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.EmptyStitchEmptyNeedle)),                               // 1201
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.EmptyStitchColoredNeedle)),                             // 1202
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.BoxWithStitchPattern1Byte)),                            // 1203
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.Needle)),                                               // 1204
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.Points1NeedleFontur)),                                  // 1205
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.Points3NeedleFontur)),                                  // 1206
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.Points5NeedleFontur)),                                  // 1207
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.Points7NeedleFontur)),                                  // 1208
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.Points1NeedleBac)),                                     // 1209
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.Points3NeedleBac)),                                     // 1210
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.Points5NeedleBac)),                                     // 1211
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.Points7NeedleBac)),                                     // 1212
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.Pick)),                                                 // 1213
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDown)),                                               // 1214
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDownOnCurrentNeedle)),                                // 1215
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDownOnCurrentNeedleBrokenWorkingTrackFirst)),         // 1216
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDownWorkingTrackFirstScan)),                          // 1217
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDownOnCurrentNeedleBrokenWorkingTrackSecond)),        // 1218
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDownOnCurrentNeedlePassingPointsFrontOfNeedle)),      // 1219
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDownOnCurrentNeedlesPassingPointsFrontOfNeedleRound)),// 1220
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDownOnCurrentNeedleAtPointFront1)),                   // 1221
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDownOnCurrentNeedlesAtPointFrontRound)),              // 1222
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDownOnCurrentNeedlePassingPointsAndRaiseSlow)),       // 1223
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDownOnCurrentNeedleAtPointFront1Outer)),              // 1224
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDownOnCurrentNeedlesAtPointFrontOuterRound)),         // 1225
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDownOnCurrentNeedlePassingPointsAndLowerFast)),       // 1226
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDownOnCurrentNeedlesPassingPointsAndLowerFastRound)), // 1227
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoUp)),                                                 // 1228
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoUpOnCurrentNeedle)),                                  // 1229
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoUpOnCurrentNeedleBrokenWorkingTrackOuter)),           // 1230
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoUpOnCurrentNeedleBrokenWorkingTrackFirst)),           // 1231
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoUpOnCurrentNeedleBrokenWorkingTrackFirstFoot)),       // 1232
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoUpOnCurrentNeedleBrokenWorkingTrackSecond)),          // 1233
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoUpPassingPointsFrontOfNeedle)),                      // 1234
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoUpOnNeedlesAtPointFront1Outer)),                     // 1235
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoUpOnNeedlesAtPointFront1)),                          // 1236
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDownBackOfNeedle)),                                   // 1237
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDownOnCurrentNeedleBackNeedle)),                      // 1238
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDownOnCurrentNeedleBrokenBackNeedleFirst)),           // 1239
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDownOnCurrentBackNeedleWorkingTrackFirstScan)),       // 1240
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDownOnCurrentNeedlePassingPointsBackNeedle)),         // 1241
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDownOnCurrentBackNeedlePassingPointsBackNeedleRound)),// 1242
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDownOnCurrentNeedleAtPointBackNeedle)),               // 1243
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDownOnCurrentNeedleAtPointsBackNeedleRound)),         // 1244
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoDownOnCurrentBackNeedlePassingPointsAndRaiseSlow)),   // 1245
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoUpBackOfNeedle)),                                     // 1246
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoUpOnCurrentNeedleWorkingTrackFirstFoot)),             // 1247
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoUpOnCurrentNeedleBackOfNeedle)),                      // 1248
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.GoUpPassingPointsBackOfNeedle)),                       // 1249
            });

            // Builds 24 Rtt entries. RttWhiteBox, RttField and RttBorder open the group, followed
            // by four numbered triangles and four parallelograms. Index 11 is RttTollerCharacter,
            // which begins a run of character entries, and the narrow rib and plain entries follow
            // those. RttTriangleLeft, RttTriangle and RttBlockPattern close the group at indices
            // 21 to 23. Each wrapper is a new object, so no wrapper instance is shared between
            // this group and any other.
            this.CharsetPart1Symbols = new Collection<SymbolWrapperViewModel>( new List<SymbolWrapperViewModel>
            {
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttWhiteBox)),                             // 1533  
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttField)),                                // 1534  
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttBorder)),                               // 1535
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttTriangle0)),                            // 1536
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttTriangle1)),                            // 1537
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttTriangle2)),                            // 1538
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttTriangle3)),                            // 1539
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttParallelogramLeft)),                    // 1540
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttParallelogramRight)),                   // 1541
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttParallelogramTop)),                     // 1542
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttParallelogramBottom)),                  // 1543
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttTollerCharacter)),                      // 1544 
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttBloomCharacter)),                       // 1545
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttStripCharacter)),                       // 1546
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttMeshCharacter)),                        // 1547
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSipsaCharacter)),                       // 1558
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttLimbudelaCharacter)),                   // 1559
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttNarrowVerticalRibCharacter)),           // 1560
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttNarrowPlain)),                          // 1561
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttNarrowVerticalRibDottet)),              // 1562
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttNarrowHorizontalRib)),                  // 1563
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttTriangleLeft)),                         // 1594
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttTriangle)),                             // 1667
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttBlockPattern)),                         // 1676
            });

            // Builds the smallest multi-entry group: 10 Rtt entries, from RttIntarSet at index 0
            // to RttBlocked at index 9. Like every other group, it is exposed only through a
            // get-only property, so the reference stays fixed once the constructor has assigned
            // it.
            this.CharsetPart2Symbols = new Collection<SymbolWrapperViewModel>( new List<SymbolWrapperViewModel>
            {
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttIntarSet)),                             // 1548
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttLacoomaPlain)),                         // 1549
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttLacoomaOpenwork)),                      // 1550
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttKnit11Purl11)),                         // 1551
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttCardedTransfer)),                       // 1552
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttCardedHalfDrop)),                       // 1553
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttBlocker)),                              // 1554
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttDoubleOutDoubleIn)),                    // 1555
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttTransferShape)),                        // 1556
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttBlocked)),                              // 1557
            });

            // Builds 26 entries. Six RttF2Textile entries come first, at indices 0 to 5. Eleven
            // RttF2Fabr entries follow at 6 to 16, then three RttF4Fabr entries at 17 to 19, three
            // RttF2Ap entries at 20 to 22, and RttF2Sr600, RttF2St100 and RttF2St300 at 23 to 25.
            // The F2 and F4 entries are interleaved only by the order written here. Inserting a
            // new entry shifts the index of every entry after it, which matters to anything that
            // addresses this group by position.
            this.CharsetPart3Symbols = new Collection<SymbolWrapperViewModel>( new List<SymbolWrapperViewModel>
            {
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2Textile1)),                           // 1597  
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2Textile2)),                           // 1598
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2Textile3)),                           // 1599
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2Textile4)),                           // 1600
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2Textile5)),                           // 1601
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2Textile6)),                           // 1602
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2Fabr350)),                            // 1603   
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2Fabr353)),                            // 1604        
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2Fabr354)),                            // 1605      
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2Fabr355)),                            // 1606        
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2Fabr358)),                            // 1607       
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2Fabr360)),                            // 1608       
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2Fabr365)),                            // 1609         
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2Fabr368)),                            // 1610      
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2Fabr372)),                            // 1611     
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2Fabr374)),                            // 1612       
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2Fabr376)),                            // 1613     
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF4Fabr377)),                            // 1614
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF4Fabr380)),                            // 1615
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF4Fabr382)),                            // 1616        
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2Ap02c)),                              // 1617       
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2Ap03c)),                              // 1618      
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2Ap05)),                               // 1619       
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2Sr600)),                              // 1620       
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2St100)),                              // 1621        
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttF2St300)),                              // 1622      
            });

            // Builds 26 RttSrtArea entries, from RttSrtArea00 at index 0 to RttSrtArea36 at index
            // 25. The digits and BioDeg suffixes are part of the SymbolId member names and are
            // taken as they stand. The order written here, not any value carried by those names,
            // decides where each entry appears.
            this.CharsetPart4Symbols = new Collection<SymbolWrapperViewModel>( new List<SymbolWrapperViewModel>
            {
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea00)),                                        // 1565
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea11)),                                        // 1566
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea05BioDeg)),                                  // 1567
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea0607BioDeg)),                                // 1568
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea11091713)),                                  // 1569
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea12121616)),                                  // 1570
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea15152424)),                                  // 1571
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea00BioDeg)),                                  // 1572
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea1011BioDeg)),                                // 1573
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea12BioDeg)),                                  // 1574
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea1213BioDeg)),                                // 1575
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea12)),                                        // 1576
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea1241)),                                      // 1577
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea13)),                                        // 1578
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea1344)),                                      // 1579 
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea13BioDeg)),                                  // 1580
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea24)),                                        // 1581
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea25)),                                        // 1582
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea2425)),                                      // 1583
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea25BioDeg)),                                  // 1584
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea2627BioDeg)),                                // 1585
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea3031)),                                      // 1586
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea3132)),                                      // 1587
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea2BioDeg)),                                   // 1588
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea03)),                                        // 1589
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.RttSrtArea36)),                                        // 1590
            });

            // Builds 20 entries: BlackDot at index 0, followed by 19 Fixation variants. Each
            // wrapper receives the parent's SelectSymbolCommand and the result of
            // GetSymbolViewModel for its id in the same way as the other groups, so choosing a
            // symbol from this group goes through the same command path as every other group.
            this.JacquardSymbols = new Collection<SymbolWrapperViewModel>( new List<SymbolWrapperViewModel>
            {
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.BlackDot)),                              // 1400
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationEs)),                            // 1401
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationLGs)),                           // 1402
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationKs)),                            // 1403
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationLEs)),                           // 1404
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationEsLMs)),                         // 1405
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationLGsLMs)),                        // 1406
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationKsLMs)),                         // 1407
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationLEsLMs)),                        // 1408
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationEsLPs)),                         // 1409
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationLGsLPs)),                        // 1410
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationKsLPs)),                         // 1411
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationEsLPsLMs)),                      // 1412
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationLGsLPsLMs)),                     // 1413
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationKsLPsLMs)),                      // 1414
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationLGsLMsR)),                       // 1415
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationLGsLPsL)),                       // 1416
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationKsLMsR)),                        // 1417
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationKsLPsL)),                        // 1418
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.FixationEsKs)),                          // 1419
            });

            // Holds a single entry, NeedleFour. It is still built as a Collection rather than
            // exposed as a single value, so anything that enumerates the groups can treat it like
            // the others. It is the last group assigned, so the constructor finishes once this
            // wrapper is created.
            this.SpecialSymbols = new Collection<SymbolWrapperViewModel>( new List<SymbolWrapperViewModel>
            {
                new SymbolWrapperViewModel(this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                    this.GetSymbolViewModel(SymbolId.NeedleFour)),                          // 2579
            });
        }

        /// <summary>
        /// Holds the 24 entries built in the constructor, in initializer order. Because the
        /// property is get-only, its reference cannot be replaced after construction. Its contents
        /// can still be changed through Collection&lt;T&gt; methods such as Add or Remove, and
        /// Collection&lt;T&gt; raises no change notifications, so anything that enumerated it
        /// earlier would not learn of such a change.
        /// </summary>
        public Collection<SymbolWrapperViewModel> CharsetPart1Symbols { get; }
        /// <summary>
        /// Holds the 10 entries from the second Rtt group. This reference is fixed after
        /// construction; for groups that must change at runtime, a collection type that raises
        /// change notifications would be needed instead of Collection&lt;T&gt;.
        /// </summary>
        public Collection<SymbolWrapperViewModel> CharsetPart2Symbols { get; }
        /// <summary>
        /// Holds the 26 F2 and F4 Rtt entries, with index 0 being RttF2Textile1 and index 25 being
        /// RttF2St300.
        /// </summary>
        public Collection<SymbolWrapperViewModel> CharsetPart3Symbols { get; }
        /// <summary>
        /// Holds the 26 RttSrtArea entries, from RttSrtArea00 at index 0 to RttSrtArea36 at index
        /// 25.
        /// </summary>
        public Collection<SymbolWrapperViewModel> CharsetPart4Symbols { get; }
        /// <summary>
        /// Holds the 20 entries that begin with BlackDot, followed by the Fixation variants.
        /// </summary>
        public Collection<SymbolWrapperViewModel> JacquardSymbols { get; }
        /// <summary>
        /// Holds exactly one entry, NeedleFour. Count is 1 and index 0 is the only valid position,
        /// because nothing here adds further entries.
        /// </summary>
        public Collection<SymbolWrapperViewModel> SpecialSymbols { get; }
        /// <summary>
        /// Holds the 50 needle, Points, Pick, GoDown and GoUp entries. Index 13 is Pick and index
        /// 28 is GoUp.
        /// </summary>
        public Collection<SymbolWrapperViewModel> DesignWithoutYarnSymbols { get; }
        /// <summary>
        /// Holds the 43 Fixation, LoopingThread and Float entries. Index 27 is FloatFx1, the first
        /// Float entry.
        /// </summary>
        public Collection<SymbolWrapperViewModel> DesignWithYarnSymbols { get; }
        /// <summary>
        /// Holds the 25 forward-transfer, TransferPoints size and decrease-transfer entries.
        /// Although it is declared after most of the groups, it is the second group assigned in the
        /// constructor; declaration order and assignment order are independent.
        /// </summary>
        public Collection<SymbolWrapperViewModel> OtherSymbols { get; }
        /// <summary>
        /// Holds the 20 racking transfer and Points narrowing or widening entries. It is declared
        /// last but assigned first in the constructor, which is harmless because no group depends
        /// on another.
        /// </summary>
        public Collection<SymbolWrapperViewModel> TransferWithRackingSymbols { get; }
    }
}
