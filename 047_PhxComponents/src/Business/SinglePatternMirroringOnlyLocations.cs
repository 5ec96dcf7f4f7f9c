/*
 * Mirrors one single pattern while keeping the project's resources in place where it can: drawing
 * modules keep their key and gain a mirrored region inside the same module, while pattern elements
 * are copied as mirrored versions under fresh keys in the pattern project. Mirror drives the run:
 * Init from the base class must return a pattern before the design state, the shapes and the
 * raster form are handled, and only then are the used information and any jacquards refreshed. The
 * overrides here are hooks of SinglePatternMirroringBase and share its inherited fields. The main
 * shared field is mirroredPatternElementKeys, which records each created mirror in both directions
 * so that a source element met again reuses its copy.
 */
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using System.Collections.Generic;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;
using System;
using Phx.Components.ViewModelFactory.PatternProject;
using System.Linq;
using Phx.Components.Data.PatternData;
using System.Reflection;

namespace Phx.Components.Business
{
    /// <summary>
    /// Backup saving the original
    /// - currently called only in WriteNewDesignsIntoPatternProject
    /// </summary>
    internal class SinglePatternMirroringOnlyLocations : SinglePatternMirroringBase
    {
        /// <summary>
        /// Returns null when Init yields nothing; otherwise returns the pattern from Init after its
        /// target design state has been mirrored in place. Used information is updated only after
        /// all three mirroring steps, so it sees their changes. The jacquard net and stripe twill
        /// check runs only when isAnyJacquard is set.
        /// </summary>
        [CanBeNull]
        public ISinglePatternData Mirror([NotNull] ISinglePatternData originalSinglePattern)
        {
            ISinglePatternData? retVal = Init(originalSinglePattern);
            if (retVal == null)
                return null;

            MirrorDesignState();
            HandleSingleShapes();
            HandleRasterForm();

            targetDesignState.UpdateUsedInformation();

            if (isAnyJacquard)
                DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>().CheckAndUpdateAllNetAndStripeTwillJacquardsInState(targetDesignState, false);

            return retVal;
        }
        /// <summary>
        /// Builds an identity map in which every used regionized module key maps to itself, so no
        /// module key is replaced here. An empty input set gives an empty map.
        /// </summary>
        protected override void PrepareDrawingModules(HashSet<KeKey16> usedRegionizedKeysOfModules, out Dictionary<KeKey16, KeKey16> replaceRegionModuleKeys)
        {
            replaceRegionModuleKeys = [];
            foreach (var key in usedRegionizedKeysOfModules)
                replaceRegionModuleKeys.Add(key, key); // no change only unused

            return;
        }

        /// <summary>
        /// Mirror the requested drawing module considering the region kind of the key
        /// save in patternProject if needed
        /// </summary>
        /// <param name="key">dest</param>
        protected override KeKey16 MirrorDrawingModule(KeKey16 key)
        {
            // Ignore the flags
            Key16 flaglessKey = key.UnFlaggedKey;

            // The lookup uses the unflagged key, while the region kind is read from the original
            // key. If the module exists, the result keeps the same unflagged key and only the
            // region kind becomes its mirror. IKEMirroring runs only when the module lacks a
            // region of that kind, so repeated calls for the same key do not mirror it twice. An
            // unknown module yields KeKey16.Empty.
            IModuleData? sourceMod = moduleCollectionOfProject.GetModuleRegionHost(flaglessKey)?.Module;
            if (sourceMod != null)
            {
                ModuleRegionKind targetRegion = GetMirrorRegionKind(key.ModuleRegionKind);

                KeKey16 destKey = new(flaglessKey, targetRegion);
                if (sourceMod.StateData.Regions.Any(reg => reg.RegionKind == targetRegion))
                    // wanted destination region exisits already
                    return destKey;

                // Product must be same Product as Original - no new product

                DependencyInjectionFactory.GetInstance<IKEMirroring>().MirrorKE(sourceMod, targetRegion);

                return destKey;
            }

            return KeKey16.Empty;
        }

        #region Handle Single Shape

        /// <summary>
        /// First consults mirroredPatternElementKeys; because entries are written in both
        /// directions, passing either an original or its mirror returns its partner. Otherwise the
        /// element is mirrored, and when the copy comes back with key 0 it gets the collection's
        /// next free key and the source name plus " &lt;&gt;". It is then added to the project and
        /// recorded. A missing element, or a copy that already carries a nonzero key, gives
        /// Key16.Empty.
        /// </summary>
        protected override Key16 MirrorPatternElement(Key16 key)
        {
            if (mirroredPatternElementKeys.TryGetValue(key, out Key16 source))
                return source;

            IPatternElementData? pe = patternProject.PatternElementCollection.GetPatternElement(key);
            if (pe != null)
            {
                IPatternElementData mirroredPe = DependencyInjectionFactory.GetInstance<IPEMirroring>().Mirror(pe, true, false, false);
                if (mirroredPe.Key.Key == 0)
                {
                    mirroredPe.Key = patternProject.PatternElementCollection.GetNextFreeKey();

                    mirroredPe.MetaData.Name = pe.MetaData.Name + " <>";
                    patternProject.PatternElementCollection.AddPatternElement(mirroredPe);

                    mirroredPatternElementKeys[key] = mirroredPe.Key;
                    mirroredPatternElementKeys[mirroredPe.Key] = key;

                    return mirroredPe.Key;
                }
            }
            return Key16.Empty;
        }
        protected override void HandleSingleShapes()
        {
            // Because we do not work on selection in the Term "Mirroring" the allSinglePatterns are used instead
            ISinglePatternDataViewModel? sp = ViewModel.Factory.GetPatternProjectDataViewModel(targetDesignState.SinglePattern.PatternProject).PatternCollectionViewModel?.AllSinglePatternCollection.First(sp => sp.SinglePattern.Key.Key == targetDesignState.SinglePattern.Key.Key);
            if (sp == null)
                return;
            //  handle while all shapes
            foreach (IPendingFormData pendingFormData in sp.PendingForms.ToList())  // ToList: Because we change Modification for mirroring
            {
                // The pending form view model is matched to the data by single shape key; First
                // throws if none matches.
                IPendingFormDataViewModel pendingForm = sp.PendingFormCollection.First(pf => pf.SingleShapeDataViewModel.Key.Key == pendingFormData.SingleShape.Key.Key);

                // The shape outline is mirrored before any of its pattern element references are
                // swapped.
                DependencyInjectionFactory.GetInstance<IShapingLineShape>().FabricPieceBusiness.MirrorShapeVertikalForLineShape(pendingForm.SingleShapeDataViewModel);

                // The knitting range table comes from the shape collection's grading, the shape
                // line table from the shape itself.
                ITableRefKnittingRange refKnittingRanges = pendingForm.SingleShapeDataViewModel.SingleShape.ShapeCollection.Grading.TableKnittingRange;
                ITableRefShapeLine refShapeLines = pendingForm.SingleShapeDataViewModel.SingleShape.TableShapeLine;

                foreach (IShapeElementData item in pendingForm.SingleShapeDataViewModel.SingleShape.AllShapeElements)
                {
                    // could be any fill pe, net pe, twill pe or ....
                    if (item.FillOptionsRef.FillPatternElement.IsKey)
                        item.FillOptionsRef.FillPatternElement = MirrorAssociatedPatternElement(item.FillOptionsRef.FillPatternElement);
                }
                // For each shape line, the fade-out filling element is replaced when present. Each
                // placement that points at a nonzero knitting range key found in the range table
                // also has that range's fill element replaced, but only when it holds a key rather
                // than an id.
                foreach (ITableItemRefShapeLine shapeLineItem in refShapeLines)
                {
                    if (shapeLineItem.FadeOut.FillingPatternElementKeyOrId != null)
                        shapeLineItem.FadeOut.FillingPatternElementKeyOrId = MirrorAssociatedPatternElement(shapeLineItem.FadeOut.FillingPatternElementKeyOrId.Value);

                    foreach (IKnittingRangePlacementData placementItem in shapeLineItem.KnittingRangePlacementCollection)
                    {
                        if (placementItem.KnittingRangeTableItemKey.Key != 0
                            && refKnittingRanges.TryGetValue(placementItem.KnittingRangeTableItemKey, out ITableItemRefKnittingRange knittingRangeItem))
                        {
                            if(knittingRangeItem.FillPatternElementKeyOrId.IsKey)
                                knittingRangeItem.FillPatternElementKeyOrId = MirrorAssociatedPatternElement(knittingRangeItem.FillPatternElementKeyOrId);
                        }
                    }
                }
                foreach (ITableItemRefShapeMark item in pendingForm.SingleShapeDataViewModel.SingleShape.TableShapeMark)
                {
                    if (item.PatternElement.Key.Key != 0) // Loops in Text are not visible and should'nt be mirrored - otherwise we destroy the Text
                        item.PatternElement = MirrorAssociatedPatternElement(item.PatternElement);
                }
            }
            return;

            // Same steps as MirrorPatternElement, but it takes and returns a UnionKeyOrId and
            // works on source.Key. Because failure returns Key16.Empty, a reference whose element
            // cannot be mirrored is overwritten with an empty key.
            UnionKeyOrId MirrorAssociatedPatternElement(UnionKeyOrId source)
            {
                if( mirroredPatternElementKeys.TryGetValue(source.Key, out Key16 destKey) )
                    return destKey;


                IPatternElementData? pe = patternProject.PatternElementCollection.GetPatternElement(source.Key);
                if (pe != null)
                {
                    IPatternElementData mirroredPe = DependencyInjectionFactory.GetInstance<IPEMirroring>().Mirror(pe, true, false, false);
                    if (mirroredPe.Key.Key == 0)
                    {
                        mirroredPe.Key = patternProject.PatternElementCollection.GetNextFreeKey();

                        mirroredPe.MetaData.Name = pe.MetaData.Name + " <>";
                        patternProject.PatternElementCollection.AddPatternElement(mirroredPe);

                        mirroredPatternElementKeys[source.Key] = mirroredPe.Key;
                        mirroredPatternElementKeys[mirroredPe.Key] = source.Key;

                        return mirroredPe.Key;
                    }
                }
                return Key16.Empty;
            }
        }
        #endregion

        #region Handle StateData

        /// <summary>
        /// Mirrors one row's per-needle data by visiting every NeedleDataKind value. Form state and
        /// the kinds that reach the default branch are reversed in needle order, while the kinds in
        /// the middle group are left as they are.
        /// </summary>
        protected override void MirrorNeedleData([NotNull] IRowData row)
        {
            foreach (NeedleDataKind item in Enum.GetValues(typeof(NeedleDataKind))) // just for debugging - the default for not changed item NeedleDataKind.FormState is NeedleState.Outside= non-flagged
            {
                switch (item)
                {
                    case NeedleDataKind.FormState:
                        //form Flags
                        if (row.IsDefault(item))
                            continue;
                        // Needle order is reversed first. Each position is then fixed up, so that
                        // start and end markers swap roles for the new direction.
                        INeedleDataFormFlagsRw itemFormState = row.GetOrDefault<INeedleDataFormFlags>(item).GetWriteable();
                        // only mirror if we have data at all
                        itemFormState.Reverse();
                        for (int i = 0; i < itemFormState.Length; i++)
                        {

                            if (itemFormState[i] != FormFlags.Non) // no change for non-flagged
                            {
                                // handle start or end flags
                                if (itemFormState[i].HasFlag(FormFlags.FormStart))
                                {
                                    // FormStart moves one position toward index 0. That index was
                                    // already visited, so the moved flag is not shifted again, and
                                    // at index 0 the flag is dropped. Example: after reversal
                                    // [Non, FormStart, Non, FormEdgeStart] becomes [FormStart,
                                    // Non, Non, FormEdgeEnd].
                                    itemFormState[i] -= FormFlags.FormStart;
                                    if (i > 0)  // if there is a start it moves to there
                                        itemFormState[i - 1] |= FormFlags.FormStart;
                                }
                                // Edge start and end swap only when exactly one of them is set; a
                                // position carrying both keeps both.
                                if (itemFormState[i].HasFlag(FormFlags.FormEdgeStart) && !itemFormState[i].HasFlag(FormFlags.FormEdgeEnd))
                                {
                                    itemFormState[i] -= FormFlags.FormEdgeStart;
                                    itemFormState[i] |= FormFlags.FormEdgeEnd;
                                }
                                else if (itemFormState[i].HasFlag(FormFlags.FormEdgeEnd) && !itemFormState[i].HasFlag(FormFlags.FormEdgeStart))
                                {
                                    itemFormState[i] -= FormFlags.FormEdgeEnd;
                                    itemFormState[i] |= FormFlags.FormEdgeStart;
                                }
                                // Vile edge flags follow the same rule: they swap only when one of
                                // the pair is present.
                                if (itemFormState[i].HasFlag(FormFlags.VileEdgeStart) && !itemFormState[i].HasFlag(FormFlags.VileEdgeEnd))
                                {
                                    itemFormState[i] -= FormFlags.VileEdgeStart;
                                    itemFormState[i] |= FormFlags.VileEdgeEnd;
                                }
                                else if (itemFormState[i].HasFlag(FormFlags.VileEdgeEnd) && !itemFormState[i].HasFlag(FormFlags.VileEdgeStart))
                                {
                                    itemFormState[i] -= FormFlags.VileEdgeEnd;
                                    itemFormState[i] |= FormFlags.VileEdgeStart;
                                }
                            }
                        }
                        // The adjusted flags take effect only through this write back into the
                        // row.
                        row.Set(item, itemFormState);
                        break;
                    case NeedleDataKind.Pattern: // for debugging
                    case NeedleDataKind.ColorData:
                    case NeedleDataKind.StitchLenData:
                    case  NeedleDataKind.TightnessData:
                    case NeedleDataKind.CamCompletePattern:
                    case NeedleDataKind.FeederInfo:
                    case NeedleDataKind.TwistOutputData:
                    case NeedleDataKind.TensionData:
                    case NeedleDataKind.CountAttachmentNoIntarsia:
                    case NeedleDataKind.PlatingInfoData:
                    case NeedleDataKind.AdditionalParameter:
                    case NeedleDataKind.MaterialData:
                        break;
                    case NeedleDataKind.GlobalMatID:
                    case NeedleDataKind.OutPutCountData:
                    case NeedleDataKind.InstructionBlockID:
                    case NeedleDataKind.PlatingInfoAux:
                    case NeedleDataKind.FloatInfoAux:
                    case NeedleDataKind.ShiftData:
                    case NeedleDataKind.TechnicInfoAux:
                    default:
                        // All other or undefined Types are normal changed
                        INeedleDataBaseRw other = row.GetOrDefault<INeedleDataBase>(item).GetWriteable();
                        // The value is reversed only when the row holds non-default data for this
                        // kind, but it is written back with row.Set in both cases.
                        if (!row.IsDefault(item))
                            other.Reverse();
                        row.Set(item, other);
                        break;
                }
            }
        }
        #endregion
    }
}
