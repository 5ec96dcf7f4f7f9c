/*
 * Copies color arrangements, knitting element modules and the form border color and form mark
 * references of a pattern state from one pattern project into a target collection or project. Both
 * copy paths check first whether the target already holds a matching entry and return it;
 * otherwise they create a sized copy, take a new free key when the old one is zero or already
 * taken, localize the items of the state (or reload templates for firmware modules) and then add
 * or attach it. Dictionary fields of this partial class carry key mappings between calls. Some
 * calls clear them at the start and others build on them, so call order affects which target keys
 * are reused.
 */
using JetBrains.Annotations;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Business.Localizing
{
    [UsedImplicitly]
    partial class Localizer : ILocalizer
    {
        #region implementation of ILocalizer

        /// <summary>
        /// Explicit interface entry that only forwards to the stand-alone path and hands its result
        /// back through the out parameter. The addToCollection flag decides both whether an
        /// existing arrangement with the same Id is reused and whether the new copy is added or
        /// only attached.
        /// </summary>
        void ILocalizer.LocalizeColorArrangement(IColorArrangementData caToLocalize,
            IColorArrangementCollection targetCollection, out IColorArrangementData localizedCa,bool addToCollection)
        {
            var localized = LocalizeStandAloneColorArrangement(caToLocalize, targetCollection, addToCollection);
            localizedCa = localized;
        }

        IColorArrangementData LocalizeStandAloneColorArrangement(IColorArrangementData caToLocalize,
            IColorArrangementCollection targetCollection,bool addToCollection)
        {
            // Only firmware arrangements trigger the template manager, which receives the
            // arrangement itself. Non-firmware arrangements skip this and have their state items
            // localized further down instead.
            if (caToLocalize.MetaData.IsFirmware)
            {
                // Templates laden (nur 1x ausführen)
                var tmplMan = DependencyInjectionFactory.GetInstance<ITemplateManager>();
                tmplMan.LoadTemplates(caToLocalize);
            }

            // Reuse by Id is only tried when adding. With addToCollection false, a new copy is
            // always created and attached, even if an arrangement with the same Id already exists
            // in the target.
            if (addToCollection)
            {
                foreach (var localizedCa in targetCollection.ColorArrangements.ToList())
                {
                    if (localizedCa.Id != caToLocalize.Id) continue;
                    return localizedCa;
                }
            }

            // The new arrangement is first created with the source's needle and row counts and
            // only then filled by CopyTo. The target therefore has the right dimensions before any
            // state data is copied into it.
            var localizedColorArrangement = targetCollection.CreateColorArrangement();
            localizedColorArrangement.Create(caToLocalize.StateData.NrOfNeedles, caToLocalize.StateData.NrOfRows);
            caToLocalize.CopyTo(localizedColorArrangement);

            // A zero key or one already used in the target is replaced by the next free key. For
            // example, a source keyed 7 copied into a collection that already holds key 7 gets
            // whatever GetNextFreeKey returns, while a source keyed 7 into a collection without 7
            // keeps 7.
            if ((caToLocalize.Key.Key == 0) || (targetCollection.GetColorArrangement(caToLocalize.Key) != null))
                localizedColorArrangement.Key = targetCollection.GetNextFreeKey();

            // State items of non-firmware arrangements are localized from the source arrangement's
            // project to the target collection's project. This runs on the copy, so the source
            // arrangement's state is not changed.
            if (!caToLocalize.MetaData.IsFirmware)
            {
                LocalizeItemsOfState(localizedColorArrangement.StateData, caToLocalize.PatternProject,
                    targetCollection.PatternProject, null);
            }


            // Add registers the arrangement as a member of the collection, while Attach is used
            // for the non-adding case. The caller's flag chooses between the two.
            if (addToCollection)
                targetCollection.AddColorArrangement(localizedColorArrangement);
            else
                targetCollection.AttachColorArrangement(localizedColorArrangement);

            // Used-information is refreshed last, after the keys and state items have been
            // rewritten, so it reflects the localized state.
            localizedColorArrangement.StateData.UpdateUsedInformation();
            return localizedColorArrangement;
        }

        /// <summary>
        /// Variant that remembers its results in _mappingColorArrangeElementKey, keyed by the
        /// source key. A repeated call with the same source key returns the target arrangement
        /// through that mapping without searching or copying again. Unlike the stand-alone path, it
        /// always adds and never attaches, and it does not load templates.
        /// </summary>
        IColorArrangementData LocalizeLocalizedColorArrangement(IColorArrangementData caToLocalize,
            IColorArrangementCollection targetCollection)
        {
            Key16 mappedKey;
            // A hit returns whatever the target collection holds under the mapped key. If that key
            // has since been removed from the collection, the result comes from
            // GetColorArrangement for a missing key.
            if (_mappingColorArrangeElementKey.TryGetValue(caToLocalize.Key, out mappedKey))
            {
                //bereits bekannt
                return targetCollection.GetColorArrangement(mappedKey);
            }
            // The first target arrangement with the same Id is reused, and the mapping is recorded
            // so later calls take the fast path above.
            foreach (var localizedCa in targetCollection.ColorArrangements.ToArray())
            {
                if (localizedCa.Id != caToLocalize.Id) continue;

                _mappingColorArrangeElementKey[caToLocalize.Key] = localizedCa.Key;
                return localizedCa;
            }

            var localizedColorArrangement = targetCollection.CreateColorArrangement();
            localizedColorArrangement.Create(caToLocalize.StateData.NrOfNeedles, caToLocalize.StateData.NrOfRows);
            caToLocalize.CopyTo(localizedColorArrangement);

            // Here only a collision triggers a new key, not a zero key. The new key is also
            // written into the mapping at once.
            if (targetCollection.GetColorArrangement(caToLocalize.Key) != null)
                localizedColorArrangement.Key = _mappingColorArrangeElementKey[caToLocalize.Key] = targetCollection.GetNextFreeKey();
           
            if (!caToLocalize.MetaData.IsFirmware)
            {
                LocalizeItemsOfState(localizedColorArrangement.StateData, caToLocalize.PatternProject,
                    targetCollection.PatternProject, null);
            }

            // The mapping is set again after localization, so it holds the final key in both
            // cases: the source key when there was no collision, or the new free key.
            _mappingColorArrangeElementKey[caToLocalize.Key] = localizedColorArrangement.Key;
            targetCollection.AddColorArrangement(localizedColorArrangement);

            localizedColorArrangement.StateData.UpdateUsedInformation();
            return localizedColorArrangement;
        }

        /// <summary>
        /// Rewrites the form border color and form mark keys of the element's own state in place.
        /// The two projects are resolved only to decide whether to proceed.
        /// </summary>
        void ILocalizer.LocalizeFormDataTablesToPatternElement(IPatternElementData patternElement,
            IFormDataTablePresenter sourceRasterFormDataTablesPresenter,
            IFormDataTablePresenter targetRasterFormDataTablesPresenter)
        {
            IPatternProjectData sourceProject = null;
            IPatternProjectData targetProject = null;

            if (sourceRasterFormDataTablesPresenter is ISinglePatternData)
                targetProject = ((ISinglePatternData) sourceRasterFormDataTablesPresenter).PatternProject;
            else if (sourceRasterFormDataTablesPresenter is IPatternElementData)
                targetProject = ((IPatternElementData)sourceRasterFormDataTablesPresenter).PatternProject;

            if (targetRasterFormDataTablesPresenter is ISinglePatternData)
                sourceProject = ((ISinglePatternData)targetRasterFormDataTablesPresenter).PatternProject;
            else if (targetRasterFormDataTablesPresenter is IPatternElementData)
                sourceProject = ((IPatternElementData)targetRasterFormDataTablesPresenter).PatternProject;

            // When either presenter is neither ISinglePatternData nor IPatternElementData, or
            // yields no project, the method returns and leaves the state untouched.
            if (sourceProject == null || targetProject == null)
                return;

            LocalizeFormBorderColorAndMarkItemsOfState(patternElement.StateData, sourceRasterFormDataTablesPresenter, targetRasterFormDataTablesPresenter);

        }

        /// <summary>
        /// Produces a localized copy without touching the source element. When the projects cannot
        /// be resolved, the out parameter is the source element itself and not a copy, so callers
        /// cannot assume a separate instance.
        /// </summary>
        void ILocalizer.LocalizeFormDataTablesToTemporaryPatternElement(IPatternElementData sourcePatternElement,
            IFormDataTablePresenter sourceRasterFormDataTablesPresenter,
            IFormDataTablePresenter targetRasterFormDataTablesPresenter,
            out IPatternElementData tmpRasterFormDataLocalizedPatternElement)
        {
            IPatternProjectData sourceProject = null;
            IPatternProjectData targetProject = null;

            if (sourceRasterFormDataTablesPresenter is ISinglePatternData)
                targetProject = ((ISinglePatternData) sourceRasterFormDataTablesPresenter).PatternProject;
            else if (sourceRasterFormDataTablesPresenter is IPatternElementData)
                targetProject = ((IPatternElementData)sourceRasterFormDataTablesPresenter).PatternProject;

            if (targetRasterFormDataTablesPresenter is ISinglePatternData)
                sourceProject = ((ISinglePatternData)targetRasterFormDataTablesPresenter).PatternProject;
            else if (targetRasterFormDataTablesPresenter is IPatternElementData)
                sourceProject = ((IPatternElementData)targetRasterFormDataTablesPresenter).PatternProject;

            if (sourceProject == null || targetProject == null)
            {
                tmpRasterFormDataLocalizedPatternElement = sourcePatternElement;
                return;
            }

            //erzeuge tmp Muster-Element (hat keinen projektbezug, rasterformdaten sind im state enthalten, states der Muster-Elemente benötigen teilweise daten des patternprojektes (DefaultNeedleData, DefaultControlData stammt aus dem PatternProject)
            tmpRasterFormDataLocalizedPatternElement = sourceProject.PatternElementCollection.CreatePatternElement();
            // The temporary element is sized from the source state. Its default needle and control
            // data are taken from the source before CopyTo runs, and the localization then works
            // only on the temporary element's state.
            tmpRasterFormDataLocalizedPatternElement.CreatePatternElement(sourcePatternElement.StateData.NrOfNeedles, sourcePatternElement.StateData.NrOfRows);
            tmpRasterFormDataLocalizedPatternElement.StateData.DefaultNeedleData.InitFrom(sourcePatternElement.StateData.DefaultNeedleData, true);
            tmpRasterFormDataLocalizedPatternElement.StateData.DefaultControlData.InitFrom(sourcePatternElement.StateData.DefaultControlData);

            sourcePatternElement.CopyTo(tmpRasterFormDataLocalizedPatternElement);
            LocalizeFormBorderColorAndMarkItemsOfState(tmpRasterFormDataLocalizedPatternElement.StateData, sourceRasterFormDataTablesPresenter, targetRasterFormDataTablesPresenter);
        }

        /// <summary>
        /// Rewrites, in every row of the state, the form border color keys and form mark keys so
        /// that they point at entries of the target presenter's tables. The source and target
        /// tables come straight from the two presenters, while module, stitch length and pattern
        /// element collections come from each presenter's project.
        /// </summary>
        void LocalizeFormBorderColorAndMarkItemsOfState(IStateDataBase state,
            IFormDataTablePresenter sourceRasterFormDataTablesPresenter,
            IFormDataTablePresenter targetRasterFormDataTablesPresenter)
        {
            ITableRefFormBorderColor formBorderColorTableSource = sourceRasterFormDataTablesPresenter.TableFormBorderColor;
            ITableRefFormMarks formMarkTableSource = sourceRasterFormDataTablesPresenter.TableFormMarks;

            ITableRefFormBorderColor formBorderColorTableTarget = targetRasterFormDataTablesPresenter.TableFormBorderColor;
            ITableRefFormMarks formMarkTableTarget = targetRasterFormDataTablesPresenter.TableFormMarks;

            // These stay null when a presenter is neither ISinglePatternData nor
            // IPatternElementData. They are resolved in the same two cases as the projects in the
            // callers.
            IModuleCollection sourceModuleCollection = null;
            IModuleCollection targetModuleCollection = null;
            ITableRefStitchLength sourceTableStitchLength = null;
            ITableRefStitchLength targetTableStitchLength = null;
            IPatternElementCollection sourcePatternElementCollection = null;
            IPatternElementCollection targetPatternElementCollection = null;

            if (sourceRasterFormDataTablesPresenter is ISinglePatternData)
            {
                sourceModuleCollection = ((ISinglePatternData) sourceRasterFormDataTablesPresenter).PatternProject.ModuleCollection;
                sourceTableStitchLength = ((ISinglePatternData)sourceRasterFormDataTablesPresenter).PatternProject.TableStitchLength;
                sourcePatternElementCollection = ((ISinglePatternData)sourceRasterFormDataTablesPresenter).PatternProject.PatternElementCollection;
            }
            else if (sourceRasterFormDataTablesPresenter is IPatternElementData)
            {
                sourceModuleCollection = ((IPatternElementData)sourceRasterFormDataTablesPresenter).PatternProject.ModuleCollection;
                sourceTableStitchLength = ((IPatternElementData) sourceRasterFormDataTablesPresenter).PatternProject.TableStitchLength;
                sourcePatternElementCollection = ((IPatternElementData) sourceRasterFormDataTablesPresenter).PatternProject.PatternElementCollection;
            }

            if (targetRasterFormDataTablesPresenter is ISinglePatternData)
            {
                targetModuleCollection = ((ISinglePatternData)targetRasterFormDataTablesPresenter).PatternProject.ModuleCollection;
                targetTableStitchLength = ((ISinglePatternData)targetRasterFormDataTablesPresenter).PatternProject.TableStitchLength;
                targetPatternElementCollection = ((ISinglePatternData)targetRasterFormDataTablesPresenter).PatternProject.PatternElementCollection;
            }
            else if (targetRasterFormDataTablesPresenter is IPatternElementData)
            {
                targetModuleCollection = ((IPatternElementData)targetRasterFormDataTablesPresenter).PatternProject.ModuleCollection;
                targetTableStitchLength = ((IPatternElementData)targetRasterFormDataTablesPresenter).PatternProject.TableStitchLength;
                targetPatternElementCollection = ((IPatternElementData)targetRasterFormDataTablesPresenter).PatternProject.PatternElementCollection;
            }

            // Both key mappings are fields shared across calls, so they are cleared first. After
            // this, only mappings added while localizing this state's keys can rewrite its rows.
            _mappingFormMarksKey.Clear();
            _mappingFormBorderColorKey.Clear();

            foreach (var row in state.Rows)
            {
                // Rows whose border color data is still default are skipped entirely. Neither
                // table localization nor key rewriting happens for them.
                if (!row.IsDefault(NeedleDataKind.FormBorderColorKey))
                {
                    var formBorderColorKeys = row.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).Occurrences.ToArray();
                    
                    foreach (var key in formBorderColorKeys)
                    {
                        // Key 0 is skipped and not localized as a table entry. It can still be
                        // rewritten below, but only if the mapping happens to contain 0.
                        if (key.Key == 0)
                            continue;
                        LocalizeFormBorderColorTableItem(formBorderColorTableSource, formBorderColorTableTarget, key);
                    }

                    var formBorderColorKeysRw = row.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
                    var editKeys = formBorderColorKeysRw.OpenDirectData();

                    // Each key with an entry in the mapping is replaced and all other keys are
                    // kept. For example, with the mapping {3→8}, keys [0, 3, 5, 3] become [0, 8,
                    // 5, 8].
                    for (var i = 0; i < editKeys.Length; i++)
                    {
                        //falls Konvertierung durchgeführt wurde, dann key anpassen falls vor konvertierung bereits die tabelle existierte
                        editKeys[i] = _mappingFormBorderColorKey.ContainsKey(editKeys[i]) ? _mappingFormBorderColorKey[editKeys[i]] : editKeys[i];
                    }

                    // The direct buffer is closed with true and the writeable copy is set back on
                    // the row. Without the Set call the row would still hold its earlier data.
                    formBorderColorKeysRw.CloseDirectData(true);
                    row.Set(NeedleDataKind.FormBorderColorKey, formBorderColorKeysRw);
                }

                // Same steps for form mark keys, using their own table pair and
                // _mappingFormMarksKey: skip default rows, localize every nonzero occurrence, then
                // remap the keys and write them back.
                if (!row.IsDefault(NeedleDataKind.FormMarkKey))
                {
                    var formMarkKeys = row.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).Occurrences.ToArray();

                    foreach (var key in formMarkKeys)
                    {
                        if (key.Key == 0)
                            continue;
                        LocalizeFormMarksTableItem(formMarkTableSource, formMarkTableTarget, key);
                    }

                    var formMarkKeysRw = row.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).GetWriteable();
                    var editKeys = formMarkKeysRw.OpenDirectData();

                    for (var i = 0; i < editKeys.Length; i++)
                    {
                        //falls Konvertierung durchgeführt wurde, dann key anpassen falls vor konvertierung bereits die tabelle existierte
                        editKeys[i] = _mappingFormMarksKey.ContainsKey(editKeys[i]) ? _mappingFormMarksKey[editKeys[i]] : editKeys[i];
                    }

                    formMarkKeysRw.CloseDirectData(true);
                    row.Set(NeedleDataKind.FormMarkKey, formMarkKeysRw);
                }
            }

            if (false /* state.StateKind == StateKind.MUSTER_ST || state.StateKind == StateKind.MUSTER_ELEMENT_ST: other version */)
            {
                foreach (var borderColorKey in _mappingFormBorderColorKey.Keys)
                {
                    var mappedKey = _mappingFormBorderColorKey[borderColorKey];
                    var borderColor = formBorderColorTableTarget[mappedKey];

                    var sourceFadeoutKe = borderColor.FadeoutKnittingElementKeyOrId;
                    var sourceFadeoutJacquardKe = borderColor.FadeoutJacquardKnittingElementKeyOrId;
                    var sourceFadeoutPatternElement = borderColor.FadeoutPatternElementKeyOrId;
                    var targetStitchLengthKeyFront = borderColor.StitchLengthKeyFront;
                    var targetStitchLengthKeyRear = borderColor.StitchLengthKeyRear;

                    var stitchLengthKeyFront = formBorderColorTableSource[borderColorKey].StitchLengthKeyFront;
                    var stitchLengthKeyRear = formBorderColorTableSource[borderColorKey].StitchLengthKeyRear;
                    
                    if (!sourceFadeoutKe.IsEmpty)
                    {
                        if (sourceModuleCollection.ModuleKeys.Contains(sourceFadeoutKe.Key))
                        {
                            var sourceKeModule = sourceModuleCollection.GetModuleRegionHost(sourceFadeoutKe.Key)?.Module;
                            if (sourceKeModule != null)
                                LocalizeLocalizedKnittingElement(sourceKeModule, targetModuleCollection);
                        }

                        var completeKeyModuleKey = _mappingKnittingElementKey.Keys.FirstOrDefault(keKey16 => keKey16.Key == sourceFadeoutKe.Key.Key);
                        if (_mappingKnittingElementKey.TryGetValue(completeKeyModuleKey, out var mappedTarget))
                            borderColor.FadeoutKnittingElementKeyOrId = new UnionKeKeyOrId(mappedTarget.UnFlaggedKey, sourceFadeoutKe.KnittingTechnology, sourceFadeoutKe.MirrorKind);
                    }

                    if (!sourceFadeoutJacquardKe.IsEmpty)
                    {
                        var sourceModule = sourceModuleCollection.GetModuleRegionHost(sourceFadeoutJacquardKe.Key)?.Module;
                        if (sourceModule != null)
                            LocalizeLocalizedKnittingElement(sourceModule, targetModuleCollection);

                        var targetModuleRegionHost = _mappingKnittingElementKey.Keys.FirstOrDefault(keKey16 => keKey16.Key == sourceFadeoutJacquardKe.Key.Key);
                        if (_mappingKnittingElementKey.TryGetValue(targetModuleRegionHost, out var mappedTargetJacquard))
                            borderColor.FadeoutJacquardKnittingElementKeyOrId = new UnionKeKeyOrId( mappedTargetJacquard.UnFlaggedKey, sourceFadeoutJacquardKe.KnittingTechnology, sourceFadeoutJacquardKe.MirrorKind);
                    }

                    if (!sourceFadeoutPatternElement.IsEmpty)
                    {
                        var sourcePatternElementData = sourcePatternElementCollection.GetPatternElement(sourceFadeoutPatternElement.Key);
                        if (sourcePatternElementData != null)
                        {
                            var targetPatternElement = LocalizeLocalizedPatternElement(sourcePatternElementData, targetPatternElementCollection);
                            borderColor.FadeoutPatternElementKeyOrId = targetPatternElement.Key;
                        }
                    }

                    if (targetStitchLengthKeyFront.Key != Key16.Empty.Key)
                    {
                        var targetStitchLengthKey = LocalizeStitchLengthTableItem(sourceTableStitchLength, targetTableStitchLength, Key16.Empty, Key16.Empty, stitchLengthKeyFront);
                        if (targetStitchLengthKey.Key != targetStitchLengthKeyFront.Key)
                            borderColor.StitchLengthKeyFront = targetStitchLengthKey;
                    }
                    if (targetStitchLengthKeyRear.Key != Key16.Empty.Key)
                    {
                        var targetStitchLengthKey = LocalizeStitchLengthTableItem(sourceTableStitchLength, targetTableStitchLength, Key16.Empty, Key16.Empty, stitchLengthKeyRear);
                        if (targetStitchLengthKey.Key != targetStitchLengthKeyRear.Key)
                            borderColor.StitchLengthKeyRear = targetStitchLengthKey;
                    }
                }
            }

            if (false /* state.StateKind == StateKind.MUSTER_ST || state.StateKind == StateKind.MUSTER_ELEMENT_ST: other version */)
            {
                foreach (var formMarksKey in _mappingFormMarksKey.Keys)
                {
                    var mappedKey = _mappingFormMarksKey[formMarksKey];
                    var formMark = formMarkTableTarget[mappedKey];

                    var sourceKe = formMark.KnittingElement;
                    var sourcePatternElement = formMark.PatternElement;

                    if (!sourceKe.IsEmpty)
                    {
                        if (sourceModuleCollection.ModuleKeys.Contains(sourceKe.Key))
                        {
                            var sourceKeModule = sourceModuleCollection.GetModuleRegionHost(sourceKe.Key)?.Module;
                            if (sourceKeModule != null)
                                LocalizeLocalizedKnittingElement(sourceKeModule, targetModuleCollection);
                        }
                        
                        var targetModuleRegionHost = _mappingKnittingElementKey.Keys.FirstOrDefault(keKey16 => keKey16.Key == sourceKe.Key.Key);
                        if (_mappingKnittingElementKey.TryGetValue(targetModuleRegionHost, out var mappedTarget))
                            formMark.KnittingElement = new UnionKeKeyOrId(mappedTarget.UnFlaggedKey, sourceKe.KnittingTechnology, sourceKe.MirrorKind);
                    }

                    if (!sourcePatternElement.IsEmpty)
                    {
                        var sourcePatternElementData =sourcePatternElementCollection.GetPatternElement(sourcePatternElement.Key);
                        if (sourcePatternElementData != null)
                        {
                            var targetPatternElement = LocalizeLocalizedPatternElement(sourcePatternElementData, targetPatternElementCollection);
                            formMark.PatternElement = targetPatternElement.Key;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Explicit interface entry for modules. It forwards the caller's addToCollection flag to
        /// the stand-alone path and returns the module through the out parameter.
        /// </summary>
        void ILocalizer.LocalizeKnittingElement(IModuleData moduleToLocalize,
            IModuleCollection targetCollection, out IModuleData localizedModule, bool addToCollection)
        {
            var localized = LocalizeStandAloneKnittingElement(moduleToLocalize, targetCollection, addToCollection);
            localizedModule = localized;
        }

        /// <summary>
        /// Always adds to the collection and then returns the region host registered under the
        /// localized module's unflagged key. The result is null when no module could be created.
        /// </summary>
        public void LocalizeKnittingElement(Data.PatternData.KnittingElements.IModuleData moduleToLocalize, Data.PatternData.KnittingElements.IModuleCollection targetCollection, out Data.PatternData.KnittingElements.IModuleRegionHost localizedModuleRegionHost)
        {
            var localized = LocalizeStandAloneKnittingElement(moduleToLocalize, targetCollection, true);

            if (localized != null)
                localizedModuleRegionHost = targetCollection.GetModuleRegionHost(localized.Key.UnFlaggedKey);
            else
                localizedModuleRegionHost = null;
        }

        /// <summary>
        /// Returns an existing module when one matches, otherwise a new localized copy. When
        /// CreateModule returns null for the module type, the method returns null and neither adds
        /// nor attaches anything.
        /// </summary>
        IModuleData LocalizeStandAloneKnittingElement(IModuleData moduleToLocalize,
            IModuleCollection targetCollection, bool addToCollection)
        {
            if (addToCollection)
            {
                // The hosts are checked one at a time: the Id match first, then the minimized
                // start match. A minimized start that matches in an earlier host is therefore
                // returned before an Id match in a later host.
                foreach (var modRegHost in targetCollection.ModuleRegionHosts.ToArray())
                {
                    // On an Id match the existing module is returned, but its active region kind
                    // is first overwritten with that of the module being localized.
                    if (modRegHost.Module.Id == moduleToLocalize.Id)
                    {
                        // cloned reference module to switch module side,
                        //      but module with same id and active region not present
                        modRegHost.Module.MetaData.ActiveRegionKind = moduleToLocalize.MetaData.ActiveRegionKind;

                        return modRegHost.Module;
                    }

                    if (modRegHost.Module is IStartModuleData sourceStartModule)
                    {
                        // Two minimized start modules count as the same when they have the same
                        // original Id and the same original row range mark keys, compared position
                        // by position with Equals. Arrays of equal length that differ in any
                        // single position do not match.
                        if (moduleToLocalize is IStartModuleData targetStartModule
                            && sourceStartModule.IsMinimizedStart
                            && targetStartModule.IsMinimizedStart
                            && sourceStartModule.MinimizedStartOriginalId == targetStartModule.MinimizedStartOriginalId
                            && sourceStartModule.MinimizedStartOriginalRowRangeMarkKeys.Length == targetStartModule.MinimizedStartOriginalRowRangeMarkKeys.Length)
                        {
                            int count = 0;
                            bool isEqual = true;

                            while (count < sourceStartModule.MinimizedStartOriginalRowRangeMarkKeys.Length)
                            {
                                var key1 = sourceStartModule.MinimizedStartOriginalRowRangeMarkKeys[count];
                                var key2 = targetStartModule.MinimizedStartOriginalRowRangeMarkKeys[count];
                                if (key1.Equals(key2) == false)
                                    isEqual = false;

                                count++;
                            }

                            if (isEqual)
                                return modRegHost.Module;
                        }
                    }
                    
                }
            }

            var localizedModule = targetCollection.CreateModule(moduleToLocalize.ModuleType);
            if (localizedModule != null)
            {
                localizedModule.Create(moduleToLocalize.StateData.NrOfNeedles, moduleToLocalize.StateData.NrOfRows, KnittingTechnology.AllNeedles /* Create gives no technology a region of its own */);

                moduleToLocalize.CopyTo(localizedModule);

                // The collision check looks up the unflagged key. A zero key or a taken unflagged
                // key gives the module the next free key of the target collection, while any other
                // key is kept as copied.
                if ((moduleToLocalize.Key.Key == 0) || (targetCollection.GetModuleRegionHost(moduleToLocalize.Key.UnFlaggedKey) != null))
                    localizedModule.Key = targetCollection.GetNextFreeKey();

                // Non-firmware modules get their state items localized between the two projects.
                // Firmware modules instead reload missing items from templates, with the Kw flag
                // set only when the fabric type is FabricType.Kw.
                if (!moduleToLocalize.MetaData.IsFirmware)
                {
                    LocalizeItemsOfState(localizedModule.StateData, moduleToLocalize.PatternProject,
                        targetCollection.PatternProject, null);
                }
                else
                {
                    var isKw = moduleToLocalize.MetaData.FabricType == FabricType.Kw;
                    ReloadMissingItemsFromTemplates(localizedModule.StateData, targetCollection.PatternProject, isKw);
                }

                // Add or Attach follows the caller's flag, as for color arrangements.
                // Used-information is refreshed afterwards so it reflects the final keys and
                // items.
                if (addToCollection)
                    targetCollection.AddModule(localizedModule);
                else
                    targetCollection.AttachModule(localizedModule);

                localizedModule.StateData.UpdateUsedInformation();
            }
            return localizedModule;
        }

        #endregion
    }
}
