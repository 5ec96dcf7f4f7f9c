/*
 * Resolves a current knitting-element key, which may be null, empty or set, and a non-nullable
 * default key into bindable selections: the action item from the repository collection, a knitting
 * technology, a Kw layer, a mirror kind and a regionized module. Setting UnionKeKeyOrId reruns
 * UpdateKnittingElement, and setting DefaultUnionKeKeyOrId reruns UpdateDefaultKnittingElement.
 * Both run the same pipeline, each on its own set of properties. The pipeline looks up the action
 * item and maps the key's explicit values onto the static item lists from the factory. It then
 * fills any value that the module offers exactly one option for, and for local modules it picks
 * the region whose kinds match. Every property setter raises change notification only when the new
 * value differs, so a rerun notifies bindings just for the selections that actually changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingTechnology;
using Phx.Components.ViewModelFactory.StaticRepositories.KwLayer;
using Phx.Components.ViewModelFactory.StaticRepositories.MirrorKind;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection
{
    /// <summary>
    /// Keeps two independent selections, current and default; neither update method reads the other
    /// side's key or properties, so they can change separately.
    /// </summary>
    public class KnittingActionIdentifierWithInheritanceViewModel : BindingBase, IKnittingActionIdentifierWithInheritanceViewModel
    {
        /// <summary>
        /// Source of action items for both keys; readonly, so it is fixed for the life of the
        /// instance.
        /// </summary>
        private readonly IRepositoryCollectionViewModel repositoryCollectionViewModel;

        public KnittingActionIdentifierWithInheritanceViewModel(IRepositoryCollectionViewModel repositoryCollectionViewModel, UnionKeKeyOrId? unionKeKeyOrId, UnionKeKeyOrId defaultUnionKeKeyOrId)
        {
            // Assigned before the key setters run, because those setters trigger lookups through
            // this repository collection.
            this.repositoryCollectionViewModel = repositoryCollectionViewModel;
            // A non-null key differs from the field's initial null, so the setter itself runs
            // UpdateKnittingElement; a null key leaves the setter idle.
            UnionKeKeyOrId = unionKeKeyOrId;
            // The setter skips UpdateDefaultKnittingElement when the passed key compares equal to
            // the field's initial default value, leaving every Default* selection null and
            // IsDefaultEmpty false.
            DefaultUnionKeKeyOrId = defaultUnionKeKeyOrId;
            // Only needed for a null key, which the setter ignored; this call is what sets IsNull
            // to true and clears the derived selections.
            if (!UnionKeKeyOrId.HasValue)
            {
                UpdateKnittingElement();
            }
        }
        /// <summary>
        /// Static lists mapping raw technology, layer and mirror-kind values to item view models;
        /// each access goes through the factory again rather than using a cached copy.
        /// </summary>
        IEnumerable<IMirrorKindItemViewModel> MirrorKindItems => ViewModel.Factory.GetMirrorKindViewModel().Items;
        IEnumerable<IKnittingTechnologyItemViewModel> KnittingTechnologyItems => ViewModel.Factory.GetKnittingTechnologyViewModel().Items;
        IEnumerable<IKwLayerItemViewModel> KwLayerItems => ViewModel.Factory.GetKwLayerViewModel().Items;

        public IRepositoryCollectionViewModel RepositoryCollectionViewModel => repositoryCollectionViewModel;


        private UnionKeKeyOrId? unionKeKeyOrId;

        /// <summary>
        /// Null means no key at all (IsNull) and an empty key means an explicitly empty selection
        /// (IsEmpty). The resolution runs before this property's own notification, so its listeners
        /// already see updated derived selections.
        /// </summary>
        public UnionKeKeyOrId? UnionKeKeyOrId
        {
            get { return unionKeKeyOrId; }
            set
            {
                if (UnionKeKeyOrId != value)
                {
                    unionKeKeyOrId = value;
                    UpdateKnittingElement();
                    OnAutoPropertyChanged();
                }
            }
        }
        private UnionKeKeyOrId defaultUnionKeKeyOrId;

        /// <summary>
        /// Not nullable, so the default side has IsDefaultEmpty but no counterpart to IsNull.
        /// </summary>
        public UnionKeKeyOrId DefaultUnionKeKeyOrId
        {
            get { return defaultUnionKeKeyOrId; }
            set
            {
                if (DefaultUnionKeKeyOrId != value)
                {
                    defaultUnionKeKeyOrId = value;
                    UpdateDefaultKnittingElement();
                    OnAutoPropertyChanged();
                }
            }
        }

        private bool isNull;

        /// <summary>
        /// Written by UpdateKnittingElement. Although the setter is public, the next resolution
        /// overwrites whatever outside code put here.
        /// </summary>
        public bool IsNull
        {
            get { return isNull; }
            set
            {
                if (IsNull != value)
                {
                    isNull = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        private bool isEmpty;

        public bool IsEmpty
        {
            get { return isEmpty; }
            set
            {
                if (IsEmpty != value)
                {
                    isEmpty = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        private IKnittingActionViewModelBase knittingActionViewModelBase;

        /// <summary>
        /// Action item for the current key; its runtime type (module repository, local module or
        /// anything else) decides which inference branch UpdateKnittingElement takes.
        /// </summary>
        public IKnittingActionViewModelBase KnittingActionViewModel
        {
            get { return knittingActionViewModelBase; }
            private set
            {
                if (KnittingActionViewModel != value)
                {
                    knittingActionViewModelBase = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        private IMirrorKindItemViewModel knittingElementMirrorKindViewModel;

        /// <summary>
        /// After a resolution this is non-null only when the action item is neither module kind,
        /// because both module branches reset it to null before returning.
        /// </summary>
        public IMirrorKindItemViewModel KnittingElementMirrorKindViewModel
        {
            get { return knittingElementMirrorKindViewModel; }
            private set
            {
                if (KnittingElementMirrorKindViewModel != value)
                {
                    knittingElementMirrorKindViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        private IKnittingTechnologyItemViewModel knittingElementKnittingTechnologyViewModel;

        public IKnittingTechnologyItemViewModel KnittingElementKnittingTechnologyViewModel
        {
            get { return knittingElementKnittingTechnologyViewModel; }
            private set
            {
                if (KnittingElementKnittingTechnologyViewModel != value)
                {
                    knittingElementKnittingTechnologyViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        private IKwLayerItemViewModel knittingElementKwLayerViewModel;

        public IKwLayerItemViewModel KnittingElementKwLayerViewModel
        {
            get { return knittingElementKwLayerViewModel; }
            private set
            {
                if (KnittingElementKwLayerViewModel != value)
                {
                    knittingElementKwLayerViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        private bool isDefaultEmpty;

        public bool IsDefaultEmpty
        {
            get { return isDefaultEmpty; }
            private set
            {
                if (IsDefaultEmpty != value)
                {
                    isDefaultEmpty = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        private IKnittingActionViewModelBase defaultKnittingActionViewModel;

        public IKnittingActionViewModelBase DefaultKnittingActionViewModel
        {
            get { return defaultKnittingActionViewModel; }
            private set
            {
                if (DefaultKnittingActionViewModel != value)
                {
                    defaultKnittingActionViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        private IMirrorKindItemViewModel defaultKnittingElementMirrorKindViewModel;

        public IMirrorKindItemViewModel DefaultKnittingElementMirrorKindViewModel
        {
            get { return defaultKnittingElementMirrorKindViewModel; }
            private set
            {
                if (DefaultKnittingElementMirrorKindViewModel != value)
                {
                    defaultKnittingElementMirrorKindViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        private IKnittingTechnologyItemViewModel defaultKnittingElementKnittingTechnologyViewModel;

        public IKnittingTechnologyItemViewModel DefaultKnittingElementKnittingTechnologyViewModel
        {
            get { return defaultKnittingElementKnittingTechnologyViewModel; }
            private set
            {
                if (DefaultKnittingElementKnittingTechnologyViewModel != value)
                {
                    defaultKnittingElementKnittingTechnologyViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        private IKwLayerItemViewModel defaultKnittingElementKwLayerViewModel;

        public IKwLayerItemViewModel DefaultKnittingElementKwLayerViewModel
        {
            get { return defaultKnittingElementKwLayerViewModel; }
            private set
            {
                if (DefaultKnittingElementKwLayerViewModel != value)
                {
                    defaultKnittingElementKwLayerViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Handles three cases. A null key sets IsNull and clears everything, and an empty key sets
        /// IsEmpty and clears everything. Any other key resolves the action item and derives
        /// technology, layer, mirror kind and region from the key and the module's options. Only
        /// current-side properties are written.
        /// </summary>
        internal void UpdateKnittingElement()
        {
            if (UnionKeKeyOrId.HasValue)
            {
                // For any non-null key IsNull becomes false, so IsNull and IsEmpty are never both
                // true after an update.
                IsNull = false;
                IsEmpty = UnionKeKeyOrId.Value.IsEmpty;
                if (UnionKeKeyOrId.Value.IsEmpty)
                {
                    KnittingActionViewModel = null;
                    KnittingElementMirrorKindViewModel = null;
                    KnittingElementKnittingTechnologyViewModel = null;
                    // Cleared through its private setter, which raises notification only if a
                    // region was selected before.
                    CurrentRegionizedModuleViewModel = null;
                    KnittingElementKwLayerViewModel = null;
                }
                else
                {
                    // A null result means the repository collection has no item for this key; the
                    // else branch further down then clears the derived selections.
                    KnittingActionViewModel = RepositoryCollectionViewModel.GetKnittingActionItemViewModel(UnionKeKeyOrId.Value);
                    if (KnittingActionViewModel != null)
                    {
                        // Explicit values on the key come first. Enumerable.First throws
                        // InvalidOperationException when no static item has a matching Value, so
                        // key values have to come from these lists.
                        KnittingElementKnittingTechnologyViewModel = UnionKeKeyOrId.Value.KnittingTechnology == null
                            ? null
                            : KnittingTechnologyItems.First(itm => itm.Value == UnionKeKeyOrId.Value.KnittingTechnology);
                        KnittingElementKwLayerViewModel = UnionKeKeyOrId.Value.KnittingLayer == null
                            ? null
                            : KwLayerItems.First(itm => itm.Value == UnionKeKeyOrId.Value.KnittingLayer);
                        KnittingElementMirrorKindViewModel = UnionKeKeyOrId.Value.MirrorKind == null
                            ? null
                            : MirrorKindItems.First(itm => itm.Value == UnionKeKeyOrId.Value.MirrorKind);

                        // Module repository: fill missing technology or layer when the module
                        // offers exactly one option, then try to infer the mirror kind. No region
                        // is chosen for this kind of item.
                        if (KnittingActionViewModel is IModuleRepositoryViewModel moduleRepositoryViewModel)
                        {
                            // For example, a key without a technology on a module whose
                            // KnittingTechnologies holds only T gets the static item whose Value
                            // equals T. With zero or two or more options the selection stays null.
                            if (KnittingElementKnittingTechnologyViewModel == null && moduleRepositoryViewModel.KnittingTechnologies.Count() == 1)
                            {
                                KnittingElementKnittingTechnologyViewModel = KnittingTechnologyItems.First(itm =>
                                    itm.Value == moduleRepositoryViewModel.KnittingTechnologies.FirstOrDefault());
                            }
                            if (KnittingElementKwLayerViewModel == null && moduleRepositoryViewModel.KwLayers.Count() == 1)
                            {
                                KnittingElementKwLayerViewModel = KwLayerItems.First(itm =>
                                    itm.Value == moduleRepositoryViewModel.KwLayers.FirstOrDefault());
                            }
                            // Technology-based inference runs first. The layer-based check below
                            // acts only if this left the mirror kind null, and each check needs
                            // GetMirrorKind to return exactly one value.
                            if (KnittingElementKnittingTechnologyViewModel != null && KnittingElementMirrorKindViewModel == null && moduleRepositoryViewModel.GetMirrorKind(KnittingElementKnittingTechnologyViewModel.Value).Count() == 1)
                            {
                                var mirrorKind = moduleRepositoryViewModel.GetMirrorKind(KnittingElementKnittingTechnologyViewModel.Value).FirstOrDefault();
                                KnittingElementMirrorKindViewModel = MirrorKindItems.First(itm => itm.Value == mirrorKind);
                            }
                            if (KnittingElementKwLayerViewModel != null && KnittingElementMirrorKindViewModel == null && moduleRepositoryViewModel.GetMirrorKind(KnittingElementKwLayerViewModel.Value).Count() == 1)
                            {
                                var mirrorKind = moduleRepositoryViewModel.GetMirrorKind(KnittingElementKwLayerViewModel.Value).FirstOrDefault();
                                KnittingElementMirrorKindViewModel = MirrorKindItems.First(itm => itm.Value == mirrorKind);
                            }
                            // The condition is the literal true, so the mirror-kind selection is
                            // always reset to null here, even if it was filled from the key or by
                            // the inference above.
                            if (true /* moduleRepositoryViewModel.ModuleType != ModuleTypes.InserterModule: other version, no such type here */)
                            {
                                KnittingElementMirrorKindViewModel = null;
                            }
                            // Module repositories never carry a region, so any region left over
                            // from an earlier key is dropped.
                            CurrentRegionizedModuleViewModel = null;
                        }
                        else if (KnittingActionViewModel is IModuleLocalViewModel localKnittingElementDataViewModel)
                        {
                            // Records whether either matching loop picked a region; when none did,
                            // the first region is used as a fallback.
                            bool found = false;
                            // Materialized once so both matching loops and the fallback walk the
                            // same snapshot in the same order.
                            List<IRegionizedModuleViewModel> regionalKnittingElementViewModels =
                                localKnittingElementDataViewModel.RegionizedModuleViewModels.ToList();
                            // The same one-option fill as in the repository branch, but using the
                            // local module's own technology and layer lists.
                            if (KnittingElementKnittingTechnologyViewModel == null && localKnittingElementDataViewModel.KnittingTechnologies.Count() == 1)
                            {
                                KnittingElementKnittingTechnologyViewModel = KnittingTechnologyItems.First(itm =>
                                    itm.Value == localKnittingElementDataViewModel.KnittingTechnologies.FirstOrDefault());
                            }

                            if (KnittingElementKwLayerViewModel == null && localKnittingElementDataViewModel.KwLayers.Count() == 1)
                            {
                                KnittingElementKwLayerViewModel = KwLayerItems.First(itm =>
                                    itm.Value == localKnittingElementDataViewModel.KwLayers.FirstOrDefault());
                            }
                            // The mirror kind is inferred from the technology first and from the
                            // layer second; each inference needs GetMirrorKind to return exactly
                            // one value.
                            if (KnittingElementKnittingTechnologyViewModel != null && KnittingElementMirrorKindViewModel == null && localKnittingElementDataViewModel.GetMirrorKind(KnittingElementKnittingTechnologyViewModel.Value).Count() == 1)
                            {
                                var mirrorKind = localKnittingElementDataViewModel.GetMirrorKind(KnittingElementKnittingTechnologyViewModel.Value).FirstOrDefault();
                                KnittingElementMirrorKindViewModel = MirrorKindItems.First(itm => itm.Value == mirrorKind);
                            }
                            if (KnittingElementKwLayerViewModel != null && KnittingElementMirrorKindViewModel == null && localKnittingElementDataViewModel.GetMirrorKind(KnittingElementKwLayerViewModel.Value).Count() == 1)
                            {
                                var mirrorKind = localKnittingElementDataViewModel.GetMirrorKind(KnittingElementKwLayerViewModel.Value).FirstOrDefault();
                                KnittingElementMirrorKindViewModel = MirrorKindItems.First(itm => itm.Value == mirrorKind);
                            }
                            // Matches on technology plus mirror kind, and the first matching
                            // region in list order wins. For example, with technology T and mirror
                            // kind M, regions [A: T with another mirror kind, B: T with M] select
                            // B.
                            if (KnittingElementKnittingTechnologyViewModel != null && KnittingElementMirrorKindViewModel != null)
                            {
                                foreach (var regionalKnittingElementViewModel in regionalKnittingElementViewModels)
                                {
                                    var moduleRegionKind = regionalKnittingElementViewModel.RegionKind;
                                    var ktValue = ModuleRegions.GetKnittingTechnologyInfo(moduleRegionKind);
                                    var kwValue = ModuleRegions.GetMirrorKindInfo(moduleRegionKind);
                                    if (KnittingElementKnittingTechnologyViewModel.Value == ktValue)
                                    {
                                        if (KnittingElementMirrorKindViewModel.Value == kwValue)
                                        {
                                            this.CurrentRegionizedModuleViewModel = regionalKnittingElementViewModel;
                                            found = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            // The layer-based match runs only when no technology is selected. That
                            // makes it exclusive with the loop above, so at most one loop assigns
                            // a region.
                            if (KnittingElementKwLayerViewModel != null && KnittingElementMirrorKindViewModel != null && KnittingElementKnittingTechnologyViewModel == null)
                            {
                                foreach (var regionalKnittingElementViewModel in regionalKnittingElementViewModels)
                                {
                                    var moduleRegionKind = regionalKnittingElementViewModel.RegionKind;
                                    // Only the four Kw layer region kinds (the other version\'s Kd4 kinds) take part in the
                                    // layer-based match; every other kind is skipped by the continue.
                                    switch (moduleRegionKind)
                                    {
                                        case ModuleRegionKind.RegionKwL0Left:
                                        case ModuleRegionKind.RegionKwL0Right:
                                        case ModuleRegionKind.RegionKwL1Left:
                                        case ModuleRegionKind.RegionKwL1Right:
                                            break;
                                        default:
                                            continue;
                                    }
                                    // Each region kind that passes the switch must map to both the
                                    // selected layer value and the selected mirror kind before it
                                    // is chosen.
                                    var kwValue = ModuleRegions.GetKwLayerInfo(moduleRegionKind);
                                    var kwType = ModuleRegions.GetMirrorKindInfo(moduleRegionKind);
                                    if (KnittingElementKwLayerViewModel.Value == kwValue)
                                    {
                                        if (KnittingElementMirrorKindViewModel.Value == kwType)
                                        {
                                            this.CurrentRegionizedModuleViewModel = regionalKnittingElementViewModel;
                                            found = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            // This always-true reset comes after both loops because both of them
                            // need a non-null mirror kind; moving it earlier would stop every
                            // region match.
                            if (true /* localKnittingElementDataViewModel.ModuleType != ModuleTypes.InserterModule: other version, no such type here */)
                            {
                                KnittingElementMirrorKindViewModel = null;
                            }
                            // When no match was found, or neither loop ran, the first region of
                            // the snapshot is used, or null when the module has no regions.
                            if (!found)
                            {
                                CurrentRegionizedModuleViewModel = regionalKnittingElementViewModels.FirstOrDefault();
                            }
                        }
                        else
                        {
                            // Any other action item keeps the key's technology, layer and mirror
                            // kind but has no region.
                            CurrentRegionizedModuleViewModel = null;
                        }
                    }
                    else
                    {
                        // The lookup failed and KnittingActionViewModel is already null. With
                        // IsNull and IsEmpty both false, this unresolved state is distinguishable
                        // from a null or empty key.
                        KnittingElementMirrorKindViewModel = null;
                        KnittingElementKnittingTechnologyViewModel = null;
                        CurrentRegionizedModuleViewModel = null;
                        KnittingElementKwLayerViewModel = null;
                    }
                }
            }
            else
            {
                // A null key forces IsEmpty to false and clears every derived selection.
                IsNull = true;
                IsEmpty = false;
                KnittingActionViewModel = null;
                KnittingElementMirrorKindViewModel = null;
                KnittingElementKnittingTechnologyViewModel = null;
                CurrentRegionizedModuleViewModel = null;
                KnittingElementKwLayerViewModel = null;

            }
        }
        private IRegionizedModuleViewModel knittingElementCurrentRegionViewModel;

        /// <summary>
        /// Chosen region of a local module for the current key; set only inside
        /// UpdateKnittingElement through this private setter.
        /// </summary>
        public IRegionizedModuleViewModel CurrentRegionizedModuleViewModel
        {
            get { return knittingElementCurrentRegionViewModel; }
            private set
            {
                if (CurrentRegionizedModuleViewModel != value)
                {
                    knittingElementCurrentRegionViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        private IRegionizedModuleViewModel defaultKnittingElementCurrentRegionViewModel;

        /// <summary>
        /// Default-side counterpart of CurrentRegionizedModuleViewModel, written by
        /// UpdateDefaultKnittingElement.
        /// </summary>
        public IRegionizedModuleViewModel DefaultCurrentRegionizedModuleViewModel
        {
            get { return defaultKnittingElementCurrentRegionViewModel; }
            private set
            {
                if (DefaultCurrentRegionizedModuleViewModel != value)
                {
                    defaultKnittingElementCurrentRegionViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Runs the same resolution as UpdateKnittingElement on DefaultUnionKeKeyOrId and writes
        /// only the Default* properties. Because the key cannot be null, only the empty and
        /// non-empty cases exist.
        /// </summary>
        internal void UpdateDefaultKnittingElement()
        {
            // Set before the lookup, so it reflects the key's emptiness even when the lookup finds
            // no item.
            IsDefaultEmpty = DefaultUnionKeKeyOrId.IsEmpty;
            if (!DefaultUnionKeKeyOrId.IsEmpty)
            {
                // A null result leads to the else branch near the end, which clears the derived
                // default selections while IsDefaultEmpty stays false.
                DefaultKnittingActionViewModel = RepositoryCollectionViewModel.GetKnittingActionItemViewModel(DefaultUnionKeKeyOrId);
                if (DefaultKnittingActionViewModel != null)
                {
                    // Here the mirror kind is mapped before technology and layer. The order has no
                    // effect, because each mapping reads only the key, and First throws for a
                    // value missing from the static list.
                    DefaultKnittingElementMirrorKindViewModel = DefaultUnionKeKeyOrId.MirrorKind == null
                        ? null
                        : MirrorKindItems.First(itm => itm.Value == DefaultUnionKeKeyOrId.MirrorKind);
                    DefaultKnittingElementKnittingTechnologyViewModel = DefaultUnionKeKeyOrId.KnittingTechnology == null
                        ? null
                        : KnittingTechnologyItems.First(itm => itm.Value == DefaultUnionKeKeyOrId.KnittingTechnology);
                    DefaultKnittingElementKwLayerViewModel = DefaultUnionKeKeyOrId.KnittingLayer == null
                        ? null
                        : KwLayerItems.First(itm => itm.Value == DefaultUnionKeKeyOrId.KnittingLayer);
    
                    // Module repository: the same one-option fill and mirror-kind inference as on
                    // the current side, with no region chosen.
                    if (DefaultKnittingActionViewModel is IModuleRepositoryViewModel moduleRepositoryViewModel)
                    {
                        if (DefaultKnittingElementKnittingTechnologyViewModel == null && moduleRepositoryViewModel.KnittingTechnologies.Count() == 1)
                        {
                            DefaultKnittingElementKnittingTechnologyViewModel = KnittingTechnologyItems.First(itm =>
                                itm.Value == moduleRepositoryViewModel.KnittingTechnologies.FirstOrDefault());
                        }
                        if (DefaultKnittingElementKwLayerViewModel == null && moduleRepositoryViewModel.KwLayers.Count() == 1)
                        {
                            DefaultKnittingElementKwLayerViewModel = KwLayerItems.First(itm =>
                                itm.Value == moduleRepositoryViewModel.KwLayers.FirstOrDefault());
                        }
                        // Technology-based inference first; the layer-based check then acts only
                        // if the mirror kind is still null.
                        if (DefaultKnittingElementKnittingTechnologyViewModel != null && DefaultKnittingElementMirrorKindViewModel == null && moduleRepositoryViewModel.GetMirrorKind(DefaultKnittingElementKnittingTechnologyViewModel.Value).Count() == 1)
                        {
                            var mirrorKind = moduleRepositoryViewModel.GetMirrorKind(DefaultKnittingElementKnittingTechnologyViewModel.Value).FirstOrDefault();
                            DefaultKnittingElementMirrorKindViewModel = MirrorKindItems.First(itm => itm.Value == mirrorKind);
                        }
                        if (DefaultKnittingElementKwLayerViewModel != null && DefaultKnittingElementMirrorKindViewModel == null && moduleRepositoryViewModel.GetMirrorKind(DefaultKnittingElementKwLayerViewModel.Value).Count() == 1)
                        {
                            var mirrorKind = moduleRepositoryViewModel.GetMirrorKind(DefaultKnittingElementKwLayerViewModel.Value).FirstOrDefault();
                            DefaultKnittingElementMirrorKindViewModel = MirrorKindItems.First(itm => itm.Value == mirrorKind);
                        }

                        // The condition is the literal true, so the default mirror-kind selection
                        // is always reset to null here.
                        if (true /* moduleRepositoryViewModel.ModuleType != ModuleTypes.InserterModule: other version, no such type here */)
                        {
                            DefaultKnittingElementMirrorKindViewModel = null;
                        }
                        // Module repositories never carry a default region.
                        DefaultCurrentRegionizedModuleViewModel = null;
                    }
                    else if (DefaultKnittingActionViewModel is IModuleLocalViewModel localKnittingElementDataViewModel)
                    {
                        // Tracks whether a matching loop chose the default region, which decides
                        // whether the fallback applies.
                        bool found = false;
                        // Snapshot shared by both loops and the fallback, so they all see the same
                        // order.
                        List<IRegionizedModuleViewModel> regionalKnittingElementViewModels =
                            localKnittingElementDataViewModel.RegionizedModuleViewModels.ToList();
                        if (DefaultKnittingElementKnittingTechnologyViewModel == null && localKnittingElementDataViewModel.KnittingTechnologies.Count() == 1)
                        {
                            DefaultKnittingElementKnittingTechnologyViewModel =
                                KnittingTechnologyItems.First(itm =>
                                    itm.Value == localKnittingElementDataViewModel.KnittingTechnologies.FirstOrDefault());
                        }

                        if (DefaultKnittingElementKwLayerViewModel == null && localKnittingElementDataViewModel.KwLayers.Count() == 1)
                        {
                            DefaultKnittingElementKwLayerViewModel =
                                KwLayerItems.First(itm =>
                                    itm.Value == localKnittingElementDataViewModel.KwLayers.FirstOrDefault());
                        }

                        if (DefaultKnittingElementKnittingTechnologyViewModel != null && DefaultKnittingElementMirrorKindViewModel == null && localKnittingElementDataViewModel.GetMirrorKind(DefaultKnittingElementKnittingTechnologyViewModel.Value).Count() == 1)
                        {
                            var mirrorKind = localKnittingElementDataViewModel.GetMirrorKind(DefaultKnittingElementKnittingTechnologyViewModel.Value).FirstOrDefault();
                            DefaultKnittingElementMirrorKindViewModel =
                                MirrorKindItems.First(itm => itm.Value == mirrorKind);
                        }
                        if (DefaultKnittingElementKwLayerViewModel != null && DefaultKnittingElementMirrorKindViewModel == null && localKnittingElementDataViewModel.GetMirrorKind(DefaultKnittingElementKwLayerViewModel.Value).Count() == 1)
                        {
                            var mirrorKind = localKnittingElementDataViewModel.GetMirrorKind(DefaultKnittingElementKwLayerViewModel.Value).FirstOrDefault();
                            DefaultKnittingElementMirrorKindViewModel =
                                MirrorKindItems.First(itm => itm.Value == mirrorKind);
                        }

                        // The first region whose kind maps to both the default technology and the
                        // default mirror kind is chosen, so list order decides between duplicates.
                        if (DefaultKnittingElementKnittingTechnologyViewModel != null && DefaultKnittingElementMirrorKindViewModel != null)
                        {
                            foreach (var regionalKnittingElementViewModel in regionalKnittingElementViewModels)
                            {
                                var moduleRegionKind = regionalKnittingElementViewModel.RegionKind;
                                var ktValue = ModuleRegions.GetKnittingTechnologyInfo(moduleRegionKind);
                                var kwValue = ModuleRegions.GetMirrorKindInfo(moduleRegionKind);
                                if (DefaultKnittingElementKnittingTechnologyViewModel.Value == ktValue)
                                {
                                    if (DefaultKnittingElementMirrorKindViewModel.Value == kwValue)
                                    {
                                        this.DefaultCurrentRegionizedModuleViewModel = regionalKnittingElementViewModel;
                                        found = true;
                                        break;
                                    }
                                }
                            }
                        }
                        // Runs only without a default technology, which makes it exclusive with
                        // the loop above.
                        if (DefaultKnittingElementKwLayerViewModel != null && DefaultKnittingElementMirrorKindViewModel != null && DefaultKnittingElementKnittingTechnologyViewModel == null)
                        {
                            foreach (var regionalKnittingElementViewModel in regionalKnittingElementViewModels)
                            {
                                var moduleRegionKind = regionalKnittingElementViewModel.RegionKind;
                                // Only the four Kw layer region kinds take part in the layer-based
                                // match; every other kind is skipped by the continue.
                                switch (moduleRegionKind)
                                {
                                    case ModuleRegionKind.RegionKwL0Left:
                                    case ModuleRegionKind.RegionKwL0Right:
                                    case ModuleRegionKind.RegionKwL1Left:
                                    case ModuleRegionKind.RegionKwL1Right:
                                        break;
                                    default:
                                        continue;
                                }
                                var kwValue = ModuleRegions.GetKwLayerInfo(moduleRegionKind);
                                var kwType = ModuleRegions.GetMirrorKindInfo(moduleRegionKind);
                                if (DefaultKnittingElementKwLayerViewModel.Value == kwValue)
                                {
                                    if (DefaultKnittingElementMirrorKindViewModel.Value == kwType)
                                    {
                                        this.DefaultCurrentRegionizedModuleViewModel = regionalKnittingElementViewModel;
                                        found = true;
                                        break;
                                    }
                                }
                            }
                        }
                        // Placed after both loops because they compare against the mirror kind; an
                        // earlier reset would prevent every match.
                        if (true /* localKnittingElementDataViewModel.ModuleType != ModuleTypes.InserterModule: other version, no such type here */)
                        {
                            DefaultKnittingElementMirrorKindViewModel = null;
                        }
                        // With no match the default region falls back to the first region in the
                        // snapshot, or null when the module has none.
                        if (!found)
                        {
                            DefaultCurrentRegionizedModuleViewModel = regionalKnittingElementViewModels.FirstOrDefault();
                        }
                    }
                    else
                    {
                        // Any other kind of action item keeps its key-derived selections but gets
                        // no default region.
                        DefaultCurrentRegionizedModuleViewModel = null;
                    }
                }
                else
                {
                    // The lookup failed: DefaultKnittingActionViewModel is already null, so only
                    // the derived default selections need clearing.
                    DefaultKnittingElementMirrorKindViewModel = null;
                    DefaultKnittingElementKnittingTechnologyViewModel = null;
                    DefaultCurrentRegionizedModuleViewModel = null;
                    DefaultKnittingElementKwLayerViewModel = null;
                }
            }
            else
            {
                // An empty default key clears the action item and every derived default selection;
                // IsDefaultEmpty was already set to true above.
                DefaultKnittingActionViewModel = null;
                DefaultKnittingElementMirrorKindViewModel = null;
                DefaultKnittingElementKnittingTechnologyViewModel = null;
                DefaultCurrentRegionizedModuleViewModel = null;
                DefaultKnittingElementKwLayerViewModel = null;
            }
        }
    }
}
