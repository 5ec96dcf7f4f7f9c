/*
 * Rewrites the knitting-element and pattern-element references inside a pattern project so that
 * they point at entries held in the project itself, and in one case turns local keys back into
 * ids. Each reference is a key-or-id union, and only those in the form this pass handles are
 * touched. An id is first matched against the project's module region hosts or pattern elements.
 * Failing that, it is fetched from the repository provider, following a link if there is one,
 * copied in through ILocalizer, and replaced by the key of the local copy. The public
 * MakeIndependent must run first, because it stores the project's module and pattern-element
 * collections in fields that the private helpers read, and shapes are processed before patterns.
 * The static configuration overload differs: it only matches against region hosts already in the
 * project and never reads the repository.
 */
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Grading;
using System.Linq;

namespace Phx.Components.Business
{
    // this class is only to unfold db-include relations
    // in jacquard relations are also issues anythings unkown where to find, this class takes this away
    internal sealed class Independency : IIndependency
    {
        #region instance fields
        /// <summary>
        /// Repository lookup used for ids that have no local match, and to check whether a database
        /// module still exists before a key is turned back into its id.
        /// </summary>
        private readonly IRepositoryProvider provider;
        /// <summary>
        /// Taken from the project on each call to the public MakeIndependent; the instance helpers
        /// read it, so it is null until that call and is overwritten by the next project passed in.
        /// </summary>
        private IModuleCollection moduleCollection;
        /// <summary>
        /// Set together with moduleCollection; LocalizePatternElement searches it and hands it to
        /// the localizer as the target collection.
        /// </summary>
        private IPatternElementCollection patternElementCollection;
        #endregion instance fields

        #region c'tor
        /// <summary>
        /// Resolves the repository provider once from the container; the localizer is resolved
        /// separately on each use instead.
        /// </summary>
        public Independency()
        {
            provider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
        }
        #endregion c'tor

        #region public methods
        public void MakeIndependent(IPatternProjectData patternProject)
        {
            if (false /* patternProject.ProjectKind == PatternProjectKind.BaseSource (other version) */
                || false /* patternProject.ProjectKind == PatternProjectKind.ExternalSource (other version) */)
            {
                return;
            }

            // These two assignments must come before the nested calls, since every Localize and
            // UnLocalize helper reads the fields instead of taking the collections as arguments.
            moduleCollection = patternProject.ModuleCollection;
            patternElementCollection = patternProject.PatternElementCollection;

            // A missing shape or pattern collection is skipped. Nested members such as Grading,
            // Orders or the tables are used without null checks.
            if (patternProject.ShapeCollection != null)
            {
                // Shapes go first, so any module or pattern element the localizer adds here is
                // already in the collections when the pattern collection is searched.
                MakeIndependent(patternProject.ShapeCollection);
            }

            if (patternProject.PatternCollection != null)
            {
                MakeIndependent(patternProject.PatternCollection);
            }
        }
        #endregion public methods

        #region private methods
        /// <summary>
        /// Turns an id reference into a local key in three stages and keeps KnittingTechnology and
        /// MirrorKind from the input. Example: id X matches a region host, so the result is that
        /// host module's UnFlaggedKey. If nothing matches, X is looked up in the repository, the
        /// module is localized, and the local copy's UnFlaggedKey is returned. If the lookup yields
        /// no module, or the localizer returns nothing, X is returned unchanged and the caller's
        /// field stays an id.
        /// </summary>
        private UnionKeKeyOrId LocalizeKnittingElement(UnionKeKeyOrId unionKeKey)
        {
            // Linear search over all region hosts on every call, comparing each host's Id with the
            // reference's Id; the first match wins.
            var regionHost = moduleCollection.ModuleRegionHosts.FirstOrDefault(regionHost => regionHost.Id == unionKeKey.Id);
            if (regionHost is not null)
            {
                // The cast throws InvalidCastException if the host's module does not implement
                // IRegionizedModuleData.
                return new UnionKeKeyOrId(((IRegionizedModuleData)regionHost.Module).Key.UnFlaggedKey, unionKeKey.KnittingTechnology, unionKeKey.MirrorKind);
            }

            // A null or unrelated item fails both type checks below and ends at the final return
            // of the unchanged reference.
            var item = provider.GetItem(unionKeKey.Id);

            // A link is unwrapped one level only; if its target is itself a link, the module check
            // below fails.
            if (item is IRepositoryLink link)
            {
                item = link.TargetItem;
            }

            if (item is IRepositoryModule moduleRepo)
            {
                var module = moduleRepo.ModuleData;
                if (module is not null)
                {
                    // The module collection is passed as the target, and the resulting local
                    // module comes back through the out parameter.
                    DependencyInjectionFactory
                        .GetInstance<ILocalizer>()
                        .LocalizeKnittingElement(module, moduleCollection, out var localModule, true);

                    // When the localizer returns no local module, control falls through to
                    // returning the original id reference.
                    if (localModule is not null)
                    {
                        return new UnionKeKeyOrId(((IRegionizedModuleData)localModule).Key.UnFlaggedKey ,unionKeKey.KnittingTechnology, unionKeKey.MirrorKind);
                    }
                }
            }
            return unionKeKey;
        }

        /// <summary>
        /// Works in the opposite direction to LocalizeKnittingElement: a key reference becomes the
        /// module's id when that id can be resolved again later. Firmware modules always revert.
        /// Database modules revert only while the repository still returns an item for their id.
        /// Any other module, and any key without a region host, is returned unchanged as a key.
        /// </summary>
        private UnionKeKeyOrId UnLocalizeKnittingElement(UnionKeKeyOrId unionKeKey)
        {
            // Region hosts are looked up by key here, unlike the id search in
            // LocalizeKnittingElement.
            var regionHost = moduleCollection.GetModuleRegionHost(unionKeKey.Key);

            if (regionHost is not null)
            {
                var module = regionHost.Module;
                if (module.MetaData.IsFirmware)
                {
                    // The reference is rebuilt from the module's Id, keeping the technology and
                    // mirror kind from the input.
                    return new UnionKeKeyOrId(((IKnittingElementBaseData)module).Id, unionKeKey.KnittingTechnology, unionKeKey.MirrorKind);
                }

                // The repository check means the id written back is one the repository branch of
                // LocalizeKnittingElement can fetch again.
                if (module.MetaData.IsFromDb && provider.GetItem(((IKnittingElementBaseData)module).Id) != null)
                {
                    return new UnionKeKeyOrId(((IKnittingElementBaseData)module).Id, unionKeKey.KnittingTechnology, unionKeKey.MirrorKind);
                }
            }
            return unionKeKey;
        }

        /// <summary>
        /// Same three stages as LocalizeKnittingElement, applied to pattern elements in
        /// patternElementCollection. This reference type has no technology or mirror data to carry
        /// over. A local match returns the element's Key cast to the union, while a freshly
        /// localized element is wrapped through the constructor.
        /// </summary>
        private UnionKeyOrId LocalizePatternElement(UnionKeyOrId unionKeKey)
        {
            // Each element's Id is read through IKnittingElementBaseData, so an element not
            // implementing it throws InvalidCastException.
            var patternElement = patternElementCollection.PatternElements.FirstOrDefault(data => ((IKnittingElementBaseData)data).Id == unionKeKey.Id);
            if (patternElement is not null)
            {
                return (UnionKeyOrId)patternElement.Key;
            }

            var item = provider.GetItem(unionKeKey.Id);

            if (item is IRepositoryLink link)
            {
                item = link.TargetItem;
            }

            if (item is IRepositoryPatternElement elementRepo)
            {
                var element = elementRepo.PatternElementData;
                if (element is not null)
                {
                    // As for modules, the target collection goes in and the local copy comes back
                    // through the out parameter; a null result keeps the original id.
                    DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizePatternElement(element, patternElementCollection, out var localElement, true);

                    if (localElement is not null)
                    {
                        return new UnionKeyOrId(localElement.Key);
                    }
                }
            }

            return unionKeKey;
        }

        /// <summary>
        /// Handles the project-level configuration, then every single pattern of every order: its
        /// own configuration, its picking-up, start and doubling references, then its border-colour
        /// and mark tables. Each reference is replaced only when it is currently an id.
        /// </summary>
        private void MakeIndependent(IPatternCollection patternCollection)
        {
            // Project and single-pattern configurations share one static routine; it recognises
            // the project variant through IsProjectConfiguration.
            MakeIndependent((IConfigurationData)patternCollection.PatternConfiguration);

            foreach (var order in patternCollection.Orders)
            {
                foreach (var singlePattern in order.SinglePatterns)
                {
                    MakeIndependent((IConfigurationData)singlePattern.Configuration);

                    if (singlePattern.PickingUpElementKeyOrId.IsId)
                    {
                        singlePattern.PickingUpElementKeyOrId = LocalizeKnittingElement(singlePattern.PickingUpElementKeyOrId);
                    }

                    if (singlePattern.StartData.StartElementKeyOrId.IsId)
                    {
                        singlePattern.StartData.StartElementKeyOrId = LocalizeKnittingElement(singlePattern.StartData.StartElementKeyOrId);
                    }

                    if (singlePattern.StartData.DoublingElementKeyOrId.IsId)
                    {
                        singlePattern.StartData.DoublingElementKeyOrId = LocalizeKnittingElement(singlePattern.StartData.DoublingElementKeyOrId);
                    }
                    
                    if (singlePattern.StartData.DoublingElementKeyOrId.IsId)
                    {
                        singlePattern.StartData.DoublingElementKeyOrId = LocalizeKnittingElement(singlePattern.StartData.DoublingElementKeyOrId);
                    }
                    
                    // The form tables are reached by casting the single pattern to
                    // IFormDataTablePresenter.
                    foreach (var item in ((IFormDataTablePresenter)singlePattern).TableFormBorderColor)
                    {
                        if (item.FadeoutKnittingElementKeyOrId.IsId)
                        {
                            item.FadeoutKnittingElementKeyOrId = LocalizeKnittingElement(item.FadeoutKnittingElementKeyOrId);
                        }
                        
                        if (item.FadeoutJacquardKnittingElementKeyOrId.IsId)
                        {
                            item.FadeoutJacquardKnittingElementKeyOrId = LocalizeKnittingElement(item.FadeoutJacquardKnittingElementKeyOrId);
                        }

                        // Pattern-element fields go to LocalizePatternElement and knitting-element
                        // fields to LocalizeKnittingElement; each helper searches a different
                        // collection.
                        if (item.FadeoutPatternElementKeyOrId.IsId)
                        {
                            item.FadeoutPatternElementKeyOrId = LocalizePatternElement(item.FadeoutPatternElementKeyOrId);
                        }
                    }

                    // Marks can carry both a knitting-element and a pattern-element reference, and
                    // each is resolved on its own.
                    foreach (var item in ((IFormDataTablePresenter)singlePattern).TableFormMarks)
                    {
                        if (item.KnittingElement.IsId)
                        {
                            item.KnittingElement = LocalizeKnittingElement(item.KnittingElement);
                        }

                        if (item.PatternElement.IsId)
                        {
                            item.PatternElement = LocalizePatternElement(item.PatternElement);
                        }
                    }
                }
            }
        }
        

        /// <summary>
        /// Replaces each configuration reference that is an id with the key of the region host
        /// having that id, taken from configuration.PatternProject rather than the instance fields.
        /// There is no repository fallback, so an id with no host stays an id. The new value is
        /// converted from the module's full Key, not UnFlaggedKey, and nothing else from the old
        /// reference is kept.
        /// </summary>
        private static void MakeIndependent(IConfigurationData configuration)
        {
            // The Id-to-host dictionary is rebuilt on every call so each field costs one lookup.
            // ToDictionary throws ArgumentException if two hosts share an Id.
            var hostsById = configuration.PatternProject.ModuleCollection.ModuleRegionHosts.ToDictionary(regionHost => regionHost.Id);
            if (configuration.CombThreadOnePartKe.IsId)
            {
                if (hostsById.TryGetValue(configuration.CombThreadOnePartKe.Id, out var host))
                {
                    configuration.CombThreadOnePartKe = (UnionKeKeyOrId)((IRegionizedModuleData)host.Module).Key;
                }
            }

            if (configuration.CombThreadTwoPartsKe.IsId)
            {
                if (hostsById.TryGetValue(configuration.CombThreadTwoPartsKe.Id, out var host))
                {
                    configuration.CombThreadTwoPartsKe = (UnionKeKeyOrId)((IRegionizedModuleData)host.Module).Key;
                }
            }

            if (configuration.KnittingPieceTransitionKe.IsId)
            {
                if (hostsById.TryGetValue(configuration.KnittingPieceTransitionKe.Id, out var host))
                {
                    configuration.KnittingPieceTransitionKe = (UnionKeKeyOrId)((IRegionizedModuleData)host.Module).Key;
                }
            }

            if (configuration.KnittingPieceTransitionKe2Pieces.IsId)
            {
                if (hostsById.TryGetValue(configuration.KnittingPieceTransitionKe2Pieces.Id, out var host))
                {
                    configuration.KnittingPieceTransitionKe2Pieces = (UnionKeKeyOrId)((IRegionizedModuleData)host.Module).Key;
                }
            }

            // The jacquard block and intarsia references exist only on the project configuration.
            // The cast throws InvalidCastException if IsProjectConfiguration is true for an object
            // that is not IProjectConfigurationData.
            if (configuration.IsProjectConfiguration)
            {
                var projectConfig = (IProjectConfigurationData)configuration;
                if (projectConfig.JacquardBlockEndKe.IsId)
                {
                    if (hostsById.TryGetValue(projectConfig.JacquardBlockEndKe.Id, out var host))
                    {
                        projectConfig.JacquardBlockEndKe = (UnionKeKeyOrId)((IRegionizedModuleData)host.Module).Key;
                    }
                }

                if (projectConfig.JacquardBlockStartKe.IsId)
                {
                    if (hostsById.TryGetValue(projectConfig.JacquardBlockStartKe.Id, out var host))
                    {
                        projectConfig.JacquardBlockStartKe = (UnionKeKeyOrId)((IRegionizedModuleData)host.Module).Key;
                    }
                }

                if (projectConfig.JacquardIntarsiaStartKe.IsId)
                {
                    if (hostsById.TryGetValue(projectConfig.JacquardIntarsiaStartKe.Id, out var host))
                    {
                        projectConfig.JacquardIntarsiaStartKe = (UnionKeKeyOrId)((IRegionizedModuleData)host.Module).Key;
                    }
                }
            }

            if (configuration.KnitInBetweenPartsKe.IsId)
            {
                if (hostsById.TryGetValue(configuration.KnitInBetweenPartsKe.Id, out var host))
                {
                    configuration.KnitInBetweenPartsKe = (UnionKeKeyOrId)((IRegionizedModuleData)host.Module).Key;
                }
            }

            if (configuration.KnitInOnePartKe.IsId)
            {
                if (hostsById.TryGetValue(configuration.KnitInOnePartKe.Id, out var host))
                {
                    configuration.KnitInOnePartKe = (UnionKeKeyOrId)((IRegionizedModuleData)host.Module).Key;
                }
            }

            if (configuration.KnitInTwoPartsKe.IsId)
            {
                if (hostsById.TryGetValue(configuration.KnitInTwoPartsKe.Id, out var host))
                {
                    configuration.KnitInTwoPartsKe = (UnionKeKeyOrId)((IRegionizedModuleData)host.Module).Key;
                }
            }

            if (configuration.KnitYgHomeKe.IsId)
            {
                if (hostsById.TryGetValue(configuration.KnitYgHomeKe.Id, out var host))
                {
                    configuration.KnitYgHomeKe = (UnionKeKeyOrId)((IRegionizedModuleData)host.Module).Key;
                }
            }

            if (configuration.ProtectionRowKnotKe.IsId)
            {
                if (hostsById.TryGetValue(configuration.ProtectionRowKnotKe.Id, out var host))
                {
                    configuration.ProtectionRowKnotKe = (UnionKeKeyOrId)((IRegionizedModuleData)host.Module).Key;
                }
            }

            if (configuration.ProtectionRowWithCombKe.IsId)
            {
                if (hostsById.TryGetValue(configuration.ProtectionRowWithCombKe.Id, out var host))
                {
                    configuration.ProtectionRowWithCombKe = (UnionKeKeyOrId)((IRegionizedModuleData)host.Module).Key;
                }
            }

            if (configuration.ProtectionRowWithoutCombKe.IsId)
            {
                if (hostsById.TryGetValue(configuration.ProtectionRowWithoutCombKe.Id, out var host))
                {
                    configuration.ProtectionRowWithoutCombKe = (UnionKeKeyOrId)((IRegionizedModuleData)host.Module).Key;
                }
            }

            // Written as a single condition, with the same effect: short-circuiting means
            // TryGetValue runs only for id references.
            if (configuration.YgForOpenNeckKe.IsId && hostsById.TryGetValue(configuration.YgForOpenNeckKe.Id, out var openNeckHost))
            {
                configuration.YgForOpenNeckKe = (UnionKeKeyOrId)((IRegionizedModuleData)openNeckHost.Module).Key;
            }
        }

        /// <summary>
        /// Handles the grading once, then every single shape of every shape size, all through the
        /// shared instance fields.
        /// </summary>
        private void MakeIndependent(IShapeCollection shapeCollection)
        {
            MakeIndependent(shapeCollection.Grading);

            foreach (var shapeSize in shapeCollection.ShapeSizes)
            {
                foreach (var singleShape in shapeSize.SingleShapes)
                {
                    MakeIndependent(singleShape);
                }
            }
        }
        
        /// <summary>
        /// The direction for the default shape-line values depends on the fabric-piece table. When
        /// it is empty, key references are turned back into ids through UnLocalizeKnittingElement.
        /// Otherwise id references are localized. The fabric-piece and knitting-range rows below
        /// are localized in both cases, and with an empty fabric-piece table that loop simply does
        /// nothing.
        /// </summary>
        private void MakeIndependent(IGradingData grading)
        {
            // Example: Count is 0 and BindOffKnittingElement holds key K of a firmware module, so
            // it becomes that module's id. If K belongs to a module that is neither firmware nor
            // from the database, K stays.
            if (grading.TableFabricPiece.Count == 0)
            {
                if (grading.GradingProperties.DefaultShapeLineValues.BindOffKnittingElement.IsKey)
                {
                    grading.GradingProperties.DefaultShapeLineValues.BindOffKnittingElement = UnLocalizeKnittingElement(grading.GradingProperties.DefaultShapeLineValues.BindOffKnittingElement);
                }

                if (grading.GradingProperties.DefaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId.IsKey)
                {
                    grading.GradingProperties.DefaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId = UnLocalizeKnittingElement(grading.GradingProperties.DefaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId);
                }

                if (grading.GradingProperties.DefaultShapeLineValues.FadeOutJacquardFillingKnittingElementKeyOrId.IsKey)
                {
                    grading.GradingProperties.DefaultShapeLineValues.FadeOutJacquardFillingKnittingElementKeyOrId = UnLocalizeKnittingElement(grading.GradingProperties.DefaultShapeLineValues.FadeOutJacquardFillingKnittingElementKeyOrId);
                }

                if (grading.GradingProperties.DefaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId.IsKey)
                {
                    grading.GradingProperties.DefaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId = UnLocalizeKnittingElement(grading.GradingProperties.DefaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId);
                }

                if (grading.GradingProperties.DefaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId.IsKey)
                {
                    grading.GradingProperties.DefaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId = UnLocalizeKnittingElement(grading.GradingProperties.DefaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId);
                }

                if (grading.GradingProperties.DefaultShapeLineValues.NarrowingFillingUnionKeyOrId.IsKey)
                {
                    grading.GradingProperties.DefaultShapeLineValues.NarrowingFillingUnionKeyOrId = UnLocalizeKnittingElement(grading.GradingProperties.DefaultShapeLineValues.NarrowingFillingUnionKeyOrId);
                }

                if (grading.GradingProperties.DefaultShapeLineValues.WideningFillingUnionKeyOrId.IsKey)
                {
                    grading.GradingProperties.DefaultShapeLineValues.WideningFillingUnionKeyOrId = UnLocalizeKnittingElement(grading.GradingProperties.DefaultShapeLineValues.WideningFillingUnionKeyOrId);
                }
            }
            else
            {
                if (grading.GradingProperties.DefaultShapeLineValues.BindOffKnittingElement.IsId)
                {
                    grading.GradingProperties.DefaultShapeLineValues.BindOffKnittingElement = LocalizeKnittingElement(grading.GradingProperties.DefaultShapeLineValues.BindOffKnittingElement);
                }

                if (grading.GradingProperties.DefaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId.IsId)
                {
                    grading.GradingProperties.DefaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId = LocalizeKnittingElement(grading.GradingProperties.DefaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId);
                }

                if (grading.GradingProperties.DefaultShapeLineValues.FadeOutJacquardFillingKnittingElementKeyOrId.IsId)
                {
                    grading.GradingProperties.DefaultShapeLineValues.FadeOutJacquardFillingKnittingElementKeyOrId = LocalizeKnittingElement(grading.GradingProperties.DefaultShapeLineValues.FadeOutJacquardFillingKnittingElementKeyOrId);
                }

                if (grading.GradingProperties.DefaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId.IsId)
                {
                    grading.GradingProperties.DefaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId = LocalizeKnittingElement(grading.GradingProperties.DefaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId);
                }

                if (grading.GradingProperties.DefaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId.IsId)
                {
                    grading.GradingProperties.DefaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId = LocalizeKnittingElement(grading.GradingProperties.DefaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId);
                }

                if (grading.GradingProperties.DefaultShapeLineValues.NarrowingFillingUnionKeyOrId.IsId)
                {
                    grading.GradingProperties.DefaultShapeLineValues.NarrowingFillingUnionKeyOrId = LocalizeKnittingElement(grading.GradingProperties.DefaultShapeLineValues.NarrowingFillingUnionKeyOrId);
                }

                if (grading.GradingProperties.DefaultShapeLineValues.WideningFillingUnionKeyOrId.IsId)
                {
                    grading.GradingProperties.DefaultShapeLineValues.WideningFillingUnionKeyOrId = LocalizeKnittingElement(grading.GradingProperties.DefaultShapeLineValues.WideningFillingUnionKeyOrId);
                }
            }

            // Each fabric-piece row has fill, pattern fill, protection-row (with and without comb)
            // and start/doubling references, each localized only if it is an id.
            foreach (var item in grading.TableFabricPiece)
            {
                if (item.FillKnittingElementOrNeedleAction.IsId)
                {
                    item.FillKnittingElementOrNeedleAction = LocalizeKnittingElement(item.FillKnittingElementOrNeedleAction);
                }

                if (item.FillPatternElement.IsId)
                {
                    item.FillPatternElement = LocalizePatternElement(item.FillPatternElement);
                }

                if (item.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction.IsId)
                {
                    item.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = LocalizeKnittingElement(item.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction);
                }

                if (item.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction.IsId)
                {
                    item.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = LocalizeKnittingElement(item.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction);
                }

                if (item.StartData.StartElementKeyOrId.IsId)
                {
                    item.StartData.StartElementKeyOrId = LocalizeKnittingElement(item.StartData.StartElementKeyOrId);
                }

                if (item.StartData.DoublingElementKeyOrId.IsId)
                {
                    item.StartData.DoublingElementKeyOrId = LocalizeKnittingElement(item.StartData.DoublingElementKeyOrId);
                }
            }

            // FillId is a key-or-id union like the others and goes through
            // LocalizeKnittingElement; FillPatternElementKeyOrId goes through the pattern-element
            // path.
            foreach (var item in grading.TableKnittingRange)
            {
                if (item.FillId.IsId)
                {
                    item.FillId = LocalizeKnittingElement(item.FillId);
                }

                if (item.FillPatternElementKeyOrId.IsId)
                {
                    item.FillPatternElementKeyOrId = LocalizePatternElement(item.FillPatternElementKeyOrId);
                }
            }
        }
        
        /// <summary>
        /// Localizes every id reference reachable from one shape: its own fill references, each
        /// shape element's fill options, the shape-line table, the shape marks and the range
        /// attribute items.
        /// </summary>
        private void MakeIndependent(ISingleShapeData singleShape)
        {
            if (singleShape.FillKnittingElementOrNeedleAction.IsId)
            {
                singleShape.FillKnittingElementOrNeedleAction = LocalizeKnittingElement(singleShape.FillKnittingElementOrNeedleAction);
            }

            if (singleShape.FillPatternElement.IsId)
            {
                singleShape.FillPatternElement = LocalizePatternElement(singleShape.FillPatternElement);
            }

            // Every shape element's border, fill and pattern-fill options are checked
            // independently.
            foreach (var element in singleShape.AllShapeElements)
            {
                if (element.FillOptionsRef.BorderElement.IsId)
                {
                    element.FillOptionsRef.BorderElement = LocalizeKnittingElement(element.FillOptionsRef.BorderElement);
                }

                if (element.FillOptionsRef.FillElement.IsId)
                {
                    element.FillOptionsRef.FillElement = LocalizeKnittingElement(element.FillOptionsRef.FillElement);
                }

                if (element.FillOptionsRef.FillPatternElement.IsId)
                {
                    element.FillOptionsRef.FillPatternElement = LocalizePatternElement(element.FillOptionsRef.FillPatternElement);
                }
            }

            // Shape-line references are nullable. A null one is left as null, and the localized
            // value is wrapped back into the nullable on assignment.
            foreach (var item in singleShape.TableShapeLine)
            {
                // HasValue is tested before Value, so reading Value never throws for an empty
                // reference.
                if (item.BindOffKnittingElement.HasValue && item.BindOffKnittingElement.Value.IsId)
                {
                    item.BindOffKnittingElement = LocalizeKnittingElement(item.BindOffKnittingElement.Value);
                }

                // The fade-out group holds three references: knitting filling, pattern filling and
                // jacquard filling. Only the pattern one uses LocalizePatternElement.
                if (item.FadeOut.FillingKnittingElementKeyOrId.HasValue && item.FadeOut.FillingKnittingElementKeyOrId.Value.IsId)
                {
                    item.FadeOut.FillingKnittingElementKeyOrId = LocalizeKnittingElement(item.FadeOut.FillingKnittingElementKeyOrId.Value);
                }

                if (item.FadeOut.FillingPatternElementKeyOrId.HasValue && item.FadeOut.FillingPatternElementKeyOrId.Value.IsId)
                {
                    item.FadeOut.FillingPatternElementKeyOrId = LocalizePatternElement(item.FadeOut.FillingPatternElementKeyOrId.Value);
                }

                if (item.FadeOut.JacquardFillingKnittingElementKeyOrId.HasValue && item.FadeOut.JacquardFillingKnittingElementKeyOrId.Value.IsId)
                {
                    item.FadeOut.JacquardFillingKnittingElementKeyOrId = LocalizeKnittingElement(item.FadeOut.JacquardFillingKnittingElementKeyOrId.Value);
                }

                // The narrowing and widening groups, single and multi-step, each hold one filling
                // reference, resolved the same way.
                if (item.MultiStepNarrowing.FillingUnionKeyOrId.HasValue && item.MultiStepNarrowing.FillingUnionKeyOrId.Value.IsId)
                {
                    item.MultiStepNarrowing.FillingUnionKeyOrId = LocalizeKnittingElement(item.MultiStepNarrowing.FillingUnionKeyOrId.Value);
                }

                if (item.MultiStepWidening.FillingUnionKeyOrId.HasValue && item.MultiStepWidening.FillingUnionKeyOrId.Value.IsId)
                {
                    item.MultiStepWidening.FillingUnionKeyOrId = LocalizeKnittingElement(item.MultiStepWidening.FillingUnionKeyOrId.Value);
                }

                if (item.Narrowing.FillingUnionKeyOrId.HasValue && item.Narrowing.FillingUnionKeyOrId.Value.IsId)
                {
                    item.Narrowing.FillingUnionKeyOrId = LocalizeKnittingElement(item.Narrowing.FillingUnionKeyOrId.Value);
                }

                if (item.Widening.FillingUnionKeyOrId.HasValue && item.Widening.FillingUnionKeyOrId.Value.IsId)
                {
                    item.Widening.FillingUnionKeyOrId = LocalizeKnittingElement(item.Widening.FillingUnionKeyOrId.Value);
                }
            }

            // Shape marks mirror the form marks of single patterns: one knitting-element and one
            // pattern-element reference per row.
            foreach (var item in singleShape.TableShapeMark)
            {
                if (item.KnittingElement.IsId)
                {
                    item.KnittingElement = LocalizeKnittingElement(item.KnittingElement);
                }

                if (item.PatternElement.IsId)
                {
                    item.PatternElement = LocalizePatternElement(item.PatternElement);
                }
            }

            // Range attribute items also pair a knitting fill with a pattern fill; these
            // references are not nullable, so only IsId is tested.
            foreach (var item in singleShape.RangeAttributeItems)
            {
                if (item.FillElement.IsId)
                {
                    item.FillElement = LocalizeKnittingElement(item.FillElement);
                }

                if (item.FillPatternElement.IsId)
                {
                    item.FillPatternElement = LocalizePatternElement(item.FillPatternElement);
                }
            }
        }
        #endregion private methods
    }
}
