using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

// ReSharper disable MemberHidesStaticFromOuterClass

namespace Phx.Components.Business.Localizing
{
    /// <summary>
    /// Implements IDelocalizer. Every method runs synchronously and either mutates objects it has
    /// just created or the target objects passed in. Apart from the key map below, no state
    /// survives between calls.
    /// </summary>
    internal class Delocalizer : IDelocalizer
    {
        /// <summary>
        /// Maps the key a pattern element had when it was exported to the key the localizer
        /// actually gave it in the target collection. An entry is added only when the two differ.
        /// Only ExportFormDataToPatternElement reads the map, and it clears it at its start.
        /// Entries added by shape or knitting range exports therefore stay until the next form data
        /// export clears them.
        /// </summary>
        private readonly Dictionary<Key16, Key16> _mappingPatternElementKey = new Dictionary<Key16, Key16>();

        /// <summary>
        /// Builds a standalone copy of a color arrangement. The order is: create the arrangement,
        /// copy its content, bring along the referenced table items and row range marks, patch the
        /// stitch length table, then pull in the knitting elements of every jacquard item the copy
        /// uses. The source arrangement is only read, never changed.
        /// </summary>
        public void ExportColorArrangement(IColorArrangementData localCA, out IColorArrangementData newCA)
        {
            // A fresh instance from the container. Its own PatternProject receives every table
            // item and knitting element exported below.
            newCA = DependencyInjectionFactory.GetInstance<IColorArrangementData>();
            // Create must run before CopyTo so that the new state already has the source's needle
            // and row dimensions to copy into.
            newCA.Create(localCA.StateData.NrOfNeedles, localCA.StateData.NrOfRows);
            localCA.CopyTo(newCA);
            // Refreshes the used information right after the copy, so it reflects the copied rows
            // before any tables are added.
            newCA.StateData.UpdateUsedInformation();

            // Table items are read from the source project and keyed by the source state's rows,
            // but written into the new project. The keys stay unchanged, so the copied rows keep
            // pointing at valid items.
            ExportTablesOfStateData(localCA.PatternProject, newCA.PatternProject, localCA.StateData);

            // Row range marks are copied into the new arrangement's own table. This happens after
            // the state tables are in place and before the stitch length patch.
            localCA.TableRowRangeMark.CopyTo(newCA.TableRowRangeMark);

            // Runs only after the stitch length items have been copied in, so the patch also
            // covers the items just exported.
            PatchStitchLengthForGauges.PatchStitchLengthTable(newCA.PatternProject.TableStitchLength);
            // Refreshed a second time, because the jacquard loop below asks newCA.UsedInformation
            // which jacquard keys are in use after the tables were copied and patched.
            newCA.StateData.UpdateUsedInformation();

            // Knitting elements are looked up in the source project and created in the new
            // project's module collection.
            var sourceKeCollection = localCA.PatternProject.ModuleCollection;
            var targetKeCollection = newCA.PatternProject.ModuleCollection;
            // Iterates the new project's jacquard table. It holds only the jacquard items that
            // ExportTablesOfStateData copied in, because no other path fills it here.
            foreach (var jacquardItem in newCA.PatternProject.TableJacquard)
            {
                // Only jacquard items the copied arrangement really uses get their knitting
                // elements exported. A jacquard item present in the table but unused by any row is
                // skipped.
                if (newCA.UsedInformation.IsTableKeyUsed(TableKind.Jacquard, jacquardItem.Key))
                {
                    ExportJacquardKEs(jacquardItem, sourceKeCollection, targetKeCollection);
                }
            }
        }

        /// <summary>
        /// Exports the module behind a region host from the source project, then lets the localizer
        /// insert that copy into the target module collection. This is the single path by which
        /// knitting elements reach a target in this class.
        /// </summary>
        private void ExportKnittingElementAndImportNewTarget(
            IModuleRegionHost host,
            IModuleCollection targetKeCollection)
        {
            // The overload taking a host simply forwards host.Module. The resulting copy has its
            // own project, which holds the tables the module references.
            ExportKnittingElement(
                host,
                out IModuleData exportedModuleData);

            // The localizer is resolved on every call. Its out value, the element as stored in the
            // target, is not read here.
            DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(
                exportedModuleData,
                targetKeCollection,
                out var newKnittingElement);
        }


        /// <summary>
        /// Exports a color arrangement with all its dependencies and localizes the copy into the
        /// target collection under the source arrangement's key.
        /// </summary>
        private void ExportColorArrangementAndImportNewTarget(
            IColorArrangementData ca,
            IColorArrangementCollection targetCaCollection)
        {
            ExportColorArrangement(
                ca,
                out IColorArrangementData exportedModuleData);

            // The key is set explicitly on the copy before localizing. That way the localizer
            // receives the key that the referencing rows in the target use.
            exportedModuleData.Key = ca.Key;

            DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeColorArrangement(
                exportedModuleData,
                targetCaCollection,
                out var newColorArrangement,
                true);
        }


        /// <summary>
        /// Counterpart for module arrangements. It exports the arrangement with its knitting
        /// elements, restores the source key on the copy and localizes it into the target module
        /// arrangement collection.
        /// </summary>
        private void ExportModuleArrangementAndImportNewTarget(
            IModuleArrangementData ma,
            IModuleArrangementCollection targetMaCollection)
        {
            ExportModuleArrangement(
                ma,
                out IModuleArrangementData exportedModuleData);

            // As with color arrangements, the copy is given the source key so that the rows
            // referring to it stay valid after localizing.
            exportedModuleData.Key = ma.Key;

            DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeModuleArrangement(
                exportedModuleData,
                targetMaCollection,
                out var newModuleArrangement,
                true);
        }


        /// <summary>
        /// Exports a pattern element and localizes it into the target collection. If the localizer
        /// stores it under a key other than the source key, the pair is recorded in
        /// _mappingPatternElementKey.
        /// </summary>
        private void ExportPatternElementAndImportNewTarget(
            IPatternElementData patternElement,
            IPatternElementCollection targetPeCollection)
        {
            // ExportPatternElement ends by setting the copy's key to Key16.Empty.
            ExportPatternElement(
                patternElement,
                out IPatternElementData exportedPatternElementData);

            // This line restores the source key. Without it, the comparison below would compare
            // the localizer's key against the empty key and record a mapping from empty.
            exportedPatternElementData.Key = patternElement.Key;

            DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizePatternElement(
                exportedPatternElementData,
                targetPeCollection,
                out var newPatternElementData,
                true);

            // Compares the raw key values. For example, if the element was exported as 5 and the
            // localizer stored it as 9, the map gets 5 → 9. If the stored key stays 5, nothing is
            // recorded.
            if (newPatternElementData.Key.Key != exportedPatternElementData.Key.Key)
            {
                // Indexer assignment, so a second export of the same source key overwrites the
                // earlier target key instead of throwing.
                _mappingPatternElementKey[exportedPatternElementData.Key] = newPatternElementData.Key;
            }
        }

        /// <summary>
        /// Copies the form data of a raster into a target pattern element. First, the form border
        /// color and form mark items that the source rows reference are copied from the presenter's
        /// tables. Then the knitting elements, pattern elements, stitch lengths and form pieces
        /// that each border color item needs are brought over. Next, fadeout references to pattern
        /// elements that were stored under new keys are rewritten. Finally, the form mark items get
        /// their dependencies. State rows come from sourcePatternElement, while the form table
        /// items come from sourceRasterFormDataTablePresenter.
        /// </summary>
        public void ExportFormDataToPatternElement(
            IPatternElementData sourcePatternElement,
            IPatternElementData targetPatternElement,
            IFormDataTablePresenter sourceRasterFormDataTablePresenter)
        {
            _mappingPatternElementKey.Clear();
            // Fills the target's form border color and form mark tables first. The loops below
            // iterate those target tables, so they see both the items just added and any items
            // that were already there.
            ExportFormDataTablesOfStateData(
                sourcePatternElement,
                targetPatternElement,
                sourceRasterFormDataTablePresenter);

            // Each border color item may point at elements that exist only in the source project.
            // These are created in the target project before any keys are remapped.
            foreach (var formBorderColorItem in targetPatternElement.TableFormBorderColor)
            {
                // This call may add entries to _mappingPatternElementKey through
                // ExportPatternElementAndImportNewTarget. The remap step below depends on it
                // having run for every item.
                ExportFormBorderColorItem(
                    formBorderColorItem,
                    sourcePatternElement.PatternProject,
                    targetPatternElement.PatternProject);

                // An item with an empty form piece key has no form piece to copy.
                if (formBorderColorItem.FormPieceKey.Key != Key16.Empty.Key)
                {
                    // The form piece is taken from the presenter's table, not from the source
                    // element, and goes into the target element's own form piece table.
                    ExportTableItem(
                        sourceRasterFormDataTablePresenter.TableFormPiece,
                        targetPatternElement.TableFormPiece,
                        formBorderColorItem.FormPieceKey);
                }
            }

            // Pattern elements the localizer stored under a new key leave stale fadeout references
            // in the form border colors; they are rewritten here. The map lives on the instance
            // and is cleared at the start of each call, so only mappings from this call are
            // applied.
            if (_mappingPatternElementKey.Any())
            {
                // All affected items are collected for every mapping before any key is changed.
                // With the map {5 → 9, 9 → 12}, items that held 5 end up at 9 and items that held
                // 9 end up at 12. An item moved from 5 to 9 is not moved again to 12, because it
                // was not in the list collected for 9.
                var formBorderColorItemsOfFadeoutPatternElementKey =
                    new Dictionary<Key16, ITableItemRefFormBorderColor[]>();

                foreach (var pair in this._mappingPatternElementKey)
                {
                    // Matching uses the raw value of the fadeout reference's key. ToArray fixes
                    // each list before the rewriting loop starts.
                    formBorderColorItemsOfFadeoutPatternElementKey[pair.Key] =
                        targetPatternElement.TableFormBorderColor
                            .Where(tableItemRefFormBorderColor => tableItemRefFormBorderColor
                                                                          .FadeoutPatternElementKeyOrId.Key.Key ==
                                                                      pair.Key.Key)
                            .ToArray();
                }

                // Second pass, which applies the new keys to the collected items.
                foreach (var pair in _mappingPatternElementKey)
                {
                    foreach (var formBorderColorItem in formBorderColorItemsOfFadeoutPatternElementKey[pair.Key])
                    {
                        // Only the fadeout pattern element reference is rewritten. The fadeout
                        // knitting element references are left as they are.
                        formBorderColorItem.FadeoutPatternElementKeyOrId = pair.Value;
                    }
                }
            }

            // Form mark items get their knitting element and pattern element exported, but no
            // stitch length tables. This runs after the remap, so mappings recorded here are not
            // applied to border color items in this call.
            foreach (var formMarksItem in targetPatternElement.TableFormMarks)
            {
                ExportFormMarksItem(
                    formMarksItem,
                    sourcePatternElement.PatternProject,
                    targetPatternElement.PatternProject);
            }
        }

        /// <summary>
        /// Walks every row of the source state. Form border color keys are copied from the
        /// presenter's border color table and form mark keys from its form mark table, each into
        /// the matching table of the target element. Needle data of every other kind is ignored.
        /// </summary>
        private void ExportFormDataTablesOfStateData(
            IPatternElementData sourcePatternElement,
            IPatternElementData targetPatternElement,
            IFormDataTablePresenter sourceRasterFormDataTablePresenter)
        {
            foreach (var row in sourcePatternElement.StateData.Rows)
            {
                foreach (var dataKind in row.UsedNeedleData)
                {
                    // The row's data kind is compared as a long against the NeedleDataKind values.
                    // The match therefore rests on the numeric value and not on the enum type.
                    if ((long)dataKind == (long)NeedleDataKind.FormBorderColorKey)
                    {
                        // Occurrences lists the keys that appear in this row's needle data of this
                        // kind. The same key can appear in many rows.
                        foreach (var key in row.GetOrDefault<INeedleDataFormBorderColorKey>(dataKind).Occurrences)
                        {
                            // Occurrences can contain 0, and those entries are not looked up at
                            // all.
                            if (key.Key != 0)
                            {
                                // For a table kind without a case of its own, ExportTableItem
                                // copies the item only when the target lacks the key and the
                                // source has it. A key repeated across rows is copied once, and a
                                // key missing from the presenter table is skipped.
                                ExportTableItem(
                                    sourceRasterFormDataTablePresenter.TableFormBorderColor,
                                    targetPatternElement.TableFormBorderColor,
                                    key);
                            }
                        }
                    }
                    else if ((long)dataKind == (long)NeedleDataKind.FormMarkKey)
                    {
                        // Form mark keys are handled exactly like border color keys, only with
                        // their own tables.
                        foreach (var key in row.GetOrDefault<INeedleDataFormMarkKey>(dataKind).Occurrences)
                        {
                            if (key.Key != 0)
                            {
                                ExportTableItem(
                                    sourceRasterFormDataTablePresenter.TableFormMarks,
                                    targetPatternElement.TableFormMarks,
                                    key);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes sure every element a form border color item points at exists in the target
        /// project. This covers the fadeout knitting element, the fadeout jacquard knitting
        /// element, the fadeout pattern element, and the front and rear stitch lengths. Each
        /// reference is acted on only when it holds a key, the target lacks it and the source has
        /// it. Otherwise it is skipped without error.
        /// </summary>
        private void ExportFormBorderColorItem(
            [NotNull] ITableItemRefFormBorderColor formBorderColorItem,
            [NotNull] IPatternProjectData sourceProject,
            [NotNull] IPatternProjectData targetProject)
        {
            // Both the lookup source and the creation target are project level collections. An
            // item's references are resolved across the whole project, not only within one
            // element.
            var sourceKeCollection = sourceProject.ModuleCollection;
            var targetKeCollection = targetProject.ModuleCollection;
            var sourcePatternElementCollection = sourceProject.PatternElementCollection;
            var targetPatternElementCollection = targetProject.PatternElementCollection;

            // K.-E. anlegen
            if (formBorderColorItem.FadeoutKnittingElementKeyOrId.IsKey
                && targetKeCollection.GetModuleRegionHost(formBorderColorItem.FadeoutKnittingElementKeyOrId.Key) == null)
            {
                // When the source has no host for the key either, nothing is created and the
                // reference stays as it is.
                var host = sourceKeCollection.GetModuleRegionHost(formBorderColorItem.FadeoutKnittingElementKeyOrId.Key);
                if (host != null)
                {
                    ExportKnittingElementAndImportNewTarget(
                        host,
                        targetKeCollection);
                }
            }

            // The jacquard fadeout reference is resolved in the same module collections as the
            // plain fadeout reference.
            if (formBorderColorItem.FadeoutJacquardKnittingElementKeyOrId.IsKey
                && targetKeCollection.GetModuleRegionHost(
                    formBorderColorItem.FadeoutJacquardKnittingElementKeyOrId.Key) == null)
            {
                // Looked up again in the source only once the target check has confirmed the
                // element is missing there.
                var host =
                    sourceKeCollection.GetModuleRegionHost(formBorderColorItem.FadeoutJacquardKnittingElementKeyOrId
                        .Key);
                if (host != null)
                {
                    ExportKnittingElementAndImportNewTarget(
                        host,
                        targetKeCollection);
                }
            }

            // PatternElement anlegen
            if (formBorderColorItem.FadeoutPatternElementKeyOrId.IsKey
                && !targetPatternElementCollection.PatternElementKeys.Contains(
                    formBorderColorItem.FadeoutPatternElementKeyOrId.Key))
            {
                var patternElement =
                    sourcePatternElementCollection.GetPatternElement(
                        formBorderColorItem.FadeoutPatternElementKeyOrId.Key);
                if (patternElement != null)
                {
                    // This may record a key change in _mappingPatternElementKey, which
                    // ExportFormDataToPatternElement applies to the fadeout references after the
                    // loop.
                    ExportPatternElementAndImportNewTarget(
                        patternElement,
                        targetPatternElementCollection);
                }
            }

            // Table Stitch Lenght Position
            if (formBorderColorItem.StitchLengthKeyFront.Key != Key16.Empty.Key
                && !targetProject.TableStitchLength.ContainsKey(formBorderColorItem.StitchLengthKeyFront))
            {
                // The StitchLength case of ExportTableItem also checks the target before cloning,
                // so the ContainsKey test here only avoids the call.
                ExportTableItem(
                    sourceProject.TableStitchLength,
                    targetProject.TableStitchLength,
                    formBorderColorItem.StitchLengthKeyFront);
            }

            // The rear stitch length is handled like the front one, with the same table and the
            // same empty-key test.
            if (formBorderColorItem.StitchLengthKeyRear.Key != Key16.Empty.Key
                && !targetProject.TableStitchLength.ContainsKey(formBorderColorItem.StitchLengthKeyRear))
            {
                ExportTableItem(
                    sourceProject.TableStitchLength,
                    targetProject.TableStitchLength,
                    formBorderColorItem.StitchLengthKeyRear);
            }
        }

        /// <summary>
        /// Like ExportFormBorderColorItem, but a form mark item references only one knitting
        /// element and one pattern element, each copied when it holds a key, is missing from the
        /// target and exists in the source.
        /// </summary>
        private void ExportFormMarksItem(
            [NotNull] ITableItemRefFormMarks formMarksItem,
            [NotNull] IPatternProjectData sourceProject,
            [NotNull] IPatternProjectData targetProject)
        {
            var sourceKeCollection = sourceProject.ModuleCollection;
            var targetKeCollection = targetProject.ModuleCollection;

            var sourcePatternElementCollection = sourceProject.PatternElementCollection;
            var targetPatternElementCollection = targetProject.PatternElementCollection;

            // K.-E. anlegen
            if (formMarksItem.KnittingElement.IsKey
                && targetKeCollection.GetModuleRegionHost(formMarksItem.KnittingElement.Key) == null)
            {
                // A null host means the source project has no such element, and the reference is
                // left alone.
                var host = sourceKeCollection.GetModuleRegionHost(formMarksItem.KnittingElement.Key);
                if (host != null)
                {
                    ExportKnittingElementAndImportNewTarget(
                        host,
                        targetKeCollection);
                }
            }

            // PatternElement anlegen
            if (formMarksItem.PatternElement.IsKey
                && !targetPatternElementCollection.PatternElementKeys.Contains(formMarksItem.PatternElement.Key))
            {
                // A pattern element created here can also be stored under a new key. In that case
                // the mapping is recorded, but it is not applied to this form mark item.
                var patternElement = sourcePatternElementCollection.GetPatternElement(formMarksItem.PatternElement.Key);
                if (patternElement != null)
                {
                    ExportPatternElementAndImportNewTarget(
                        patternElement,
                        targetPatternElementCollection);
                }
            }
        }

        /// <summary>
        /// Convenience overload that exports the module held by a region host.
        /// </summary>
        public void ExportKnittingElement(
            IModuleRegionHost moduleRegionHost,
            out IModuleData newModuleData)
        {
            ExportKnittingElement(moduleRegionHost.Module, out newModuleData);
        }

        /// <summary>
        /// Builds a standalone copy of a knitting element: an instance of the same module type,
        /// sized like the source, with the source content copied in, the referenced table items
        /// brought over into its own project and the stitch length table patched. Referenced
        /// knitting elements are not followed here, unlike for arrangements and pattern elements.
        /// </summary>
        public void ExportKnittingElement(
            IModuleData module,
            out IModuleData newModuleData)
        {
            // The source's ModuleType chooses the concrete implementation the container returns,
            // so that CopyTo receives a target of the matching type.
            newModuleData = DependencyInjectionFactory.GetInstance<IModuleData>(module.ModuleType);
            newModuleData.Create(module.StateData.NrOfNeedles, module.StateData.NrOfRows, KnittingTechnology.AllNeedles /* Create gives no technology a region of its own */);
            // Copying happens only after Create has given the new state its dimensions.
            module.CopyTo(newModuleData);
            newModuleData.StateData.UpdateUsedInformation();

            // Reads the source module's own state. Refreshing the copy's used information above
            // does not affect which table items are exported.
            ExportTablesOfStateData(module.PatternProject, newModuleData.PatternProject, module.StateData);

            // Patched after the stitch length items are in the new project, so exported items are
            // included.
            PatchStitchLengthForGauges.PatchStitchLengthTable(newModuleData.PatternProject.TableStitchLength);
        }

        /// <summary>
        /// A jacquard item can reference up to five knitting elements. The jacquard and net back
        /// narrower references are always present and are only tested with IsKey. The end block,
        /// pickup block and pickup intarsia references are nullable and are tested for null first.
        /// Each element is exported only when its key is missing from the target and its host
        /// exists in the source.
        /// </summary>
        private void ExportJacquardKEs(
            ITableItemRefJacquard jacquardItem,
            IModuleCollection sourceKeCollection,
            IModuleCollection targetKeCollection)
        {
            // Skips elements the target already holds, so that several jacquard items sharing one
            // knitting element trigger a single export.
            if (jacquardItem.JacquardKnittingElement.IsKey
                && targetKeCollection.GetModuleRegionHost(jacquardItem.JacquardKnittingElement.Key) == null)
            {
                var host = sourceKeCollection.GetModuleRegionHost(jacquardItem.JacquardKnittingElement.Key);
                if (host != null)
                {
                    ExportKnittingElementAndImportNewTarget(
                        host,
                        targetKeCollection);
                }
            }

            if (jacquardItem.NetBackNarrowerKnittingElement.IsKey
                && targetKeCollection.GetModuleRegionHost(jacquardItem.NetBackNarrowerKnittingElement.Key) == null)
            {
                var host = sourceKeCollection.GetModuleRegionHost(jacquardItem.NetBackNarrowerKnittingElement.Key);
                if (host != null)
                {
                    ExportKnittingElementAndImportNewTarget(
                        host,
                        targetKeCollection);
                }
            }

            // The null test must come first, because reading Value on an empty nullable throws.
            if (jacquardItem.NetEndBlockKnittingElement != null
                && jacquardItem.NetEndBlockKnittingElement.Value.IsKey
                &&
                targetKeCollection.GetModuleRegionHost(jacquardItem.NetEndBlockKnittingElement.Value.Key) == null)
            {
                var host = sourceKeCollection.GetModuleRegionHost(jacquardItem.NetEndBlockKnittingElement.Value.Key);
                if (host != null)
                {
                    ExportKnittingElementAndImportNewTarget(
                        host,
                        targetKeCollection);
                }
            }

            // The pickup block reference follows the same pattern: null test, key test, target
            // check, then a source lookup.
            if (jacquardItem.NetPickupBlockKnittingElement != null
                && jacquardItem.NetPickupBlockKnittingElement.Value.IsKey
                &&
                targetKeCollection.GetModuleRegionHost(jacquardItem.NetPickupBlockKnittingElement.Value.Key) == null)
            {
                var host = sourceKeCollection.GetModuleRegionHost(jacquardItem.NetPickupBlockKnittingElement.Value.Key);
                if (host != null)
                {
                    ExportKnittingElementAndImportNewTarget(
                        host,
                        targetKeCollection);
                }
            }

            // The pickup intarsia reference is the last of the three nullable references and is
            // handled the same way.
            if (jacquardItem.NetPickupIntarsiaKnittingElement != null
                && jacquardItem.NetPickupIntarsiaKnittingElement.Value.IsKey
                &&
                targetKeCollection.GetModuleRegionHost(jacquardItem.NetPickupIntarsiaKnittingElement.Value.Key) == null)
            {
                var host =
                    sourceKeCollection.GetModuleRegionHost(jacquardItem.NetPickupIntarsiaKnittingElement.Value.Key);
                if (host != null)
                {
                    ExportKnittingElementAndImportNewTarget(
                        host,
                        targetKeCollection);
                }
            }
        }

        /// <summary>
        /// Builds a standalone copy of a module arrangement. It creates the arrangement, copies its
        /// content, brings over the table items its state references, patches the stitch length
        /// table, and then exports every knitting element listed in the arrangement's assignment
        /// keys.
        /// </summary>
        public void ExportModuleArrangement(
            IModuleArrangementData localMA,
            out IModuleArrangementData newMA)
        {
            newMA = DependencyInjectionFactory.GetInstance<IModuleArrangementData>();
            newMA.Create(localMA.StateData.NrOfNeedles, localMA.StateData.NrOfRows);
            localMA.CopyTo(newMA);
            // Refreshes the used information on the copy right after CopyTo, before its project is
            // filled.
            newMA.StateData.UpdateUsedInformation();

            ExportTablesOfStateData(localMA.PatternProject, newMA.PatternProject, localMA.StateData);

            // Applied once the stitch length items from the state tables are in the new project.
            PatchStitchLengthForGauges.PatchStitchLengthTable(newMA.PatternProject.TableStitchLength);

            var sourceKeCollection = localMA.PatternProject.ModuleCollection;
            var targetKeCollection = newMA.PatternProject.ModuleCollection;

            // The assignment keys come from the source arrangement.
            foreach (var keKey in localMA.KnittingElementAssignmentKeys)
            {
                // A zero key is skipped, and so is a key the target already has a host for. An
                // element assigned several times is exported once.
                if (keKey.Key != 0 && targetKeCollection.GetModuleRegionHost(keKey) == null)
                {
                    var host = sourceKeCollection.GetModuleRegionHost(keKey);
                    if (host != null)
                    {
                        ExportKnittingElementAndImportNewTarget(
                            host,
                            targetKeCollection);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a standalone copy of a pattern element. It creates a plain or an MC jacquard
        /// element to match the source and initializes its defaults and fabric type. It then
        /// exports the referenced table items and row range marks, and from every row the
        /// referenced knitting elements, color arrangements and module arrangements, followed by
        /// the jacquard knitting elements. Only then does it copy the full content and clear the
        /// key. Callers that need the source key, such as ExportPatternElementAndImportNewTarget,
        /// set it again themselves.
        /// </summary>
        public void ExportPatternElement(
            IPatternElementData patternElement,
            out IPatternElementData newPatternElement)
        {
            // The flag on the source decides the interface requested. An MC jacquard source
            // therefore gets an MC jacquard copy, and any other source gets a plain one.
            if (!patternElement.IsMcJacquard)
            {
                newPatternElement = DependencyInjectionFactory.GetInstance<IPatternElementData>();
            }
            else
            {
                newPatternElement = DependencyInjectionFactory.GetInstance<IMcJacquardPatternElementData>();
            }

            // CreatePatternElement sizes the new state to the source's needle and row counts
            // before anything else is written into it.
            newPatternElement.CreatePatternElement(patternElement.StateData.NrOfNeedles, patternElement.StateData.NrOfRows);
            // The default needle and control data are taken over before the tables are exported,
            // ahead of the full CopyTo further down.
            newPatternElement.StateData.DefaultNeedleData.InitFrom(patternElement.StateData.DefaultNeedleData, true);
            newPatternElement.StateData.DefaultControlData.InitFrom(patternElement.StateData.DefaultControlData);
            newPatternElement.MetaData.FabricType = patternElement.MetaData.FabricType;
            
            // Copies table items referenced by the source rows and by the source's default control
            // data into the new element's project.
            ExportTablesOfStateData(patternElement.PatternProject, newPatternElement.PatternProject, patternElement.StateData);

            patternElement.TableRowRangeMark.CopyTo(newPatternElement.TableRowRangeMark);

            PatchStitchLengthForGauges.PatchStitchLengthTable(newPatternElement.PatternProject.TableStitchLength);

            var sourceKeCollection = patternElement.PatternProject.ModuleCollection;
            var targetKeCollection = newPatternElement.PatternProject.ModuleCollection;
            var sourceCaCollection = patternElement.PatternProject.ColorArrangementCollection;
            var targetCaCollection = newPatternElement.PatternProject.ColorArrangementCollection;
            var sourceMaCollection = patternElement.PatternProject.ModuleArrangementCollection;
            var targetMaCollection = newPatternElement.PatternProject.ModuleArrangementCollection;

            // One pass over the source rows collects every knitting element, color arrangement and
            // module arrangement the element needs.
            foreach (var row in patternElement.StateData.Rows)
            {
                // The zero test uses Key, while the collection lookups use UnFlaggedKey. Two
                // needle data keys that differ only in their flag therefore resolve to the same
                // knitting element, and the second one finds it already in the target.
                foreach (var keKey in row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences)
                {
                    if (keKey.Key != 0 && targetKeCollection.GetModuleRegionHost(keKey.UnFlaggedKey) == null)
                    {
                        var host = sourceKeCollection.GetModuleRegionHost(keKey.UnFlaggedKey);
                        if (host != null)
                        {
                            ExportKnittingElementAndImportNewTarget(
                                host,
                                targetKeCollection);
                        }
                    }
                }

                // Form module keys are resolved the same way as plain knitting element keys, in
                // the same module collections.
                foreach (var keKey in row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).Occurrences)
                {
                    if (keKey.Key != 0 && targetKeCollection.GetModuleRegionHost(keKey.UnFlaggedKey) == null)
                    {
                        var host = sourceKeCollection.GetModuleRegionHost(keKey.UnFlaggedKey);
                        if (host != null)
                        {
                            ExportKnittingElementAndImportNewTarget(
                                host,
                                targetKeCollection);
                        }
                    }
                }
                // The L1 form module keys follow the same rule: non-zero key, UnFlaggedKey for the
                // lookup, and a skip when the target already has it.
                foreach (var keKey in row.GetOrDefault<INeedleDataFormModuleKeyL1>(NeedleDataKind.FormModuleKeyL1).Occurrences)
                {
                    if (keKey.Key != 0 && targetKeCollection.GetModuleRegionHost(keKey.UnFlaggedKey) == null)
                    {
                        var host = sourceKeCollection.GetModuleRegionHost(keKey.UnFlaggedKey);
                        if (host != null)
                        {
                            ExportKnittingElementAndImportNewTarget(
                                host,
                                targetKeCollection);
                        }
                    }
                }

                // Only rows whose used control data includes CA are read. The key is nullable, and
                // both null and 0 mean that nothing is exported.
                if (row.UsedControlData.Contains(ControlDataKind.CA))
                {
                    var colorArrangementKey = row.GetOrDefault<IControlDataCA>(ControlDataKind.CA).Key;
                    if (colorArrangementKey != null && colorArrangementKey.Value.Key != 0)
                    {
                        // A key with no arrangement in the source collection is skipped without
                        // error.
                        var ca = sourceCaCollection.GetColorArrangement(colorArrangementKey.Value);
                        if (ca != null)
                        {
                            // Each call exports the arrangement with its own tables and knitting
                            // elements, then localizes it under the source key.
                            ExportColorArrangementAndImportNewTarget(
                                ca,
                                targetCaCollection);
                        }
                    }
                }

                // Module arrangements are read from the row's MA control data under the same null
                // and zero rules as CA.
                if (row.UsedControlData.Contains(ControlDataKind.MA))
                {
                    var moduleArrangementKey = row.GetOrDefault<IControlDataMa>(ControlDataKind.MA).Key;
                    if (moduleArrangementKey != null && moduleArrangementKey.Value.Key != 0)
                    {
                        var ma = sourceMaCollection.GetModuleArrangement(moduleArrangementKey.Value);
                        if (ma != null)
                        {
                            // Exported with its assigned knitting elements and localized under the
                            // source key.
                            ExportModuleArrangementAndImportNewTarget(
                                ma,
                                targetMaCollection);
                        }
                    }
                }
            }

            // Unlike ExportColorArrangement, this loop uses the source project's jacquard table
            // and the source element's used information to decide which jacquard items need their
            // knitting elements.
            foreach (var jacquardItem in patternElement.PatternProject.TableJacquard)
            {
                if (patternElement.UsedInformation.IsTableKeyUsed(TableKind.Jacquard, jacquardItem.Key))
                {
                    ExportJacquardKEs(jacquardItem, sourceKeCollection, targetKeCollection);
                }
            }

            // The full content is copied only after every referenced element has been created in
            // the new project.
            patternElement.CopyTo(newPatternElement);

            // The copy leaves this method without a key. Callers that insert it somewhere must
            // assign one.
            newPatternElement.Key = Key16.Empty;
        }

        /// <summary>
        /// Exports one single pattern as a standalone pattern collection. The source collection is
        /// saved to a temporary file with the latest storage schema and reloaded into a new
        /// collection of the matching kind. All other orders and single patterns are then removed,
        /// and the result is detached from single pattern groups. The private overload afterwards
        /// removes every element and table item the pattern does not use. The source is left as it
        /// was, including its modified flag.
        /// </summary>
        public void ExportSinglePattern(
            ISinglePatternData sourceSinglePattern,
            out ISinglePatternData newSinglePattern)
        {
            var sourcePatternProject = sourceSinglePattern.PatternProject;
            // The flag is captured before SaveFile and set again after loading. The source
            // therefore ends the call still marked modified if it was marked before.
            var isSourcePatternModified = sourceSinglePattern.PatternProject.IsModified;
            var storageManager = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            // The latest schema is loaded before saving, so the temporary file is written with it.
            storageManager.LoadLatestSchema();

            // Path.GetTempFileName creates an empty file with a unique name and returns its path.
            // The file is not deleted in this method.
            var filePath = Path.GetTempFileName();
            // The whole collection of the source order is written, not just the one pattern.
            // Trimming happens after reloading.
            sourceSinglePattern.Order.PatternCollection.SaveFile(filePath, storageManager);
            IPatternCollection newPatternCollection;
            // The new collection type follows the project kind: a design collection for Design, a
            // KW collection for PatternKw, and the plain collection for every other kind.
            if (sourcePatternProject.ProjectKind == PatternProjectKind.Design /* DesignSquare: the kind of a PatternCollectionDesign */)
            {
                newPatternCollection = DependencyInjectionFactory.GetInstance<IPatternCollectionDesign>();
            }
            else if (sourcePatternProject.ProjectKind == PatternProjectKind.PatternKw /* KnitWave: the kind of a PatternCollectionKw */)
            {
                newPatternCollection = DependencyInjectionFactory.GetInstance<IPatternCollectionKw>();
            }
            else
            {
                newPatternCollection = DependencyInjectionFactory.GetInstance<IPatternCollection>();
            }

            // Loading from the file gives the new collection its own objects, separate from the
            // source's.
            newPatternCollection.LoadFile(filePath);
            
            if (isSourcePatternModified)
            {
                sourceSinglePattern.PatternProject.SetModified();
            }

            // Removal runs only when the source collection has several orders. For example, with
            // orders A, B and C and a source pattern in B, orders A and C are removed and
            // Orders[0] is B. With a single order, the loaded collection already holds only that
            // order.
            if (sourceSinglePattern.Order.PatternCollection.Orders.Count > 1)
            {
                // ToList takes a snapshot, because RemoveOrder changes Orders while it is being
                // iterated.
                foreach (var order in newPatternCollection.Orders.ToList())
                {
                    if (order.Key.Key != sourceSinglePattern.Order.Key.Key)
                    {
                        // Orders are matched on the raw key value, so the order kept is the
                        // reloaded copy of the source order.
                        newPatternCollection.RemoveOrder(order);
                    }
                }
            }

            // Within the remaining order, every single pattern but the source one is removed.
            // After this, SinglePatterns[0] is the exported pattern.
            if (sourceSinglePattern.Order.SinglePatterns.Count > 1)
            {
                foreach (var singlePattern in newPatternCollection.Orders[0].SinglePatterns.ToList())
                {
                    if (singlePattern.Key.Key != sourceSinglePattern.Key.Key)
                    {
                        // Each removal goes through Orders[0], the order left by the previous
                        // step.
                        newPatternCollection.Orders[0].RemoveSinglePattern(singlePattern);
                    }
                }
            }

            newSinglePattern = newPatternCollection.Orders[0].SinglePatterns[0];
            // Clears the group key, the group table and IsWorkingWithGroups, so the exported
            // pattern no longer belongs to any group.
            newSinglePattern.GroupKey = Key16.Empty;

            // ToList is needed because Remove changes the table being enumerated.
            foreach (var tableItemRefSinglePatternGroup in newSinglePattern.PatternProject.TableSinglePatternGroup
                .ToList())
            {
                newSinglePattern.PatternProject.TableSinglePatternGroup.Remove(tableItemRefSinglePatternGroup);
            }

            // The group flag is switched off only when the project is attached to a collection.
            if (newSinglePattern.PatternProject.PatternCollection != null)
            {
                newSinglePattern.PatternProject.PatternCollection.IsWorkingWithGroups = false;
            }

            // Pruning runs on the reloaded copy, never on the source project.
            ExportSinglePattern(newSinglePattern);
        }

        /// <summary>
        /// Removes from a single pattern's project everything it does not use. First come single
        /// shapes and their fabric pieces, empty shape sizes and unused knitting ranges, then
        /// unused modules, color arrangements, module arrangements and pattern elements. Finally,
        /// every parameter table is pruned. Templates are loaded afterwards, and the project is
        /// made independent last.
        /// </summary>
        private void ExportSinglePattern(ISinglePatternData newSinglePattern)
        {
            var patternProject = newSinglePattern.PatternProject;
            // The shape pruning is skipped when the project has no shape collection.
            if (patternProject.ShapeCollection != null)
            {
                // Fabric pieces are removed through view models. A temporary project view model is
                // built for this and removed again by RemoveViewModelToData after the loop.
                var patternProjectViewModel = Phx.Components.ViewModelFactory.ViewModel.Factory.GetTemporaryPatternProjectViewModel(patternProject);
                var gradingDataBusiness = DependencyInjectionFactory.GetInstance<IShapingLineShape>();

                // A snapshot is taken because removing fabric pieces and sizes changes the shape
                // collection during the loop.
                foreach (var singleShape in patternProject.ShapeCollection.GetSingleShapesOfAllGroups().ToList())
                {
                    if (!patternProject.UsedInformation.IsSingleShapeUsed(singleShape.Key))
                    {
                        // The owning size is found by comparing single shape keys. A shape that
                        // belongs to no size is left untouched.
                        var shapeSize = patternProject.ShapeCollection.ShapeSizes.FirstOrDefault(
                            sz => sz.SingleShapes.Any(ss => ss.Key.Key == singleShape.Key.Key));

                        if (shapeSize != null)
                        {
                            // The fabric piece view model is matched through the single shape's
                            // FabricPieceKey.
                            var fabricPieceViewModel =
                                patternProjectViewModel
                                    .ShapeCollectionViewModel
                                    .GradingDataViewModel
                                    .TableFabricPieceViewModel
                                    .Items
                                    .FirstOrDefault(
                                        tableItemFabricPieceViewModel => tableItemFabricPieceViewModel.Key.Key ==
                                                                         singleShape.FabricPieceKey.Key);
                            // After the fabric piece is removed, the size is checked for remaining
                            // single shapes.
                            gradingDataBusiness.FabricPieceBusiness.RemoveFabricPiece(fabricPieceViewModel);

                            if (shapeSize.SingleShapes.Count == 0)
                            {
                                // A size left with no single shapes is removed as well.
                                patternProject.ShapeCollection.RemoveShapeSizeWithUnsedShapes(shapeSize);
                            }
                        }
                    }
                }

                Phx.Components.ViewModelFactory.ViewModel.Factory.RemoveViewModelToData(patternProject);

                // Knitting range items are dropped when the used information no longer marks their
                // key, under the KnittingRangeType table kind.
                foreach (var knittingRange in
                         patternProject.ShapeCollection.Grading.TableKnittingRange.ToList())
                {
                    if (!patternProject.UsedInformation.IsTableKeyUsed(TableKind.KnittingRangeType, knittingRange.Key))
                    {
                        patternProject.ShapeCollection.Grading.TableKnittingRange.Remove(knittingRange);
                    }
                }
            }

            // The module, color arrangement, module arrangement and pattern element collections
            // are each pruned by asking the project's used information about every key.
            foreach (var moduleKey in patternProject.ModuleCollection.ModuleKeys)
            {
                if (!patternProject.UsedInformation.IsModuleUsed(moduleKey))
                {
                    patternProject.ModuleCollection.RemoveModule(moduleKey);
                }
            }

            // Color arrangements that no row of the project uses are removed.
            foreach (var caKey in patternProject.ColorArrangementCollection.ColorArrangementKeys)
            {
                if (!patternProject.UsedInformation.IsColorArrangementUsed(caKey))
                {
                    patternProject.ColorArrangementCollection.RemoveColorArrangement(caKey);
                }
            }

            // Module arrangements follow the same used information test.
            foreach (var maKey in patternProject.ModuleArrangementCollection.ModuleArrangementKeys)
            {
                if (!patternProject.UsedInformation.IsModuleArrangementUsed(maKey))
                {
                    patternProject.ModuleArrangementCollection.RemoveModuleArrangement(maKey);
                }
            }

            // Pattern elements are removed by key when the project does not use them.
            foreach (var peKey in patternProject.PatternElementCollection.PatternElementKeys)
            {
                if (!patternProject.UsedInformation.IsPatternElementUsed(peKey))
                {
                    patternProject.PatternElementCollection.RemovePatternElement(peKey);
                }
            }

            // This is the rule shared by every parameter table below. An item is removed only when
            // it is not used in a Sintral function, is not in setup, and its key is unused in its
            // table kind. A kept item loses every node bound to another single pattern. For
            // example, with nodes keyed 0, 7 and 9 and the pattern key 7, only node 9 is removed,
            // since 0 means the node is bound to no pattern.
            foreach (var carriageSpeedItem in patternProject.TableCarriageSpeed.ToList())
            {
                if (!carriageSpeedItem.IsUsedInSintralFunction && !carriageSpeedItem.IsInSetup
                                                               && !patternProject.UsedInformation.IsTableKeyUsed(
                                                                   carriageSpeedItem.Kind, carriageSpeedItem.Key))
                {
                    patternProject.TableCarriageSpeed.Remove(carriageSpeedItem.Key);
                }
                else
                {
                    // ToList snapshots the nodes, because RemoveNode changes the list being
                    // enumerated.
                    foreach (var node in carriageSpeedItem.Nodes.ToList())
                    {
                        if (node.SinglePatternKey.Key != 0
                            && node.SinglePatternKey.Key != newSinglePattern.Key.Key)
                        {
                            carriageSpeedItem.RemoveNode(node);
                        }
                    }
                }
            }

            // The cycle table follows the same rule: drop the item when unused, otherwise trim
            // nodes of other single patterns.
            foreach (var cycleItem in patternProject.TableCycle.ToList())
            {
                if (!cycleItem.IsUsedInSintralFunction && !cycleItem.IsInSetup && !patternProject.UsedInformation
                        .IsTableKeyUsed(cycleItem.Kind, cycleItem.Key))
                {
                    patternProject.TableCycle.Remove(cycleItem.Key);
                }
                else
                {
                    foreach (var node in cycleItem.Nodes.ToList())
                    {
                        if (node.SinglePatternKey.Key != 0
                            && node.SinglePatternKey.Key != newSinglePattern.Key.Key)
                        {
                            cycleItem.RemoveNode(node);
                        }
                    }
                }
            }

            // Racking correction items are pruned with the same three-part test and the same node
            // rule.
            foreach (var rackingCorrectionItem in patternProject.TableRackingCorrection.ToList())
            {
                if (!rackingCorrectionItem.IsUsedInSintralFunction
                    && !rackingCorrectionItem.IsInSetup && !patternProject.UsedInformation
                        .IsTableKeyUsed(rackingCorrectionItem.Kind, rackingCorrectionItem.Key))
                {
                    patternProject.TableRackingCorrection.Remove(rackingCorrectionItem.Key);
                }
                else
                {
                    foreach (var node in rackingCorrectionItem.Nodes.ToList())
                    {
                        if (node.SinglePatternKey.Key != 0
                            && node.SinglePatternKey.Key != newSinglePattern.Key.Key)
                        {
                            rackingCorrectionItem.RemoveNode(node);
                        }
                    }
                }
            }

            // Reclaiming items are handled the same way. Front and rear references share this one
            // table.
            foreach (var tableItemRefReclaiming in patternProject.TableReclaiming.ToList())
            {
                if (!tableItemRefReclaiming.IsUsedInSintralFunction
                    && !tableItemRefReclaiming.IsInSetup && !patternProject.UsedInformation
                        .IsTableKeyUsed(tableItemRefReclaiming.Kind, tableItemRefReclaiming.Key))
                {
                    patternProject.TableReclaiming.Remove(tableItemRefReclaiming.Key);
                }
                else
                {
                    foreach (var node in tableItemRefReclaiming.Nodes.ToList())
                    {
                        if (node.SinglePatternKey.Key != 0
                            && node.SinglePatternKey.Key != newSinglePattern.Key.Key)
                        {
                            tableItemRefReclaiming.RemoveNode(node);
                        }
                    }
                }
            }

            // The stitch length group table is pruned by the same rule.
            foreach (var tableItemRefStitchLengthGroup in patternProject.TableStitchLengthGroup.ToList())
            {
                if (!tableItemRefStitchLengthGroup.IsUsedInSintralFunction
                    && !tableItemRefStitchLengthGroup.IsInSetup && !patternProject.UsedInformation
                        .IsTableKeyUsed(tableItemRefStitchLengthGroup.Kind, tableItemRefStitchLengthGroup.Key))
                {
                    patternProject.TableStitchLengthGroup.Remove(tableItemRefStitchLengthGroup.Key);
                }
                else
                {
                    foreach (var node in tableItemRefStitchLengthGroup.Nodes.ToList())
                    {
                        if (node.SinglePatternKey.Key != 0
                            && node.SinglePatternKey.Key != newSinglePattern.Key.Key)
                        {
                            tableItemRefStitchLengthGroup.RemoveNode(node);
                        }
                    }
                }
            }

            // Stitch length items are removed when unused. The kept items have their nodes reduced
            // to the exported pattern's and the pattern-free ones.
            foreach (var tableItemRefStitchLength in patternProject.TableStitchLength.ToList())
            {
                if (!tableItemRefStitchLength.IsUsedInSintralFunction && !tableItemRefStitchLength.IsInSetup &&
                    !patternProject.UsedInformation
                        .IsTableKeyUsed(tableItemRefStitchLength.Kind, tableItemRefStitchLength.Key))
                {
                    patternProject.TableStitchLength.Remove(tableItemRefStitchLength.Key);
                }
                else
                {
                    foreach (var node in tableItemRefStitchLength.Nodes.ToList())
                    {
                        if (node.SinglePatternKey.Key != 0
                            && node.SinglePatternKey.Key != newSinglePattern.Key.Key)
                        {
                            tableItemRefStitchLength.RemoveNode(node);
                        }
                    }
                }
            }

            // The second stitch length table is pruned separately from the first, with the same
            // rule.
            foreach (var tableItemRefStitchLengthSecond in patternProject.TableStitchLengthSecond.ToList())
            {
                if (!tableItemRefStitchLengthSecond.IsUsedInSintralFunction
                    && !tableItemRefStitchLengthSecond.IsInSetup && !patternProject.UsedInformation
                        .IsTableKeyUsed(tableItemRefStitchLengthSecond.Kind, tableItemRefStitchLengthSecond.Key))
                {
                    patternProject.TableStitchLengthSecond.Remove(tableItemRefStitchLengthSecond.Key);
                }
                else
                {
                    foreach (var node in tableItemRefStitchLengthSecond.Nodes.ToList())
                    {
                        if (node.SinglePatternKey.Key != 0
                            && node.SinglePatternKey.Key != newSinglePattern.Key.Key)
                        {
                            tableItemRefStitchLengthSecond.RemoveNode(node);
                        }
                    }
                }
            }

            // The auxiliary take down table follows the same rule.
            foreach (var tableItemRefTakeDownAuxiliary in patternProject.TableTakeDownAuxiliary.ToList())
            {
                if (!tableItemRefTakeDownAuxiliary.IsUsedInSintralFunction
                    && !tableItemRefTakeDownAuxiliary.IsInSetup && !patternProject.UsedInformation
                        .IsTableKeyUsed(tableItemRefTakeDownAuxiliary.Kind, tableItemRefTakeDownAuxiliary.Key))
                {
                    patternProject.TableTakeDownAuxiliary.Remove(tableItemRefTakeDownAuxiliary.Key);
                }
                else
                {
                    foreach (var node in tableItemRefTakeDownAuxiliary.Nodes.ToList())
                    {
                        if (node.SinglePatternKey.Key != 0
                            && node.SinglePatternKey.Key != newSinglePattern.Key.Key)
                        {
                            tableItemRefTakeDownAuxiliary.RemoveNode(node);
                        }
                    }
                }
            }

            // The main take down table follows the same rule.
            foreach (var tableItemRefTakeDownMain in patternProject.TableTakeDownMain.ToList())
            {
                if (!tableItemRefTakeDownMain.IsUsedInSintralFunction && !tableItemRefTakeDownMain.IsInSetup &&
                    !patternProject.UsedInformation
                        .IsTableKeyUsed(tableItemRefTakeDownMain.Kind, tableItemRefTakeDownMain.Key))
                {
                    patternProject.TableTakeDownMain.Remove(tableItemRefTakeDownMain.Key);
                }
                else
                {
                    foreach (var node in tableItemRefTakeDownMain.Nodes.ToList())
                    {
                        if (node.SinglePatternKey.Key != 0
                            && node.SinglePatternKey.Key != newSinglePattern.Key.Key)
                        {
                            tableItemRefTakeDownMain.RemoveNode(node);
                        }
                    }
                }
            }

            // The Yci table is pruned the same way.
            foreach (var tableItemRefYci in patternProject.TableYci.ToList())
            {
                if (!tableItemRefYci.IsUsedInSintralFunction && !tableItemRefYci.IsInSetup && !patternProject.UsedInformation
                        .IsTableKeyUsed(tableItemRefYci.Kind, tableItemRefYci.Key))
                {
                    patternProject.TableYci.Remove(tableItemRefYci.Key);
                }
                else
                {
                    foreach (var node in tableItemRefYci.Nodes.ToList())
                    {
                        if (node.SinglePatternKey.Key != 0
                            && node.SinglePatternKey.Key != newSinglePattern.Key.Key)
                        {
                            tableItemRefYci.RemoveNode(node);
                        }
                    }
                }
            }

            // The Ydi table is pruned the same way.
            foreach (var tableItemRefYdi in patternProject.TableYdi.ToList())
            {
                if (!tableItemRefYdi.IsUsedInSintralFunction && !tableItemRefYdi.IsInSetup && !patternProject.UsedInformation
                        .IsTableKeyUsed(tableItemRefYdi.Kind, tableItemRefYdi.Key))
                {
                    patternProject.TableYdi.Remove(tableItemRefYdi.Key);
                }
                else
                {
                    foreach (var node in tableItemRefYdi.Nodes.ToList())
                    {
                        if (node.SinglePatternKey.Key != 0
                            && node.SinglePatternKey.Key != newSinglePattern.Key.Key)
                        {
                            tableItemRefYdi.RemoveNode(node);
                        }
                    }
                }
            }

            // The Ypi table is pruned the same way.
            foreach (var tableItemRefYpi in patternProject.TableYpi.ToList())
            {
                if (!tableItemRefYpi.IsUsedInSintralFunction && !tableItemRefYpi.IsInSetup && !patternProject.UsedInformation
                        .IsTableKeyUsed(tableItemRefYpi.Kind, tableItemRefYpi.Key))
                {
                    patternProject.TableYpi.Remove(tableItemRefYpi.Key);
                }
                else
                {
                    foreach (var node in tableItemRefYpi.Nodes.ToList())
                    {
                        if (node.SinglePatternKey.Key != 0
                            && node.SinglePatternKey.Key != newSinglePattern.Key.Key)
                        {
                            tableItemRefYpi.RemoveNode(node);
                        }
                    }
                }
            }

            // The yarn measure wheel table follows the same rule.
            foreach (var tableItemRefYarnMeasureWheel in patternProject.TableYarnMeasureWheel.ToList())
            {
                if (!tableItemRefYarnMeasureWheel.IsUsedInSintralFunction && !tableItemRefYarnMeasureWheel.IsInSetup
                                                                      && !patternProject.UsedInformation
                                                                          .IsTableKeyUsed(
                                                                              tableItemRefYarnMeasureWheel.Kind,
                                                                              tableItemRefYarnMeasureWheel.Key))
                {
                    patternProject.TableYarnMeasureWheel.Remove(tableItemRefYarnMeasureWheel.Key);
                }
                else
                {
                    foreach (var node in tableItemRefYarnMeasureWheel.Nodes.ToList())
                    {
                        if (node.SinglePatternKey.Key != 0
                            && node.SinglePatternKey.Key != newSinglePattern.Key.Key)
                        {
                            tableItemRefYarnMeasureWheel.RemoveNode(node);
                        }
                    }
                }
            }

            // Presser foot correction items are pruned by the same test and node rule.
            foreach (var tableItemRefPresserFootCorrection in patternProject.TablePresserFootCorrection.ToList())
            {
                if (!tableItemRefPresserFootCorrection.IsUsedInSintralFunction
                    && !tableItemRefPresserFootCorrection.IsInSetup && !patternProject.UsedInformation
                        .IsTableKeyUsed(tableItemRefPresserFootCorrection.Kind,
                            tableItemRefPresserFootCorrection.Key))
                {
                    patternProject.TablePresserFootCorrection.Remove(tableItemRefPresserFootCorrection.Key);
                }
                else
                {
                    foreach (var node in tableItemRefPresserFootCorrection.Nodes.ToList())
                    {
                        if (node.SinglePatternKey.Key != 0
                            && node.SinglePatternKey.Key != newSinglePattern.Key.Key)
                        {
                            tableItemRefPresserFootCorrection.RemoveNode(node);
                        }
                    }
                }
            }

            // The Sfo table follows the same rule.
            foreach (var tableItemRefSfo in patternProject.TableSfo.ToList())
            {
                if (!tableItemRefSfo.IsUsedInSintralFunction && !tableItemRefSfo.IsInSetup && !patternProject.UsedInformation
                        .IsTableKeyUsed(tableItemRefSfo.Kind, tableItemRefSfo.Key))
                {
                    patternProject.TableSfo.Remove(tableItemRefSfo.Key);
                }
                else
                {
                    foreach (var node in tableItemRefSfo.Nodes.ToList())
                    {
                        if (node.SinglePatternKey.Key != 0
                            && node.SinglePatternKey.Key != newSinglePattern.Key.Key)
                        {
                            tableItemRefSfo.RemoveNode(node);
                        }
                    }
                }
            }

            // The Sfo init table follows the same rule, independently of the Sfo table.
            foreach (var tableItemRefSfoInit in patternProject.TableSfoInit.ToList())
            {
                if (!tableItemRefSfoInit.IsUsedInSintralFunction && !tableItemRefSfoInit.IsInSetup && !patternProject.UsedInformation
                        .IsTableKeyUsed(tableItemRefSfoInit.Kind, tableItemRefSfoInit.Key))
                {
                    patternProject.TableSfoInit.Remove(tableItemRefSfoInit.Key);
                }
                else
                {
                    foreach (var node in tableItemRefSfoInit.Nodes.ToList())
                    {
                        if (node.SinglePatternKey.Key != 0
                            && node.SinglePatternKey.Key != newSinglePattern.Key.Key)
                        {
                            tableItemRefSfoInit.RemoveNode(node);
                        }
                    }
                }
            }

            // The yarn measure Np table is the last parameter table pruned.
            foreach (var tableItemRefYarnMeasureNp in patternProject.TableYarnMeasureNp.ToList())
            {
                if (!tableItemRefYarnMeasureNp.IsUsedInSintralFunction && !tableItemRefYarnMeasureNp.IsInSetup &&
                    !patternProject.UsedInformation
                        .IsTableKeyUsed(tableItemRefYarnMeasureNp.Kind, tableItemRefYarnMeasureNp.Key))
                {
                    patternProject.TableYarnMeasureNp.Remove(tableItemRefYarnMeasureNp.Key);
                }
                else
                {
                    foreach (var node in tableItemRefYarnMeasureNp.Nodes.ToList())
                    {
                        if (node.SinglePatternKey.Key != 0
                            && node.SinglePatternKey.Key != newSinglePattern.Key.Key)
                        {
                            tableItemRefYarnMeasureNp.RemoveNode(node);
                        }
                    }
                }
            }
            
            // Templates are loaded into the new collection only after the project has been pruned.
            DependencyInjectionFactory.GetInstance<ITemplateManager>()
                .LoadTemplates(newSinglePattern.PatternProject.PatternCollection);

            // MakeIndependent is the final step and runs on the fully pruned project.
            DependencyInjectionFactory.GetInstance<IIndependency>().MakeIndependent(patternProject);
        }

        /// <summary>
        /// Exports several single shapes into one new shape collection. The collection type follows
        /// the first shape, and so do the grading properties, which are copied once. Each shape is
        /// cloned with an empty key into a size with the same Id as its source size. Then the table
        /// items, knitting elements and pattern elements it references are exported. An empty array
        /// throws at the first index access.
        /// </summary>
        public void ExportSingleShapes(
            ISingleShapeData[] singleShapes,
            out IShapeCollection newShapeCollection)
        {
            // A KW collection is created when the first shape sits in a KW shape collection or its
            // project kind is PatternKw. All shapes go into this one collection type.
            if (singleShapes[0].ShapeCollection is IShapeCollectionKw
                || singleShapes[0].PatternProject.ProjectKind == PatternProjectKind.PatternKw /* KnitWave: the kind of a PatternCollectionKw */)
            {
                newShapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollectionKw>();
            }
            else
            {
                newShapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollection>();
            }

            // Grading properties come from the first shape's collection only, before any shape is
            // added.
            ExportShapeDataNodes(singleShapes[0].ShapeCollection, newShapeCollection);

            foreach (var singleShape in singleShapes)
            {
                var shapeSize = singleShape.ShapeCollection.ShapeSizes
                    .FirstOrDefault(size => size.SingleShapes.Contains(singleShape));

                // A shape outside every size ends the whole method. Shapes handled before it stay
                // in the new collection, and later ones are not exported.
                if (shapeSize == null)
                {
                    return;
                }

                // Sizes are shared across the loop. Two shapes from the size with Id 3 end up in
                // one target size: the first creates it, and the second finds it by Id.
                var newShapeSize = newShapeCollection.GetShapeSize(shapeSize.Id);
                if (newShapeSize == null)
                {
                    // A new size takes the source size's name and then its Id, so later shapes
                    // from the same source size match it.
                    newShapeSize = newShapeCollection.CreateShapeSize(shapeSize.Name);
                    newShapeSize.Id = shapeSize.Id;
                }

                // The clone goes into the new collection, and the source shape itself is not
                // moved.
                var singleShapeData = singleShape.PhxClone();

                // Lösche SingleShape Key
                singleShapeData.Key = Key16.Empty;
                newShapeSize.AddSingleShape(singleShapeData);

                // References are read from the source shape, because the clone's key has just been
                // cleared.
                ExportSingleShapeToShapeData(singleShape, newShapeCollection);
            }
        }

        /// <summary>
        /// Exports one single shape into a new shape collection. Unlike the array version, the
        /// clone keeps its key, a new size is always created, and grading properties are copied
        /// after the shape's dependencies.
        /// </summary>
        public void ExportSingleShape(
            ISingleShapeData singleShape,
            out IShapeCollection newShapeCollection)
        {
            if (singleShape.ShapeCollection is IShapeCollectionKw ||
                singleShape.PatternProject.ProjectKind == PatternProjectKind.PatternKw /* KnitWave: the kind of a PatternCollectionKw */)
            {
                newShapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollectionKw>();
            }
            else
            {
                newShapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollection>();
            }

            var shapeSize = singleShape.ShapeCollection.ShapeSizes
                .FirstOrDefault(size => size.SingleShapes.Contains(singleShape));

            // With no owning size, the method returns a new collection that is still empty and has
            // no grading properties copied.
            if (shapeSize == null)
            {
                return;
            }

            var newShapeSize = newShapeCollection.CreateShapeSize(shapeSize.Name);
            newShapeSize.Id = shapeSize.Id;
            // The clone keeps the source key here.
            var singleShapeData = singleShape.PhxClone();
            newShapeSize.AddSingleShape(singleShapeData);

            // The shape dependencies are exported first, then the grading properties of the source
            // collection.
            ExportSingleShapeToShapeData(singleShape, newShapeCollection);
            ExportShapeDataNodes(singleShape.ShapeCollection, newShapeCollection);
        }

        /// <summary>
        /// Copies the grading properties of the source collection into the target's grading.
        /// </summary>
        private void ExportShapeDataNodes([NotNull] IShapeCollection source, [NotNull] IShapeCollection target)
            => source.Grading.GradingProperties.CopyTo(target.Grading.GradingProperties);

        /// <summary>
        /// Collects everything a single shape references and copies it into the target collection's
        /// project and grading. This covers knitting elements in the fabric piece's start data and
        /// protection rows, the default shape line values, fabric piece and stitch density items,
        /// the fill element, and everything under each shape mark and each shape element with its
        /// shape lines. Table items go through ExportTableItem or ExportKnittingRangeTableItem, and
        /// elements go through the export-and-localize helpers.
        /// </summary>
        private void ExportSingleShapeToShapeData(
            [NotNull] ISingleShapeData sourceSingleShape,
            [NotNull] IShapeCollection targetShapeCollection)
        {
            // Source lookups use the shape's own project, and creation targets the project that
            // owns the target shape collection.
            var sourceKeCollection = sourceSingleShape.PatternProject.ModuleCollection;
            var targetKeCollection = targetShapeCollection.PatternProject.ModuleCollection;
            var sourcePatternElementCollection = sourceSingleShape.PatternProject.PatternElementCollection;
            var targetPatternElementCollection = targetShapeCollection.PatternProject.PatternElementCollection;

            // K.-E. anlegen
            if (sourceSingleShape.TableItemFabricPiece.StartData.StartElementKeyOrId.IsKey)
            {
                var host =
                    sourceKeCollection.GetModuleRegionHost(
                        sourceSingleShape.TableItemFabricPiece.StartData.StartElementKeyOrId.Key);
                if (host != null)
                {
                    ExportKnittingElementAndImportNewTarget(
                        host,
                        targetKeCollection);
                }
            }

            if (sourceSingleShape.TableItemFabricPiece.StartData.DoublingElementKeyOrId.IsKey)
            {
                var host =
                    sourceKeCollection.GetModuleRegionHost(
                        sourceSingleShape.TableItemFabricPiece.StartData.DoublingElementKeyOrId.Key);
                if (host != null)
                {
                    ExportKnittingElementAndImportNewTarget(
                        host,
                        targetKeCollection);
                }
            }

            if (sourceSingleShape.TableItemFabricPiece.StartData.InverseDoublingElementKeyOrId.IsKey)
            {
                var host =
                    sourceKeCollection.GetModuleRegionHost(
                        sourceSingleShape.TableItemFabricPiece.StartData.InverseDoublingElementKeyOrId.Key);
                if (host != null)
                {
                    ExportKnittingElementAndImportNewTarget(
                        host,
                        targetKeCollection);
                }
            }

            // The protection rows can reference a knitting element both with and without a comb.
            // Each one is exported only when it is a key, not a needle action.
            if (sourceSingleShape.TableItemFabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction.IsKey)
            {
                var host =
                    sourceKeCollection.GetModuleRegionHost(
                        sourceSingleShape.TableItemFabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction
                            .Key);
                if (host != null)
                {
                    ExportKnittingElementAndImportNewTarget(
                        host,
                        targetKeCollection);
                }
            }

            if (sourceSingleShape.TableItemFabricPiece.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction
                .IsKey)
            {
                var host =
                    sourceKeCollection.GetModuleRegionHost(
                        sourceSingleShape.TableItemFabricPiece.ProtectionRowsRef
                            .WithoutCombKnittingElementOrNeedleAction
                            .Key);
                if (host != null)
                {
                    ExportKnittingElementAndImportNewTarget(
                        host,
                        targetKeCollection);
                }
            }

            // The default shape line values come from the source collection's grading properties.
            // They apply to the whole collection, not only to this shape.
            var defaultShapeLines =
                sourceSingleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues;
            // Default shape line references are tested by a non-zero inner key instead of by
            // IsKey.
            if (defaultShapeLines.BindOffKnittingElement.Key.Key != 0)
            {
                var host = sourceKeCollection.GetModuleRegionHost(defaultShapeLines.BindOffKnittingElement.Key);
                if (host != null)
                {
                    ExportKnittingElementAndImportNewTarget(
                        host,
                        targetKeCollection);
                }
            }

            if (defaultShapeLines.FadeOutFillingKnittingElementKeyOrId.Key.Key != 0)
            {
                var host =
                    sourceKeCollection.GetModuleRegionHost(defaultShapeLines.FadeOutFillingKnittingElementKeyOrId.Key);
                if (host != null)
                {
                    ExportKnittingElementAndImportNewTarget(
                        host,
                        targetKeCollection);
                }
            }

            // The fadeout filling pattern element goes through the pattern element path, which can
            // record a key remap.
            if (defaultShapeLines.FadeOutFillingPatternElementKeyOrId.Key.Key != 0)
            {
                var peHost =
                    sourcePatternElementCollection.GetPatternElement(
                        defaultShapeLines.FadeOutFillingPatternElementKeyOrId.Key);
                if (peHost != null)
                {
                    ExportPatternElementAndImportNewTarget(
                        peHost,
                        targetPatternElementCollection);
                }
            }

            // The four filling union references for narrowing, widening and their multi-step
            // variants are each exported as knitting elements under the same non-zero test.
            if (defaultShapeLines.NarrowingFillingUnionKeyOrId.Key.Key != 0)
            {
                var host = sourceKeCollection.GetModuleRegionHost(
                    defaultShapeLines.NarrowingFillingUnionKeyOrId.Key);
                if (host != null)
                {
                    ExportKnittingElementAndImportNewTarget(
                        host,
                        targetKeCollection);
                }
            }

            if (defaultShapeLines.WideningFillingUnionKeyOrId.Key.Key != 0)
            {
                var host =
                    sourceKeCollection.GetModuleRegionHost(defaultShapeLines.WideningFillingUnionKeyOrId.Key);
                if (host != null)
                {
                    ExportKnittingElementAndImportNewTarget(
                        host,
                        targetKeCollection);
                }
            }

            if (defaultShapeLines.MultiStepNarrowingFillingUnionKeyOrId.Key.Key != 0)
            {
                var host =
                    sourceKeCollection.GetModuleRegionHost(
                        defaultShapeLines.MultiStepNarrowingFillingUnionKeyOrId.Key);
                if (host != null)
                {
                    ExportKnittingElementAndImportNewTarget(
                        host,
                        targetKeCollection);
                }
            }

            if (defaultShapeLines.MultiStepWideningFillingUnionKeyOrId.Key.Key != 0)
            {
                var host =
                    sourceKeCollection.GetModuleRegionHost(
                        defaultShapeLines.MultiStepWideningFillingUnionKeyOrId.Key);
                if (host != null)
                {
                    ExportKnittingElementAndImportNewTarget(
                        host,
                        targetKeCollection);
                }
            }

            // The fabric piece item is copied into the target grading's fabric piece table when
            // the shape has a key for one.
            if (sourceSingleShape.FabricPieceKey.Key != 0)
            {
                ExportTableItem(
                    sourceSingleShape.ShapeCollection.Grading.TableFabricPiece,
                    targetShapeCollection.Grading.TableFabricPiece,
                    sourceSingleShape.FabricPieceKey);
            }

            // Both the pattern and the start stitch density keys point into the same stitch
            // density table. If they are equal, the second copy finds the item present.
            if (sourceSingleShape.TableItemFabricPiece.StitchDensityPatternKey.Key != 0)
            {
                ExportTableItem(
                    sourceSingleShape.ShapeCollection.Grading.TableStitchDensity,
                    targetShapeCollection.Grading.TableStitchDensity,
                    sourceSingleShape.TableItemFabricPiece.StitchDensityPatternKey);
            }

            if (sourceSingleShape.TableItemFabricPiece.StitchDensityStartKey.Key != 0)
            {
                ExportTableItem(
                    sourceSingleShape.ShapeCollection.Grading.TableStitchDensity,
                    targetShapeCollection.Grading.TableStitchDensity,
                    sourceSingleShape.TableItemFabricPiece.StitchDensityStartKey);
            }

            // The shape's fill reference is exported only when it is a knitting element key rather
            // than a needle action.
            if (sourceSingleShape.FillKnittingElementOrNeedleAction.IsKey)
            {
                var host = sourceKeCollection.GetModuleRegionHost(
                    sourceSingleShape.FillKnittingElementOrNeedleAction.Key);
                if (host != null)
                {
                    ExportKnittingElementAndImportNewTarget(
                        host,
                        targetKeCollection);
                }
            }

            // Each shape mark can bring a knitting element, a pattern element, knitting range
            // placements and a grading point.
            foreach (var tableItemShapeMark in sourceSingleShape.TableShapeMark)
            {
                if (tableItemShapeMark.KnittingElement.IsKey)
                {
                    var host = sourceKeCollection.GetModuleRegionHost(tableItemShapeMark.KnittingElement.Key);
                    if (host != null)
                    {
                        ExportKnittingElementAndImportNewTarget(
                            host,
                            targetKeCollection);
                    }
                }

                // The pattern element is tested by a non-zero inner key rather than IsKey.
                if (tableItemShapeMark.PatternElement.Key.Key != 0)
                {
                    var peHost =
                        sourcePatternElementCollection.GetPatternElement(tableItemShapeMark.PatternElement.Key);
                    if (peHost != null)
                    {
                        ExportPatternElementAndImportNewTarget(
                            peHost,
                            targetPatternElementCollection);
                    }
                }

                // Each placement pulls in its knitting range item together with the range's sub
                // items and everything they reference.
                foreach (var tableItemRefKnittingRangePlacement in tableItemShapeMark.KnittingRangePlacementCollection)
                {
                    ExportKnittingRangeTableItem(
                        sourceSingleShape.ShapeCollection.Grading.TableKnittingRange,
                        targetShapeCollection.Grading.TableKnittingRange,
                        tableItemRefKnittingRangePlacement.KnittingRangeTableItemKey);
                }

                // The grading point goes into the target grading's grading point table.
                if (tableItemShapeMark.GradingPointKey.Key != 0)
                {
                    ExportTableItem(
                        sourceSingleShape.ShapeCollection.Grading.TableGradingPoint,
                        targetShapeCollection.Grading.TableGradingPoint,
                        tableItemShapeMark.GradingPointKey);
                }
            }

            // AllShapeElements supplies each element's border, fill and fill pattern references
            // and its shape lines.
            foreach (var shapeElement in sourceSingleShape.AllShapeElements)
            {
                if (shapeElement.FillOptionsRef.BorderElement.IsKey)
                {
                    var host =
                        sourceKeCollection.GetModuleRegionHost(shapeElement.FillOptionsRef.BorderElement.Key);
                    if (host != null)
                    {
                        ExportKnittingElementAndImportNewTarget(
                            host,
                            targetKeCollection);
                    }
                }

                if (shapeElement.FillOptionsRef.FillElement.IsKey)
                {
                    var host =
                        sourceKeCollection.GetModuleRegionHost(shapeElement.FillOptionsRef.FillElement.Key);
                    if (host != null)
                    {
                        ExportKnittingElementAndImportNewTarget(
                            host,
                            targetKeCollection);
                    }
                }

                if (shapeElement.FillOptionsRef.FillPatternElement.IsKey)
                {
                    var peHost =
                        sourcePatternElementCollection.GetPatternElement(
                            shapeElement.FillOptionsRef.FillPatternElement.Key);
                    if (peHost != null)
                    {
                        ExportPatternElementAndImportNewTarget(
                            peHost,
                            targetPatternElementCollection);
                    }
                }

                // Each shape line brings over its control dimensioning item, its knitting range
                // placements, its filling unions for the four change kinds, its bind-off element,
                // its fadeout elements and its grading point.
                foreach (var shapeLine in shapeElement.ShapeLinesRef)
                {
                    // The control dimensioning item is the first one whose start or end grading
                    // point equals the line's grading point. Only that first match is copied.
                    var tableShapeLine = sourceSingleShape.ShapeCollection.Grading.TableControlDimensioning
                        .FirstOrDefault(
                            tableItemRefControlDimensioning =>
                                tableItemRefControlDimensioning.StartGradingPointKey.Key ==
                                shapeLine.GradingPointKey.Key ||
                                tableItemRefControlDimensioning.EndGradingPointKey.Key ==
                                shapeLine.GradingPointKey.Key);

                    if (tableShapeLine != null)
                    {
                        ExportTableItem(
                            sourceSingleShape.ShapeCollection.Grading.TableControlDimensioning,
                            targetShapeCollection.Grading.TableControlDimensioning,
                            tableShapeLine.Key);
                    }


                    foreach (var tableItemRefKnittingRangePlacement in
                             shapeLine.KnittingRangePlacementCollection)
                    {
                        ExportKnittingRangeTableItem(
                            sourceSingleShape.ShapeCollection.Grading.TableKnittingRange,
                            targetShapeCollection.Grading.TableKnittingRange,
                            tableItemRefKnittingRangePlacement.KnittingRangeTableItemKey);
                    }

                    // Each filling union reference is nullable, so null is tested before IsKey and
                    // Value.
                    if (shapeLine.Narrowing.FillingUnionKeyOrId != null && shapeLine.Narrowing.FillingUnionKeyOrId.Value.IsKey)
                    {
                        var host = sourceKeCollection.GetModuleRegionHost(
                            shapeLine.Narrowing.FillingUnionKeyOrId.Value.Key);
                        if (host != null)
                        {
                            ExportKnittingElementAndImportNewTarget(
                                host,
                                targetKeCollection);
                        }
                    }

                    if (shapeLine.Widening.FillingUnionKeyOrId != null && shapeLine.Widening.FillingUnionKeyOrId.Value.IsKey)
                    {
                        var host =
                            sourceKeCollection.GetModuleRegionHost(shapeLine.Widening.FillingUnionKeyOrId.Value.Key);
                        if (host != null)
                        {
                            ExportKnittingElementAndImportNewTarget(
                                host,
                                targetKeCollection);
                        }
                    }

                    if (shapeLine.MultiStepNarrowing.FillingUnionKeyOrId != null && shapeLine.MultiStepNarrowing.FillingUnionKeyOrId.Value.IsKey)
                    {
                        var host =
                            sourceKeCollection.GetModuleRegionHost(
                                shapeLine.MultiStepNarrowing.FillingUnionKeyOrId.Value.Key);
                        if (host != null)
                        {
                            ExportKnittingElementAndImportNewTarget(
                                host,
                                targetKeCollection);
                        }
                    }

                    if (shapeLine.MultiStepWidening.FillingUnionKeyOrId != null && shapeLine.MultiStepWidening.FillingUnionKeyOrId.Value.IsKey)
                    {
                        var host =
                            sourceKeCollection.GetModuleRegionHost(
                                shapeLine.MultiStepWidening.FillingUnionKeyOrId.Value.Key);
                        if (host != null)
                        {
                            ExportKnittingElementAndImportNewTarget(
                                host,
                                targetKeCollection);
                        }
                    }

                    // The bind-off element of a line is also nullable and follows the same test.
                    if (shapeLine.BindOffKnittingElement != null && shapeLine.BindOffKnittingElement.Value.IsKey)
                    {
                        var host =
                            sourceKeCollection.GetModuleRegionHost(shapeLine.BindOffKnittingElement.Value.Key);
                        if (host != null)
                        {
                            ExportKnittingElementAndImportNewTarget(
                                host,
                                targetKeCollection);
                        }
                    }

                    // Fadeout references can point at a knitting element or a pattern element. The
                    // pattern element goes through the path that can record a key remap.
                    if (shapeLine.FadeOut.FillingKnittingElementKeyOrId != null
                        && shapeLine.FadeOut.FillingKnittingElementKeyOrId.Value.IsKey)
                    {
                        var host =
                            sourceKeCollection.GetModuleRegionHost(
                                shapeLine.FadeOut.FillingKnittingElementKeyOrId?.Key ?? Key16.Empty);
                        if (host != null)
                        {
                            ExportKnittingElementAndImportNewTarget(
                                host,
                                targetKeCollection);
                        }
                    }

                    if (shapeLine.FadeOut.FillingPatternElementKeyOrId != null
                        && shapeLine.FadeOut.FillingPatternElementKeyOrId.Value.IsKey)
                    {
                        var peHost =
                            sourcePatternElementCollection.GetPatternElement(
                                shapeLine.FadeOut.FillingPatternElementKeyOrId?.Key ?? Key16.Empty);
                        if (peHost != null)
                        {
                            ExportPatternElementAndImportNewTarget(
                                peHost,
                                targetPatternElementCollection);
                        }
                    }

                    // The line's own grading point is copied when its key is non-zero.
                    if (shapeLine.GradingPointKey.Key != 0)
                    {
                        ExportTableItem(
                            sourceSingleShape.ShapeCollection.Grading.TableGradingPoint,
                            targetShapeCollection.Grading.TableGradingPoint,
                            shapeLine.GradingPointKey);
                    }
                }
            }
        }

        /// <summary>
        /// Copies a knitting range item together with the sub items that share its main index. For
        /// each one not yet in the target, the table items and elements it references are exported
        /// first, then the item is created in the target under the same key. The order is the keyed
        /// item first, then the sub items backwards. For sub items [s1, s2] and item k, the order
        /// is k, s2, s1.
        /// </summary>
        private void ExportKnittingRangeTableItem(
            [NotNull] ITableRefKnittingRange sourceTableKnittingRange,
            [NotNull] ITableRefKnittingRange targetTableKnittingRange,
            Key16 key)
        {
            // MainIndex groups the item with its sub items. GetSubItems returns the members of
            // that group.
            var mainIndex = sourceTableKnittingRange[key].MainIndex;
            foreach (var tableItemRefKnittingRange in sourceTableKnittingRange.GetSubItems(mainIndex)
                         .Append(sourceTableKnittingRange[key]).Reverse())
            {
                // An item already in the target is skipped entirely, including everything it
                // references.
                if (!targetTableKnittingRange.ContainsKey(tableItemRefKnittingRange.Key))
                {
                    // The stitch density item is taken from the grading that owns the source range
                    // table.
                    if (tableItemRefKnittingRange.StitchDensityKey.Key != 0)
                    {
                        ExportTableItem(
                            sourceTableKnittingRange.GradingData.TableStitchDensity,
                            targetTableKnittingRange.GradingData.TableStitchDensity,
                            tableItemRefKnittingRange.StitchDensityKey);
                    }

                    // The main yarn color and the three additional yarn colors all go into the
                    // project color table. Equal keys are copied only once.
                    if (tableItemRefKnittingRange.YarnColorKey.Key != 0)
                    {
                        ExportTableItem(
                            sourceTableKnittingRange.GradingData.PatternProject.TableColor,
                            targetTableKnittingRange.GradingData.PatternProject.TableColor,
                            tableItemRefKnittingRange.YarnColorKey);
                    }

                    if (tableItemRefKnittingRange.AdditionalYarnColor1Key.Key != 0)
                    {
                        ExportTableItem(
                            sourceTableKnittingRange.GradingData.PatternProject.TableColor,
                            targetTableKnittingRange.GradingData.PatternProject.TableColor,
                            tableItemRefKnittingRange.AdditionalYarnColor1Key);
                    }

                    if (tableItemRefKnittingRange.AdditionalYarnColor2Key.Key != 0)
                    {
                        ExportTableItem(
                            sourceTableKnittingRange.GradingData.PatternProject.TableColor,
                            targetTableKnittingRange.GradingData.PatternProject.TableColor,
                            tableItemRefKnittingRange.AdditionalYarnColor2Key);
                    }

                    if (tableItemRefKnittingRange.AdditionalYarnColor3Key.Key != 0)
                    {
                        ExportTableItem(
                            sourceTableKnittingRange.GradingData.PatternProject.TableColor,
                            targetTableKnittingRange.GradingData.PatternProject.TableColor,
                            tableItemRefKnittingRange.AdditionalYarnColor3Key);
                    }

                    // Front and rear stitch lengths share the project's stitch length table.
                    if (tableItemRefKnittingRange.StitchLengthFrontKey.Key != 0)
                    {
                        ExportTableItem(
                            sourceTableKnittingRange.GradingData.PatternProject.TableStitchLength,
                            targetTableKnittingRange.GradingData.PatternProject.TableStitchLength,
                            tableItemRefKnittingRange.StitchLengthFrontKey);
                    }

                    if (tableItemRefKnittingRange.StitchLengthRearKey.Key != 0)
                    {
                        ExportTableItem(
                            sourceTableKnittingRange.GradingData.PatternProject.TableStitchLength,
                            targetTableKnittingRange.GradingData.PatternProject.TableStitchLength,
                            tableItemRefKnittingRange.StitchLengthRearKey);
                    }

                    // The fill reference is exported as a knitting element only when it is a key.
                    if (tableItemRefKnittingRange.FillId.IsKey)
                    {
                        var host = sourceTableKnittingRange.GradingData.PatternProject.ModuleCollection
                            .GetModuleRegionHost(tableItemRefKnittingRange.FillId.Key);
                        if (host != null)
                        {
                            ExportKnittingElementAndImportNewTarget(
                                host,
                                targetTableKnittingRange.GradingData.PatternProject.ModuleCollection);
                        }
                    }

                    // The fill pattern element goes through the export-and-localize path, which
                    // can record a key remap.
                    if (tableItemRefKnittingRange.FillPatternElementKeyOrId.IsKey)
                    {
                        var peHost = sourceTableKnittingRange.GradingData.PatternProject.PatternElementCollection
                            .GetPatternElement(tableItemRefKnittingRange.FillPatternElementKeyOrId.Key);

                        ExportPatternElementAndImportNewTarget(
                            peHost,
                            targetTableKnittingRange.GradingData.PatternProject.PatternElementCollection);
                    }

                    // The color arrangement is read from the first control data value of kind CA.
                    // The as cast yields null when that value is not an IControlDataCARw, and then
                    // no arrangement is exported.
                    var caKey = tableItemRefKnittingRange.ControlDataValues.FirstOrDefault(
                        value => value.Kind == ControlDataKind.CA) as IControlDataCARw;

                    if (caKey != null)
                    {
                        if (caKey.Key != null)
                        {
                            var caHost =
                                sourceTableKnittingRange.GradingData.PatternProject.ColorArrangementCollection
                                    .GetColorArrangement(caKey.Key.Value);
                            ExportColorArrangementAndImportNewTarget(
                                caHost,
                                targetTableKnittingRange.GradingData.PatternProject.ColorArrangementCollection);
                        }
                    }


                    // The target item is created under the source key and filled by CopyTo after
                    // its references exist, rather than cloned and added.
                    var knittingRangeItem =
                        targetTableKnittingRange.CreateItem(tableItemRefKnittingRange.Key);
                    tableItemRefKnittingRange.CopyTo(knittingRangeItem);
                }
            }
        }

        /// <summary>
        /// Copies into the target project every table item the source state references. Per row,
        /// this covers color, stitch length and jacquard keys from the needle data and parameter
        /// keys from the control data. On every row pass it also covers the default control data.
        /// Only the kinds named in the switches are handled, and every other kind is ignored.
        /// </summary>
        private void ExportTablesOfStateData(
            IPatternProjectData sourceProject,
            IPatternProjectData targetProject,
            IStateDataBase sourceState)
        {
            foreach (var row in sourceState.Rows)
            {
                foreach (var dataKind in row.UsedNeedleData)
                {
                    // Only the listed needle data kinds carry table keys that are exported here.
                    switch (dataKind)
                    {
                        // case NeedleDataKind.SelectedYarn: case NeedleDataKind.AdditionalYarn: (other version's
                        // colour kinds; the colour keys here stand in ColorIndexFront/Rear, read as INeedleDataColorIndex)
                        case NeedleDataKind.ColorIndexFront:
                        case NeedleDataKind.ColorIndexRear:
                            // Both front and rear color indices are read through the same typed
                            // interface and exported the same way.
                            foreach (var key in row.GetOrDefault<INeedleDataColorIndex>(dataKind).Occurrences)
                            {
                                if (key.Key != 0)
                                {
                                    // A non-zero key is always exported into the color table.
                                    ExportTableItem(
                                        sourceProject.TableColor,
                                        targetProject.TableColor,
                                        key);
                                }

                                // The same key is additionally exported into the plating or
                                // multi-system color table when GetTableColorType reports that
                                // type.
                                if (key.GetTableColorType() == TableColorTypes.PlatingColor)
                                {
                                    ExportTableItem(
                                        sourceProject.TablePlatingColor,
                                        targetProject.TablePlatingColor,
                                        key);
                                }

                                if (key.GetTableColorType() == TableColorTypes.MultiSystemColor)
                                {
                                    ExportTableItem(
                                        sourceProject.TableMultiSystemColor,
                                        targetProject.TableMultiSystemColor,
                                        key);
                                }
                            }

                            break;

                        // case NeedleDataKind.StitchLengthIndex: case NeedleDataKind.StitchLengthIndexL1: (other version; the
                        // stitch length index here is the front and the rear index)
                        case NeedleDataKind.StitchLengthIndexFront:
                        case NeedleDataKind.StitchLengthIndexRear:
                            // Front and rear stitch length indices both feed the single stitch
                            // length table.
                            foreach (var key in row.GetOrDefault<INeedleDataStitchLengthIndex>(dataKind).Occurrences)
                            {
                                if (key.Key != 0)
                                {
                                    ExportTableItem(
                                        sourceProject.TableStitchLength,
                                        targetProject.TableStitchLength,
                                        key);
                                }
                            }

                            break;

                        case NeedleDataKind.JacquardKey: // JacquardCycleIndex (its typed read)
                            foreach (var key in row.GetOrDefault<INeedleDataJacquardKey>(dataKind).Occurrences)
                            {
                                // A jacquard key counts as set when its main number is non-zero.
                                // The item is looked up and stored under UnFlaggedKey.
                                if (key.UnFlaggedKey.GetJacquardMainNumber() != 0)
                                {
                                    ExportTableItem(
                                        sourceProject.TableJacquard,
                                        targetProject.TableJacquard,
                                        key.UnFlaggedKey);
                                }
                            }

                            break;
                    }
                }

                // The default control data is read inside the row loop, once per row.
                // ExportTableItem skips keys already in the target, so later passes add nothing
                // new.
                var dfc = sourceState.DefaultControlData;
                // Defaults are read with Get, while rows use GetOrDefault. Each nullable key is
                // then checked for null and for the empty key.
                var carriageSpeedKey = dfc.Get<IControlDataCarriageSpeed>(ControlDataKind.CarriageSpeed);
                if (carriageSpeedKey.Key != null)
                {
                    if (carriageSpeedKey.Key.Value.Key != Key16.Empty.Key)
                    {
                        ExportTableItem(
                            sourceProject.TableCarriageSpeed,
                            targetProject.TableCarriageSpeed,
                            carriageSpeedKey.Key.Value);
                    }
                }

                // The default front stitch length goes into the same stitch length table as the
                // row values.
                var stitchLengthFrontKey =
                    dfc.Get<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
                if (stitchLengthFrontKey.Key != null)
                {
                    if (stitchLengthFrontKey.Key.Value.Key != Key16.Empty.Key)
                    {
                        ExportTableItem(
                            sourceProject.TableStitchLength,
                            targetProject.TableStitchLength,
                            stitchLengthFrontKey.Key.Value);
                    }
                }

                var stitchLengthRearKey =
                    dfc.Get<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);
                if (stitchLengthRearKey.Key != null)
                {
                    if (stitchLengthRearKey.Key.Value.Key != Key16.Empty.Key)
                    {
                        ExportTableItem(
                            sourceProject.TableStitchLength,
                            targetProject.TableStitchLength,
                            stitchLengthRearKey.Key.Value);
                    }
                }

                // For the default cycles only the key count is checked, without the IsAuto test
                // the row branch applies.
                var cyclesKeys = dfc.Get<IControlDataCycles>(ControlDataKind.Cycles);
                if (cyclesKeys.Keys.Length != 0)
                {
                    ExportTableItem(
                        sourceProject.TableCycle,
                        targetProject.TableCycle,
                        cyclesKeys.Keys);
                }

                var rackingCorrectionKey = dfc.Get<IControlDataRackingCorrection>(ControlDataKind.RackingCorrection);
                if (rackingCorrectionKey.Key != null)
                {
                    if (rackingCorrectionKey.Key.Value.Key != 0)
                    {
                        ExportTableItem(
                            sourceProject.TableRackingCorrection,
                            targetProject.TableRackingCorrection,
                            rackingCorrectionKey.Key.Value);
                    }
                }

                // Default reclaiming keys for the front and rear both go into the reclaiming
                // table.
                var reclaimingFrontKey =
                    dfc.Get<IControlDataReclaimingFront>(ControlDataKind.ReclaimingFront);
                if (reclaimingFrontKey.Key != null)
                {
                    if (reclaimingFrontKey.Key.Value.Key != Key16.Empty.Key)
                    {
                        ExportTableItem(
                            sourceProject.TableReclaiming,
                            targetProject.TableReclaiming,
                            reclaimingFrontKey.Key.Value);
                    }
                }

                var reclaimingRearKey = dfc.Get<IControlDataReclaimingRear>(ControlDataKind.ReclaimingRear);
                if (reclaimingRearKey.Key != null)
                {
                    if (reclaimingRearKey.Key.Value.Key != Key16.Empty.Key)
                    {
                        ExportTableItem(
                            sourceProject.TableReclaiming,
                            targetProject.TableReclaiming,
                            reclaimingRearKey.Key.Value);
                    }
                }

                // The default Sintral function key maps to the row Sintral function call table.
                var rowSintralKey = dfc.Get<IControlDataSintralFunction>(ControlDataKind.SintralFunction);
                if (rowSintralKey.Key != null)
                {
                    if (rowSintralKey.Key.Value.Key != Key16.Empty.Key)
                    {
                        ExportTableItem(
                            sourceProject.TableRowSintralFunctionCall,
                            targetProject.TableRowSintralFunctionCall,
                            rowSintralKey.Key.Value);
                    }
                }

                // Default Sintral print keys go through the array overload of ExportTableItem.
                var sintralPrintKeys = dfc.Get<IControlDataSintralPrint>(ControlDataKind.SintralPrint);
                if (sintralPrintKeys.Keys.Length != 0)
                {
                    ExportTableItem(
                        sourceProject.TableSintralPrint,
                        targetProject.TableSintralPrint,
                        sintralPrintKeys.Keys);
                }

                // The second stitch length has front and rear defaults, both stored in
                // TableStitchLengthSecond.
                var stitchLengthSecondFrontKey =
                    dfc.Get<IControlDataStitchLengthSecondFront>(ControlDataKind.StitchLengthSecondFront);
                if (stitchLengthSecondFrontKey.Key != null)
                {
                    if (stitchLengthSecondFrontKey.Key.Value.Key != Key16.Empty.Key)
                    {
                        ExportTableItem(
                            sourceProject.TableStitchLengthSecond,
                            targetProject.TableStitchLengthSecond,
                            stitchLengthSecondFrontKey.Key.Value);
                    }
                }

                var stitchLengthSecondRearKey =
                    dfc.Get<IControlDataStitchLengthSecondRear>(ControlDataKind.StitchLengthSecondRear);
                if (stitchLengthSecondRearKey.Key != null)
                {
                    if (stitchLengthSecondRearKey.Key.Value.Key != Key16.Empty.Key)
                    {
                        ExportTableItem(
                            sourceProject.TableStitchLengthSecond,
                            targetProject.TableStitchLengthSecond,
                            stitchLengthSecondRearKey.Key.Value);
                    }
                }

                // The take down defaults have an auxiliary and a main key, each in its own table.
                var takeDownAuxKey =
                    dfc.Get<IControlDataTakeDownAuxiliary>(ControlDataKind.TakeDownAuxiliary);
                if (takeDownAuxKey.Key != null)
                {
                    if (takeDownAuxKey.Key.Value.Key != Key16.Empty.Key)
                    {
                        ExportTableItem(
                            sourceProject.TableTakeDownAuxiliary,
                            targetProject.TableTakeDownAuxiliary,
                            takeDownAuxKey.Key.Value);
                    }
                }

                var takeDownMainKey =
                    dfc.Get<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain);
                if (takeDownMainKey.Key != null)
                {
                    if (takeDownMainKey.Key.Value.Key != Key16.Empty.Key)
                    {
                        ExportTableItem(
                            sourceProject.TableTakeDownMain,
                            targetProject.TableTakeDownMain,
                            takeDownMainKey.Key.Value);
                    }
                }

                // The default needle bed distance key goes through the default branch of
                // ExportTableItem.
                var needleBedKey = dfc.Get<IControlDataNeedleBedDistance>(ControlDataKind.NeedleBedDistance);
                if (needleBedKey.Key != null)
                {
                    if (needleBedKey.Key.Value.Key != Key16.Empty.Key)
                    {
                        ExportTableItem(
                            sourceProject.TableNeedleBedDistance,
                            targetProject.TableNeedleBedDistance,
                            needleBedKey.Key.Value);
                    }
                }

                // The Yci, Ydi and Ypi defaults each map to their own table.
                var yciKey = dfc.Get<IControlDataYci>(ControlDataKind.Yci);
                if (yciKey.Key != null)
                {
                    if (yciKey.Key.Value.Key != Key16.Empty.Key)
                    {
                        ExportTableItem(
                            sourceProject.TableYci,
                            targetProject.TableYci,
                            yciKey.Key.Value);
                    }
                }

                var ydiKey = dfc.Get<IControlDataYdi>(ControlDataKind.Ydi);
                if (ydiKey.Key != null)
                {
                    if (ydiKey.Key.Value.Key != Key16.Empty.Key)
                    {
                        ExportTableItem(
                            sourceProject.TableYdi,
                            targetProject.TableYdi,
                            ydiKey.Key.Value);
                    }
                }

                var ypiKey = dfc.Get<IControlDataYpi>(ControlDataKind.Ypi);
                if (ypiKey.Key != null)
                {
                    if (ypiKey.Key.Value.Key != Key16.Empty.Key)
                    {
                        ExportTableItem(
                            sourceProject.TableYpi,
                            targetProject.TableYpi,
                            ypiKey.Key.Value);
                    }
                }

                // The default presser foot correction key is the last default value examined.
                var pfcKey = dfc.Get<IControlDataPresserFootCorrection>(ControlDataKind.PresserFootCorrection);
                if (pfcKey.Key != null)
                {
                    if (pfcKey.Key.Value.Key != Key16.Empty.Key)
                    {
                        ExportTableItem(
                            sourceProject.TablePresserFootCorrection,
                            targetProject.TablePresserFootCorrection,
                            pfcKey.Key.Value);
                    }
                }

                // Row control data follows the same kind-to-table mapping as the defaults, but
                // only for kinds the row reports as used.
                foreach (var dataKind in row.UsedControlData)
                {
                    switch (dataKind)
                    {
                        case ControlDataKind.CarriageSpeed:
                            // GetOrDefault provides a value for the kind, and its nullable key
                            // decides whether anything is exported.
                            var carriageSpeedTableKey = row.GetOrDefault<IControlDataCarriageSpeed>(dataKind);
                            if (carriageSpeedTableKey.Key != null)
                            {
                                if (carriageSpeedTableKey.Key.Value.Key != Key16.Empty.Key)
                                {
                                    ExportTableItem(
                                        sourceProject.TableCarriageSpeed,
                                        targetProject.TableCarriageSpeed,
                                        carriageSpeedTableKey.Key.Value);
                                }
                            }

                            break;

                        case ControlDataKind.StitchLengthFront:
                            var stitchFrontTableKey = row.GetOrDefault<IControlDataStitchLengthFront>(dataKind);
                            if (stitchFrontTableKey.Key != null)
                            {
                                if (stitchFrontTableKey.Key.Value.Key != Key16.Empty.Key)
                                {
                                    ExportTableItem(
                                        sourceProject.TableStitchLength,
                                        targetProject.TableStitchLength,
                                        stitchFrontTableKey.Key.Value);
                                }
                            }

                            break;

                        case ControlDataKind.StitchLengthRear:
                            var stitchRearTableKey = row.GetOrDefault<IControlDataStitchLengthRear>(dataKind);
                            if (stitchRearTableKey.Key != null)
                            {
                                if (stitchRearTableKey.Key.Value.Key != Key16.Empty.Key)
                                {
                                    ExportTableItem(
                                        sourceProject.TableStitchLength,
                                        targetProject.TableStitchLength,
                                        stitchRearTableKey.Key.Value);
                                }
                            }

                            break;

                        case ControlDataKind.Cycles:
                            var cyclesKey = row.GetOrDefault<IControlDataCycles>(dataKind);
                            // Cycles marked IsAuto are not exported from rows, even when keys are
                            // present.
                            if (!cyclesKey.IsAuto && cyclesKey.Keys.Length > 0)
                            {
                                // Cycle keys go through the array overload, which trims nodes and
                                // resets the sort index for each key.
                                ExportTableItem(
                                    sourceProject.TableCycle,
                                    targetProject.TableCycle,
                                    cyclesKey.Keys);
                            }

                            break;

                        case ControlDataKind.RackingCorrection:
                            var rackingCorrectionTableKey = row.GetOrDefault<IControlDataRackingCorrection>(dataKind);
                            if (rackingCorrectionTableKey.Key != null)
                            {
                                // Racking correction keys are tested against 0, as are presser
                                // foot correction and needle bed distance keys.
                                if (rackingCorrectionTableKey.Key.Value.Key != 0)
                                {
                                    ExportTableItem(
                                        sourceProject.TableRackingCorrection,
                                        targetProject.TableRackingCorrection,
                                        rackingCorrectionTableKey.Key.Value);
                                }
                            }

                            break;

                        case ControlDataKind.PresserFootCorrection:
                            var pfcTableKey = row.GetOrDefault<IControlDataPresserFootCorrection>(dataKind);
                            if (pfcTableKey.Key != null)
                            {
                                if (pfcTableKey.Key.Value.Key != 0)
                                {
                                    ExportTableItem(
                                        sourceProject.TablePresserFootCorrection,
                                        targetProject.TablePresserFootCorrection,
                                        pfcTableKey.Key.Value);
                                }
                            }

                            break;

                        case ControlDataKind.ReclaimingFront:
                            var reclaimingFrontTableKey = row.GetOrDefault<IControlDataReclaimingFront>(dataKind);
                            if (reclaimingFrontTableKey.Key != null)
                            {
                                if (reclaimingFrontTableKey.Key.Value.Key != Key16.Empty.Key)
                                {
                                    ExportTableItem(
                                        sourceProject.TableReclaiming,
                                        targetProject.TableReclaiming,
                                        reclaimingFrontTableKey.Key.Value);
                                }
                            }

                            break;

                        case ControlDataKind.ReclaimingRear:
                            var reclaimingRearTableKey = row.GetOrDefault<IControlDataReclaimingRear>(dataKind);
                            if (reclaimingRearTableKey.Key != null)
                            {
                                if (reclaimingRearTableKey.Key.Value.Key != Key16.Empty.Key)
                                {
                                    ExportTableItem(
                                        sourceProject.TableReclaiming,
                                        targetProject.TableReclaiming,
                                        reclaimingRearTableKey.Key.Value);
                                }
                            }

                            break;

                        case ControlDataKind.SintralFunction:
                            var sintralFunctionKey = row.GetOrDefault<IControlDataSintralFunction>(dataKind);
                            if (sintralFunctionKey.Key != null)
                            {
                                if (sintralFunctionKey.Key.Value.Key != Key16.Empty.Key)
                                {
                                    ExportTableItem(
                                        sourceProject.TableRowSintralFunctionCall,
                                        targetProject.TableRowSintralFunctionCall,
                                        sintralFunctionKey.Key.Value);
                                }
                            }

                            break;

                        case ControlDataKind.SintralPrint:
                            var sintralPrintTableKeys = row.GetOrDefault<IControlDataSintralPrint>(dataKind);
                            // Sintral print keys in a row are skipped when IsAuto, just like
                            // cycles.
                            if (!sintralPrintTableKeys.IsAuto && sintralPrintTableKeys.Keys.Length > 0)
                            {
                                ExportTableItem(
                                    sourceProject.TableSintralPrint,
                                    targetProject.TableSintralPrint,
                                    sintralPrintTableKeys.Keys);
                            }

                            break;

                        case ControlDataKind.StitchLengthSecondFront:
                            var stitchSecondFrontKey =
                                row.GetOrDefault<IControlDataStitchLengthSecondFront>(dataKind);
                            if (stitchSecondFrontKey.Key != null)
                            {
                                if (stitchSecondFrontKey.Key.Value.Key != Key16.Empty.Key)
                                {
                                    ExportTableItem(
                                        sourceProject.TableStitchLengthSecond,
                                        targetProject.TableStitchLengthSecond,
                                        stitchSecondFrontKey.Key.Value);
                                }
                            }

                            break;

                        case ControlDataKind.StitchLengthSecondRear:
                            var stitchSecondRearKey = row.GetOrDefault<IControlDataStitchLengthSecondRear>(dataKind);
                            if (stitchSecondRearKey.Key != null)
                            {
                                if (stitchSecondRearKey.Key.Value.Key != Key16.Empty.Key)
                                {
                                    ExportTableItem(
                                        sourceProject.TableStitchLengthSecond,
                                        targetProject.TableStitchLengthSecond,
                                        stitchSecondRearKey.Key.Value);
                                }
                            }

                            break;

                        case ControlDataKind.TakeDownAuxiliary:
                            var takeDownAuxTableKey = row.GetOrDefault<IControlDataTakeDownAuxiliary>(dataKind);
                            if (takeDownAuxTableKey.Key != null)
                            {
                                if (takeDownAuxTableKey.Key.Value.Key != Key16.Empty.Key)
                                {
                                    ExportTableItem(
                                        sourceProject.TableTakeDownAuxiliary,
                                        targetProject.TableTakeDownAuxiliary,
                                        takeDownAuxTableKey.Key.Value);
                                }
                            }

                            break;

                        case ControlDataKind.TakeDownMain:
                            var takeDownMainTableKey = row.GetOrDefault<IControlDataTakeDownMain>(dataKind);
                            if (takeDownMainTableKey.Key != null)
                            {
                                if (takeDownMainTableKey.Key.Value.Key != Key16.Empty.Key)
                                {
                                    ExportTableItem(
                                        sourceProject.TableTakeDownMain,
                                        targetProject.TableTakeDownMain,
                                        takeDownMainTableKey.Key.Value);
                                }
                            }

                            break;

                        case ControlDataKind.NeedleBedDistance:
                            var needleBedTableKey = row.GetOrDefault<IControlDataNeedleBedDistance>(dataKind);
                            if (needleBedTableKey.Key != null)
                            {
                                if (needleBedTableKey.Key.Value.Key != 0)
                                {
                                    ExportTableItem(
                                        sourceProject.TableNeedleBedDistance,
                                        targetProject.TableNeedleBedDistance,
                                        needleBedTableKey.Key.Value);
                                }
                            }

                            break;

                        case ControlDataKind.Yci:
                            var yciTableKey = row.GetOrDefault<IControlDataYci>(dataKind);
                            if (yciTableKey.Key != null)
                            {
                                if (yciTableKey.Key.Value.Key != Key16.Empty.Key)
                                {
                                    ExportTableItem(
                                        sourceProject.TableYci,
                                        targetProject.TableYci,
                                        yciTableKey.Key.Value);
                                }
                            }

                            break;

                        case ControlDataKind.Ydi:
                            var ydiTableKey = row.GetOrDefault<IControlDataYdi>(dataKind);
                            if (ydiTableKey.Key != null)
                            {
                                if (ydiTableKey.Key.Value.Key != Key16.Empty.Key)
                                {
                                    ExportTableItem(
                                        sourceProject.TableYdi,
                                        targetProject.TableYdi,
                                        ydiTableKey.Key.Value);
                                }
                            }

                            break;

                        case ControlDataKind.Ypi:
                            var ypiTableKey = row.GetOrDefault<IControlDataYpi>(dataKind);
                            if (ypiTableKey.Key != null)
                            {
                                if (ypiTableKey.Key.Value.Key != Key16.Empty.Key)
                                {
                                    ExportTableItem(
                                        sourceProject.TableYpi,
                                        targetProject.TableYpi,
                                        ypiTableKey.Key.Value);
                                }
                            }

                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Copies one item by key from a source table into a target table. The table kind decides
        /// how. Node-bearing parameter kinds are cloned, every node other than MainNode is removed,
        /// SortIndex is set to 0 and the item is added. Cycle, SintralPrint and KnittingRangeType
        /// do nothing in this overload. Every other kind is cloned when the target lacks the key
        /// and the source has it.
        /// </summary>
        private static void ExportTableItem(ITableRefBase sourceTable, ITableRefBase targetTable, Key16 key)
        {
            switch (sourceTable.Kind)
            {
                case TableKind.TakeDownMain:
                    // A key already in the target ends the case, so repeated calls for one key add
                    // it once.
                    if (targetTable.ContainsKey(key))
                    {
                        break;
                    }

                    // The cast assumes that an item of this table kind implements the matching
                    // item interface.
                    var tableItemRefTakeDownMain = (ITableItemRefTakeDownMain)sourceTable[key].PhxClone();
                    // alle Nodes entfernen
                    foreach (var tableItemRefNodeTakeDownMain in tableItemRefTakeDownMain.Nodes.ToList())
                    {
                        // The main node is recognised by reference, not by equality, so a node
                        // with equal values but a different identity is still removed.
                        if (!ReferenceEquals(tableItemRefNodeTakeDownMain, tableItemRefTakeDownMain.MainNode))
                        {
                            tableItemRefTakeDownMain.RemoveNode(tableItemRefNodeTakeDownMain);
                        }
                        else
                        {
                            // For main take down only, the remaining main node also loses its
                            // minimum and maximum needle values and the related user and empty
                            // flags.
                            tableItemRefNodeTakeDownMain.MaxNeedles = null;
                            tableItemRefNodeTakeDownMain.MinNeedles = null;
                            tableItemRefNodeTakeDownMain.IsMinNeedlesModifiedByUser = false;
                            tableItemRefNodeTakeDownMain.IsMaxNeedlesModifiedByUser = false;
                            tableItemRefNodeTakeDownMain.IsMinNeedlesEmpty = false;
                            tableItemRefNodeTakeDownMain.IsMaxNeedlesEmpty = false;
                        }
                    }

                    // Every exported parameter item starts with SortIndex 0 in the target.
                    tableItemRefTakeDownMain.SortIndex = 0;
                    targetTable.Add(tableItemRefTakeDownMain);
                    break;

                case TableKind.TakeDownAuxiliary:
                    if (targetTable.ContainsKey(key))
                    {
                        break;
                    }

                    // The auxiliary take down item keeps its main node unchanged. Only the other
                    // nodes are removed.
                    var tableItemRefTakeDownAuxiliary = (ITableItemRefTakeDownAuxiliary)sourceTable[key].PhxClone();
                    // alle Nodes entfernen
                    foreach (var tableItemRefNodeTakeDownAuxiliary in tableItemRefTakeDownAuxiliary.Nodes.ToList())
                    {
                        if (!ReferenceEquals(tableItemRefNodeTakeDownAuxiliary, tableItemRefTakeDownAuxiliary.MainNode))
                        {
                            tableItemRefTakeDownAuxiliary.RemoveNode(tableItemRefNodeTakeDownAuxiliary);
                        }
                    }

                    tableItemRefTakeDownAuxiliary.SortIndex = 0;
                    targetTable.Add(tableItemRefTakeDownAuxiliary);
                    break;

                case TableKind.CarriageSpeed:
                    if (targetTable.ContainsKey(key))
                    {
                        break;
                    }

                    // Carriage speed items are trimmed to the main node and given SortIndex 0.
                    var tableItemRefCarriageSpeed = (ITableItemRefCarriageSpeed)sourceTable[key].PhxClone();
                    foreach (var tableItemRefNodeCarriageSpeed in tableItemRefCarriageSpeed.Nodes.ToList())
                    {
                        if (!ReferenceEquals(tableItemRefNodeCarriageSpeed, tableItemRefCarriageSpeed.MainNode))
                        {
                            tableItemRefCarriageSpeed.RemoveNode(tableItemRefNodeCarriageSpeed);
                        }
                    }

                    tableItemRefCarriageSpeed.SortIndex = 0;
                    targetTable.Add(tableItemRefCarriageSpeed);
                    break;

                case TableKind.StitchLength:
                    if (targetTable.ContainsKey(key))
                    {
                        break;
                    }

                    // Stitch length items are handled like carriage speed items.
                    var tableItemRefStitchLength = (ITableItemRefStitchLength)sourceTable[key].PhxClone();
                    foreach (var tableItemRefNodeStitchLength in tableItemRefStitchLength.Nodes.ToList())
                    {
                        if (!ReferenceEquals(tableItemRefNodeStitchLength, tableItemRefStitchLength.MainNode))
                        {
                            tableItemRefStitchLength.RemoveNode(tableItemRefNodeStitchLength);
                        }
                    }

                    tableItemRefStitchLength.SortIndex = 0;
                    targetTable.Add(tableItemRefStitchLength);
                    break;

                case TableKind.RackingCorrection:
                    if (targetTable.ContainsKey(key))
                    {
                        break;
                    }

                    // Racking correction items follow the same trim, reset and add steps.
                    var tableItemRefRackingCorrection = (ITableItemRefRackingCorrection)sourceTable[key].PhxClone();
                    foreach (var tableItemRefNodeRackingCorrection in tableItemRefRackingCorrection.Nodes.ToList())
                    {
                        if (!ReferenceEquals(tableItemRefNodeRackingCorrection,
                                tableItemRefRackingCorrection.MainNode))
                        {
                            tableItemRefRackingCorrection.RemoveNode(tableItemRefNodeRackingCorrection);
                        }
                    }

                    tableItemRefRackingCorrection.SortIndex = 0;
                    targetTable.Add(tableItemRefRackingCorrection);
                    break;

                case TableKind.PresserFootCorrection:
                    if (targetTable.ContainsKey(key))
                    {
                        break;
                    }

                    // Presser foot correction items follow the same steps.
                    var tableItemRefPresserFootCorrection = (ITableItemRefPresserFootCorrection)sourceTable[key]
                        .PhxClone();
                    foreach (var tableItemRefNodePresserFootCorrection in tableItemRefPresserFootCorrection.Nodes
                                 .ToList())
                    {
                        if (!ReferenceEquals(tableItemRefNodePresserFootCorrection,
                                tableItemRefPresserFootCorrection.MainNode))
                        {
                            tableItemRefPresserFootCorrection.RemoveNode(tableItemRefNodePresserFootCorrection);
                        }
                    }

                    tableItemRefPresserFootCorrection.SortIndex = 0;
                    targetTable.Add(tableItemRefPresserFootCorrection);
                    break;

                case TableKind.StitchLengthSecond:
                    if (targetTable.ContainsKey(key))
                    {
                        break;
                    }

                    // Second stitch length items follow the same steps.
                    var tableItemRefStitchLengthSecond = (ITableItemRefStitchLengthSecond)sourceTable[key].PhxClone();
                    foreach (var tableItemRefNodeStitchLengthSecond in tableItemRefStitchLengthSecond.Nodes.ToList())
                    {
                        if (!ReferenceEquals(tableItemRefNodeStitchLengthSecond,
                                tableItemRefStitchLengthSecond.MainNode))
                        {
                            tableItemRefStitchLengthSecond.RemoveNode(tableItemRefNodeStitchLengthSecond);
                        }
                    }

                    tableItemRefStitchLengthSecond.SortIndex = 0;
                    targetTable.Add(tableItemRefStitchLengthSecond);
                    break;

                case TableKind.Reclaiming:
                    if (targetTable.ContainsKey(key))
                    {
                        break;
                    }

                    // Reclaiming items follow the same steps.
                    var tableItemRefReclaiming = (ITableItemRefReclaiming)sourceTable[key].PhxClone();
                    foreach (var tableItemRefNodeReclaiming in tableItemRefReclaiming.Nodes.ToList())
                    {
                        if (!ReferenceEquals(tableItemRefNodeReclaiming, tableItemRefReclaiming.MainNode))
                        {
                            tableItemRefReclaiming.RemoveNode(tableItemRefNodeReclaiming);
                        }
                    }

                    tableItemRefReclaiming.SortIndex = 0;
                    targetTable.Add(tableItemRefReclaiming);
                    break;

                case TableKind.Ypi:
                    if (targetTable.ContainsKey(key))
                    {
                        break;
                    }

                    // Ypi items follow the same steps.
                    var tableItemRefYpi = (ITableItemRefYpi)sourceTable[key].PhxClone();
                    foreach (var tableItemRefNodeYpi in tableItemRefYpi.Nodes.ToList())
                    {
                        if (!ReferenceEquals(tableItemRefNodeYpi, tableItemRefYpi.MainNode))
                        {
                            tableItemRefYpi.RemoveNode(tableItemRefNodeYpi);
                        }
                    }

                    tableItemRefYpi.SortIndex = 0;
                    targetTable.Add(tableItemRefYpi);
                    break;

                case TableKind.Ydi:
                    if (targetTable.ContainsKey(key))
                    {
                        break;
                    }

                    // Ydi items follow the same steps.
                    var tableItemRefYdi = (ITableItemRefYdi)sourceTable[key].PhxClone();
                    foreach (var tableItemRefNodeYdi in tableItemRefYdi.Nodes.ToList())
                    {
                        if (!ReferenceEquals(tableItemRefNodeYdi, tableItemRefYdi.MainNode))
                        {
                            tableItemRefYdi.RemoveNode(tableItemRefNodeYdi);
                        }
                    }

                    tableItemRefYdi.SortIndex = 0;
                    targetTable.Add(tableItemRefYdi);
                    break;

                case TableKind.Yci:
                    if (targetTable.ContainsKey(key))
                    {
                        break;
                    }

                    // Yci items follow the same steps.
                    var tableItemRefYci = (ITableItemRefYci)sourceTable[key].PhxClone();
                    foreach (var tableItemRefNodeYci in tableItemRefYci.Nodes.ToList())
                    {
                        if (!ReferenceEquals(tableItemRefNodeYci, tableItemRefYci.MainNode))
                        {
                            tableItemRefYci.RemoveNode(tableItemRefNodeYci);
                        }
                    }

                    tableItemRefYci.SortIndex = 0;
                    targetTable.Add(tableItemRefYci);
                    break;

                // Tabellen, die hier nicht einzeln übernommen werden
                case TableKind.Cycle:
                case TableKind.SintralPrint:
                // case TableKind.TextCondition: (other version)
                case TableKind.KnittingRangeType:
                    // For these kinds a single key leads to no copy at all. Cycles and Sintral
                    // prints are copied through the array overload, and knitting ranges through
                    // ExportKnittingRangeTableItem.
                    break;

                default:
                    // The source is checked too, so a key missing there is skipped instead of
                    // being read.
                    if (!targetTable.ContainsKey(key) && sourceTable.ContainsKey(key))
                    {
                        var itemRef = sourceTable[key].PhxClone();
                        // Only items that are parameter items get their sort index reset. Other
                        // items are added as cloned.
                        if (itemRef is ITableItemRefParameterBase parameterBaseItemRef)
                        {
                            parameterBaseItemRef.SortIndex = 0;
                        }

                        targetTable.Add(itemRef);
                    }

                    break;
            }
        }

        /// <summary>
        /// Copies several keys at once for table kinds whose control data holds key arrays. For
        /// cycles, each missing key is cloned, trimmed to its main node and given SortIndex 0. For
        /// Sintral prints, each missing key is cloned unchanged. Any other table kind is ignored.
        /// </summary>
        private static void ExportTableItem(ITableRefBase sourceTable, ITableRefBase targetTable, Key16[] keys)
        {
            switch (sourceTable.Kind)
            {
                case TableKind.Cycle: // mehrere
                    foreach (var key in keys)
                    {
                        // Keys already in the target or absent from the source are skipped, so
                        // duplicate keys in the array are copied once.
                        if (!targetTable.ContainsKey(key) && sourceTable.ContainsKey(key))
                        {
                            var tableItemRefCycle = (ITableItemRefCycle)sourceTable[key].PhxClone();

                            foreach (var tableItemRefNodeCycle in tableItemRefCycle.Nodes.ToList())
                            {
                                if (!ReferenceEquals(tableItemRefNodeCycle, tableItemRefCycle.MainNode))
                                {
                                    tableItemRefCycle.RemoveNode(tableItemRefNodeCycle);
                                }
                            }

                            tableItemRefCycle.SortIndex = 0;
                            targetTable.Add(tableItemRefCycle);
                        }
                    }

                    break;

                case TableKind.SintralPrint: // mehrere
                    foreach (var key in keys)
                    {
                        if (!targetTable.ContainsKey(key) && sourceTable.ContainsKey(key))
                        {
                            // Sintral print items have no node trimming and no sort index reset.
                            var tableItemRef = sourceTable[key].PhxClone();
                            targetTable.Add(tableItemRef);
                        }
                    }

                    break;

                // (other version: TableKind holds no TextCondition)
                // case TableKind.TextCondition: // mehrere
                //     foreach (var key in keys)
                //     {
                //         if (!targetTable.ContainsKey(key) && sourceTable.ContainsKey(key))
                //         {
                //             var tableItemRef = sourceTable[key].PhxClone();
                //             targetTable.Add(tableItemRef);
                //         }
                //     }
                //
                //     break;
            }
        }

        /// <summary>
        /// Copies a yarn type or yarn texture element into a new instance of the same kind and
        /// clears the copy's key. For any other element kind, newYarnElement stays null.
        /// </summary>
        public void ExportYarnElement(IYarnBaseElementData yarnElement, out IYarnBaseElementData newYarnElement)
        {
            // Starts as null so that a kind with no case returns null without reaching the key
            // reset.
            newYarnElement = null;
            switch (yarnElement.ElementKind)
            {
                case YarnElementKind.YarnType:
                    var newYarnTypeElement = DependencyInjectionFactory.GetInstance<IYarnTypeData>();
                    ((IYarnTypeData)yarnElement).CopyTo(newYarnTypeElement);
                    newYarnElement = newYarnTypeElement;
                    break;
                case YarnElementKind.YarnTexture:
                    var newYarnTextureElement = DependencyInjectionFactory.GetInstance<IYarnTextureData>();
                    ((IYarnTextureData)yarnElement).CopyTo(newYarnTextureElement);
                    newYarnElement = newYarnTextureElement;
                    break;
            }

            // The key is cleared only on a created copy. The caller has to assign a key before
            // storing the copy.
            if (newYarnElement != null)
            {
                newYarnElement.Key = Key16.Empty;
            }
        }
    }
}
