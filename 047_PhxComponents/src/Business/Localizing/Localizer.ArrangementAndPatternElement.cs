/*
 * Copies modules, module arrangements and pattern elements from a source pattern project into a
 * target collection, and returns the copy or an existing equivalent. The "localized" variants
 * first check a key-mapping dictionary kept on this Localizer, then search the target by Id, and
 * only then create a new element. A new element is built in a fixed order: create, size, copy,
 * pick a free key on collision, localize the items of its state, record the mapping, add it, then
 * update used information. The stand-alone variants, reached through the explicit ILocalizer
 * methods, use no mapping, and they can attach the copy instead of adding it. Firmware sources get
 * their templates loaded first, or their missing items reloaded from templates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using JetBrains.Annotations;

namespace Phx.Components.Business.Localizing
{
    internal partial class Localizer : ILocalizer
    {
        #region Local
        /// <summary>
        /// Resolves a source module to its counterpart in the target collection. It tries, in turn,
        /// a recorded key mapping, a target module with the same Id, and a minimized start with the
        /// same original Id and row-range mark keys. If none of these exists, it creates a copy.
        /// Mapping entries are written once per ModuleRegionKind value, all pointing to the same
        /// target unflagged key.
        /// </summary>
        private IModuleData LocalizeLocalizedKnittingElement(IModuleData moduleToLocalize, IModuleCollection targetCollection)
        {
            // The lookup uses the source key exactly as given, and the target key's unflagged part
            // selects the region host. If no host has that key, the null-conditional yields null,
            // and that null is returned.
            if (_mappingKnittingElementKey.TryGetValue(moduleToLocalize.Key, out var targtetModuleKey))
            {
                return targetCollection.GetModuleRegionHost(targtetModuleKey.UnFlaggedKey)?.Module;
            }
            else
            {
                // ToArray iterates a snapshot of the region hosts rather than the live collection.
                foreach (var moduleRegionHost in targetCollection.ModuleRegionHosts.ToArray())
                {
                    // An Id match is reused, and its keys are recorded so that later calls for
                    // this module resolve through the mapping at the top of the method.
                    if (moduleRegionHost.Module.Id == moduleToLocalize.Id)
                    {

                        //Register all modulectregions in mapping
                        foreach (ModuleRegionKind regionKind in Enum.GetValues(typeof(ModuleRegionKind)))
                        {
                            // Each pass pairs the source unflagged key and one region kind with
                            // the target unflagged key and the same kind. An enum with N values
                            // therefore writes N entries.
                            var originalModuleKey = moduleToLocalize.Key;
                            var originalModuleKeyWithRegionKind = new KeKey16(originalModuleKey.UnFlaggedKey, regionKind);
                            var newModuleKey = moduleRegionHost.Module.Key;
                            var newModuleKeyWithRegionKind = new KeKey16(newModuleKey.UnFlaggedKey, regionKind);
                            _mappingKnittingElementKey[originalModuleKeyWithRegionKind] = newModuleKeyWithRegionKind;
                        }

                        return moduleRegionHost.Module;
                    }

                    // Both modules must be minimized starts with the same original Id and the same
                    // number of original row-range mark keys before their keys are compared
                    // position by position.
                    if (moduleRegionHost.Module is IStartModuleData existingModule
                        && moduleToLocalize is IStartModuleData startModuleToLocalize
                        && existingModule.IsMinimizedStart
                        && startModuleToLocalize.IsMinimizedStart
                        && existingModule.MinimizedStartOriginalId == startModuleToLocalize.MinimizedStartOriginalId
                        && existingModule.MinimizedStartOriginalRowRangeMarkKeys.Length == startModuleToLocalize.MinimizedStartOriginalRowRangeMarkKeys.Length
                       )
                    {
                        //compare RowRangeMarkSources
                        bool isSame = true;
                        // isSame only ever goes from true to false, so a single unequal pair at
                        // any index rejects the candidate.
                        for (int i = 0; i < existingModule.MinimizedStartOriginalRowRangeMarkKeys.Length; i++)
                        {
                            var firstMark = existingModule.MinimizedStartOriginalRowRangeMarkKeys[i];
                            var secondMark = startModuleToLocalize.MinimizedStartOriginalRowRangeMarkKeys[i];
                            if (!firstMark.Equals(secondMark))
                            {
                                isSame = false;
                            }
                        }

                        //return Module of other collection, because original ID is same
                        if (isSame)
                        {
                            // This match is returned without writing mapping entries, so a later
                            // call for the same module searches the hosts again.
                            return moduleRegionHost.Module;
                        }
                    }
                }

                // If the collection cannot create a module of this type, the method returns null
                // and nothing is added or mapped.
                var newModuleInTargetCollection = targetCollection.CreateModule(moduleToLocalize.ModuleType);

                if (newModuleInTargetCollection != null)
                {
                    // Create sizes the new module from the source's needle and row counts, and
                    // then CopyTo fills it from the source.
                    newModuleInTargetCollection.Create(moduleToLocalize.StateData.NrOfNeedles, moduleToLocalize.StateData.NrOfRows, KnittingTechnology.AllNeedles /* Tuck: other version; Create gives no technology a region of its own */);
                    moduleToLocalize.CopyTo(newModuleInTargetCollection);

                    // The new module keeps the key it has after CopyTo unless the source's
                    // unflagged key is already taken in the target. In that case it gets the next
                    // free key.
                    if (targetCollection.GetModuleRegionHost(moduleToLocalize.Key.UnFlaggedKey) != null)
                    {
                        newModuleInTargetCollection.Key = targetCollection.GetNextFreeKey();
                    }

                    // Non-firmware modules have their state items translated from the source
                    // project to the target project. Firmware modules instead reload missing items
                    // from the target's templates, with a flag telling whether the fabric type is
                    // Kw.
                    if (!moduleToLocalize.MetaData.IsFirmware)
                    {
                        LocalizeItemsOfState(newModuleInTargetCollection.StateData,
                            moduleToLocalize.PatternProject,
                            targetCollection.PatternProject);
                    }
                    else
                    {
                        var moduleFromKw = moduleToLocalize.MetaData.FabricType == FabricType.Kw;
                        ReloadMissingItemsFromTemplates(newModuleInTargetCollection.StateData,
                            targetCollection.PatternProject,
                            moduleFromKw);
                    }

                    //register moduledata in mapping dictionary
                    foreach (ModuleRegionKind regionKind in Enum.GetValues(typeof(ModuleRegionKind)))
                    {
                        // The mapping is written after the key check, so it points to the final
                        // key of the new module.
                        var originalModuleKey = moduleToLocalize.Key;
                        var originalModuleKeyWithRegionKind = new KeKey16(originalModuleKey.UnFlaggedKey, regionKind);
                        var newModuleKey = newModuleInTargetCollection.Key;
                        var newModuleKeyWithRegionKind = new KeKey16(newModuleKey.UnFlaggedKey, regionKind);
                        _mappingKnittingElementKey[originalModuleKeyWithRegionKind] = newModuleKeyWithRegionKind;
                    }

                    // The module is added only after its key, items and mapping are settled, and
                    // used information is recomputed on the added module.
                    targetCollection.AddModule(newModuleInTargetCollection);
                    newModuleInTargetCollection.StateData.UpdateUsedInformation();
                }

                return newModuleInTargetCollection;
            }
        }

        #endregion

        #region ModuleArrangeMent

        /// <summary>
        /// Forwards to the stand-alone path, which uses no key mapping.
        /// </summary>
        void ILocalizer.LocalizeModuleArrangement(IModuleArrangementData maToLocalize, IModuleArrangementCollection targetCollection, out IModuleArrangementData localizedKa, bool addToCollection)
        {
            var ka = LocalizeStandAloneModuleArrangement(maToLocalize, targetCollection, addToCollection);
            localizedKa = ka;
        }

        /// <summary>
        /// Copies an arrangement without consulting or updating the arrangement mapping. For a
        /// firmware source, templates are loaded into the source before anything else. An existing
        /// arrangement with the same Id is reused only when addToCollection is true. Otherwise a
        /// fresh copy is always made and attached.
        /// </summary>
        private IModuleArrangementData LocalizeStandAloneModuleArrangement(IModuleArrangementData maToLocalize, IModuleArrangementCollection targetCollection, bool addToCollection)
        {
            if (maToLocalize.MetaData.IsFirmware)
            {
                DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(maToLocalize);
            }
            if (addToCollection)
            {
                foreach (var existingMa in targetCollection.ModuleArrangements)
                {
                    if (existingMa.Id == maToLocalize.Id)
                    {
                        return existingMa;
                    }
                }
            }

            var localizedMa = targetCollection.CreateModuleArrangement();
            localizedMa.Create(maToLocalize.StateData.NrOfNeedles, maToLocalize.StateData.NrOfRows);
            maToLocalize.CopyTo(localizedMa);

            // A source key of 0 counts as unusable, just like a key already present in the target,
            // and both get the next free key.
            if (maToLocalize.Key.Key == 0 || targetCollection.GetModuleArrangement(maToLocalize.Key) != null)
            {
                localizedMa.Key = targetCollection.GetNextFreeKey();
            }

            // Firmware arrangements skip item localization, and unlike modules they get no
            // template reload here.
            if (!maToLocalize.MetaData.IsFirmware)
            {
                LocalizeItemsOfState(localizedMa.StateData, maToLocalize.PatternProject, targetCollection.PatternProject);
            }

            // addToCollection decides between AddModuleArrangement and AttachModuleArrangement for
            // the new copy.
            if (addToCollection)
            {
                targetCollection.AddModuleArrangement(localizedMa);
            }
            else
            {
                targetCollection.AttachModuleArrangement(localizedMa);
            }

            localizedMa.StateData.UpdateUsedInformation();

            return localizedMa;
        }

        /// <summary>
        /// Resolves an arrangement through the mapping, then by Id, then by creating a copy,
        /// recording the source key in each case that finds or makes one.
        /// </summary>
        private IModuleArrangementData LocalizeLocalizedModuleArrangement(IModuleArrangementData maToLocalize, IModuleArrangementCollection targetCollection)
        {
            // A mapped key whose arrangement is missing from the target yields whatever
            // GetModuleArrangement returns for it.
            if (_mappingModuleArrangeElementKey.TryGetValue(maToLocalize.Key, out var targetMaKey))
            {
                return targetCollection.GetModuleArrangement(targetMaKey);
            }

            foreach (var moduleArrangement in targetCollection.ModuleArrangements.ToArray())
            {
                if (moduleArrangement.Id == maToLocalize.Id)
                {
                    _mappingModuleArrangeElementKey[maToLocalize.Key] = moduleArrangement.Key;
                    return moduleArrangement;
                }
            }

            var newModuleArrangement = targetCollection.CreateModuleArrangement();
            newModuleArrangement.Create(maToLocalize.StateData.NrOfNeedles, maToLocalize.StateData.NrOfRows);
            maToLocalize.CopyTo(newModuleArrangement);

            // On a key collision, the new key is stored in both the arrangement and the mapping.
            // The mapping is written again below, which also covers the path with no collision.
            if (targetCollection.GetModuleArrangement(maToLocalize.Key) != null)
            {
                newModuleArrangement.Key = _mappingModuleArrangeElementKey[maToLocalize.Key] = targetCollection.GetNextFreeKey();
            }

            if (!maToLocalize.MetaData.IsFirmware)
            {
                LocalizeItemsOfState(newModuleArrangement.StateData,
                    maToLocalize.PatternProject,
                    targetCollection.PatternProject);
            }

            // Without a collision, the source key maps to the key the new arrangement holds after
            // CopyTo.
            _mappingModuleArrangeElementKey[maToLocalize.Key] = newModuleArrangement.Key;
            targetCollection.AddModuleArrangement(newModuleArrangement);
            newModuleArrangement.StateData.UpdateUsedInformation();

            return newModuleArrangement;
        }

    #endregion

        #region PatternElements
        /// <summary>
        /// Forwards to the stand-alone path, which uses no pattern-element mapping.
        /// </summary>
        void ILocalizer.LocalizePatternElement(IPatternElementData patternElementToLocalize, IPatternElementCollection targetCollection, out IPatternElementData localizedPatternElement, bool addToCollection)
        {
            localizedPatternElement = LocalizeStandAlonePatternElement(patternElementToLocalize, targetCollection, addToCollection);
        }

        /// <summary>
        /// Copies a pattern element without touching the pattern-element mapping. A same-Id element
        /// is reused only when addToCollection is true. Unlike arrangements, items are localized
        /// whether or not the source is firmware.
        /// </summary>
        private IPatternElementData LocalizeStandAlonePatternElement(IPatternElementData patternElementToLocalize, IPatternElementCollection targetCollection, bool addToCollection)
        {
            if (patternElementToLocalize.MetaData.IsFirmware)
            {
                DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(patternElementToLocalize);
            }
            if (addToCollection)
            {
                // ToArray searches a snapshot of the target's pattern elements.
                foreach (var existingPe in targetCollection.PatternElements.ToArray())
                {
                    if (existingPe.Id == patternElementToLocalize.Id)
                    {
                        return existingPe;
                    }
                }
            }

            IPatternElementData newPatternElement;

            // McJacquard elements and diamond (argyle) elements each need their
            // own creation call; all others use the plain CreatePatternElement.
            if (patternElementToLocalize.IsMcJacquard)
            {
                newPatternElement = targetCollection.CreateMcJacquardPatternElement();
                newPatternElement.CreatePatternElement(patternElementToLocalize.StateData.NrOfNeedles, patternElementToLocalize.StateData.NrOfRows);
            }
            else
            {
                newPatternElement = targetCollection.CreatePatternElement();

                {
                    if (patternElementToLocalize.MetaData.Source == PatternElementSource.Diamond)
                    {
                        newPatternElement.CreateDiamondPatternElement(patternElementToLocalize.StateData.NrOfNeedles, patternElementToLocalize.StateData.NrOfRows);
                    }
                    else
                    {
                        newPatternElement.CreatePatternElement(patternElementToLocalize.StateData.NrOfNeedles, patternElementToLocalize.StateData.NrOfRows);
                    }
                }
            }

            // The default needle and control data are initialized from the source before CopyTo
            // runs.
            newPatternElement.StateData.DefaultNeedleData.InitFrom(patternElementToLocalize.StateData.DefaultNeedleData);
            newPatternElement.StateData.DefaultControlData.InitFrom(patternElementToLocalize.StateData.DefaultControlData);
            patternElementToLocalize.CopyTo(newPatternElement);

            // The items are localized on the new element's state right after the copy, so the
            // source element keeps its own references.
            LocalizeItemsOfState(newPatternElement.StateData,
                  patternElementToLocalize.PatternProject,
                  targetCollection.PatternProject);

            // Form, border, color and mark items are handled separately, using the source state
            // together with both the source and the new element.
            LocalizeFormBorderColorAndMarkItemsOfState(patternElementToLocalize.StateData, patternElementToLocalize, newPatternElement);

            // The new element takes the next free key when the source key is 0 or already used in
            // the target.
            if (patternElementToLocalize.Key.Key == 0 || targetCollection.GetPatternElement(patternElementToLocalize.Key) != null)
            {
                newPatternElement.Key = targetCollection.GetNextFreeKey();
            }

            // (other version: PatternProjectKind holds no XisPatternBuildingProject, RowKind no Repeat)
            // // A Xis pattern-building project needs design rows. If the copied element has only
            // // info rows, every row is turned into a repeat row; an element with no rows at all is
            // // left unchanged.
            // if (targetCollection.PatternProject.ProjectKind == PatternProjectKind.XisPatternBuildingProject)
            // {
            //     //Check pattern element for design rows (no info rows)
            //     if (!newPatternElement.StateData.Rows.Any(rowData => rowData.IsDesignRow))
            //     {
            //         foreach (var rowData in newPatternElement.StateData.Rows)
            //         {
            //             rowData.RowKind = RowKind.Repeat;
            //         }
            //     }
            // }              

            if (addToCollection)
            {
                // With addToCollection, the element is added; otherwise it is only attached.
                targetCollection.AddPatternElement(newPatternElement);
            }
            else
            {
                targetCollection.AttachPatternElement(newPatternElement);
            }

            // Used information is recomputed after the element is placed in the collection.
            newPatternElement.StateData.UpdateUsedInformation();

            return newPatternElement;
        }

        /// <summary>
        /// Resolves a pattern element through the mapping, then by Id, then by creating a copy.
        /// This path always uses the plain CreatePatternElement, with no McJacquard or diamond
        /// branch, no firmware template loading and no form, border, color or mark step.
        /// </summary>
        private IPatternElementData LocalizeLocalizedPatternElement(IPatternElementData patternElementToLocalize, IPatternElementCollection targetCollection)
        {
            if (_mappingPatternElementKey.TryGetValue(patternElementToLocalize.Key, out var targetMaKey))
            {
                return targetCollection.GetPatternElement(targetMaKey);
            }

            foreach (var patternElement in targetCollection.PatternElements.ToArray())
            {
                if (patternElement.Id == patternElementToLocalize.Id)
                {
                    _mappingPatternElementKey[patternElementToLocalize.Key] = patternElement.Key;
                    return patternElement;
                }
            }

            var newPatternElement = targetCollection.CreatePatternElement();
            newPatternElement.CreatePatternElement(patternElementToLocalize.StateData.NrOfNeedles, patternElementToLocalize.StateData.NrOfRows);
            patternElementToLocalize.CopyTo(newPatternElement);

            // On a key collision, the new element and the mapping both receive the next free key.
            if (targetCollection.GetPatternElement(patternElementToLocalize.Key) != null)
            {
                newPatternElement.Key = _mappingPatternElementKey[patternElementToLocalize.Key] = targetCollection.GetNextFreeKey();
            }

            LocalizeItemsOfState(newPatternElement.StateData,
                patternElementToLocalize.PatternProject,
                targetCollection.PatternProject);

            // This write covers the path with no collision, mapping the source key to the key left
            // after CopyTo.
            _mappingPatternElementKey[patternElementToLocalize.Key] = newPatternElement.Key;
            targetCollection.AddPatternElement(newPatternElement);

            newPatternElement.StateData.UpdateUsedInformation();
            return newPatternElement;
        }

        #endregion
    }   
}
