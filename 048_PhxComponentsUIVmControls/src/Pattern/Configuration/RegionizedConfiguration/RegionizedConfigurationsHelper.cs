/*
 * Keeps the entries of this class in step with the configuration that is being edited.
 * OnRegionChanged sends each ConfigurationProperties value through ReloadValue and then calls
 * UpdateSectionsAndGroups, and InitTooltips sends the same values through UpdateTooltips.
 * BuildRegionInfo records, per property, whether a configuration overrides it instead of
 * inheriting it. IsRegionized and ResetValue branch on whether singlePatternKey equals
 * Key16.Empty: the empty key selects the pattern collection's own configuration, and any other key
 * selects a single pattern. A reset of YdOptimized also passes the reset configuration to
 * UpdateYdOptimizedFlag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration
{
    public partial class RegionizedConfigurations
    {
        /// <summary>
        /// Calls UpdateTooltips once for each value in ConfigurationProperties, in ascending order
        /// of the values' numbers. A value added to the enum is picked up here without any change
        /// to this method.
        /// </summary>
        internal void InitTooltips()
        {
            // Enum.GetValues returns an untyped Array, so the declared type of the foreach
            // variable casts each element to ConfigurationProperties.
            foreach (ConfigurationProperties p in Enum.GetValues(typeof(ConfigurationProperties)))
                UpdateTooltips(p);
        }

        /// <summary>
        /// Builds a dictionary that has a key for every ConfigurationProperties value. A key is
        /// true when GetNoneInheritUiProperties lists the property for the given configuration,
        /// meaning the configuration does not inherit it, and false otherwise. Because every
        /// defined value gets a key, looking up any defined property in the result cannot fail. For
        /// example, if only YdOptimized is listed, YdOptimized maps to true and every other
        /// property maps to false.
        /// </summary>
        private Dictionary<ConfigurationProperties, bool> BuildRegionInfo(IConfigurationData configuration)
        {
            var inheritanceInfos = new Dictionary<ConfigurationProperties, bool>();
            // Fetched once before the loop, so the set of properties that are not inherited is
            // built one time and not once per property.
            var noneInheritedUi = GetNoneInheritUiProperties(configuration);

            foreach (ConfigurationProperties p in Enum.GetValues(typeof(ConfigurationProperties)))
            {
                // The indexer is used instead of Add. Enum.GetValues returns one element per name,
                // so two names sharing one number would otherwise add the same key twice and
                // throw; with the indexer the second simply overwrites the first.
                inheritanceInfos[p] = noneInheritedUi.Contains(p);
            }

            return inheritanceInfos;
        }

        /// <summary>
        /// Runs after the active region changes. Every property goes through ReloadValue first, and
        /// only then does UpdateSectionsAndGroups run, so that call sees entries that already hold
        /// the values of the new region.
        /// </summary>
        private void OnRegionChanged()
        {
            foreach (ConfigurationProperties p in Enum.GetValues(typeof(ConfigurationProperties)))
            {
                ReloadValue(p);
            }

            UpdateSectionsAndGroups();
        }

        /// <summary>
        /// Finds the entry or entries bound to one property and calls Reload on each. Most cases
        /// reload exactly one entry. ProtectionRowColorKey, ProtectionRowColor2Key and
        /// CombBySintralPrint each also reload a second entry (ProtectionRow, ProtectionRow2 and
        /// CombFromSintralPrint). A value that has no case, or is not a defined value, matches
        /// nothing, so nothing is reloaded and nothing is thrown.
        /// </summary>
        private void ReloadValue(ConfigurationProperties configurationProperties)
        {
            switch (configurationProperties)
            {
                // Each case is a ConfigurationProperties value, and each call is on an entry of
                // this class. The entry names often differ from the enum names; here S0YOnMcStart
                // reloads DoS0YOnMcStart. To find the entry for a property, read its case instead
                // of matching names.
                case ConfigurationProperties.S0YOnMcStart:
                    DoS0YOnMcStart.Reload();
                    break;
                case ConfigurationProperties.S0YBeforeMcStop:
                    DoS0YBeforeMcStop.Reload();
                    break;
                case ConfigurationProperties.MessageTextMcStop:
                    MessageTextMcStop.Reload();
                    break;
                case ConfigurationProperties.FurtherCommands:
                    FurtherCommands.Reload();
                    break;
                case ConfigurationProperties.GroupTransferRows:
                    DoGroupTransferRows.Reload();
                    break;
                case ConfigurationProperties.MinimizeSintralByFunction:
                    DoMinimizeSintralByFunction.Reload();
                    break;
                case ConfigurationProperties.CycleSwitchInSintralSetup2:
                    CycleSwitchInSintralSetup2.Reload();
                    break;
                // The enum value is spelled SintralFunctionCombTheadKey but its entry is
                // SintralFunctionCombThread, and the 2Piece value pairs with
                // SintralFunctionCombThread2Piece in the same way. A rename on either side must
                // keep these pairs.
                case ConfigurationProperties.SintralFunctionCombTheadKey:
                    SintralFunctionCombThread.Reload();
                    break;
                case ConfigurationProperties.SintralFunctionCombThead2PieceKey:
                    SintralFunctionCombThread2Piece.Reload();
                    break;
                case ConfigurationProperties.Sen1StartPosition:
                    Sen1StartPosition.Reload();
                    break;

                case ConfigurationProperties.KnitYgHomeKe:
                    KnitYgHomeKe.Reload();
                    break;
                case ConfigurationProperties.YgForOpenNeckKe:
                    YgForOpenNeckKe.Reload();
                    break;
                // ProtectionRowsUsed is shown through the entry named UseProtectionRow.
                case ConfigurationProperties.ProtectionRowsUsed:
                    UseProtectionRow.Reload();
                    break;
                case ConfigurationProperties.ProtectionRowWithCombKe:
                    ProtectionRowWithCombKe.Reload();
                    break;
                case ConfigurationProperties.ProtectionRowWithoutCombKe:
                    ProtectionRowWithoutCombKe.Reload();
                    break;
                // One property reloads two entries, the color key entry itself and ProtectionRow,
                // so ProtectionRow is refreshed whenever this color key is. The next case does the
                // same for the second color key with ProtectionRow2.
                case ConfigurationProperties.ProtectionRowColorKey:
                    ProtectionRowColorKey.Reload();
                    ProtectionRow.Reload();
                    break;
                // The enum and the entry put the 2 in different places: ProtectionRowColor2Key
                // reloads ProtectionRowColorKey2.
                case ConfigurationProperties.ProtectionRowColor2Key:
                    ProtectionRowColorKey2.Reload();
                    ProtectionRow2.Reload();
                    break;
                case ConfigurationProperties.ProtectionRowKnotKe:
                    ProtectionRowKnotKe.Reload();
                    break;
                case ConfigurationProperties.KwShapeCuttingOutKind:
                    KwShapeCuttingOutKind.Reload();
                    break;
                case ConfigurationProperties.KwDistanceSleeveBody:
                    KwDistanceSleeveBody.Reload();
                    break;
                // ReducedCombHooks, IsClampingAtCastOff and ClampingDisableAfterKnitIn reload
                // entries with different prefixes: CanReducedCombHooks, PartClampingAtCastOff and
                // IsClampingDisableAfterKnitIn.
                case ConfigurationProperties.ReducedCombHooks:
                    CanReducedCombHooks.Reload();
                    break;
                case ConfigurationProperties.IsClampingAtCastOff:
                    PartClampingAtCastOff.Reload();
                    break;
                case ConfigurationProperties.ClampingDisableAfterKnitIn:
                    IsClampingDisableAfterKnitIn.Reload();
                    break;
                case ConfigurationProperties.IsCombthreadModule:
                    IsCombthreadModule.Reload();
                    break;
                // The one-part and two-part comb thread Ke values reload the entries
                // CombThreadKeProperties and CombThread2PiecesKeProperties, whose names end in
                // Properties rather than Ke.
                case ConfigurationProperties.CombThreadOnePartKe:
                    CombThreadKeProperties.Reload();
                    break;
                case ConfigurationProperties.CombThreadTwoPartsKe:
                    CombThread2PiecesKeProperties.Reload();
                    break;
                // This flag has no entry of its own; it is shown as part of the comb thread
                // properties, so those are reloaded.
                // case ConfigurationProperties.UseCombthreadForCastOff: (other version: no such property here)
                    // CombThreadKeProperties.Reload();
                    // break;
                // Same as the previous case, for the two-piece comb thread properties.
                // case ConfigurationProperties.UseCombthreadForCastOff2Pieces: (other version: no such property here)
                    // CombThread2PiecesKeProperties.Reload();
                    // break;
                case ConfigurationProperties.KnitInOnePartKe:
                    KnitInOnePartKe.Reload();
                    break;
                case ConfigurationProperties.KnitInTwoPartsKe:
                    KnitInTwoPartsKe.Reload();
                    break;
                case ConfigurationProperties.KnitInBetweenPartsKe:
                    KnitInBetweenPartsKe.Reload();
                    break;
                // Reloads the same entry as PartClampingAtCastOff.
                // case ConfigurationProperties.PartClampingCastOff: (other version: no such property here)
                    // PartClampingAtCastOff.Reload();
                    // break;
                case ConfigurationProperties.UseClamp:
                    // UseClamp is shown by the entry PartClampUsed.
                    PartClampUsed.Reload();
                    break;
                // The print key change also reloads CombFromSintralPrint.
                // case ConfigurationProperties.SintralPrintKey_RS17_Before_RS18: (other version: no such property here)
                    // SintralPrintKeyRs17.Reload();
                    // CombFromSintralPrint.Reload();
                    // break;
                // Also reloads CombFromSintralPrint, which is shared with the print key case
                // above.
                case ConfigurationProperties.CombBySintralPrint:
                    UseCombFromSintralPrint.Reload();
                    CombFromSintralPrint.Reload();
                    break;
                // Each knitting piece transition setting has its own case for its 2Pieces variant,
                // and that case reloads a separate entry. Reloading the one-piece entry does not
                // refresh the two-piece one.
                case ConfigurationProperties.KnittingPieceTransitionKe:
                    KnittingPieceTransitionKeProperties.Reload();
                    break;
                case ConfigurationProperties.KnittingPieceTransitionKe2Pieces:
                    KnittingPieceTransitionKe2PiecesProperties.Reload();
                    break;
                case ConfigurationProperties.SintralFunctionKnittingPieceTransition:
                    SintralFunctionKnittingPieceTransition.Reload();
                    break;
                case ConfigurationProperties.SintralFunctionKnittingPieceTransition2Pieces:
                    SintralFunctionKnittingPieceTransition2Pieces.Reload();
                    break;
                case ConfigurationProperties.IsKnittingPieceTransitionModule:
                    IsKnittingPieceTransitionModule.Reload();
                    break;

                // This flag has no entry of its own; it is shown inside the knitting piece
                // transition properties, so those are reloaded.
                // case ConfigurationProperties.UseKnittingPieceTransitionForCastOff: (other version: no such property here)
                    // KnittingPieceTransitionKeProperties.Reload();
                    // break;
                // Same as the previous case, for the two-piece transition properties.
                // case ConfigurationProperties.UseKnittingPieceTransitionForCastOff2Pieces: (other version: no such property here)
                    // KnittingPieceTransitionKe2PiecesProperties.Reload();
                    // break;
                case ConfigurationProperties.AutomaticClampAndCutMode:
                    AutomaticClampAndCutMode.Reload();
                    break;
                case ConfigurationProperties.AutomaticClampOpenRowCount:
                    AutomaticClampOpenRowCount.Reload();
                    break;
                case ConfigurationProperties.IsAutomaticClampInEmptyRowAndNarrowing:
                    IsAutomaticClampInEmptyRowAndNarrowing.Reload();
                    break;
                case ConfigurationProperties.KwKnitToInterspace:
                    KwKnitToInterspace.Reload();
                    break;
                case ConfigurationProperties.SeparatePatternAreasInstruction:
                    SeparatePatternAreasInstruction.Reload();
                    break;

                // ValueNpjP and ValueNpjN drop the Value prefix in their entries, NpjP and NpjN.
                case ConfigurationProperties.ValueNpjP:
                    NpjP.Reload();
                    break;
                case ConfigurationProperties.ValueNpjN:
                    NpjN.Reload();
                    break;
                case ConfigurationProperties.IsNPJCombineYarnCarriers:
                    IsNPJCombineYarnCarriers.Reload();
                    break;
                case ConfigurationProperties.YcCombineIncludeRowsWithCA:
                    IsYcCombineIncludeRowsWithCA.Reload();
                    break;
                // The enum spells SwitchOfFabriceSensorOnW0 with Of, while its entry is
                // IsSwitchOffFabriceSensorOnW0.
                case ConfigurationProperties.SwitchOfFabriceSensorOnW0:
                    IsSwitchOffFabriceSensorOnW0.Reload();
                    break;
                case ConfigurationProperties.YcCombineInstruction:
                    YcCombineInstruction.Reload();
                    break;
                case ConfigurationProperties.AdditionalDistanceForYcCorrection:
                    AdditionalDistanceForYcCorrection.Reload();
                    break;

                case ConfigurationProperties.KnittingInRackingShiftNeedleAction:
                    // KnittingInRackingShiftNeedleAction reloads
                    // CanShiftNeedleActionWhileKnitInRacking.
                    CanShiftNeedleActionWhileKnitInRacking.Reload();
                    break;

                case ConfigurationProperties.KnitTuckWithNonLoopSunkenTuck:
                    KnitTuckWithNonLoopSunkenTuck.Reload();
                    break;

                case ConfigurationProperties.IsBorderFixationForMultipleYarnCarriersPerRow:
                    IsBorderFixationForMultipleYarnCarriersPerRow.Reload();
                    break;
                case ConfigurationProperties.BorderFixationRightAndLeftKnittingElement:
                    BorderFixationRightAndLeftKnittingElement.Reload();
                    break;
                case ConfigurationProperties.BorderFixationBehaviour:
                    BorderFixationBehaviour.Reload();
                    break;
                case ConfigurationProperties.BorderFixationDistance:
                    BorderFixationDistance.Reload();
                    break;

                case ConfigurationProperties.IsLockYarnAreaFixationWeft:
                    IsLockYarnAreaFixationWeft.Reload();
                    break;

                case ConfigurationProperties.KwOpenMainTakeDownAfterNarrowingCount:
                    KwOpenMainTakeDownAfterNarrowingCount.Reload();
                    break;
                case ConfigurationProperties.KwOpenMainTakeDownMethod:
                    KwOpenMainTakeDownMethod.Reload();
                    break;
                case ConfigurationProperties.KwOpenMainTakeDownWaitingTimeSeconds:
                    KwOpenMainTakeDownWaitingTimeSeconds.Reload();
                    break;

                case ConfigurationProperties.KwWideningCorrection:
                    // KwWideningCorrection gains an Is prefix in its entry.
                    IsKwWideningCorrection.Reload();
                    break;

                // Most Ylc values have a matching description value with a D suffix, and YlcMdo
                // also has an N value. Each one has its own case and reloads only its own entry,
                // so reloading YlcWm does not refresh YlcWmD.
                case ConfigurationProperties.YlcWm:
                    YarnLengthControlWorkingMode.Reload();
                    break;
                case ConfigurationProperties.YlcWmD:
                    YarnLengthControlWorkingModeDescription.Reload();
                    break;
                case ConfigurationProperties.YlcCw:
                    YarnLengthControlCorrectionAllWheels.Reload();
                    break;
                case ConfigurationProperties.YlcCwD:
                    YarnLengthControlCorrectionAllWheelsDescription.Reload();
                    break;
                case ConfigurationProperties.YlcMdr:
                    YarnLengthControlMaxDeviationPerRow.Reload();
                    break;
                case ConfigurationProperties.YlcMdrD:
                    YarnLengthControlMaxDeviationPerRowDescription.Reload();
                    break;
                case ConfigurationProperties.YlcCo:
                    YarnLengthControlCorrectionOriginal.Reload();
                    break;
                case ConfigurationProperties.YlcCoD:
                    YarnLengthControlCorrectionOriginalDescription.Reload();
                    break;
                case ConfigurationProperties.YlcMdo:
                    YarnLengthControlMinDistanceOriginal.Reload();
                    break;
                case ConfigurationProperties.YlcMdoN:
                    YarnLengthControlMinDistanceOriginalChangedNeedles.Reload();
                    break;
                case ConfigurationProperties.YlcMdoD:
                    YarnLengthControlMinDistanceOriginalDescription.Reload();
                    break;

                case ConfigurationProperties.YDF:
                    Ydf.Reload();
                    break;

                // EqualizeRackingOnStroke, OptimizeStrokeOnTechRun and
                // OptimizeStrokeOnSecondTechRun reload entries with a Do prefix. UseMiddleRacking
                // and the single bed variant keep the enum name.
                case ConfigurationProperties.EqualizeRackingOnStroke:
                    DoEqualizeRackingOnStroke.Reload();
                    break;
                case ConfigurationProperties.UseMiddleRacking:
                    UseMiddleRacking.Reload();
                    break;
                case ConfigurationProperties.EqualizeRackingOnStrokeInSingleBedKnitting:
                    EqualizeRackingOnStrokeInSingleBedKnitting.Reload();
                    break;
                case ConfigurationProperties.OptimizeStrokeOnTechRun:
                    DoOptimizeStrokeOnTechRun.Reload();
                    break;
                case ConfigurationProperties.OptimizeStrokeOnSecondTechRun:
                    DoOptimizeStrokeOnSecondTechRun.Reload();
                    break;

                // YdOptimized reloads DoOptimizeYd. It is also the only property that ResetValue
                // follows up with UpdateYdOptimizedFlag.
                case ConfigurationProperties.YdOptimized:
                    DoOptimizeYd.Reload();
                    break;
                case ConfigurationProperties.YdDistanceFirstYc:
                    YdDistanceFirstYc.Reload();
                    break;
                case ConfigurationProperties.YdDistanceYcStaggering:
                    YdDistanceYcStaggering.Reload();
                    break;

                case ConfigurationProperties.IkatNeedleCountForSystemSplit:
                    IkatNeedleCountForSystemSplit.Reload();
                    break;

                case ConfigurationProperties.FloatBindingDistance:
                    FloatBindingDistance.Reload();
                    break;

                case ConfigurationProperties.AllowOneNeedlePickUp:
                    // AllowOneNeedlePickUp reloads CanPickUpOneNeedle.
                    CanPickUpOneNeedle.Reload();
                    break;

                // The multi fabric pieces distance settings come in plain and ByDesign forms, and
                // each form has its own case and entry for the middle distance, the border
                // distance and the mode.
                case ConfigurationProperties.IsMultiFabricPiecesActive:
                    IsMultiFabricPiecesActive.Reload();
                    break;
                case ConfigurationProperties.MultiFabricPiecesNumberOfRepeats:
                    MultiFabricPiecesNumberOfRepeats.Reload();
                    break;
                case ConfigurationProperties.MultiFabricPiecesDistanceFromMiddleNeedles:
                    MultiFabricPiecesDistanceFromMiddleNeedles.Reload();
                    break;
                case ConfigurationProperties.MultiFabricPiecesDistanceBetweenBordersNeedles:
                    MultiFabricPiecesDistanceBetweenBordersNeedles.Reload();
                    break;
                case ConfigurationProperties.MultiFabricPiecesByDesignDistanceFromMiddleNeedles:
                    MultiFabricPiecesByDesignDistanceFromMiddleNeedles.Reload();
                    break;
                case ConfigurationProperties.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles:
                    MultiFabricPiecesByDesignDistanceBetweenBordersNeedles.Reload();
                    break;
                case ConfigurationProperties.MultiFabricPiecesByDesignDistanceMode:
                    MultiFabricPiecesByDesignDistanceMode.Reload();
                    break;
                case ConfigurationProperties.MultiFabricPiecesDistanceMode:
                    MultiFabricPiecesDistanceMode.Reload();
                    break;

                case ConfigurationProperties.CuttedModuleFadeout:
                    // CuttedModuleFadeout reloads the entry with the Kind suffix.
                    CuttedModuleFadeoutKind.Reload();
                    break;
                case ConfigurationProperties.FillingCuttedModuleFadeout:
                    FillingCuttedModuleFadeout.Reload();
                    break;
                // These settings are listed on purpose with no reload, so that they are handled
                // explicitly rather than falling through unnoticed.
                // case ConfigurationProperties.CuttedRegionKnit: (other version)
                // case ConfigurationProperties.KnitIntarsiaWithoutInsert: (other version)
                // case ConfigurationProperties.WasteBasketYarnKnit: (other version)
                // case ConfigurationProperties.KnitIkat: (other version)
                // case ConfigurationProperties.ThinRowsCutKnit: (other version)
                // case ConfigurationProperties.WasteBasketBarCutKnit: (other version)
                    // break;

                case ConfigurationProperties.TakeDownInEmptyStrokes:
                    TakeDownInEmptyStrokes.Reload();
                    break;

                case ConfigurationProperties.IsWarpUsingSwinging:
                    IsWarpUsingSwinging.Reload();
                    break;
                case ConfigurationProperties.ProtectionRowColorMode:
                    ProtectionRowColorMode.Reload();
                    break;
                // Every size table setting reloads one entry. The three left and the three right
                // help counters are six separate properties with six separate cases.
                case ConfigurationProperties.IsSizeTableCorrectionOn:
                    IsSizeTableCorrectionOn.Reload();
                    break;
                case ConfigurationProperties.SizeTableCycle:
                    SizeTableCycle.Reload();
                    break;
                case ConfigurationProperties.SizeTableCorrectionLeft:
                    SizeTableCorrectionLeft.Reload();
                    break;
                case ConfigurationProperties.SizeTableCorrectionRight:
                    SizeTableCorrectionRight.Reload();
                    break;
                case ConfigurationProperties.SizeTableHelpCounterLeft1:
                    SizeTableHelpCounterLeft1.Reload();
                    break;
                case ConfigurationProperties.SizeTableHelpCounterLeft2:
                    SizeTableHelpCounterLeft2.Reload();
                    break;
                case ConfigurationProperties.SizeTableHelpCounterLeft3:
                    SizeTableHelpCounterLeft3.Reload();
                    break;
                case ConfigurationProperties.SizeTableHelpCounterRight1:
                    SizeTableHelpCounterRight1.Reload();
                    break;
                case ConfigurationProperties.SizeTableHelpCounterRight2:
                    SizeTableHelpCounterRight2.Reload();
                    break;
                case ConfigurationProperties.SizeTableHelpCounterRight3:
                    SizeTableHelpCounterRight3.Reload();
                    break;
            }
        }

        /// <summary>
        /// Returns false without any lookup when singlePatternKey is empty, so the pattern
        /// collection's own configuration never counts as regionized. The &amp;&amp; stops the
        /// empty key from reaching the indexers. For a non-empty key, the code relies on
        /// regionizedInfoOfConfigurations having an entry for that key and a value for the
        /// property. The comparison uses the Key values, not the Key16 instances.
        /// </summary>
        private bool IsRegionized(ConfigurationProperties configProperty)
        {
            return singlePatternKey.Key != Key16.Empty.Key && regionizedInfoOfConfigurations[singlePatternKey][configProperty];
        }

        /// <summary>
        /// Picks the configuration being edited: the pattern collection's configuration when no
        /// single pattern is selected, otherwise the single pattern's current configuration. It
        /// then calls ResetToParent on that configuration for the given property.
        /// </summary>
        private void ResetValue(ConfigurationProperties configProperty)
        {
            IConfigurationData configurationData = singlePatternKey.Key == Key16.Empty.Key
                ? patternProjectData.PatternCollection.PatternConfiguration
                : GetSinglePatternCurrentConfig();
            configurationData.ResetToParent(configProperty);

            // The follow-up runs after ResetToParent, so UpdateYdOptimizedFlag reads DoOptimizeYd
            // as it stands after the reset. For example, a single-pattern reset that leaves
            // DoOptimizeYd false reaches the single-pattern branch with the non-empty key.
            if (configProperty == ConfigurationProperties.YdOptimized)
                UpdateYdOptimizedFlag(configurationData, singlePatternKey);
        }

        /// <summary>
        /// Does nothing unless the configuration is non-null and its DoOptimizeYd is false. With a
        /// non-empty single-pattern key it deals with that one key and returns early. With the
        /// empty key it collects keys from regionizedInfoOfConfigurations instead.
        /// </summary>
        private void UpdateYdOptimizedFlag(IConfigurationData configuration, Key16 keyOfSinglePattern)
        {
            // A property pattern does not match null, so a null configuration falls through with
            // no effect and no exception.
            if (configuration is { DoOptimizeYd: false })
            {
                // The YDI table view model is only fetched when the flag is off, so
                // PatternCollectionViewModel is not touched otherwise.
                ITableYdiViewModel vm = PatternCollectionViewModel.PatternProjectDataViewModel.TableYdiViewModel;

                // A non-empty key means the change concerns one single pattern. The early return
                // keeps the collection-wide pass below from running.
                if (keyOfSinglePattern.Key != Key16.Empty.Key)
                {
                    vm.Items.FirstOrDefault(m => false /* other version: m.ItemType == TableItemYdiType.AdditionalYD (no such item type here) */)?.RemoveNode(keyOfSinglePattern);
                    return;
                }

                // Selects the keys whose YdOptimized value is false. In a dictionary built by
                // BuildRegionInfo, false means the single pattern inherits the flag and does not
                // override it. For example, entries A true, B false and C false give the keys B
                // and C. ToArray takes a fixed copy of the keys before the pass over them begins.
                var keys = regionizedInfoOfConfigurations.Where(p => !p.Value[ConfigurationProperties.YdOptimized]).Select(p => p.Key).ToArray();
                keys.ForEach(itm => vm.Items.FirstOrDefault(itm2 => false /* other version: itm2.ItemType == TableItemYdiType.AdditionalYD (no such item type here) */)?.RemoveNode(itm));
            }
        }
    }
}
