/*
 * Copies one single pattern, with everything it references, into a new order of another pattern
 * collection. Control runs in a fixed order: each shape used by a pending form is first resolved
 * in the target shape collection, sometimes after asking the user, and the result is recorded in
 * the shared _mappingSingleShapeKey field. After that, a target order and pattern are created, the
 * referenced table items are localized and the design content is copied. Module references are
 * remapped and the order and pattern tables are copied. Last, the pending forms are reattached
 * through that key mapping and machine-dependent data is recalculated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Windows;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Pattern;
using Phx.Components.UI.Dialogs.Recolor;
using Phx.Components.UI.Dialogs.Recolor.Models;
using Phx.Components.UI.WorkArea.Patterns;
using Phx.Components.UI.WorkArea.Patterns.Dialogs;
using Phx.Components.UI.WorkArea.Patterns.Document;
using Phx.Components.UI.WorkArea.Patterns.Enum;
using Phx.Components.UI.WorkArea.Patterns.Events;
using Phx.Components.UI.WorkArea.Patterns.LayerManager.AutomaticTransfer;
using Phx.Components.UI.WorkArea.Patterns.LayerManager.ConsistencyChecker;
using Phx.Components.UI.WorkArea.Patterns.Model;
using Phx.Components.UI.WorkArea.Patterns.Parameters;
using Phx.Components.UI.WorkArea.Patterns.ReX.Commands;
using Phx.Components.UI.WorkArea.Patterns.ReX.Commands.Patterns;
using Phx.Components.UI.WorkArea.Patterns.ReX.Events;
using Phx.Translation;

namespace Phx.Components.Business.Localizing
{
    internal partial class Localizer : ILocalizer
    {
        #region single pattern

        /// <summary>
        /// Localizes the specified sourceSinglePattern.
        /// Creates a clone of the specified <paramref name="sourceSinglePattern"/> in the specified <paramref name="targetCollection"/>
        /// and localizes all references to other pattern data.
        /// </summary>
        /// <param name="sourceSinglePattern">The single pattern to localize.</param>
        /// <param name="targetCollection">The pattern collection in which the target patterns should be generated.</param>
        public void LocalizeSinglePattern(ISinglePatternData sourceSinglePattern, IPatternCollection targetCollection)
        {
            // Every target table and collection used below is taken from the target collection's
            // pattern project, while source data is read through the source pattern's own project
            // and order.
            IPatternProjectData patternProjectTarget = targetCollection.PatternProject;
            var shapeCollectionTarget = patternProjectTarget.ShapeCollection;

            // Without a target shape collection nothing is done at all, so not even the yarn
            // database is copied.
            if (shapeCollectionTarget == null)
            {
                return;
            }

            // The path is built by plain string concatenation, so it only resolves when
            // WorkingDirectory already ends with a separator; an existing file in the target is
            // overwritten.
            if (File.Exists(sourceSinglePattern.PatternProject.WorkingDirectory + ApplicationSettings.Directories.LocalYarnDatabaseFilename))
            {
                File.Copy(sourceSinglePattern.PatternProject.WorkingDirectory + ApplicationSettings.Directories.LocalYarnDatabaseFilename, patternProjectTarget.WorkingDirectory + ApplicationSettings.Directories.LocalYarnDatabaseFilename, true);
            }
                
            // Resolved before the loops so the same service serves every pending form reattached
            // at the end of the method.
            var updatePendingFormService = DependencyInjectionFactory.GetInstance<IUpdatePendingFormService>();

            if (sourceSinglePattern.PendingForms.Count > 0)
            {
                // Iterates over a snapshot so the loop is not disturbed if PendingForms changes
                // while shapes are being localized.
                foreach (var pendingForm in sourceSinglePattern.PendingForms.ToList())
                {
                    // Shapes are matched by Id, not by key, and the target is searched again on
                    // every pass, so a shape added for an earlier pending form counts as present
                    // for later ones.
                    if (shapeCollectionTarget.GetSingleShapesOfAllGroups().All(singleShape => singleShape.Id != pendingForm.SingleShape.Id))
                    {
                        var addedShape = LocalizeShape(pendingForm.SingleShape, shapeCollectionTarget);
                        // Each branch must record a target key for the source shape key, because
                        // the reattach loop near the end indexes _mappingSingleShapeKey directly
                        // for every pending form.
                        _mappingSingleShapeKey[pendingForm.SingleShape.Key] = addedShape.Key;
                    }
                    else
                    {
                        // The target holds a shape with the same Id; the fabric piece name decides
                        // whether it is a different shape or possibly the same one.
                        var targetHasSameShape = shapeCollectionTarget.GetSingleShapesOfAllGroups().First(singleShape => singleShape.Id == pendingForm.SingleShape.Id);
                        if (targetHasSameShape.TableItemFabricPiece.Name != pendingForm.SingleShape.TableItemFabricPiece.Name)
                        {
                            // The clone gets a new identity so that localizing it adds a separate
                            // shape instead of colliding with the target shape of the same Id.
                            var cloneOfSingleShape = pendingForm.SingleShape.PhxClone();
                            cloneOfSingleShape.ChangeIdentity(null);

                            // Add to shape size of id
                            pendingForm.SingleShape.ShapeCollection.ShapeSizes.First(s => s.SingleShapes.Contains(pendingForm.SingleShape))
                                .AddSingleShape(cloneOfSingleShape);

                            var addedShape = LocalizeShape(cloneOfSingleShape, shapeCollectionTarget);
                            _mappingSingleShapeKey[pendingForm.SingleShape.Key] = addedShape.Key;
                        }
                        else
                        {
                            // Same Id and same fabric piece name: the user chooses whether to
                            // reuse the target shape (Yes), add a separate copy (No) or abort
                            // (Cancel).
                            var resultMsg = TranslationManager.Translation["Localizer_MsgBox_QuerySingleShape"];

                            MessageBoxResult result = PhxMessageBox.Show(resultMsg.ToString(), TranslationManager.Translation["Warning"].ToString(),
                                MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);

                            if (result == MessageBoxResult.Cancel)
                            {
                                // Cancel leaves the whole method before any order is created, but
                                // the yarn database copy and shapes localized for earlier pending
                                // forms stay in the target.
                                return;
                            }

                            if (result == MessageBoxResult.No)
                            {
                                // Unlike the clone branch, this changes the identity of the source
                                // shape itself, so the source pattern's shape is altered by the
                                // localization.
                                pendingForm.SingleShape.ChangeIdentity(null);
                                var addedShape = LocalizeShape(pendingForm.SingleShape, shapeCollectionTarget);
                                _mappingSingleShapeKey[pendingForm.SingleShape.Key] = addedShape.Key;
                            }
                            else
                            {
                                // Yes reuses the existing target shape, so no shape is added and
                                // the pending form will point at the target's own shape.
                                _mappingSingleShapeKey[pendingForm.SingleShape.Key] = targetHasSameShape.Key;
                            }
                        }
                    }
                }
            }

            var orderManagement = DependencyInjectionFactory.GetInstance<IOrderManagement>();
            // A fresh order is always created in the target collection, and the single pattern is
            // built with the source's needle and row counts. Those counts are what keep the anchor
            // row and column indices valid when pending forms are placed later.
            var targetOrder = orderManagement.CreateNewOrder(targetCollection);
            
            var targetSinglePattern = targetOrder.CreateSinglePattern(sourceSinglePattern.DesignState.NrOfNeedles, sourceSinglePattern.DesignState.NrOfRows);
            
            // The default control and needle data are set before the state items are localized, so
            // the target state starts from the source defaults.
            targetSinglePattern.DesignState.DefaultControlData.InitFrom(sourceSinglePattern.DesignState.DefaultControlData);
            targetSinglePattern.DesignState.DefaultNeedleData.InitFrom(sourceSinglePattern.DesignState.DefaultNeedleData, true);

            // Localizes the table items referenced by the source design state into the target
            // project; this happens before CopyContent, which copies the content that uses them.
            LocalizeItemsOfState(
                sourceSinglePattern.DesignState,
                sourceSinglePattern.PatternProject,
                targetCollection.PatternProject,
                targetSinglePattern);

            // Only when the machines' gauge ids differ is the target stitch length table patched
            // for the new gauge.
            if (sourceSinglePattern.Order.PatternCollection.MachineData.Attrib.Gauges.GaugeId != targetCollection.MachineData.Attrib.Gauges.GaugeId)
            {
                PatchStitchLengthForGauges.PatchStitchLengthTable(patternProjectTarget.TableStitchLength);
            }

            // The default front and rear colour indices and stitch length indices live in the
            // default needle data, so each of these four references is localized by its own call
            // with both pattern keys.
            LocalizeColorTableItem(sourceSinglePattern.PatternProject.TableColor, targetSinglePattern.PatternProject.TableColor, sourceSinglePattern.Key, targetSinglePattern.Key, sourceSinglePattern.DesignState.DefaultNeedleData.DefaultColorIndexFrontValue);
            LocalizeColorTableItem(sourceSinglePattern.PatternProject.TableColor, targetSinglePattern.PatternProject.TableColor, sourceSinglePattern.Key, targetSinglePattern.Key, sourceSinglePattern.DesignState.DefaultNeedleData.DefaultColorIndexRearValue);
            LocalizeStitchLengthTableItem(sourceSinglePattern.PatternProject.TableStitchLength, targetSinglePattern.PatternProject.TableStitchLength, sourceSinglePattern.Key, targetSinglePattern.Key, sourceSinglePattern.DesignState.DefaultNeedleData.DefaultStitchLengthIndexFrontValue);
            LocalizeStitchLengthTableItem(sourceSinglePattern.PatternProject.TableStitchLength, targetSinglePattern.PatternProject.TableStitchLength, sourceSinglePattern.Key, targetSinglePattern.Key, sourceSinglePattern.DesignState.DefaultNeedleData.DefaultStitchLengthIndexRearValue);

            // Design content is copied only after every referenced table item has been localized
            // into the target project.
            sourceSinglePattern.DesignState.CopyContent(
                targetSinglePattern.DesignState,
                true);

            // Recomputed after the copy so the used information reflects the content just copied.
            targetSinglePattern.DesignState.UpdateUsedInformation();
            targetSinglePattern.CountOfPiecesToKnit = sourceSinglePattern.CountOfPiecesToKnit;
            targetSinglePattern.Description = sourceSinglePattern.Description;
            targetSinglePattern.IsMasterSetup = sourceSinglePattern.IsMasterSetup;
            targetSinglePattern.KnittingTechnology = sourceSinglePattern.KnittingTechnology;
            targetSinglePattern.Name = sourceSinglePattern.Name;

            // A group key of 0 means the pattern belongs to no group, and then the target keeps
            // its default group.
            if (sourceSinglePattern.GroupKey.Key != 0)
            {
                targetSinglePattern.GroupKey = LocalizeSinglePatternGroupTableItem(sourceSinglePattern.PatternProject.TableSinglePatternGroup, targetSinglePattern.PatternProject.TableSinglePatternGroup, sourceSinglePattern.GroupKey);
            }

            // An Id or an empty value does not point into the source module collection and is
            // copied as it is. A key names a source module, which is localized into the target and
            // rebuilt from its unflagged key with the same knitting technology and mirror kind.
            if (sourceSinglePattern.PickingUpElementKeyOrId.IsId || sourceSinglePattern.PickingUpElementKeyOrId.IsEmpty)
            {
                targetSinglePattern.PickingUpElementKeyOrId = sourceSinglePattern.PickingUpElementKeyOrId;
            }
            else
            {
                var sourceModule = sourceSinglePattern.PatternProject.ModuleCollection.GetModuleRegionHost(sourceSinglePattern.PickingUpElementKeyOrId.Key);
                // If no module is found for the key, the target keeps whatever picking-up element
                // it was created with.
                if (sourceModule != null)
                {
                    LocalizeKnittingElement(sourceModule.Module, patternProjectTarget.ModuleCollection, out var targetModuleRegionHost);
                    targetSinglePattern.PickingUpElementKeyOrId = new UnionKeKeyOrId(targetModuleRegionHost.Module.Key.UnFlaggedKey, sourceSinglePattern.PickingUpElementKeyOrId.KnittingTechnology, sourceSinglePattern.PickingUpElementKeyOrId.MirrorKind);
                }
            }

            // These order and project tables are copied without key translation, unlike the module
            // references and the table items localized above.
            sourceSinglePattern.PatternProject.TableYarnToColorAssignment.CopyTo(targetSinglePattern.PatternProject.TableYarnToColorAssignment);

            sourceSinglePattern.Order.TableFournisseurGroup.CopyTo(targetOrder.TableFournisseurGroup);
            sourceSinglePattern.Order.TableMultiSystemYarnCarrier.CopyTo(targetOrder.TableMultiSystemYarnCarrier);
            sourceSinglePattern.Order.TablePlatingYarnCarrier.CopyTo(targetOrder.TablePlatingYarnCarrier);
            sourceSinglePattern.Order.TableYarnFeeding.CopyTo(targetOrder.TableYarnFeeding);
            sourceSinglePattern.Order.TableYcTrack.CopyTo(targetOrder.TableYcTrack);
            sourceSinglePattern.Order.TableTechnicColor.CopyTo(targetOrder.TableTechnicColor);
            sourceSinglePattern.Order.TableYc.CopyTo(targetOrder.TableYc);
            targetOrder.Description = sourceSinglePattern.Order.Description;
            targetOrder.IsRecolorSecureYarnInsertion = sourceSinglePattern.Order.IsRecolorSecureYarnInsertion;
            targetOrder.Name = sourceSinglePattern.Order.Name;

            sourceSinglePattern.PatternProject.ShapeCollection.Grading.TableStitchDensity.CopyTo(targetSinglePattern.PatternProject.ShapeCollection.Grading.TableStitchDensity);

            sourceSinglePattern.TableFormBorderColor.CopyTo(targetSinglePattern.TableFormBorderColor);
            sourceSinglePattern.TableFormMarks.CopyTo(targetSinglePattern.TableFormMarks);
            sourceSinglePattern.TableFormPiece.CopyTo(targetSinglePattern.TableFormPiece);

            // StartData is copied as a whole first; the three element references below are then
            // overwritten with localized module keys. Where a module lookup fails, the value
            // CopyTo wrote stays in place.
            sourceSinglePattern.StartData.CopyTo(targetSinglePattern.StartData);

            if (sourceSinglePattern.StartData.StartElementKeyOrId.IsKey)
            {
                var sourceModule = sourceSinglePattern.PatternProject.ModuleCollection.GetModuleRegionHost(sourceSinglePattern.StartData.StartElementKeyOrId.Key);
                if (sourceModule != null)
                {
                    LocalizeKnittingElement(sourceModule.Module, patternProjectTarget.ModuleCollection, out var targetModuleRegionHost);
                    targetSinglePattern.StartData.StartElementKeyOrId = new UnionKeKeyOrId(targetModuleRegionHost.Module.Key.UnFlaggedKey, sourceSinglePattern.StartData.StartElementKeyOrId.KnittingTechnology, sourceSinglePattern.StartData.StartElementKeyOrId.MirrorKind);
                }
            }

            if (sourceSinglePattern.StartData.DoublingElementKeyOrId.IsKey)
            {
                var sourceModule = sourceSinglePattern.PatternProject.ModuleCollection.GetModuleRegionHost(sourceSinglePattern.StartData.DoublingElementKeyOrId.Key);
                if (sourceModule != null)
                {
                    LocalizeKnittingElement(sourceModule.Module, patternProjectTarget.ModuleCollection, out var targetModuleRegionHost);
                    targetSinglePattern.StartData.DoublingElementKeyOrId = new UnionKeKeyOrId(targetModuleRegionHost.Module.Key.UnFlaggedKey, sourceSinglePattern.StartData.DoublingElementKeyOrId.KnittingTechnology, sourceSinglePattern.StartData.DoublingElementKeyOrId.MirrorKind);
                }
            }

            if (sourceSinglePattern.StartData.InverseDoublingElementKeyOrId.IsKey)
            {
                var sourceModule = sourceSinglePattern.PatternProject.ModuleCollection.GetModuleRegionHost(sourceSinglePattern.StartData.InverseDoublingElementKeyOrId.Key);
                if (sourceModule != null)
                {
                    LocalizeKnittingElement(sourceModule.Module, patternProjectTarget.ModuleCollection, out var targetModuleRegionHost);
                    targetSinglePattern.StartData.InverseDoublingElementKeyOrId = new UnionKeKeyOrId(targetModuleRegionHost.Module.Key.UnFlaggedKey, sourceSinglePattern.StartData.InverseDoublingElementKeyOrId.KnittingTechnology, sourceSinglePattern.StartData.InverseDoublingElementKeyOrId.MirrorKind);
                }
            }

            // Only properties returned by GetNoneInheritProperties are transferred. UnionKeKeyOrId
            // values get the same key, Id or empty handling as the picking-up element, and every
            // other value is set unchanged.
            foreach (ConfigurationProperties property in sourceSinglePattern.Configuration.GetNoneInheritProperties())
            {
                object value = sourceSinglePattern.Configuration.GetValue(property);
                if (value is UnionKeKeyOrId unionKeKeyOrId)
                {
                    if (unionKeKeyOrId.IsId || unionKeKeyOrId.IsEmpty)
                    {
                        targetSinglePattern.Configuration.SetValue(property, value);
                    }
                    else
                    {
                        var sourceModule = sourceSinglePattern.PatternProject.ModuleCollection.GetModuleRegionHost(unionKeKeyOrId.Key);
                        if (sourceModule != null)
                        {
                            LocalizeKnittingElement(sourceModule.Module, patternProjectTarget.ModuleCollection, out var targetModuleRegionHost);
                            targetSinglePattern.Configuration.SetValue(property, new UnionKeKeyOrId(targetModuleRegionHost.Module.Key.UnFlaggedKey, unionKeKeyOrId.KnittingTechnology, unionKeKeyOrId.MirrorKind));
                        }
                    }
                }
                else
                {
                    targetSinglePattern.Configuration.SetValue(property, value);
                }
            }

            // Runs over the source pending forms in their current order; every SingleShapeKey must
            // have a mapping entry from the first loop, or the indexer throws.
            foreach (var pendingForm in sourceSinglePattern.PendingForms)
            {
                var targetPendingFormData = targetSinglePattern.AttachFormForPending(_mappingSingleShapeKey[pendingForm.SingleShapeKey]);
                // The rasterize start data and pick-up flag come from the source form before the
                // form is placed and updated.
                targetPendingFormData.SetStartDataForRasterize(pendingForm.StartDataForRasterizeSource, pendingForm.StartDataForRasterize, pendingForm.PickupAfterPressOffForRasterize);

                int rowIndex = pendingForm.RowIndexOfAnchor;
                int columnIndex = pendingForm.ColumnIndexOfAnchor;
                // The anchor is carried over by row and column index, which the target state
                // resolves to its own row and column objects.
                targetPendingFormData.SetLocation(targetSinglePattern.DesignState.GetColumnByIndex(columnIndex), targetSinglePattern.DesignState.GetRowByIndex(rowIndex));
                // The last argument is true only for OneXOne technology, as the inline note says.
                updatePendingFormService.UpdateForm(targetPendingFormData.SingleShape, targetPendingFormData, targetPendingFormData.SinglePattern.KnittingTechnology == KnittingTechnology.OneXOne /* Rib: the parameter is is1x1Technic */);
            }

            // The start is only reworked when the source and target project kinds differ and the
            // target pattern has a start element.
            if (sourceSinglePattern.PatternProject.ProjectKind != patternProjectTarget.ProjectKind)
            {
                if (!targetSinglePattern.StartData.StartElementKeyOrId.IsEmpty)
                {
                    if (false /* patternProjectTarget.ProjectKind == PatternProjectKind.Default || patternProjectTarget.ProjectKind == PatternProjectKind.OpenWidth: other version */)
                    {
                        var tableCycles = targetSinglePattern.PatternProject.TableCycle;
                        var tableKey = Key16.Empty;
                        // The count gives the number of rows before the first row whose
                        // garment-doubling cycle has RSIndex 1 or 14, since TakeWhile stops at the first
                        // match. If no row matches, every row is counted and tableKey stays empty,
                        // so nothing is written.
                        var tempIndex = targetSinglePattern.DesignState.Rows.TakeWhile(row =>
                        {
                            foreach (var tableItem in row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys)
                            {
                                if (tableCycles[tableItem].RSIndex != 1 && tableCycles[tableItem].RSIndex != 14)
                                {
                                    continue;
                                }

                                tableKey = tableItem;
                                return false;
                            }

                            return true;
                        }).Count();
                        if (tempIndex == 0)
                        {
                            tempIndex = 5;
                        }

                        if (tableKey.Key != 0)
                        {
                            var refCycleData = targetSinglePattern.PatternProject.TableCycle[tableKey];
                            var nodeCycle = refCycleData.Nodes.FirstOrDefault(node => node.SinglePatternKey.Key == targetSinglePattern.Key.Key);
                            if (nodeCycle != null)
                            {
                                nodeCycle.Value = (ushort)tempIndex;
                            }
                            else
                            {
                                nodeCycle = refCycleData.CreateNode(targetSinglePattern.Key);
                                nodeCycle.Value = (ushort)tempIndex;
                                refCycleData.AddNode(nodeCycle);
                            }
                        }
                    }

                    // The start is removed and inserted again only for patterns without pending
                    // forms. A clone of StartData is passed so both calls work from a separate
                    // copy of the start data.
                    if (sourceSinglePattern.PendingForms.Count == 0)
                    {
                        var replaceStart = DependencyInjectionFactory.GetInstance<IReplaceStart>();
                        var cloneOfStart = targetSinglePattern.StartData.PhxClone();
                        replaceStart.RemoveStart(targetSinglePattern.DesignState, cloneOfStart.StartElementKeyOrId);
                        replaceStart.InsertStart(targetSinglePattern.DesignState, cloneOfStart);
                    }
                }
            }

            // After transfer to new project it can be the loading is still active, so set the loading off to calculate the machine dependencies
            IoStatus.IsLoadingOrCloningActive = false;
            // Recalculates the machine-dependent data of the new target order's yarn carrier
            // table.
            DependencyInjectionFactory.GetInstance<IMachineDataDependencies>().UpdateYcTableMachineDependentData(targetOrder, true);
        }

        #endregion
    }
}
