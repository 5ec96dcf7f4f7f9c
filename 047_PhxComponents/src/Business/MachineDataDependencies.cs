/*
 * Carries a pattern project over to another machine or gauge and keeps its machine-dependent data
 * consistent. ExchangeMachine is the main path: it reads what it needs from the current machine,
 * adjusts plating, presser foot, cam set and feed wheel data, calls SetMachineData, then rewrites
 * comb, clamp, multi-piece, gauge, intarsia, take-down, Sintral, carrier validity, needle bed
 * distance and jacquard data against the new attributes. Shared helpers such as
 * GetCountOfPossibleYc and IsValidForCurrentMachine judge each yarn carrier table entry against
 * the machine's track and clamp layout. User notices are MessageBoxMessage objects published
 * through EventAggregator rather than returned to the caller.
 */
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{
    /// <summary>
    /// Keeps no fields: every method works only on the project, collection and machine objects
    /// passed in and on services fetched from DependencyInjectionFactory at call time.
    /// </summary>
    internal class MachineDataDependencies : IMachineDataDependencies
    {
        /// <summary>
        /// Brings an already loaded project in line with its current machine. The comb and clamp
        /// settings are only checked when a pattern collection exists, while the Sintral reload
        /// always runs; ReloadSintralFunctions skips its own per-pattern clearing when the
        /// collection is null, so a project without one still gets its global function calls
        /// re-evaluated.
        /// </summary>
        public void UpdateMachineDependendData(IPatternProjectData patternProjectData)
        {
            if (patternProjectData.PatternCollection != null)
            {
                CheckAndSetCombAndClampConfigurationData(patternProjectData.PatternCollection);
            }

            ReloadSintralFunctions(patternProjectData);
        }

        /// <summary>
        /// Returns false only for a project with several pieces when the target machine has no
        /// comb. The carrier warnings are shown but do not block the change.
        /// (Other version: the checks run for the Template/Normal project kinds, which this version
        /// has not, so it returns true.)
        /// </summary>
        public bool CanChangeToMc(IPatternProjectData patternProjectData, IMachineData machineDataToChangeTo)
        {
            var result = true;
            if (false /* patternProjectData.ProjectKind is PatternProjectKind.Template or PatternProjectKind.Normal: other version, no such project kinds here */)
            {
                if (patternProjectData.PatternCollection != null)
                {
                    if (machineDataToChangeTo.Attrib.Comb.TypeId == CombType.CombNot && IsAnyMultiPieceKnittingPatternInProject(patternProjectData))
                    {
                        result = false;
                        var message = new MessageBoxMessage
                        {
                            Text = new Messages.MDD_McChangeWhileMstIsActiveTOMcWithoutCombMessage(null).Data.TranslatedMessage,
                            Title = TranslationManager.Translation["Error"].ToString()
                        };
                        EventAggregator.Publish(message);
                    }

                    foreach (var orderData in patternProjectData.PatternCollection.Orders)
                    {
                        var tableRefYc = orderData.TableYc;
                        var leftYcBasePositionCount = GetCountOfPossibleYc(true, machineDataToChangeTo, patternProjectData.PatternCollection.PatternConfiguration.UseClamp);
                        var rightYcBasePositionCount = GetCountOfPossibleYc(false, machineDataToChangeTo, patternProjectData.PatternCollection.PatternConfiguration.UseClamp);
                        foreach (var tableItemRefYc in tableRefYc)
                        {
                            if (tableItemRefYc.IsUsed && tableItemRefYc.Track != 0 && patternProjectData.UsedInformation.IsTableKeyUsed(TableKind.Yc, tableItemRefYc.Key) && !IsValidForCurrentMachine(patternProjectData.PatternCollection.MachineData, leftYcBasePositionCount, rightYcBasePositionCount, tableItemRefYc))
                            {
                                var ycCheckMessage = new MessageBoxMessage
                                {
                                    Text = new Messages.YCD_ChangeMcYarnCarrierCheckMessage($"{tableItemRefYc.Track}{tableItemRefYc.BasePosition.ToString()}", machineDataToChangeTo.Attrib.BaseData.TypeName, null).Data.TranslatedMessage,
                                    Title = TranslationManager.Translation["Warning"].ToString()
                                };
                                EventAggregator.Publish(ycCheckMessage);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Changes the project to newGaugeId and carries stitch length values over. Sub nodes of
        /// every stitch length item are always pruned; with keepStitchLengthValues the old-gauge Np
        /// and mm values are copied into the new-gauge entries of the main nodes, and sub nodes are
        /// rebuilt from a snapshot taken beforehand. Without it only the main nodes remain, holding
        /// whatever values the template change leaves.
        /// </summary>
        public void ChangeGauge(IPatternCollection patternCollection, byte newGaugeId, byte oldGaugeId, bool keepStitchLengthValues)
        {
            var patternProjectData = patternCollection.PatternProject;
            // Backup of the stitch length table keyed by Key16. It stays empty when
            // keepStitchLengthValues is false, which makes the restore block further down skip
            // itself through its Count check.
            var oldStitchLengthTable = new Dictionary<Key16, ITableItemRefStitchLength>();
            if (keepStitchLengthValues)
            {
                patternProjectData.TableStitchLength.ForEach(tableItemRefStitchLength =>
                {
                    // Snapshots are taken before ITemplateManager.ChangeGauge runs, so the restore
                    // step reads the old-gauge values from them rather than from the table that
                    // call works on. The indexer assignment means a repeated key keeps the last
                    // item.
                    oldStitchLengthTable[tableItemRefStitchLength.Key] = tableItemRefStitchLength.PhxClone();
                });
            }

            // Must run after the snapshot above and before the sub-node pruning below, because the
            // restore step checks ContainsKey against the table as this call leaves it.
            DependencyInjectionFactory.GetInstance<ITemplateManager>().ChangeGauge(patternProjectData, newGaugeId);

            // delete stitch length nodes
            foreach (var stitchLengthItem in patternProjectData.TableStitchLength)
            {
                // Every node except the main node is removed from each stitch length item. The
                // keys are collected with ToArray first because RemoveNode changes the Nodes
                // collection, which must not happen while the Where query is still enumerating it.
                foreach (var key in stitchLengthItem.Nodes.Where(tableItemRefNodeStitchLength => tableItemRefNodeStitchLength != stitchLengthItem.MainNode).Select(tableItemRefNodeStitchLength => tableItemRefNodeStitchLength.SinglePatternKey).ToArray())
                {
                    stitchLengthItem.RemoveNode(key);
                }
            }

            // The gauge id is set only after the template change and the node pruning. When called
            // from ExchangeMachine the id passed in was read from the already replaced machine
            // data, so this writes back the same value.
            patternCollection.MachineData.Attrib.Gauges.GaugeId = newGaugeId;

            // reset from backup table
            if (oldStitchLengthTable.Count > 0)
            {
                foreach (var oldItem in oldStitchLengthTable.Values)
                {
                    // Values are restored only for items that are still marked used for
                    // TableKind.StitchLength and still exist in the table after the template
                    // change; other snapshot entries are dropped.
                    if (patternProjectData.UsedInformation.IsTableKeyUsed(TableKind.StitchLength, oldItem.Key) && patternProjectData.TableStitchLength.ContainsKey(oldItem.Key))
                    {
                        // newItem is the new-gauge entry of the live main node, oldGaugeItem the
                        // old-gauge entry of the snapshot's main node. Both must exist for the
                        // copy; if either lookup yields null the main node keeps the value the
                        // template change gave it.
                        var newItem = patternProjectData.TableStitchLength[oldItem.Key].MainNode.GaugeNpMmValues.FirstOrDefault(npMmValue => npMmValue.GaugeId == newGaugeId);
                        var oldGaugeItem = oldStitchLengthTable[oldItem.Key].MainNode.GaugeNpMmValues.FirstOrDefault(npMmValue => npMmValue.GaugeId == oldGaugeId);
                        if (newItem != null && oldGaugeItem != null)
                        {
                            newItem.MmValue = oldGaugeItem.MmValue;
                            newItem.NpValue = oldGaugeItem.NpValue;
                        }

                        // check sub nodes
                        var stitchLength = patternProjectData.TableStitchLength[oldItem.Key];
                        // Sub nodes are read from the snapshot, because the live item has just
                        // lost all of them. Only sub nodes that had a value for the old gauge are
                        // rebuilt.
                        foreach (var nodeStitchLength in oldItem.Nodes.Where(nodeStitchLength => nodeStitchLength != oldItem.MainNode))
                        {
                            oldGaugeItem = nodeStitchLength.GaugeNpMmValues.FirstOrDefault(npMmValue => npMmValue.GaugeId == oldGaugeId);
                            if (oldGaugeItem != null)
                            {
                                // Each surviving sub node is recreated for the same single pattern
                                // key with one new-gauge entry holding the old mm and Np values.
                                // Example: snapshot sub nodes for patterns A and B, only A with a
                                // value for old gauge 5, new gauge 7: A gets a node with a gauge 7
                                // entry carrying its gauge 5 values, and B gets no node.
                                var newNodeItem = stitchLength.CreateNode(nodeStitchLength.SinglePatternKey);
                                stitchLength.AddNode(newNodeItem);
                                newItem = newNodeItem.CreateGaugeNpMmValue(newGaugeId);
                                newItem.MmValue = oldGaugeItem.MmValue;
                                newItem.NpValue = oldGaugeItem.NpValue;
                                newNodeItem.AddGaugeNpMmValue(newItem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Derives the project-level multi-fabric-piece distance settings from the current machine.
        /// When modeNewProject is true it also picks the distance modes; when false it leaves the
        /// modes alone and instead resets each single pattern's own value of every distance it just
        /// set, so the patterns inherit the new project value. Tandem machines with a comb in use
        /// get middle distances from the coupling width, all others a middle distance from the
        /// needle count.
        /// </summary>
        public void UpdateConfigurationMultiPieceKnitting(IPatternProjectData patternProjectData, bool modeNewProject)
        {
            // Without a pattern collection there is no configuration to update, so the method does
            // nothing.
            if (patternProjectData.PatternCollection == null)
            {
                return;
            }

            var mcData = patternProjectData.PatternCollection.MachineData;
            if (modeNewProject)
            {
                // Multi pieces are switched on only for an available and enabled tandem with a
                // comb in use; in the other branch IsMultiFabricPiecesActive keeps whatever value
                // it already has.
                if (mcData.Attrib.Tandem.IsAvailable && mcData.Attrib.Tandem.IsEnabled && patternProjectData.PatternCollection.PatternConfiguration.CombUsage != CombUsage.None)
                {
                    patternProjectData.PatternCollection.PatternConfiguration.MultiFabricPiecesDistanceMode = MultiFabricPieceDistanceMode.FromMiddleToMiddle;
                    patternProjectData.PatternCollection.PatternConfiguration.MultiFabricPiecesByDesignDistanceMode = MultiFabricPieceDistanceMode.FromMiddleToMiddle;
                    patternProjectData.PatternCollection.PatternConfiguration.IsMultiFabricPiecesActive = true;
                }
                else
                {
                    patternProjectData.PatternCollection.PatternConfiguration.MultiFabricPiecesDistanceMode = MultiFabricPieceDistanceMode.BetweenBorders;
                    patternProjectData.PatternCollection.PatternConfiguration.MultiFabricPiecesByDesignDistanceMode = MultiFabricPieceDistanceMode.BetweenBorders;
                }
            }

            // The border distance is four times the gauge density, truncated by the ushort cast; a
            // density of 3.3 gives 13.2 and is stored as 13 needles. The same value goes to the
            // normal and the by-design setting.
            patternProjectData.PatternCollection.PatternConfiguration.MultiFabricPiecesDistanceBetweenBordersNeedles = (ushort)(mcData.Attrib.Gauges.Density * 4.0);
            patternProjectData.PatternCollection.PatternConfiguration.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles = (ushort)(mcData.Attrib.Gauges.Density * 4.0);
            // For an existing project each single pattern drops its own value of the two border
            // distances and falls back to the project value set above; a new project skips this
            // step.
            if (!modeNewProject)
            {
                foreach (var orderData in patternProjectData.PatternCollection.Orders)
                {
                    orderData.SinglePatterns.ForEach(singlePattern => singlePattern.Configuration.ResetToParent(ConfigurationProperties.MultiFabricPiecesDistanceBetweenBordersNeedles));
                }
            }

            if (!modeNewProject)
            {
                foreach (var orderData in patternProjectData.PatternCollection.Orders)
                {
                    orderData.SinglePatterns.ForEach(singlePattern => singlePattern.Configuration.ResetToParent(ConfigurationProperties.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles));
                }
            }

            // The same tandem-and-comb test as in the new-project branch, evaluated again so that
            // existing projects follow it as well.
            if (mcData.Attrib.Tandem.IsAvailable && mcData.Attrib.Tandem.IsEnabled && patternProjectData.PatternCollection.PatternConfiguration.CombUsage != CombUsage.None)
            {
                // The middle distance is density times coupling width, truncated to ushort;
                // density 5 and coupling width 60 give 300.
                patternProjectData.PatternCollection.PatternConfiguration.MultiFabricPiecesDistanceFromMiddleNeedles = (ushort)(mcData.Attrib.Gauges.Density * mcData.Attrib.Tandem.CouplingWidth);
                if (!modeNewProject)
                {
                    foreach (var orderData in patternProjectData.PatternCollection.Orders)
                    {
                        orderData.SinglePatterns.ForEach(singlePattern => singlePattern.Configuration.ResetToParent(ConfigurationProperties.MultiFabricPiecesDistanceFromMiddleNeedles));
                    }
                }

                patternProjectData.PatternCollection.PatternConfiguration.MultiFabricPiecesByDesignDistanceFromMiddleNeedles = (ushort)(mcData.Attrib.Gauges.Density * mcData.Attrib.Tandem.CouplingWidth);
                if (!modeNewProject)
                {
                    foreach (var orderData in patternProjectData.PatternCollection.Orders)
                    {
                        orderData.SinglePatterns.ForEach(singlePattern => singlePattern.Configuration.ResetToParent(ConfigurationProperties.MultiFabricPiecesByDesignDistanceFromMiddleNeedles));
                    }
                }
            }
            else
            {
                // Without tandem and comb the middle distance is half the needle count plus one;
                // 300 needles give 151, and 301 needles also give 151 because the fraction is
                // dropped either by integer division or by the ushort cast.
                patternProjectData.PatternCollection.PatternConfiguration.MultiFabricPiecesDistanceFromMiddleNeedles = (ushort)((mcData.Attrib.Gauges.NeedleCount / 2) + 1);
                if (!modeNewProject)
                {
                    foreach (var orderData in patternProjectData.PatternCollection.Orders)
                    {
                        orderData.SinglePatterns.ForEach(singlePattern => singlePattern.Configuration.ResetToParent(ConfigurationProperties.MultiFabricPiecesDistanceFromMiddleNeedles));
                    }
                }

                patternProjectData.PatternCollection.PatternConfiguration.MultiFabricPiecesByDesignDistanceFromMiddleNeedles = (ushort)((mcData.Attrib.Gauges.NeedleCount / 2) + 1);
                if (!modeNewProject)
                {
                    foreach (var orderData in patternProjectData.PatternCollection.Orders)
                    {
                        orderData.SinglePatterns.ForEach(singlePattern => singlePattern.Configuration.ResetToParent(ConfigurationProperties.MultiFabricPiecesByDesignDistanceFromMiddleNeedles));
                    }
                }
            }
        }

        /// <summary>
        /// Re-evaluates the global Sintral function calls. It remembers which calls were active,
        /// unloads the table keys used by the calls that each single pattern refers to through
        /// SintralFunctionCombTheadKey and SintralFunctionKnittingPieceTransition, empties both
        /// keys, switches every call off and lets ISintralFunctions.UpdateGlobalFunction activate
        /// what applies. A warning is published only when the resulting set of active keys differs
        /// from the remembered one.
        /// </summary>
        private static void ReloadSintralFunctions([NotNull] IPatternProjectData patternProjectData)
        {
            var globalSintralFunctionCall = patternProjectData.TableGlobalSintralFunctionCall;
            var instance = DependencyInjectionFactory.GetInstance<ISintralFunctions>();

            // Store used MS/MST for the message
            var activeFunctionCall =
                globalSintralFunctionCall
                    .Where(functionCall => functionCall.IsActive)
                    .Select(functionCall => functionCall.Key)
                    .ToHashSet()
                ;

            // clear all Key16 from sintral function calls
            if (patternProjectData.PatternCollection != null)
            {
                // Pattern keys are cleared only when a collection exists; the global calls are
                // switched off and re-evaluated below in every case.
                foreach (var orderData in patternProjectData.PatternCollection.Orders)
                {
                    foreach (var singlePattern in orderData.SinglePatterns)
                    {
                        // clear from single patterns
                        var combTheadKey = globalSintralFunctionCall.FirstOrDefault(functionCall => functionCall.Key.Key == singlePattern.Configuration.SintralFunctionCombTheadKey.Key);
                        instance.UnloadSintralUsedTableKeys(combTheadKey);
                        // The key is emptied whether or not a matching call was found, so after
                        // this loop no single pattern refers to either function until something
                        // sets it again.
                        singlePattern.Configuration.SintralFunctionCombTheadKey = Key16.Empty;

                        var knittingPieceTransitionKey = globalSintralFunctionCall.FirstOrDefault(functionCall => functionCall.Key.Key == singlePattern.Configuration.SintralFunctionKnittingPieceTransition.Key);
                        instance.UnloadSintralUsedTableKeys(knittingPieceTransitionKey);
                        singlePattern.Configuration.SintralFunctionKnittingPieceTransition = Key16.Empty;
                    }
                }
            }

            ((IEnumerable<ITableItemRefGlobalSintralFunctionCall>)globalSintralFunctionCall).Where(functionCall => functionCall.IsActive).ForEach(functionCall => functionCall.IsActive = false);
            // Runs after every active call was switched off, so any call active afterwards was
            // activated here and the comparison below sees exactly the new result.
            instance.UpdateGlobalFunction(patternProjectData);

            // Check if different changes
            if (!globalSintralFunctionCall.Where(functionCall => functionCall.IsActive).Select(functionCall => functionCall.Key).ToHashSet().SetEquals(activeFunctionCall))
            {
                // Both sides are hash sets of keys, so order and repeats do not matter: active {3,
                // 7} before and {7, 3} after publish nothing, while {3, 7} before and {3} after
                // publish this warning.
                var reloadMessage = new MessageBoxMessage
                {
                    Text = new Messages.MDD_SintralFunctionsReloadedMessage(null).Data.TranslatedMessage,
                    Title = TranslationManager.Translation["Warning"].ToString()
                };
                EventAggregator.Publish(reloadMessage);
            }
        }

        /// <summary>
        /// Aligns the project's CombUsage and UseClamp with what the machine offers and warns once
        /// if anything changed. A comb counts as available for every comb type except CombNot and
        /// CombPseudoForBeltTakeDown.
        /// </summary>
        private static void CheckAndSetCombAndClampConfigurationData([NotNull] IPatternCollection patternCollection)
        {
            var isCombAvailable = patternCollection.MachineData.Attrib.Comb.TypeId is var t && t is not CombType.CombNot and not CombType.CombPseudoForBeltTakeDown;
            var isClampAvailable = patternCollection.MachineData.Attrib.Clamp.IsClampPossible;
            // && binds tighter than ||, so any one of three mismatches triggers the reset: a comb
            // is available but unused, no comb is available but CombUsage is Comb, or UseClamp
            // differs from IsClampPossible. A project using KnittingPieceTransition without an
            // available comb matches none of them and is left as it is.
            if (isCombAvailable && patternCollection.PatternConfiguration.CombUsage == CombUsage.None || !isCombAvailable && patternCollection.PatternConfiguration.CombUsage == CombUsage.Comb || patternCollection.PatternConfiguration.UseClamp != isClampAvailable)
            {
                // Both values are rewritten together even when only one mismatch was found: with
                // an available comb, CombUsage KnittingPieceTransition and only a clamp mismatch,
                // CombUsage also ends up as Comb.
                patternCollection.PatternConfiguration.CombUsage = isCombAvailable ? CombUsage.Comb : CombUsage.None;
                patternCollection.PatternConfiguration.UseClamp = patternCollection.MachineData.Attrib.Clamp.IsClampPossible;
                var message = new MessageBoxMessage
                {
                    Text = new Messages.MDD_CombAndClampDataChangedMessage(null).Data.TranslatedMessage,
                    Title = TranslationManager.Translation["Warning"].ToString()
                };
                EventAggregator.Publish(message);
            }
        }

        /// <summary>
        /// Only reports a change of the used clamp configuration id between the two machines; it
        /// modifies nothing and reuses the comb-and-clamp message.
        /// </summary>
        private static void CheckCombAndClampChanges([NotNull] IMachineData oldMachine, [NotNull] IMachineData newMachine)
        {
            if (oldMachine.Attrib.Clamp.UsedConfigId != newMachine.Attrib.Clamp.UsedConfigId)
            {
                var message = new MessageBoxMessage
                {
                    Text = new Messages.MDD_CombAndClampDataChangedMessage(null).Data.TranslatedMessage,
                    Title = TranslationManager.Translation["Warning"].ToString()
                };
                EventAggregator.Publish(message);
            }
        }

        /// <summary>
        /// Returns true only when ADF is removed and a yarn carrier device flag had to be replaced,
        /// which drives the plating warning (other version: no such flag here, so false).
        /// </summary>
        private static bool ExchangePlatingTableEntries([NotNull] IMachineData newMachineData, [NotNull] IPatternCollection patternCollection)
        {
            // The old machine is taken from the collection, so ExchangeMachine has to call this
            // before SetMachineData replaces it.
            var oldMachineData = patternCollection.MachineData;
            var result = false;
            // When the presser foot goes away (old type defined, new type Undefined), every
            // plating color entry drops its presser foot type; this step leaves result unchanged.
            if (oldMachineData.Attrib.System.PresserFootType != PresserFootType.Undefined && newMachineData.Attrib.System.PresserFootType == PresserFootType.Undefined)
            {
                foreach (var item in patternCollection.PatternProject.TablePlatingColor)
                {
                    if (item.PresserFootType != null)
                    {
                        item.PresserFootType = null;
                    }
                }
            }

            // This applies when moving from an EKC machine with a W or WK presser foot to any CPU
            // except OKC. Types above TypeW are capped to TypeW.
            // other version: PresserFootTypeKind holds no TypeW (the cap of the EKC W/WK presser foot types)
            // if (newMachineData.Attrib.BaseData.CPU != "OKC" && oldMachineData.Attrib.BaseData.CPU == "EKC" && oldMachineData.Attrib.System.PresserFootType is PresserFootType.TypeW or PresserFootType.TypeWK)
            // {
            //     foreach (var item in patternCollection.PatternProject.TablePlatingColor)
            //     {
            //         if (item.PresserFootType != null && item.PresserFootType.Value > PresserFootTypeKind.TypeW)
            //         {
            //             item.PresserFootType = PresserFootTypeKind.TypeW;
            //         }
            //     }
            // }

            // other version: WeftYarnFlags holds no laser safety test positions or yarn carrier device (the ADF weft flag exchange)
            // if (oldMachineData.Attrib.System.IsADF != newMachineData.Attrib.System.IsADF)
            // {
            //     if (newMachineData.Attrib.System.IsADF)
            //     {
            //         foreach (var item in patternCollection.PatternProject.TablePlatingColor)
            //         {
            //             // When ADF is gained, every laser safety test position in the enum range
            //             // becomes the yarn carrier device.
            //             if (item.WeftYarnFlags1 is >= WeftYarnFlags.LaserSafetyTestPositionNeedleside and <= WeftYarnFlags.LaserSafetyTestPositionCarriage)
            //             {
            //                 item.WeftYarnFlags1 = WeftYarnFlags.YarnCarrierDevice;
            //             }

            //             if (item.WeftYarnFlags2 is >= WeftYarnFlags.LaserSafetyTestPositionNeedleside and <= WeftYarnFlags.LaserSafetyTestPositionCarriage)
            //             {
            //                 item.WeftYarnFlags2 = WeftYarnFlags.YarnCarrierDevice;
            //             }

            //             if (item.WeftYarnFlags3 is >= WeftYarnFlags.LaserSafetyTestPositionNeedleside and <= WeftYarnFlags.LaserSafetyTestPositionCarriage)
            //             {
            //                 item.WeftYarnFlags3 = WeftYarnFlags.YarnCarrierDevice;
            //             }

            //             if (item.WeftYarnFlags4 is >= WeftYarnFlags.LaserSafetyTestPositionNeedleside and <= WeftYarnFlags.LaserSafetyTestPositionCarriage)
            //             {
            //                 item.WeftYarnFlags4 = WeftYarnFlags.YarnCarrierDevice;
            //             }

            //             if (item.WeftYarnFlags5 is >= WeftYarnFlags.LaserSafetyTestPositionNeedleside and <= WeftYarnFlags.LaserSafetyTestPositionCarriage)
            //             {
            //                 item.WeftYarnFlags5 = WeftYarnFlags.YarnCarrierDevice;
            //             }

            //             if (item.WeftYarnFlags6 is >= WeftYarnFlags.LaserSafetyTestPositionNeedleside and <= WeftYarnFlags.LaserSafetyTestPositionCarriage)
            //             {
            //                 item.WeftYarnFlags6 = WeftYarnFlags.YarnCarrierDevice;
            //             }

            //             if (item.WeftYarnFlags7 is >= WeftYarnFlags.LaserSafetyTestPositionNeedleside and <= WeftYarnFlags.LaserSafetyTestPositionCarriage)
            //             {
            //                 item.WeftYarnFlags7 = WeftYarnFlags.YarnCarrierDevice;
            //             }

            //             if (item.WeftYarnFlags8 is >= WeftYarnFlags.LaserSafetyTestPositionNeedleside and <= WeftYarnFlags.LaserSafetyTestPositionCarriage)
            //             {
            //                 item.WeftYarnFlags8 = WeftYarnFlags.YarnCarrierDevice;
            //             }
            //         }
            //     }
            //     else
            //     {
            //         foreach (var item in patternCollection.PatternProject.TablePlatingColor)
            //         {
            //             if (item.WeftYarnFlags1 == WeftYarnFlags.YarnCarrierDevice)
            //             {
            //                 item.WeftYarnFlags1 = WeftYarnFlags.LaserSafetyTestPositionCarriage;
            //                 result = true;
            //             }

            //             if (item.WeftYarnFlags2 == WeftYarnFlags.YarnCarrierDevice)
            //             {
            //                 item.WeftYarnFlags2 = WeftYarnFlags.LaserSafetyTestPositionCarriage;
            //                 result = true;
            //             }

            //             if (item.WeftYarnFlags3 == WeftYarnFlags.YarnCarrierDevice)
            //             {
            //                 item.WeftYarnFlags3 = WeftYarnFlags.LaserSafetyTestPositionCarriage;
            //                 result = true;
            //             }

            //             if (item.WeftYarnFlags4 == WeftYarnFlags.YarnCarrierDevice)
            //             {
            //                 item.WeftYarnFlags4 = WeftYarnFlags.LaserSafetyTestPositionCarriage;
            //                 result = true;
            //             }

            //             if (item.WeftYarnFlags5 == WeftYarnFlags.YarnCarrierDevice)
            //             {
            //                 item.WeftYarnFlags5 = WeftYarnFlags.LaserSafetyTestPositionCarriage;
            //                 result = true;
            //             }

            //             if (item.WeftYarnFlags6 == WeftYarnFlags.YarnCarrierDevice)
            //             {
            //                 item.WeftYarnFlags6 = WeftYarnFlags.LaserSafetyTestPositionCarriage;
            //                 result = true;
            //             }

            //             if (item.WeftYarnFlags7 == WeftYarnFlags.YarnCarrierDevice)
            //             {
            //                 item.WeftYarnFlags7 = WeftYarnFlags.LaserSafetyTestPositionCarriage;
            //                 result = true;
            //             }

            //             if (item.WeftYarnFlags8 == WeftYarnFlags.YarnCarrierDevice)
            //             {
            //                 item.WeftYarnFlags8 = WeftYarnFlags.LaserSafetyTestPositionCarriage;
            //                 result = true;
            //             }
            //         }
            //     }
            // }

            return result;
        }

        private static bool ExchangeWeftYarnFeedersInControlColumn([NotNull] IMachineData newMachineData, [NotNull] IPatternCollection patternCollection)
        {
            // On an ADF target, laser safety Ypi instructions become YarnCarrier0. On a non-ADF
            // target, YarnCarrier0 rows are reported as changed, but the instruction is written
            // back unchanged.
            // other version: YpiInstructionKind holds no laser safety test positions or YarnCarrier0 (the ADF weft feeder exchange)
            // bool ChangeWeftYcInRows(IReadOnlyList<IRowData> rows)
            // {
            //     var result = false;
            //     var isNewMcADF = newMachineData.Attrib.System.IsADF;
            //     foreach (var rowData in rows)
            //     {
            //         var ypi = rowData.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).GetWriteable();
            //         var isLaserSafetyUsed = isNewMcADF
            //             ? ypi.YpiInstruction is >= YpiInstructionKind.LaserSafetyTestPositionNeedleside and <= YpiInstructionKind.LaserSafetyTestPositionCarriage
            //             : ypi.YpiInstruction == YpiInstructionKind.YarnCarrier0;
            //         if (isLaserSafetyUsed)
            //         {
            //             ypi.SetYpiInstruction(YpiInstructionKind.YarnCarrier0);
            //             rowData.Set(ControlDataKind.Ypi, ypi);
            //             result = true;
            //         }
            //     }

            //     return result;
            // }

            var result = false;
            var isNewMcADF = newMachineData.Attrib.System.IsADF;
            // other version: YpiInstructionKind holds no laser safety test positions or YarnCarrier0 (the ADF weft feeder exchange)
            // if (patternCollection.MachineData.Attrib.System.IsADF != isNewMcADF)
            // {
            //     var projectData = patternCollection.PatternProject;
            //     foreach (var orderData in patternCollection.Orders)
            //     {
            //         foreach (var singlePatternData in orderData.SinglePatterns)
            //         {
            //             result |= ChangeWeftYcInRows(singlePatternData.DesignState.Rows);
            //         }
            //     }

            //     foreach (var colorArrangementData in projectData.ColorArrangementCollection.ColorArrangements)
            //     {
            //         result |= ChangeWeftYcInRows(colorArrangementData.StateData.Rows);
            //     }

            //     foreach (var key in projectData.ModuleCollection.ModuleKeys)
            //     {
            //         var moduleRegionHost = projectData.ModuleCollection.GetModuleRegionHost(key);
            //         if (moduleRegionHost != null)
            //         {
            //             // Modules and pattern elements are edited as copies. A copy is committed
            //             // and removed from edit mode only when a row actually changed.
            //             var moduleData = projectData.ModuleCollectionInEditMode.CreateCopyOfModule(moduleRegionHost.Module);
            //             if (moduleData != null && ChangeWeftYcInRows(moduleData.StateData.Rows))
            //             {
            //                 projectData.ModuleCollection.ReplaceModule(moduleData, true);
            //                 projectData.ModuleCollectionInEditMode.RemoveModule(moduleData);
            //                 result = true;
            //             }
            //         }
            //     }

            //     foreach (var key in projectData.PatternElementCollection.PatternElementKeys)
            //     {
            //         var patternElement = projectData.PatternElementCollection.GetPatternElement(key);
            //         if (patternElement != null)
            //         {
            //             var patternElementCopy = projectData.PatternElementCollectionInEditMode.CreateCopyOfPatternElement(patternElement);
            //             if (patternElementCopy != null && ChangeWeftYcInRows(patternElementCopy.StateData.Rows))
            //             {
            //                 projectData.PatternElementCollection.ReplacePatternElement(patternElementCopy, false);
            //                 projectData.PatternElementCollectionInEditMode.RemovePatternElement(patternElementCopy);
            //                 result = true;
            //             }
            //         }
            //     }
            // }

            return result;
        }

        /// <summary>
        /// Walks every design row of every single pattern when non-loop stitch or tuck support is
        /// lost. With removeNotSunkenTuck the KnitTuckWithNonLoopSunkenTuck flag of each pattern's
        /// configuration is cleared. For front and rear needles it scans the system modification
        /// entries whose bit 0 is set and stores a column back only when its modified flag is set.
        /// </summary>
        private void ExchangeNotSunkenData([NotNull] IPatternCollection patternCollection, bool removeNotSunkenStitch, bool removeNotSunkenTuck)
        {
            foreach (var orderData in patternCollection.Orders)
            {
                foreach (var singlePatternData in orderData.SinglePatterns)
                {
                    if (removeNotSunkenTuck)
                    {
                        singlePatternData.Configuration.KnitTuckWithNonLoopSunkenTuck = false;
                    }

                    foreach (var row in singlePatternData.DesignState.Rows)
                    {
                        // Edits are made on the writable form from GetWriteable and stored with
                        // row.Set after the loop.
                        var systemModificationFront = row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
                        var needleActionFrontPart = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                        var isSystemModificationFrontModified = false;
                        for (var index = 0; index < systemModificationFront.Length; index++)
                        {
                            if (((byte)systemModificationFront[index] & 0x01) != 0) // loop active
                            {
                                // other version: NeedleActionId holds no main/auxiliary function or sunken stitch actions
                                // switch (needleActionFrontPart[index])
                                // {
                                //     case NeedleActionId.MainFunctionBit0:
                                //     case NeedleActionId.AuxillaryFunctionBit0:
                                //     case NeedleActionId.StitchSunken:
                                //     {
                                //         if (removeNotSunkenStitch)
                                //         {
                                //             systemModificationFront[index] = SystemModificationKind.None;
                                //             isSystemModificationFrontModified = true;
                                //         }

                                //         break;
                                //     }

                                //     case NeedleActionId.MainFunction:
                                //     case NeedleActionId.AuxillaryFunction:
                                //     {
                                //         if (removeNotSunkenTuck)
                                //         {
                                //             systemModificationFront[index] = SystemModificationKind.None;
                                //             isSystemModificationFrontModified = true;
                                //         }

                                //         break;
                                //     }
                                // }
                            }
                        }

                        // The column is stored back only when at least one entry changed, so
                        // untouched rows are left as they were.
                        if (isSystemModificationFrontModified)
                        {
                            row.Set(NeedleDataKind.SystemModificationFront, systemModificationFront);
                        }

                        var systemModificationRear = row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();
                        var needleActionRearPart = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                        var isSystemModificationRearModified = false;
                        for (var index = 0; index < systemModificationRear.Length; index++)
                        {
                            if (((byte)systemModificationRear[index] & 0x01) != 0) // loop active
                            {
                                // other version: NeedleActionId holds no main/auxiliary function or sunken stitch actions
                                // switch (needleActionRearPart[index])
                                // {
                                //     case NeedleActionId.MainFunctionBit0:
                                //     case NeedleActionId.AuxillaryFunctionBit0:
                                //     case NeedleActionId.StitchSunken:
                                //     {
                                //         if (removeNotSunkenStitch)
                                //         {
                                //             systemModificationRear[index] = SystemModificationKind.None;
                                //             isSystemModificationRearModified = true;
                                //         }

                                //         break;
                                //     }

                                //     case NeedleActionId.MainFunction:
                                //     case NeedleActionId.AuxillaryFunction:
                                //     {
                                //         if (removeNotSunkenTuck)
                                //         {
                                //             systemModificationRear[index] = SystemModificationKind.None;
                                //             isSystemModificationRearModified = true;
                                //         }

                                //         break;
                                //     }
                                // }
                            }
                        }

                        if (isSystemModificationRearModified)
                        {
                            row.Set(NeedleDataKind.SystemModificationRear, systemModificationRear);
                        }

                        if (removeNotSunkenTuck)
                        {
                            var systemFunction = row.GetOrDefault<IControlDataSystemFunction>(ControlDataKind.SystemFunction).SystemFunction;
                            if (false /* systemFunction is SystemFunctionKind.NonLoopSunkenTuckKnitSEL or SystemFunctionKind.NonLoopSunkenTuckPatternTypeKN or SystemFunctionKind.NonLoopSunkenTuckSystemOff: other version, no such system functions here */)
                            {
                                row.Set(ControlDataKind.SystemFunction, (IControlDataBaseRw?)null);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns at once when either machine's presser foot type is Undefined. Otherwise, for any
        /// target type other than TypeWK, every design row whose PresserFootE entry is not
        /// automatic loses that entry through a null assignment, while automatic entries stay.
        /// </summary>
        private void ExchangePresserFootData([NotNull] IMachineData newMachineData, [NotNull] IPatternCollection patternCollection)
        {
            // Read before SetMachineData, like the plating exchange, because the test needs the
            // old machine's presser foot type.
            var oldMachineData = patternCollection.MachineData;
            if (oldMachineData.Attrib.System.PresserFootType == PresserFootType.Undefined || newMachineData.Attrib.System.PresserFootType == PresserFootType.Undefined)
            {
                return;
            }

            if (newMachineData.Attrib.System.PresserFootType != PresserFootType.TypeWK)
            {
                foreach (var orderData in patternCollection.Orders)
                {
                    foreach (var singlePatternData in orderData.SinglePatterns)
                    {
                        foreach (var row in singlePatternData.DesignState.Rows)
                        {
                            var presserFootPresserFootE = row.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE).GetWriteable();
                            if (!presserFootPresserFootE.IsAuto)
                            {
                                row.Set(ControlDataKind.PresserFootE, (IControlDataBaseRw?)null);
                            }
                        }
                    }
                }
            }

            // When leaving EKC, the system side is cleared and the presser foot types are capped
            // to TypeW for the W and E columns.
            // other version: PresserFootSystemSide holds no NotDefined and PresserFootTypeKind no TypeW (the side clear and the type cap of the EKC presser feet)
            // if (oldMachineData.Attrib.BaseData.CPU == "EKC" && newMachineData.Attrib.BaseData.CPU != "EKC")
            // {
            //     foreach (var orderData in patternCollection.Orders)
            //     {
            //         foreach (var singlePatternData in orderData.SinglePatterns)
            //         {
            //             foreach (var rowData in singlePatternData.DesignState.Rows)
            //             {
            //                 var presserFootPresserFootW = rowData.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW).GetWriteable();
            //                 var isModified = false;
            //                 if (presserFootPresserFootW.SystemSide is not null and not PresserFootSystemSide.NotDefined)
            //                 {
            //                     presserFootPresserFootW.SetSystemSide(PresserFootSystemSide.NotDefined);
            //                     isModified = true;
            //                 }

            //                 if (presserFootPresserFootW.PresserFootType != null && presserFootPresserFootW.PresserFootType > PresserFootTypeKind.TypeW)
            //                 {
            //                     presserFootPresserFootW.SetPresserFootType(PresserFootTypeKind.TypeW);
            //                     isModified = true;
            //                 }

            //                 if (isModified)
            //                 {
            //                     rowData.Set(ControlDataKind.PresserFootW, presserFootPresserFootW);
            //                 }

            //                 var presserFootPresserFootE = rowData.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE).GetWriteable();
            //                 isModified = false;
            //                 if (presserFootPresserFootE.SystemSide is not null and not PresserFootSystemSide.NotDefined)
            //                 {
            //                     presserFootPresserFootE.SetSystemSide(PresserFootSystemSide.NotDefined);
            //                     isModified = true;
            //                 }

            //                 if (presserFootPresserFootE.PresserFootType != null && presserFootPresserFootE.PresserFootType > PresserFootTypeKind.TypeW)
            //                 {
            //                     presserFootPresserFootE.SetPresserFootType(PresserFootTypeKind.TypeW);
            //                     isModified = true;
            //                 }

            //                 if (isModified)
            //                 {
            //                     rowData.Set(ControlDataKind.PresserFootE, presserFootPresserFootE);
            //                 }
            //             }
            //         }
            //     }
            // }
        }

        /// <summary>
        /// Reports whether any single pattern knits several pieces. The per-pattern tests run in
        /// order and stop at the first hit: more than one pending form, the multi-fabric-pieces
        /// flag, then the fabric piece count of the design state from ISetShapePartData. A project
        /// without a collection yields false.
        /// </summary>
        private static bool IsAnyMultiPieceKnittingPatternInProject([NotNull] IPatternProjectData patternProjectData)
        {
            if (patternProjectData.PatternCollection == null)
            {
                return false;
            }

            // Here we use a member "SetShapePartData" to easy use the code.
            // At any other position there has to be a big refactoring.
            // The "SetShapePartData" class is very specialized on handling the different needle shapes.
            var setShapePartData = DependencyInjectionFactory.GetInstance<ISetShapePartData>();
            foreach (var orderData in patternProjectData.PatternCollection.Orders)
            {
                foreach (var singlePattern in orderData.SinglePatterns)
                {
                    if (singlePattern.PendingForms.Count > 1)
                    {
                        return true;
                    }

                    if (singlePattern.Configuration.IsMultiFabricPiecesActive)
                    {
                        return true;
                    }

                    if (setShapePartData.GetFabricPieceCount(singlePattern.DesignState) > 1)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Switches the collection to newMachineData and adapts the project. Old-machine state
        /// (pre-selection, gauge id, tandem, system count, machine id, take-down, feed wheel,
        /// non-loop support) is captured first, and the plating and presser foot exchanges also
        /// read the old machine, so all of it must happen before SetMachineData; every step after
        /// that reads patternCollection.MachineData as the new machine. ChangeGauge then gets the
        /// new gauge id from that data and the old one captured here. Machine-id-dependent steps
        /// run only when DalranixMcId changes.
        /// </summary>
        public void ExchangeMachine(IPatternCollection patternCollection, IMachineData newMachineData, bool reloadFloatAndLockConfigData, bool keepStitchLengthValues)
        {
            // oldIsCms and newIsCms are true for machines with
            // NeedleSelectionType.WithPreSelection; only a change from false to true publishes a
            // message at the end.
            var oldIsCms = patternCollection.MachineData.Attrib.BaseData.NeedleSelection == NeedleSelectionType.WithPreSelection;
            var newIsCms = newMachineData.Attrib.BaseData.NeedleSelection == NeedleSelectionType.WithPreSelection;
            // Captured now because the gauge id read after SetMachineData is the new one, and
            // ChangeGauge needs both.
            var oldGaugeId = patternCollection.MachineData.Attrib.Gauges.GaugeId;
            // Tandem counts as active only when available and enabled; the new machine's value is
            // compared with this one after the exchange to decide whether the
            // SintralFunctionCombThead2PieceKey values are cleared.
            var oldIsTandem = patternCollection.MachineData.Attrib.Tandem.IsAvailable && patternCollection.MachineData.Attrib.Tandem.IsEnabled;
            var isSysCountChanged = patternCollection.MachineData.Attrib.System.SysCount != newMachineData.Attrib.System.SysCount;
            // isMcIdChanged gates the parameter table reload, the intarsia drive update, the yarn
            // carrier state step, the Sintral reload and the carrier validity refresh below.
            var isMcIdChanged = patternCollection.MachineData.Attrib.BaseData.DalranixMcId != newMachineData.Attrib.BaseData.DalranixMcId;
            var projectData = patternCollection.PatternProject;
            // A non-null result is the used carrier that blocks the exchange; the error names it
            // by track and base position, so track 3 at position L reads as "3L", and the method
            // returns before any project data is changed. CanChangeFromWWKToNewMc throws instead
            // when the project has no pattern collection.
            var canNotExchangeYc = CanChangeFromWWKToNewMc(projectData, newMachineData);
            if (canNotExchangeYc != null)
            {
                var message = new MessageBoxMessage
                {
                    Text = new Messages.YCD_ChangeMcYarnCarrierCheckMessage($"{canNotExchangeYc.Track}{canNotExchangeYc.BasePosition.ToString()}", newMachineData.Attrib.BaseData.TypeName, null).Data.TranslatedMessage,
                    Title = TranslationManager.Translation["Error"].ToString()
                };
                EventAggregator.Publish(message);
                return;
            }

            // handle table dependencies
            if (ExchangePlatingTableEntries(newMachineData, patternCollection))
            {
                // The warning depends only on the return value; the presser foot clearing inside
                // ExchangePlatingTableEntries happens either way.
                var message = new MessageBoxMessage
                {
                    Text = new Messages.MDD_PlatingYarnCarrierTypeChangedForPlatingColorMessage(null).Data.TranslatedMessage,
                    Title = TranslationManager.Translation["Warning"].ToString()
                };
                EventAggregator.Publish(message);
            }

            // control columns
            ExchangeWeftYarnFeedersInControlColumn(newMachineData, patternCollection);

            // presser foot data only in control column
            ExchangePresserFootData(newMachineData, patternCollection);

            // Compared while patternCollection.MachineData is still the old machine; the error
            // message for it is published only after all updates have run.
            var isAvailableTakeDownChanged = patternCollection.MachineData.Attrib.BandTakeDown.IsAvailable != newMachineData.Attrib.BandTakeDown.IsAvailable;
            // Despite its name, this compares DalranixMcId and so has the same value as
            // isMcIdChanged.
            var isGaugeIdChanged = patternCollection.MachineData.Attrib.BaseData.DalranixMcId != newMachineData.Attrib.BaseData.DalranixMcId;

            // Clamp changes are only reported here; the clamp setting itself is corrected after
            // SetMachineData.
            CheckCombAndClampChanges(patternCollection.MachineData, newMachineData);

            // Check if no non loop tuck is available for new machine and old one has any and remove it from design if necessary
            if (newMachineData.Attrib.System.HasNoneLoopTuck == OptionalAttrib.No && patternCollection.MachineData.Attrib.System.HasNoneLoopTuck == OptionalAttrib.Yes)
            {
                // remove from camset
                for (var sysIndex = 0; sysIndex < patternCollection.MachineData.Attrib.System.SysCount; sysIndex++)
                {
                    // Visits every system, both needle beds and both carriage directions; systems
                    // and beds are 1-based enum values, so index 0 maps to 1, while directions use
                    // 0 and 1 directly. With SysCount 3 that makes 12 checks. The non-loop tuck
                    // function is removed from the cam set of the machine data still attached to
                    // the collection.
                    for (var needleBedIndex = 0; needleBedIndex < 2; needleBedIndex++)
                    {
                        for (var directionIndex = 0; directionIndex < 2; directionIndex++)
                        {
                            if (patternCollection.MachineData.Attrib.CamFunction.HasCamFunction((IControlDataEnums.KnittingSystem)(sysIndex + 1), (IControlDataEnums.NeedleBed)(needleBedIndex + 1), (CarriageDirection)directionIndex, SysFunction.NonLoopSunkenTuck))
                            {
                                patternCollection.MachineData.Attrib.CamFunction.RemoveCamFunction((IControlDataEnums.KnittingSystem)(sysIndex + 1), (IControlDataEnums.NeedleBed)(needleBedIndex + 1), (CarriageDirection)directionIndex, SysFunction.NonLoopSunkenTuck);
                            }
                        }
                    }
                }
            }

            // Check if not sunken is available for new machine and old one has any and remove it from design if necessary
            if (newMachineData.Attrib.System.HasNoneLoopStitch == OptionalAttrib.No && patternCollection.MachineData.Attrib.System.HasNoneLoopStitch == OptionalAttrib.Yes)
            {
                // remove from camset
                for (var sysIndex = 0; sysIndex < patternCollection.MachineData.Attrib.System.SysCount; sysIndex++)
                {
                    // Same walk for the non-loop stitch function, run only when the new machine
                    // has none and the old one has it.
                    for (var needleBedIndex = 0; needleBedIndex < 2; needleBedIndex++)
                    {
                        for (var directionIndex = 0; directionIndex < 2; directionIndex++)
                        {
                            if (patternCollection.MachineData.Attrib.CamFunction.HasCamFunction((IControlDataEnums.KnittingSystem)(sysIndex + 1), (IControlDataEnums.NeedleBed)(needleBedIndex + 1), (CarriageDirection)directionIndex, SysFunction.NonLoopSunkenStitch))
                            {
                                patternCollection.MachineData.Attrib.CamFunction.RemoveCamFunction((IControlDataEnums.KnittingSystem)(sysIndex + 1), (IControlDataEnums.NeedleBed)(needleBedIndex + 1), (CarriageDirection)directionIndex, SysFunction.NonLoopSunkenStitch);
                            }
                        }
                    }
                }
            }

            // Unlike the cam set test, which needs the old value to be Yes, the design clean-up
            // runs whenever the old value is anything other than No, so an old value that is
            // neither Yes nor No still triggers it.
            var removeNotSunkenTuck =
                newMachineData.Attrib.System.HasNoneLoopTuck == OptionalAttrib.No &&
                patternCollection.MachineData.Attrib.System.HasNoneLoopTuck != OptionalAttrib.No;

            var removeNotSunkenStitch =
                newMachineData.Attrib.System.HasNoneLoopStitch == OptionalAttrib.No &&
                patternCollection.MachineData.Attrib.System.HasNoneLoopStitch != OptionalAttrib.No;

            // The scan over all design rows is skipped when neither function is lost.
            if (removeNotSunkenTuck || removeNotSunkenStitch)
            {
                ExchangeNotSunkenData(patternCollection, removeNotSunkenStitch, removeNotSunkenTuck);
            }

            // We need this code before the "MachineData.SetMachineData" statement. While setting this property
            // the FournisseurKindAttributeProperty will be removed from the reference table.
            var oldFeedWheel = FeedWheelType.None;
            // The first match wins in the fixed order Memminger_EFS_Serial, Memminger_EFS_CAN,
            // BTSR_CAN, LGL_CAN, so a machine with several of these is treated as having the first
            // one.
            if (patternCollection.MachineData.Attrib.FeedWheel.HasFeedWheelType(FeedWheelType.Memminger_EFS_Serial))
            {
                oldFeedWheel = FeedWheelType.Memminger_EFS_Serial;
            }
            else if (patternCollection.MachineData.Attrib.FeedWheel.HasFeedWheelType(FeedWheelType.Memminger_EFS_CAN))
            {
                oldFeedWheel = FeedWheelType.Memminger_EFS_CAN;
            }
            else if (patternCollection.MachineData.Attrib.FeedWheel.HasFeedWheelType(FeedWheelType.BTSR_CAN))
            {
                oldFeedWheel = FeedWheelType.BTSR_CAN;
            }
            else if (patternCollection.MachineData.Attrib.FeedWheel.HasFeedWheelType(FeedWheelType.LGL_CAN))
            {
                oldFeedWheel = FeedWheelType.LGL_CAN;
            }

            if (oldFeedWheel != FeedWheelType.None)
            {
                // The technology is switched only when the new machine cannot take the old feed
                // wheel type but does offer Memminger_EFS_CAN; if it offers neither, nothing is
                // changed here.
                if (!newMachineData.Attrib.FeedWheel.PossibleFeedWheelTypes().Contains(oldFeedWheel) && newMachineData.Attrib.FeedWheel.PossibleFeedWheelTypes().Contains(FeedWheelType.Memminger_EFS_CAN))
                {
                    var instance = DependencyInjectionFactory.GetInstance<IFournisseur>();
                    instance.ChangingFournisseurTechnology(patternCollection.PatternProject, FeedWheelType.None, FeedWheelType.Memminger_EFS_CAN);
                }
            }

            var instanceMeasuringWheel = DependencyInjectionFactory.GetInstance<IMeasuringWheelYlc>();
            // Unused entries of the yarn measure wheel table are removed before the machine is
            // switched.
            instanceMeasuringWheel.RemoveUnusedItemsInTableYarnMeasureWheel(patternCollection.PatternProject);

            // Only change mc because of default parameter handling in set property
            patternCollection.MachineData.SetMachineData(newMachineData);
            // Recomputes the multi-piece distances from the new machine; passing false also resets
            // every single pattern's own value of them.
            UpdateConfigurationMultiPieceKnitting(patternCollection.PatternProject, false);

            // Passing isMcIdChanged as reloadTemplates reloads the parameter tables only for a
            // different machine id; the warning appears when a yarn carrier type was reset.
            if (UpdateYcTableMachineDependentData(patternCollection.PatternProject, isMcIdChanged))
            {
                var message = new MessageBoxMessage
                {
                    Text = new Messages.MDD_YarnCarrierTypeChangedMessage(null).Data.TranslatedMessage,
                    Title = TranslationManager.Translation["Warning"].ToString()
                };
                EventAggregator.Publish(message);
            }

            if (isMcIdChanged)
            {
                var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
                // other version: ConfigurationProperties holds no float length / arrow (lock) settings to reload
                // if (reloadFloatAndLockConfigData)
                // {
                //     var templateConfig = templateManager.LoadTemplateConfiguration(patternCollection);
                //     if (templateConfig != null)
                //     {
                //         var configurationProperties = new[]
                //         {
                //             ConfigurationProperties.FloatLongMin,
                //             ConfigurationProperties.FloatLongMax,
                //             ConfigurationProperties.FloatLongNorm,
                //             ConfigurationProperties.ArrowHole,
                //             ConfigurationProperties.ArrowPointNormLock,
                //             ConfigurationProperties.ArrowLeft,
                //             ConfigurationProperties.ArrowRight
                //         };
                //         patternCollection.PatternConfiguration.CopyFrom(templateConfig, configurationProperties);
                //         configurationProperties = new[]
                //         {
                //             ConfigurationProperties.FloatLongMin,
                //             ConfigurationProperties.FloatLongMax,
                //             ConfigurationProperties.FloatLongNorm,
                //             ConfigurationProperties.ArrowLeft,
                //             ConfigurationProperties.ArrowRight
                //         };
                //         foreach (var orderData in patternCollection.Orders)
                //         {
                //             foreach (var singlePatternData in orderData.OrderedSinglePatterns)
                //             {
                //                 singlePatternData.Configuration.CopyFrom(templateConfig, configurationProperties);
                //             }
                //         }
                //     }
                // }
            }

            // From here on the new machine is read: without a comb CombUsage becomes None at
            // project level and each pattern's own value is reset so it inherits that.
            if (patternCollection.MachineData.Attrib.Comb.TypeId == CombType.CombNot && patternCollection.PatternConfiguration.CombUsage != CombUsage.None)
            {
                patternCollection.PatternConfiguration.CombUsage = CombUsage.None;
                foreach (var orderData in patternCollection.Orders)
                {
                    orderData.SinglePatterns.ForEach(singlePatternData => singlePatternData.Configuration.ResetToParent(ConfigurationProperties.CombUsage));
                }
            }

            // A clamp configuration with no positions on either side switches UseClamp off in the
            // same way.
            if (patternCollection.MachineData.Attrib.Clamp.UsedConfig.CountClampPosLeft == 0 && patternCollection.MachineData.Attrib.Clamp.UsedConfig.CountClampPosRight == 0 && patternCollection.PatternConfiguration.UseClamp)
            {
                patternCollection.PatternConfiguration.UseClamp = false;
                foreach (var orderData in patternCollection.Orders)
                {
                    orderData.SinglePatterns.ForEach(singlePatternData => singlePatternData.Configuration.ResetToParent(ConfigurationProperties.UseClamp));
                }
            }

            // Runs after the no-comb case, so a machine with CombNot never gets here. A pseudo
            // comb for belt take-down turns Comb into KnittingPieceTransition;
            // KnittingPieceTransition turns back into Comb only when the new comb is not the
            // pseudo type and the machine id changed. Both changes are made at project level only,
            // without resetting the patterns.
            if (patternCollection.PatternConfiguration.CombUsage != CombUsage.None)
            {
                if (patternCollection.PatternConfiguration.CombUsage == CombUsage.Comb && patternCollection.MachineData.Attrib.Comb.TypeId == CombType.CombPseudoForBeltTakeDown)
                {
                    patternCollection.PatternConfiguration.CombUsage = CombUsage.KnittingPieceTransition;
                }
                else if (patternCollection.PatternConfiguration.CombUsage == CombUsage.KnittingPieceTransition &&
                         patternCollection.MachineData.Attrib.Comb.TypeId != CombType.CombPseudoForBeltTakeDown &&
                         isGaugeIdChanged)
                {
                    patternCollection.PatternConfiguration.CombUsage = CombUsage.Comb;
                }
            }

            // other version: ConfigurationProperties holds no IsBeltOrBeltTakedown (no belt take-down flag in the configuration here)
            // switch (patternCollection.MachineData.Attrib.Comb.TypeId)
            // {
            //     case CombType.CombSpecialClass:
            //     case CombType.CombForBeltTakeDown:
            //     {
            //         patternCollection.PatternConfiguration.SetValue(ConfigurationProperties.IsBeltOrBeltTakedown, true);
            //         foreach (var orderData in patternCollection.Orders)
            //         {
            //             foreach (var singlePattern in orderData.SinglePatterns)
            //             {
            //                 singlePattern.Configuration.ResetToParent(ConfigurationProperties.IsBeltOrBeltTakedown);
            //             }
            //         }

            //         break;
            //     }

            //     default:
            //     {
            //         patternCollection.PatternConfiguration.SetValue(ConfigurationProperties.IsBeltOrBeltTakedown, false);
            //         foreach (var orderData in patternCollection.Orders)
            //         {
            //             foreach (var singlePattern in orderData.SinglePatterns)
            //             {
            //                 singlePattern.Configuration.ResetToParent(ConfigurationProperties.IsBeltOrBeltTakedown);
            //             }
            //         }

            //         break;
            //     }
            // }

            ChangeGauge(patternCollection, patternCollection.MachineData.Attrib.Gauges.GaugeId, oldGaugeId, keepStitchLengthValues);

            if (isMcIdChanged)
            {
                // The drive type is taken from the new machine and applied again, which also
                // converts Intarsia1 and Intarsia2 rows of every order's carrier table to match
                // it.
                ChangeIntarsiaYarnCarrierDrive(patternCollection, patternCollection.MachineData, patternCollection.MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType);
            }

            if (newMachineData.Attrib.BandTakeDown.IsAvailable)
            {
                // On a machine with band take-down, every take-down entry holding a direct value
                // is switched to the Index type and its WMFIndex is cleared.
                foreach (var tableItemRefTakeDownMain in patternCollection.PatternProject.TableTakeDownMain.Where(takeDownMain => takeDownMain.IsDirectValue))
                {
                    tableItemRefTakeDownMain.ItemType = TableItemTakeDownMainType.Index;
                    tableItemRefTakeDownMain.WMFIndex = null;
                }
            }

            // Published with an Error title when take-down availability changed, although the
            // exchange has already been carried out at this point.
            if (isAvailableTakeDownChanged)
            {
                var message = new MessageBoxMessage
                {
                    Text = new Messages.MDD_TakeDownTypeChangedMessage(null).Data.TranslatedMessage,
                    Title = TranslationManager.Translation["Error"].ToString()
                };
                EventAggregator.Publish(message);
            }

            if (isMcIdChanged)
            {
                SetYcStateToInvalidAndForceRecalculation(patternCollection.PatternProject, null);
            }

            // A tandem state change in either direction empties SintralFunctionCombThead2PieceKey
            // in every single pattern.
            if ((patternCollection.MachineData.Attrib.Tandem.IsAvailable && patternCollection.MachineData.Attrib.Tandem.IsEnabled) != oldIsTandem)
            {
                foreach (var orderData in patternCollection.Orders)
                {
                    foreach (var singlePatternData in orderData.SinglePatterns)
                    {
                        singlePatternData.Configuration.SintralFunctionCombThead2PieceKey = Key16.Empty;
                    }
                }
            }

            if (isMcIdChanged)
            {
                // Runs after the tandem keys were cleared; it empties the remaining Sintral keys
                // of every pattern before re-evaluating the global calls.
                ReloadSintralFunctions(patternCollection.PatternProject);
            }

            // Only a change from a machine without pre-selection to one with it publishes the
            // message; the opposite change is silent.
            if (!oldIsCms && newIsCms)
            {
                var message = new MessageBoxMessage
                {
                    Text = new Messages.MDD_McChangeFromCMStoBMSInfoMessage(null).Data.TranslatedMessage,
                    Title = TranslationManager.Translation["Warning"].ToString()
                };
                EventAggregator.Publish(message);
            }

            if (isMcIdChanged)
            {
                // Refreshes IsValidForCurrentMachine in the new machine's own carrier table, using
                // the project's clamp setting.
                UpdateYcTableMachineDependentDataForOwnMachine(patternCollection.MachineData);
            }

            // Needle bed distances are set only for machines with an adjustable gap and known
            // distances for the current gauge. Entries 1, 2 and 3 take the small, medium and large
            // comb gap times 100, split evenly front and rear; a gap of 3.25 gives 325 complete
            // and 162 front and rear, since the half is truncated by the ushort cast.
            if (patternCollection != null && patternCollection.MachineData.Attrib.BaseData.IsNeedleBedGapAdjustable)
            {
                var tmpNeedleBedDistances = patternCollection.MachineData.Attrib.BaseData.NeedlebedDistancesForCurrentGauge;
                if (tmpNeedleBedDistances != null)
                {
                    patternCollection.PatternProject.TableNeedleBedDistance[(Key16)1].DistanceComplete = (ushort)(tmpNeedleBedDistances.CombGapSmall * 100);
                    patternCollection.PatternProject.TableNeedleBedDistance[(Key16)1].DistanceFront = (ushort)((tmpNeedleBedDistances.CombGapSmall * 100) / 2);
                    patternCollection.PatternProject.TableNeedleBedDistance[(Key16)1].DistanceRear = (ushort)((tmpNeedleBedDistances.CombGapSmall * 100) / 2);

                    patternCollection.PatternProject.TableNeedleBedDistance[(Key16)2].DistanceComplete = (ushort)(tmpNeedleBedDistances.CombGapMedium * 100);
                    patternCollection.PatternProject.TableNeedleBedDistance[(Key16)2].DistanceFront = (ushort)((tmpNeedleBedDistances.CombGapMedium * 100) / 2);
                    patternCollection.PatternProject.TableNeedleBedDistance[(Key16)2].DistanceRear = (ushort)((tmpNeedleBedDistances.CombGapMedium * 100) / 2);

                    patternCollection.PatternProject.TableNeedleBedDistance[(Key16)3].DistanceComplete = (ushort)(tmpNeedleBedDistances.CombGapLarge * 100);
                    patternCollection.PatternProject.TableNeedleBedDistance[(Key16)3].DistanceFront = (ushort)((tmpNeedleBedDistances.CombGapLarge * 100) / 2);
                    patternCollection.PatternProject.TableNeedleBedDistance[(Key16)3].DistanceRear = (ushort)((tmpNeedleBedDistances.CombGapLarge * 100) / 2);
                }
            }

            if (isSysCountChanged)
            {
                // A different number of systems resets JacquardSystemWorkflow to 0 in every
                // jacquard table entry.
                foreach (var tableItemRefJacquard in patternCollection.PatternProject.TableJacquard)
                {
                    tableItemRefJacquard.JacquardSystemWorkflow = 0;
                }
            }
        }

        /// <summary>
        /// Sets the machine's intarsia drive type and converts carrier rows to the matching
        /// intarsia type: Intarsia1 rows become Intarsia2 for drive type 2, Intarsia2 rows become
        /// Intarsia1 for drive type 1. Rows already of the matching type and all other carrier
        /// types stay unchanged, and nothing is converted when the target type is missing from
        /// PossibleYcTypes.
        /// </summary>
        public void ChangeIntarsiaYarnCarrierDrive(IPatternCollection patternCollection, IMachineData machineData, IntarsiaYarnCarrierDriveType yarnCarrierDriveType)
        {
            machineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType = yarnCarrierDriveType;
            var intarsia1 = machineData.Attrib.SupportedYc.PossibleYcTypes.FirstOrDefault(x => x.YcType == YcType.Intarsia1);
            var intarsia2 = machineData.Attrib.SupportedYc.PossibleYcTypes.FirstOrDefault(x => x.YcType == YcType.Intarsia2);
            foreach (var orderData in patternCollection.Orders)
            {
                foreach (var tableRowYc in orderData.TableYc)
                {
                    if (tableRowYc.YarnCarrierType == YcType.Intarsia1 && yarnCarrierDriveType == IntarsiaYarnCarrierDriveType.IntarsiaYarnCarrierDriveType2)
                    {
                        if (intarsia2 != null)
                        {
                            // The cabinet width is twice the target type's width, so a width of 3
                            // stores 6. Both engaging widths take the target type's EngagingWidth,
                            // or 0 when it is null.
                            var newType = (int)intarsia2.Width * 2;
                            tableRowYc.SetTypeAndCabinetWidth(intarsia2.YcType, newType);
                            const short initialValue = 0;
                            tableRowYc.EngagingWidthRight = tableRowYc.EngagingWidthLeft = (short)(intarsia2.EngagingWidth ?? initialValue);
                        }
                    }
                    else if (tableRowYc.YarnCarrierType == YcType.Intarsia2 && yarnCarrierDriveType == IntarsiaYarnCarrierDriveType.IntarsiaYarnCarrierDriveType1)
                    {
                        if (intarsia1 != null)
                        {
                            // Same conversion in the other direction, sized from the Intarsia1
                            // entry.
                            var newType = (int)intarsia1.Width * 2;
                            tableRowYc.SetTypeAndCabinetWidth(intarsia1.YcType, newType);
                            const short initialValue = 0;
                            tableRowYc.EngagingWidthRight = tableRowYc.EngagingWidthLeft = (short)(intarsia1.EngagingWidth ?? initialValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the validity flag of every entry in the machine's own carrier table. The clamp
        /// counts as used per the attached collection's UseClamp; a machine without a collection
        /// counts it as used whenever a clamp is possible.
        /// </summary>
        public void UpdateYcTableMachineDependentDataForOwnMachine(IMachineData mc)
        {
            var useClamp = false;
            if (mc.PatternCollection != null)
            {
                useClamp = mc.PatternCollection.PatternConfiguration.UseClamp;
            }
            else if (mc.Attrib.Clamp.IsClampPossible)
            {
                useClamp = true;
            }

            // Left and right capacities are computed once and shared by all entries.
            var leftYcBasePositionCount = GetCountOfPossibleYc(true, mc, useClamp);
            var rightYcBasePositionCount = GetCountOfPossibleYc(false, mc, useClamp);
            foreach (var tableItemRefYc in mc.Attrib.BaseData.TableYc)
            {
                tableItemRefYc.IsValidForCurrentMachine = IsValidForCurrentMachine(mc, leftYcBasePositionCount, rightYcBasePositionCount, tableItemRefYc);
            }
        }

        /// <summary>
        /// Only Template and Normal projects are updated. The parameter tables are reloaded even
        /// for other kinds when reloadTemplates is set. Returns true when any carrier type was
        /// reset.
        /// (Other version: this version has no Template/Normal kinds, so only the parameter tables
        /// are reloaded.)
        /// </summary>
        public bool UpdateYcTableMachineDependentData(IPatternProjectData patternProjectData, bool reloadTemplates)
        {
            var result = false;
            if (false /* patternProjectData.ProjectKind is PatternProjectKind.Template or PatternProjectKind.Normal: other version, no such project kinds here */)
            {
                if (patternProjectData.PatternCollection != null)
                {
                    var clampAndMachineAttribute = new ClampAndMachineAttribute(patternProjectData.PatternCollection.MachineData, patternProjectData);
                    foreach (var orderData in patternProjectData.PatternCollection.Orders)
                    {
                        result |= UpdateYcTableMachineDependentData(orderData);
                    }

                    // update the table in machine attributes to display the special YCs in the Parameters tables
                    var leftYcBasePositionCount = GetCountOfPossibleYc(true, patternProjectData.PatternCollection.MachineData, patternProjectData.PatternCollection.PatternConfiguration.UseClamp);
                    var rightYcBasePositionCount = GetCountOfPossibleYc(false, patternProjectData.PatternCollection.MachineData, patternProjectData.PatternCollection.PatternConfiguration.UseClamp);
                    foreach (var tableItemRefYc in patternProjectData.PatternCollection.MachineData.Attrib.BaseData.TableYc)
                    {
                        tableItemRefYc.IsValidForCurrentMachine = IsValidForCurrentMachine(patternProjectData.PatternCollection.MachineData, leftYcBasePositionCount, rightYcBasePositionCount, tableItemRefYc);
                        result |= SetYcTypeIfInvalide(tableItemRefYc, clampAndMachineAttribute);
                    }
                }
            }

            if (reloadTemplates)
            {
                DependencyInjectionFactory.GetInstance<ITemplateManager>().ReloadParameterTablesForNewMachine(patternProjectData);
            }

            return result;
        }

        public bool UpdateYcTableMachineDependentData(IOrderData orderData, bool updatePatternConfiguration = true)
        {
            var result = false;

            if (false /* orderData.PatternProject.ProjectKind is PatternProjectKind.Template or PatternProjectKind.Normal: other version, no such project kinds here */)
            {
                if (orderData.PatternProject.PatternCollection != null)
                {
                    var clampAndMachineAttribute = new ClampAndMachineAttribute(orderData.PatternProject.PatternCollection.MachineData, orderData.PatternProject);

                    var leftYcBasePositionCount = GetCountOfPossibleYc(true, orderData.PatternCollection.MachineData, orderData.PatternCollection.PatternConfiguration.UseClamp);
                    var rightYcBasePositionCount = GetCountOfPossibleYc(false, orderData.PatternCollection.MachineData, orderData.PatternCollection.PatternConfiguration.UseClamp);

                    var tableRefYc = orderData.TableYc;
                    foreach (var tableItemRefYc in tableRefYc)
                    {
                        tableItemRefYc.IsValidForCurrentMachine = IsValidForCurrentMachine(orderData.PatternCollection.MachineData, leftYcBasePositionCount, rightYcBasePositionCount, tableItemRefYc);
                        result |= SetYcTypeIfInvalide(tableItemRefYc, clampAndMachineAttribute);
                    }

                    if (updatePatternConfiguration)
                    {
                        // BorderFixationBehaviour
                        if (orderData.PatternCollection.MachineData.Attrib.BandTakeDown.IsAvailable)
                        {
                            orderData.PatternCollection.PatternConfiguration.BorderFixationBehaviour = BorderFixationBehaviourKind.GlobalDefinedForAllYarnCarriers;
                            foreach (var tableItemRefYc in tableRefYc)
                            {
                                tableItemRefYc.BorderFixationRightKnittingElement = new UnionKeKeyOrId(Guid.Parse("76103FD9-6967-4EB8-A7FC-6EC47AE2A7BA")); // SNT_BL_KeName
                                tableItemRefYc.BorderFixationLeftKnittingElement = new UnionKeKeyOrId(Guid.Parse("76103FD9-6967-4EB8-A7FC-6EC47AE2A7BA")); // SNT_BL_KeName
                            }
                        }
                        else
                        {
                            orderData.PatternCollection.PatternConfiguration.BorderFixationBehaviour = BorderFixationBehaviourKind.None;
                            foreach (var tableItemRefYc in tableRefYc)
                            {
                                tableItemRefYc.BorderFixationRightKnittingElement = KeKey16.Empty;
                                tableItemRefYc.BorderFixationLeftKnittingElement = KeKey16.Empty;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Clears technic color assignments from the yarn carrier state of one single pattern. The
        /// state content is loaded if needed, each row's front yc definition keys are scanned,
        /// every needle holding a TechnicColor key has that key and its color index emptied, and
        /// the state is marked modified.
        /// </summary>
        public void SetYcStateToInvalidAndForceRecalculation(IPatternProjectData patternProjectData, ISinglePatternData? singlePatternDataToModify)
        {
            if (patternProjectData.PatternCollection == null)
            {
                return;
            }

            foreach (var orderData in patternProjectData.PatternCollection.Orders)
            {
                foreach (var singlePatternData in orderData.SinglePatterns)
                {
                    // Patterns are matched by equality with singlePatternDataToModify; every other
                    // pattern is skipped.
                    if (singlePatternDataToModify != singlePatternData)
                    {
                        continue;
                    }

                    if (singlePatternData.YcState != null)
                    {
                        // We have to check for used yarn carriers without color in ycstates.
                        var unloadYcState = false;
                        // Content is loaded here only when not loaded yet, and unloadYcState makes
                        // sure that only content loaded by this method is unloaded again at the
                        // end.
                        if (!singlePatternData.YcState.IsContentLoaded)
                        {
                            singlePatternData.YcState.LoadContent();
                            unloadYcState = true;
                        }

                        var nrOfNeedles = singlePatternData.YcState.NrOfNeedles;
                        for (var ycStateIndex = 0; ycStateIndex < singlePatternData.YcState.NrOfRows; ycStateIndex++)
                        {
                            var rawData = singlePatternData.YcState.GetRowByIndex(ycStateIndex);
                            // The keys reported by Occurrences are copied into a list before any
                            // column is edited.
                            var usedColors = ((IEnumerable<Key16>)rawData.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).Occurrences).ToList();
                            var modified = false;
                            INeedleDataYcDefinitionColorKeyFrontRw? frontDataYcDefinitionKey = null;
                            INeedleDataColorIndexFrontRw? frontDataColorIndex = null;
                            foreach (var usedColor in usedColors)
                            {
                                if (usedColor.GetTableColorType() == TableColorTypes.TechnicColor)
                                {
                                    modified = true;
                                    // The writable key and color index columns are created once
                                    // per row, at the first technic color, and reused for any
                                    // further technic colors in that row.
                                    if (frontDataYcDefinitionKey == null)
                                    {
                                        frontDataYcDefinitionKey = rawData.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
                                        frontDataColorIndex = rawData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                                    }

                                    // Every needle whose key equals the technic color loses both
                                    // its key and its color index. Example: keys 5, 5, 2, 9 with 5
                                    // a technic color become Empty, Empty, 2, 9.
                                    for (var ycIndex = 0; ycIndex < nrOfNeedles; ycIndex++)
                                    {
                                        if (frontDataYcDefinitionKey[ycIndex].Key == usedColor.Key)
                                        {
                                            frontDataYcDefinitionKey[ycIndex] = Key16.Empty;
                                            frontDataColorIndex[ycIndex] = Key16.Empty;
                                        }
                                    }
                                }
                            }

                            // Both columns are stored and the state is marked modified only for
                            // rows that held a technic color.
                            if (modified && frontDataYcDefinitionKey != null)
                            {
                                rawData.Set(NeedleDataKind.YcDefinitionColorKeyFront, frontDataYcDefinitionKey);
                                rawData.Set(NeedleDataKind.ColorIndexFront, frontDataColorIndex);
                                singlePatternData.YcState.SetModified();
                            }
                        }

                        if (unloadYcState)
                        {
                            singlePatternData.YcState.UnloadContent();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a carrier entry's track and base position fit the machine. The track
        /// must lie in 1 to CountYcTracks. LL needs a left capacity different from the track count,
        /// L and LL need a nonzero left capacity, and RR needs a right capacity above the track
        /// count; when that right capacity is not exactly twice the track count, only the middle
        /// tracks are valid for RR.
        /// </summary>
        private static bool IsValidForCurrentMachine([NotNull] IMachineData machineData, long leftYcBasePositionCount, long rightYcBasePositionCount, [NotNull] ITableItemRefYc item)
        {
            var attribItem = machineData.Attrib.Clamp.UsedConfig;
            // A side capacity equal to the track count rules out the outer position on that side.
            if (attribItem.CountYcTracks == leftYcBasePositionCount && item.BasePosition == BasePosition.LL)
            {
                return false;
            }

            if (attribItem.CountYcTracks == rightYcBasePositionCount && item.BasePosition == BasePosition.RR)
            {
                return false;
            }

            if (item.Track > attribItem.CountYcTracks || item.Track == 0)
            {
                return false;
            }

            if (item.BasePosition is BasePosition.L or BasePosition.LL)
            {
                if (leftYcBasePositionCount == 0)
                {
                    return false;
                }
            }

            if (item.BasePosition == BasePosition.RR && rightYcBasePositionCount <= attribItem.CountYcTracks)
            {
                return false;
            }

            // Example: 8 tracks and right capacity 12 give offset 4, half 2, so RR is valid for
            // tracks 3 to 6; with capacity 11 the offset is 3, half 1 by integer division, and
            // tracks 2 to 7 are valid. Capacity 16, twice the tracks, skips this test and leaves
            // tracks 1 to 8 valid.
            if (item.BasePosition == BasePosition.RR && rightYcBasePositionCount > attribItem.CountYcTracks && rightYcBasePositionCount != 2 * attribItem.CountYcTracks)
            {
                var offset = rightYcBasePositionCount - attribItem.CountYcTracks;
                if (item.Track <= offset / 2)
                {
                    return false;
                }

                if (item.Track > (attribItem.CountYcTracks - (offset / 2)))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Resets a carrier entry whose type does not fit the machine's IsYcTypeAutarc setting: on
        /// such a machine any type other than Autarkic, AutarcWarp1Inch, AutarcWarp2Inch and
        /// AutarcWarpHole, on other machines any of these four. A reset sets Automatic with cabinet
        /// width 0 and both engaging widths 0, and the method returns whether it reset. Example:
        /// Intarsia1 on an autarc machine is reset, and so is AutarcWarpHole on a machine without
        /// autarc carriers.
        /// </summary>
        private static bool SetYcTypeIfInvalide([NotNull] ITableItemRefYc item, [NotNull] ClampAndMachineAttribute clampAndMachineAttribute)
        {
            const short initialValue = 0;
            var result = false;
            var isAutarc = clampAndMachineAttribute.MachineData.Attrib.SupportedYc.IsYcTypeAutarc;

            if (isAutarc && item.YarnCarrierType != YcType.Autarkic && item.YarnCarrierType != YcType.AutarcWarp1Inch && item.YarnCarrierType != YcType.AutarcWarp2Inch && item.YarnCarrierType != YcType.AutarcWarpHole && true /* item.YarnCarrierType != YcType.None: other version, no such type here */) // #9081
            {
                result = true;
            }
            else if (!isAutarc && item.YarnCarrierType is YcType.Autarkic or YcType.AutarcWarp1Inch or YcType.AutarcWarp2Inch or YcType.AutarcWarpHole)
            {
                result = true;
            }

            if (result)
            {
                item.SetTypeAndCabinetWidth(YcType.Automatic, 0);
                item.EngagingWidthRight = item.EngagingWidthLeft = initialValue;
            }

            return result;
        }

        /// <summary>
        /// Returns how many carriers one side can hold. By default it is half of TrackCount times
        /// YcCountPerTrack, so 5 tracks with 3 carriers each give 15 / 2 = 7 by integer division.
        /// When the clamp is used and the configuration has any clamp position, the side's clamp
        /// position count is used instead: halved when only every second clamp is used (10
        /// positions give 5), otherwise the full count, or the count without supported clamps when
        /// CollectionClamp is false.
        /// </summary>
        private static long GetCountOfPossibleYc(bool leftSide, [NotNull] IMachineData machineData, bool clampUsed)
        {
            long result = machineData.Attrib.TrackYcConfig.TrackCount * machineData.Attrib.TrackYcConfig.YcCountPerTrack / 2;

            var clamp = machineData.Attrib.Clamp.UsedConfig;
            // With clamp use requested but no positions on either side, the track-based default
            // stays.
            if (clampUsed && (clamp.CountClampPosLeft + clamp.CountClampPosRight != 0))
            {
                if (leftSide)
                {
                    if (clamp.UseOnlyEverySecondClamp)
                    {
                        result = clamp.CountClampPosLeft / 2;
                    }
                    else
                    {
                        result = clamp.CountClampPosLeft;

                        // ReSharper disable once InvertIf
                        if (!clamp.CollectionClamp)
                        {
                            result = clamp.CountClampPosLeftWithoutSupportedClamps();
                        }
                    }
                }
                else
                {
                    if (clamp.UseOnlyEverySecondClamp)
                    {
                        result = clamp.CountClampPosRight / 2;
                    }
                    else
                    {
                        result = clamp.CountClampPosRight;

                        // ReSharper disable once InvertIf
                        if (!clamp.CollectionClamp)
                        {
                            result = clamp.CountClampPosRightWithoutSupportedClamps();
                        }
                    }
                }
            }

            return result;
        }

        [CanBeNull]
        private static ITableItemRefYc? CanChangeFromWWKToNewMc([NotNull] IPatternProjectData patternProjectData, [NotNull] IMachineData machineDataToChangeTo)
        {
            // Throws ArgumentNullException when the project has no pattern collection; in
            // ExchangeMachine this happens before any project data is changed.
            if (patternProjectData.PatternCollection == null)
            {
                throw new ArgumentNullException(nameof(patternProjectData));
            }

            var mcHasWWK = false; // patternProjectData.PatternCollection.MachineData.IsControlDataAvailable(ControlDataKind.YarnControl): other version, no yarn control data here
            var mcHaveNotWWK = true; // !machineDataToChangeTo.IsControlDataAvailable(ControlDataKind.YarnControl): other version, no yarn control data here
            if (mcHasWWK && mcHaveNotWWK)
            {
                // Loop throught all used yarn carriers and handle the wireless yc for a clear error message
                foreach (var orderData in patternProjectData.PatternCollection.Orders)
                {
                    foreach (var tableItemRefYc in orderData.TableYc)
                    {
                        if (tableItemRefYc.IsUsed && tableItemRefYc.Track != 0)
                        {
                            if (tableItemRefYc.YarnCarrierType is YcType.AutarcWarp1Inch or YcType.AutarcWarp2Inch or YcType.AutarcWarpHole)
                            {
                                return tableItemRefYc;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Carries a machine together with whether the project uses a comb and the effective left
        /// and right clamp counts; SetYcTypeIfInvalide reads its MachineData.
        /// </summary>
        internal class ClampAndMachineAttribute
        {
            public ClampAndMachineAttribute([NotNull] IMachineData machineData, [NotNull] IPatternProjectData patternProjectData)
            {
                MachineData = machineData;

                var useCheckingCombAndClampData = patternProjectData.PatternCollection?.PatternConfiguration;
                // Null-conditional access makes IsCombUsed false when the project has no
                // collection; KnittingPieceTransition also counts as not used.
                IsCombUsed = useCheckingCombAndClampData?.CombUsage == CombUsage.Comb;

                var mcAttribClampItem = machineData.Attrib.Clamp.UsedConfig;
                // Counts are halved when only every second clamp is used, with integer division,
                // so 7 positions give 3.
                LeftClampCount = mcAttribClampItem.UseOnlyEverySecondClamp ? mcAttribClampItem.CountClampPosLeft / 2 : mcAttribClampItem.CountClampPosLeft;
                RightClampCount = mcAttribClampItem.UseOnlyEverySecondClamp ? mcAttribClampItem.CountClampPosRight / 2 : mcAttribClampItem.CountClampPosRight;
            }

            [NotNull]
            public IMachineData MachineData { get; }

            public bool IsCombUsed { get; }

            public int LeftClampCount { get; }

            public int RightClampCount { get; }
        }
    }
}
