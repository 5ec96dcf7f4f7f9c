/*
 * Routes a change of one configuration setting to a tooltip refresh for the view-model item that
 * shows that setting. UpdateTooltips receives a ConfigurationProperties value, picks the matching
 * item field of this partial class, and passes both to UpdateToolTipInfo. In most cases that is
 * one call under the same key. Some settings are shown through a combined entry, so their case
 * calls the SubstituteProperty overload instead, or calls both overloads to refresh the setting's
 * own item and then the combined one. The switch has no default, so a value without a case changes
 * nothing.
 */
using GongSolutions.Wpf.DragDrop;
using Microsoft.Xaml.Behaviors;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.PatternHead;
using Phx.Components.Data.PatternData.Interfaces;
using Phx.Components.Data.Resources.Translations;
using Phx.Components.Distibution.UI.ModalDialog.Models;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Interceptors;
using Phx.Components.Infrastructure.Logging;
using Phx.Components.Port_IO.Interfaces;
using Phx.Components.UI.VmControls.Contracts;
using Phx.Components.UI.VmControls.Pattern.Configuration.Behaviour;
using Phx.Components.UI.VmControls.Pattern.Configuration.Converter;
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration.ToolTip;
using Phx.Components.UI.VmControls.Utils.Helper;
using Dalranix.Cms.PatternData;
using System.Xml.Serialization;
using static Phx.Components.Data.PatternData.Config.ConfigurationProperties;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration
{
    public partial class RegionizedConfigurations : ICleanup
    {

        /// <summary>
        /// Entry point for one changed setting: the caller passes the ConfigurationProperties value
        /// whose item needs a new tooltip. The method keeps no state of its own. Its whole effect
        /// is the one or two UpdateToolTipInfo calls its case makes. Calling it twice with the same
        /// value repeats the same calls, so repeated notifications only repeat the refresh.
        /// </summary>
        internal void UpdateTooltips(ConfigurationProperties configurationProperties)
        {
            // There is no default branch. An enum member without a case, including one added
            // later, passes through with no tooltip change and no error. A setting added to the
            // panel therefore needs its own case here, or this method leaves its tooltip
            // untouched.
            switch (configurationProperties)
            {
                // Each case pairs an enum key with an item field by hand. The item name often adds
                // or changes words compared with the key, as here, where S0YOnMcStart goes with
                // DoS0YOnMcStart. The pairing therefore has to be read case by case and cannot be
                // derived from the key's name.
                case ConfigurationProperties.S0YOnMcStart:
                    UpdateToolTipInfo(ConfigurationProperties.S0YOnMcStart, DoS0YOnMcStart);
                    break;
                case ConfigurationProperties.S0YBeforeMcStop:
                    UpdateToolTipInfo(ConfigurationProperties.S0YBeforeMcStop, DoS0YBeforeMcStop);
                    break;
                // MessageTextMcStop and FurtherCommands use items named exactly like their keys,
                // with no Do or Is prefix, unlike the two stop and start cases above.
                case ConfigurationProperties.MessageTextMcStop:
                    UpdateToolTipInfo(ConfigurationProperties.MessageTextMcStop, MessageTextMcStop);
                    break;
                case ConfigurationProperties.FurtherCommands:
                    UpdateToolTipInfo(ConfigurationProperties.FurtherCommands, FurtherCommands);
                    break;
                // GroupTransferRows and MinimizeSintralByFunction both gain a Do prefix on the
                // item side. Searching for the key name alone will not find these fields.
                case ConfigurationProperties.GroupTransferRows:
                    UpdateToolTipInfo(ConfigurationProperties.GroupTransferRows, DoGroupTransferRows);
                    break;
                case ConfigurationProperties.MinimizeSintralByFunction:
                    UpdateToolTipInfo(ConfigurationProperties.MinimizeSintralByFunction, DoMinimizeSintralByFunction);
                    break;
                // In this case the key and the item share the same name, including the trailing 2.
                case ConfigurationProperties.CycleSwitchInSintralSetup2:
                    UpdateToolTipInfo(ConfigurationProperties.CycleSwitchInSintralSetup2, CycleSwitchInSintralSetup2);
                    break;
                // The key is spelled SintralFunctionCombTheadKey, with Thead and a Key suffix,
                // while the item is SintralFunctionCombThread. Use the enum spelling as it stands
                // when matching or adding cases.
                case ConfigurationProperties.SintralFunctionCombTheadKey:
                    UpdateToolTipInfo(ConfigurationProperties.SintralFunctionCombTheadKey, SintralFunctionCombThread);
                    break;
                // This is the two-piece counterpart of the case above. It keeps a separate item,
                // SintralFunctionCombThread2Piece, so changing one variant does not refresh the
                // other.
                case ConfigurationProperties.SintralFunctionCombThead2PieceKey:
                    UpdateToolTipInfo(ConfigurationProperties.SintralFunctionCombThead2PieceKey, SintralFunctionCombThread2Piece);
                    break;
                case ConfigurationProperties.Sen1StartPosition:
                    UpdateToolTipInfo(ConfigurationProperties.Sen1StartPosition, Sen1StartPosition);
                    break;

                // KnitYgHomeKe and YgForOpenNeckKe each map to an item of the same name, with no
                // substitute entry involved.
                case ConfigurationProperties.KnitYgHomeKe:
                    UpdateToolTipInfo(ConfigurationProperties.KnitYgHomeKe, KnitYgHomeKe);
                    break;
                case ConfigurationProperties.YgForOpenNeckKe:
                    UpdateToolTipInfo(ConfigurationProperties.YgForOpenNeckKe, YgForOpenNeckKe);
                    break;
                // The plural key ProtectionRowsUsed maps to the singular item UseProtectionRow.
                // This is one of the places where the pairing differs from the key's wording.
                case ConfigurationProperties.ProtectionRowsUsed:
                    UpdateToolTipInfo(ConfigurationProperties.ProtectionRowsUsed, UseProtectionRow);
                    break;
                // The protection row with comb and without comb settings refresh only their own
                // items. They do not touch the ProtectionRow substitute that the colour keys below
                // refresh.
                case ConfigurationProperties.ProtectionRowWithCombKe:
                    UpdateToolTipInfo(ConfigurationProperties.ProtectionRowWithCombKe, ProtectionRowWithCombKe);
                    break;
                case ConfigurationProperties.ProtectionRowWithoutCombKe:
                    UpdateToolTipInfo(ConfigurationProperties.ProtectionRowWithoutCombKe, ProtectionRowWithoutCombKe);
                    break;
                // Two entries are refreshed here: first the colour setting's own item under its
                // ConfigurationProperties key, then the ProtectionRow entry through the
                // SubstituteProperty overload. Removing the second call would stop a colour change
                // from reaching the ProtectionRow tooltip.
                case ConfigurationProperties.ProtectionRowColorKey:
                    UpdateToolTipInfo(ConfigurationProperties.ProtectionRowColorKey, ProtectionRowColorKey);
                    UpdateToolTipInfo(SubstituteProperty.ProtectionRow, ProtectionRow);
                    break;
                // This mirrors the first colour key for the second protection row. The item is
                // named ProtectionRowColorKey2 while the key is ProtectionRowColor2Key, and the
                // substitute it refreshes is ProtectionRow2, not ProtectionRow.
                case ConfigurationProperties.ProtectionRowColor2Key:
                    UpdateToolTipInfo(ConfigurationProperties.ProtectionRowColor2Key, ProtectionRowColorKey2);
                    UpdateToolTipInfo(SubstituteProperty.ProtectionRow2, ProtectionRow2);
                    break;
                // The knot setting refreshes only its own item and does not refresh either
                // ProtectionRow substitute.
                case ConfigurationProperties.ProtectionRowKnotKe:
                    UpdateToolTipInfo(ConfigurationProperties.ProtectionRowKnotKe, ProtectionRowKnotKe);
                    break;
                // KwShapeCuttingOutKind and KwDistanceSleeveBody each refresh a same-named item.
                case ConfigurationProperties.KwShapeCuttingOutKind:
                    UpdateToolTipInfo(ConfigurationProperties.KwShapeCuttingOutKind, KwShapeCuttingOutKind);
                    break;
                case ConfigurationProperties.KwDistanceSleeveBody:
                    UpdateToolTipInfo(ConfigurationProperties.KwDistanceSleeveBody, KwDistanceSleeveBody);
                    break;
                // These two keys gain a Can prefix and an Is prefix on their items:
                // CanReducedCombHooks and IsClampingDisableAfterKnitIn.
                case ConfigurationProperties.ReducedCombHooks:
                    UpdateToolTipInfo(ConfigurationProperties.ReducedCombHooks, CanReducedCombHooks);
                    break;
                case ConfigurationProperties.ClampingDisableAfterKnitIn:
                    UpdateToolTipInfo(ConfigurationProperties.ClampingDisableAfterKnitIn, IsClampingDisableAfterKnitIn);
                    break;
                // The comb thread module switch refreshes its own item only, not the comb thread
                // substitute entries used by the next two cases.
                case ConfigurationProperties.IsCombthreadModule:
                    UpdateToolTipInfo(ConfigurationProperties.IsCombthreadModule, IsCombthreadModule);
                    break;
                // The one-part comb thread setting has no call under its own
                // ConfigurationProperties key. Its only refresh goes through the
                // CombThreadKeProperties substitute, so that combined entry is the single place
                // its tooltip is updated.
                case ConfigurationProperties.CombThreadOnePartKe:
                    UpdateToolTipInfo(SubstituteProperty.CombThreadKeProperties, CombThreadKeProperties);
                    break;
                // This is the two-part counterpart of the case above and likewise refreshes only
                // the CombThread2PiecesKeProperties substitute.
                case ConfigurationProperties.CombThreadTwoPartsKe:
                    UpdateToolTipInfo(SubstituteProperty.CombThread2PiecesKeProperties, CombThread2PiecesKeProperties);
                    break;
                // A change to the sensors and print behaviour setting refreshes the same
                // substitute as CombThreadKeProperties, since that substitute shows both settings.
                // A new setting shown through that substitute needs a case that refreshes it in
                // the same way.
                // case CombthreadSensorsAndPrintBehaviorAmKnitIn: (other version: no such property here)
                    // UpdateToolTipInfo(SubstituteProperty.CombThreadKeProperties, CombThreadKeProperties);
                    // break;
                // Two-piece counterpart of the case above, mapping onto the two-piece substitute.
                // case CombthreadSensorsAndPrintBehaviorAmKnitIn2Pieces: (other version: no such property here)
                    // UpdateToolTipInfo(SubstituteProperty.CombThread2PiecesKeProperties, CombThread2PiecesKeProperties);
                    // break;
                case ConfigurationProperties.KnitInOnePartKe:
                    // The one-part, two-parts and between-parts knit-in settings are three
                    // independent cases, each refreshing a same-named item. None of them touches a
                    // substitute.
                    UpdateToolTipInfo(ConfigurationProperties.KnitInOnePartKe, KnitInOnePartKe);
                    break;
                case ConfigurationProperties.KnitInTwoPartsKe:
                    UpdateToolTipInfo(ConfigurationProperties.KnitInTwoPartsKe, KnitInTwoPartsKe);
                    break;
                case ConfigurationProperties.KnitInBetweenPartsKe:
                    UpdateToolTipInfo(ConfigurationProperties.KnitInBetweenPartsKe, KnitInBetweenPartsKe);
                    break;
                // IsClampingAtCastOff refreshes only the PartClampingAtCastOff substitute. The
                // item field carries the substitute's name, not the key's.
                case ConfigurationProperties.IsClampingAtCastOff:
                    UpdateToolTipInfo(SubstituteProperty.PartClampingAtCastOff, PartClampingAtCastOff);
                    break;
                // UseClamp likewise refreshes only the PartClampUsed substitute, whose item field
                // is named after the substitute.
                case ConfigurationProperties.UseClamp:
                    UpdateToolTipInfo(SubstituteProperty.PartClampUsed, PartClampUsed);
                    break;
                // A change to this setting refreshes its own item and then the
                // CombFromSintralPrint substitute. CombBySintralPrint below does the same, so a
                // change to either setting refreshes that shared entry. Any further setting shown
                // through it would need the same second call.
                case ConfigurationProperties.SintralPrintKeyRs17:
                    UpdateToolTipInfo(ConfigurationProperties.SintralPrintKeyRs17, SintralPrintKeyRs17);
                    UpdateToolTipInfo(SubstituteProperty.CombFromSintralPrint, CombFromSintralPrint);
                    break;
                // The explicit cast gives UseCombFromSintralPrint the
                // IRegionizedConfigurationItemViewModel type for this call, so overload resolution
                // uses that type. The item is named UseCombFromSintralPrint, not after the key.
                case ConfigurationProperties.CombBySintralPrint:
                    UpdateToolTipInfo(ConfigurationProperties.CombBySintralPrint, (IRegionizedConfigurationItemViewModel)UseCombFromSintralPrint);
                    UpdateToolTipInfo(SubstituteProperty.CombFromSintralPrint, CombFromSintralPrint);
                    break;
                // The transition Ke setting refreshes only the KnittingPieceTransitionKeProperties
                // substitute, with no call under its own key.
                case ConfigurationProperties.KnittingPieceTransitionKe:
                    UpdateToolTipInfo(SubstituteProperty.KnittingPieceTransitionKeProperties, KnittingPieceTransitionKeProperties);
                    break;
                // This two-pieces counterpart refreshes only the
                // KnittingPieceTransitionKe2PiecesProperties substitute.
                case ConfigurationProperties.KnittingPieceTransitionKe2Pieces:
                    UpdateToolTipInfo(SubstituteProperty.KnittingPieceTransitionKe2PiecesProperties, KnittingPieceTransitionKe2PiecesProperties);
                    break;
                // Unlike the two Ke keys above, the Sintral function transition settings refresh
                // their own same-named items under their ConfigurationProperties keys.
                case ConfigurationProperties.SintralFunctionKnittingPieceTransition:
                    UpdateToolTipInfo(ConfigurationProperties.SintralFunctionKnittingPieceTransition, SintralFunctionKnittingPieceTransition);
                    break;
                case ConfigurationProperties.SintralFunctionKnittingPieceTransition2Pieces:
                    UpdateToolTipInfo(ConfigurationProperties.SintralFunctionKnittingPieceTransition2Pieces, SintralFunctionKnittingPieceTransition2Pieces);
                    break;
                // The transition module switch refreshes its own item and none of the transition
                // substitutes.
                case ConfigurationProperties.IsKnittingPieceTransitionModule:
                    UpdateToolTipInfo(ConfigurationProperties.IsKnittingPieceTransitionModule, IsKnittingPieceTransitionModule);
                    break;
                // This second key for transition properties maps to the same substitute as
                // KnittingPieceTransitionKeProperties, so a change through either key refreshes
                // one shared entry.
                // case KnittingPieceTransitionKeProperties1: (other version: no such property here)
                    // UpdateToolTipInfo(SubstituteProperty.KnittingPieceTransitionKeProperties, KnittingPieceTransitionKeProperties);
                    // break;
                // Two-piece counterpart of the case above, sharing the two-piece transition
                // substitute.
                // case KnittingPieceTransitionKe2PiecesProperties1: (other version: no such property here)
                    // UpdateToolTipInfo(SubstituteProperty.KnittingPieceTransitionKe2PiecesProperties, KnittingPieceTransitionKe2PiecesProperties);
                    // break;
                case ConfigurationProperties.AutomaticClampAndCutMode:
                    // The three automatic clamp settings are separate cases, so changing the mode
                    // does not refresh the open row count item or the empty row and narrowing
                    // item.
                    UpdateToolTipInfo(ConfigurationProperties.AutomaticClampAndCutMode, AutomaticClampAndCutMode);
                    break;
                case ConfigurationProperties.AutomaticClampOpenRowCount:
                    UpdateToolTipInfo(ConfigurationProperties.AutomaticClampOpenRowCount, AutomaticClampOpenRowCount);
                    break;
                case ConfigurationProperties.IsAutomaticClampInEmptyRowAndNarrowing:
                    UpdateToolTipInfo(ConfigurationProperties.IsAutomaticClampInEmptyRowAndNarrowing, IsAutomaticClampInEmptyRowAndNarrowing);
                    break;
                // KwKnitToInterspace and SeparatePatternAreasInstruction map to same-named items.
                case ConfigurationProperties.KwKnitToInterspace:
                    UpdateToolTipInfo(ConfigurationProperties.KwKnitToInterspace, KwKnitToInterspace);
                    break;
                case ConfigurationProperties.SeparatePatternAreasInstruction:
                    UpdateToolTipInfo(ConfigurationProperties.SeparatePatternAreasInstruction, SeparatePatternAreasInstruction);
                    break;
                // The Value prefix of ValueNpjP and ValueNpjN is dropped on the item side, giving
                // NpjP and NpjN.
                case ConfigurationProperties.ValueNpjP:
                    UpdateToolTipInfo(ConfigurationProperties.ValueNpjP, NpjP);
                    break;
                case ConfigurationProperties.ValueNpjN:
                    UpdateToolTipInfo(ConfigurationProperties.ValueNpjN, NpjN);
                    break;
                // IsNPJCombineYarnCarriers keeps its name. YcCombineIncludeRowsWithCA below gains
                // an Is prefix on its item.
                case ConfigurationProperties.IsNPJCombineYarnCarriers:
                    UpdateToolTipInfo(ConfigurationProperties.IsNPJCombineYarnCarriers, IsNPJCombineYarnCarriers);
                    break;
                case ConfigurationProperties.YcCombineIncludeRowsWithCA:
                    UpdateToolTipInfo(ConfigurationProperties.YcCombineIncludeRowsWithCA, IsYcCombineIncludeRowsWithCA);
                    break;
                // The key is spelled SwitchOfFabriceSensorOnW0, while the item is
                // IsSwitchOffFabriceSensorOnW0. Match by the exact enum spelling.
                case ConfigurationProperties.SwitchOfFabriceSensorOnW0:
                    UpdateToolTipInfo(ConfigurationProperties.SwitchOfFabriceSensorOnW0, IsSwitchOffFabriceSensorOnW0);
                    break;
                // The instruction setting and the additional correction distance each refresh a
                // same-named item.
                case ConfigurationProperties.YcCombineInstruction:
                    UpdateToolTipInfo(ConfigurationProperties.YcCombineInstruction, YcCombineInstruction);
                    break;
                case ConfigurationProperties.AdditionalDistanceForYcCorrection:
                    UpdateToolTipInfo(ConfigurationProperties.AdditionalDistanceForYcCorrection, AdditionalDistanceForYcCorrection);
                    break;
                // The words are reordered on the item side: the key
                // KnittingInRackingShiftNeedleAction maps to
                // CanShiftNeedleActionWhileKnitInRacking.
                case ConfigurationProperties.KnittingInRackingShiftNeedleAction:
                    UpdateToolTipInfo(ConfigurationProperties.KnittingInRackingShiftNeedleAction, CanShiftNeedleActionWhileKnitInRacking);
                    break;
                // KnitTuckWithNonLoopSunkenTuck maps to an item of the same name.
                case ConfigurationProperties.KnitTuckWithNonLoopSunkenTuck:
                    UpdateToolTipInfo(ConfigurationProperties.KnitTuckWithNonLoopSunkenTuck, KnitTuckWithNonLoopSunkenTuck);
                    break;
                // The four border fixation settings, covering the multiple carriers switch, the
                // knitting element, the behaviour and the distance, each refresh only their own
                // item.
                case ConfigurationProperties.IsBorderFixationForMultipleYarnCarriersPerRow:
                    UpdateToolTipInfo(ConfigurationProperties.IsBorderFixationForMultipleYarnCarriersPerRow, IsBorderFixationForMultipleYarnCarriersPerRow);
                    break;
                case ConfigurationProperties.BorderFixationRightAndLeftKnittingElement:
                    UpdateToolTipInfo(ConfigurationProperties.BorderFixationRightAndLeftKnittingElement, BorderFixationRightAndLeftKnittingElement);
                    break;
                case ConfigurationProperties.BorderFixationBehaviour:
                    UpdateToolTipInfo(ConfigurationProperties.BorderFixationBehaviour, BorderFixationBehaviour);
                    break;
                case ConfigurationProperties.BorderFixationDistance:
                    UpdateToolTipInfo(ConfigurationProperties.BorderFixationDistance, BorderFixationDistance);
                    break;
                // IsLockYarnAreaFixationWeft keeps its name on the item side.
                case ConfigurationProperties.IsLockYarnAreaFixationWeft:
                    UpdateToolTipInfo(ConfigurationProperties.IsLockYarnAreaFixationWeft, IsLockYarnAreaFixationWeft);
                    break;
                // The three KwOpenMainTakeDown settings, covering the narrowing count, the method
                // and the waiting time in seconds, are independent cases with same-named items.
                case ConfigurationProperties.KwOpenMainTakeDownAfterNarrowingCount:
                    UpdateToolTipInfo(ConfigurationProperties.KwOpenMainTakeDownAfterNarrowingCount, KwOpenMainTakeDownAfterNarrowingCount);
                    break;
                case ConfigurationProperties.KwOpenMainTakeDownMethod:
                    UpdateToolTipInfo(ConfigurationProperties.KwOpenMainTakeDownMethod, KwOpenMainTakeDownMethod);
                    break;
                case ConfigurationProperties.KwOpenMainTakeDownWaitingTimeSeconds:
                    UpdateToolTipInfo(ConfigurationProperties.KwOpenMainTakeDownWaitingTimeSeconds, KwOpenMainTakeDownWaitingTimeSeconds);
                    break;
                // KwWideningCorrection gains an Is prefix on its item.
                case ConfigurationProperties.KwWideningCorrection:
                    UpdateToolTipInfo(ConfigurationProperties.KwWideningCorrection, IsKwWideningCorrection);
                    break;
                // The short Ylc keys map to long YarnLengthControl items. Each D-suffixed key goes
                // to the matching Description item as a separate case, so a change to a value
                // refreshes only the value's item and not its description.
                case ConfigurationProperties.YlcWm:
                    UpdateToolTipInfo(ConfigurationProperties.YlcWm, YarnLengthControlWorkingMode);
                    break;
                case ConfigurationProperties.YlcWmD:
                    UpdateToolTipInfo(ConfigurationProperties.YlcWmD, YarnLengthControlWorkingModeDescription);
                    break;
                case ConfigurationProperties.YlcCw:
                    UpdateToolTipInfo(ConfigurationProperties.YlcCw, YarnLengthControlCorrectionAllWheels);
                    break;
                case ConfigurationProperties.YlcCwD:
                    UpdateToolTipInfo(ConfigurationProperties.YlcCwD, YarnLengthControlCorrectionAllWheelsDescription);
                    break;
                // YlcMdr maps to the max deviation per row item, and YlcMdrD maps to its
                // description.
                case ConfigurationProperties.YlcMdr:
                    UpdateToolTipInfo(ConfigurationProperties.YlcMdr, YarnLengthControlMaxDeviationPerRow);
                    break;
                case ConfigurationProperties.YlcMdrD:
                    UpdateToolTipInfo(ConfigurationProperties.YlcMdrD, YarnLengthControlMaxDeviationPerRowDescription);
                    break;
                // YlcCo and YlcCoD map to the original correction item and its description.
                case ConfigurationProperties.YlcCo:
                    UpdateToolTipInfo(ConfigurationProperties.YlcCo, YarnLengthControlCorrectionOriginal);
                    break;
                case ConfigurationProperties.YlcCoD:
                    UpdateToolTipInfo(ConfigurationProperties.YlcCoD, YarnLengthControlCorrectionOriginalDescription);
                    break;
                // YlcMdo has two related keys: YlcMdoN, which maps to the ChangedNeedles item, and
                // YlcMdoD, which maps to the description. Each is refreshed only by its own case.
                case ConfigurationProperties.YlcMdo:
                    UpdateToolTipInfo(ConfigurationProperties.YlcMdo, YarnLengthControlMinDistanceOriginal);
                    break;
                case ConfigurationProperties.YlcMdoN:
                    UpdateToolTipInfo(ConfigurationProperties.YlcMdoN, YarnLengthControlMinDistanceOriginalChangedNeedles);
                    break;
                case ConfigurationProperties.YlcMdoD:
                    UpdateToolTipInfo(ConfigurationProperties.YlcMdoD, YarnLengthControlMinDistanceOriginalDescription);
                    break;
                // The upper-case key YDF maps to the item Ydf.
                case ConfigurationProperties.YDF:
                    UpdateToolTipInfo(ConfigurationProperties.YDF, Ydf);
                    break;
                // EqualizeRackingOnStroke gains a Do prefix. UseMiddleRacking and the single-bed
                // equalize setting keep their names.
                case ConfigurationProperties.EqualizeRackingOnStroke:
                    UpdateToolTipInfo(ConfigurationProperties.EqualizeRackingOnStroke, DoEqualizeRackingOnStroke);
                    break;
                case ConfigurationProperties.UseMiddleRacking:
                    UpdateToolTipInfo(ConfigurationProperties.UseMiddleRacking, UseMiddleRacking);
                    break;
                case ConfigurationProperties.EqualizeRackingOnStrokeInSingleBedKnitting:
                    UpdateToolTipInfo(ConfigurationProperties.EqualizeRackingOnStrokeInSingleBedKnitting, EqualizeRackingOnStrokeInSingleBedKnitting);
                    break;
                // Both stroke optimisation keys gain a Do prefix. YdOptimized becomes
                // DoOptimizeYd, with the words reversed.
                case ConfigurationProperties.OptimizeStrokeOnTechRun:
                    UpdateToolTipInfo(ConfigurationProperties.OptimizeStrokeOnTechRun, DoOptimizeStrokeOnTechRun);
                    break;
                case ConfigurationProperties.OptimizeStrokeOnSecondTechRun:
                    UpdateToolTipInfo(ConfigurationProperties.OptimizeStrokeOnSecondTechRun, DoOptimizeStrokeOnSecondTechRun);
                    break;
                case ConfigurationProperties.YdOptimized:
                    UpdateToolTipInfo(ConfigurationProperties.YdOptimized, DoOptimizeYd);
                    break;
                // The two Yd distance settings map to same-named items.
                case ConfigurationProperties.YdDistanceFirstYc:
                    UpdateToolTipInfo(ConfigurationProperties.YdDistanceFirstYc, YdDistanceFirstYc);
                    break;
                case ConfigurationProperties.YdDistanceYcStaggering:
                    UpdateToolTipInfo(ConfigurationProperties.YdDistanceYcStaggering, YdDistanceYcStaggering);
                    break;
                // The Ikat system split count and the float binding distance map to same-named
                // items.
                case ConfigurationProperties.IkatNeedleCountForSystemSplit:
                    UpdateToolTipInfo(ConfigurationProperties.IkatNeedleCountForSystemSplit, IkatNeedleCountForSystemSplit);
                    break;
                case ConfigurationProperties.FloatBindingDistance:
                    UpdateToolTipInfo(ConfigurationProperties.FloatBindingDistance, FloatBindingDistance);
                    break;
                // AllowOneNeedlePickUp maps to CanPickUpOneNeedle, which is reworded on the item
                // side.
                case ConfigurationProperties.AllowOneNeedlePickUp:
                    UpdateToolTipInfo(ConfigurationProperties.AllowOneNeedlePickUp, CanPickUpOneNeedle);
                    break;
                // All eight multi fabric piece settings map to same-named items. The plain and the
                // by-design distance and mode settings are separate cases, so a change to one
                // refreshes only that item.
                case ConfigurationProperties.IsMultiFabricPiecesActive:
                    UpdateToolTipInfo(ConfigurationProperties.IsMultiFabricPiecesActive, IsMultiFabricPiecesActive);
                    break;
                case ConfigurationProperties.MultiFabricPiecesNumberOfRepeats:
                    UpdateToolTipInfo(ConfigurationProperties.MultiFabricPiecesNumberOfRepeats, MultiFabricPiecesNumberOfRepeats);
                    break;
                case ConfigurationProperties.MultiFabricPiecesDistanceFromMiddleNeedles:
                    UpdateToolTipInfo(ConfigurationProperties.MultiFabricPiecesDistanceFromMiddleNeedles, MultiFabricPiecesDistanceFromMiddleNeedles);
                    break;
                case ConfigurationProperties.MultiFabricPiecesDistanceBetweenBordersNeedles:
                    UpdateToolTipInfo(ConfigurationProperties.MultiFabricPiecesDistanceBetweenBordersNeedles, MultiFabricPiecesDistanceBetweenBordersNeedles);
                    break;
                case ConfigurationProperties.MultiFabricPiecesByDesignDistanceFromMiddleNeedles:
                    UpdateToolTipInfo(ConfigurationProperties.MultiFabricPiecesByDesignDistanceFromMiddleNeedles, MultiFabricPiecesByDesignDistanceFromMiddleNeedles);
                    break;
                case ConfigurationProperties.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles:
                    UpdateToolTipInfo(ConfigurationProperties.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles, MultiFabricPiecesByDesignDistanceBetweenBordersNeedles);
                    break;
                case ConfigurationProperties.MultiFabricPiecesByDesignDistanceMode:
                    UpdateToolTipInfo(ConfigurationProperties.MultiFabricPiecesByDesignDistanceMode, MultiFabricPiecesByDesignDistanceMode);
                    break;
                case ConfigurationProperties.MultiFabricPiecesDistanceMode:
                    UpdateToolTipInfo(ConfigurationProperties.MultiFabricPiecesDistanceMode, MultiFabricPiecesDistanceMode);
                    break;
                // CuttedModuleFadeout maps to CuttedModuleFadeoutKind, which adds Kind. The
                // filling variant below keeps its name.
                case ConfigurationProperties.CuttedModuleFadeout:
                    UpdateToolTipInfo(ConfigurationProperties.CuttedModuleFadeout, CuttedModuleFadeoutKind);
                    break;
                case ConfigurationProperties.FillingCuttedModuleFadeout:
                    UpdateToolTipInfo(ConfigurationProperties.FillingCuttedModuleFadeout, FillingCuttedModuleFadeout);
                    break;
                // TakeDownInEmptyStrokes and IsWarpUsingSwinging map to same-named items.
                case ConfigurationProperties.TakeDownInEmptyStrokes:
                    UpdateToolTipInfo(ConfigurationProperties.TakeDownInEmptyStrokes, TakeDownInEmptyStrokes);
                    break;
                case ConfigurationProperties.IsWarpUsingSwinging:
                    UpdateToolTipInfo(ConfigurationProperties.IsWarpUsingSwinging, IsWarpUsingSwinging);
                    break;
                // The colour mode refreshes only its own item. Unlike the two colour keys above,
                // it does not refresh a ProtectionRow substitute.
                case ConfigurationProperties.ProtectionRowColorMode:
                    UpdateToolTipInfo(ConfigurationProperties.ProtectionRowColorMode, ProtectionRowColorMode);
                    break;
                // The size table settings map to same-named items: the on switch, the cycle and
                // the left and right corrections.
                case ConfigurationProperties.IsSizeTableCorrectionOn:
                    UpdateToolTipInfo(ConfigurationProperties.IsSizeTableCorrectionOn, IsSizeTableCorrectionOn);
                    break;
                case ConfigurationProperties.SizeTableCycle:
                    UpdateToolTipInfo(ConfigurationProperties.SizeTableCycle, SizeTableCycle);
                    break;
                case ConfigurationProperties.SizeTableCorrectionLeft:
                    UpdateToolTipInfo(ConfigurationProperties.SizeTableCorrectionLeft, SizeTableCorrectionLeft);
                    break;
                case ConfigurationProperties.SizeTableCorrectionRight:
                    UpdateToolTipInfo(ConfigurationProperties.SizeTableCorrectionRight, SizeTableCorrectionRight);
                    break;
                // The help counters are numbered 1 to 3 on each side, making six separate cases.
                // Each refreshes only its own item, so a change on the left never refreshes a
                // right counter.
                case ConfigurationProperties.SizeTableHelpCounterLeft1:
                    UpdateToolTipInfo(ConfigurationProperties.SizeTableHelpCounterLeft1, SizeTableHelpCounterLeft1);
                    break;
                case ConfigurationProperties.SizeTableHelpCounterLeft2:
                    UpdateToolTipInfo(ConfigurationProperties.SizeTableHelpCounterLeft2, SizeTableHelpCounterLeft2);
                    break;
                case ConfigurationProperties.SizeTableHelpCounterLeft3:
                    UpdateToolTipInfo(ConfigurationProperties.SizeTableHelpCounterLeft3, SizeTableHelpCounterLeft3);
                    break;
                case ConfigurationProperties.SizeTableHelpCounterRight1:
                    UpdateToolTipInfo(ConfigurationProperties.SizeTableHelpCounterRight1, SizeTableHelpCounterRight1);
                    break;
                case ConfigurationProperties.SizeTableHelpCounterRight2:
                    UpdateToolTipInfo(ConfigurationProperties.SizeTableHelpCounterRight2, SizeTableHelpCounterRight2);
                    break;
                // This is the last case of the switch. Any value after this point reaches no call
                // at all.
                case ConfigurationProperties.SizeTableHelpCounterRight3:
                    UpdateToolTipInfo(ConfigurationProperties.SizeTableHelpCounterRight3, SizeTableHelpCounterRight3);
                    break;
            }
        }
    }
}
