/*
 * Abstract view model for one module. It answers which knitting technologies, knit layers and
 * mirror kinds the module's regions allow, and it builds one RegionizedModuleViewModel per region
 * in the module's state data. Subclasses supply the abstract data members, above all ModuleData
 * and Regions, which nearly every query here reads. Region view models are built lazily on the
 * first read of RegionizedModuleViewModels and cached in moduleRegionDictionary. ReloadRegions and
 * Cleanup tear that cache down, and property-change notifications let bound views re-read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;
using Phx.Components.ViewModelFactory.StaticRepositories.ModuleTypes;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements
{
    public abstract class ModuleViewModelBase :
        KnittingActionViewModelBase,
        IModuleViewModelBase
    {
        /// <summary>
        /// Subclasses provide these. Regions and ModuleRegionHost are the two region sources the
        /// queries below consult, so they should describe the same module.
        /// </summary>
        public abstract DataColor DataColor { get; }
        public abstract ModuleRegionKind ActiveRegionKind { get; set; }
        public abstract IModuleData ModuleData { get; }
        public abstract IModuleRegionHost ModuleRegionHost { get; }
        public abstract ModuleSubTypes ModuleSubType { get; }
        public abstract ModuleTypes ModuleType { get; }
        public abstract int VisualRowHeight { get; }
        public abstract int Width { get; }
        /// <summary>
        /// Read many times by the capability queries below, so a subclass should return a cheap,
        /// stable sequence.
        /// </summary>
        public abstract IEnumerable<ModuleRegionKind> Regions { get; }
        public abstract IThumbnailViewModel ThumbnailViewModel { get; }

        /// <summary>
        /// Maps the left region of a technology to NotMirrored and the right region to Mirrored, so
        /// the result holds zero, one or both kinds, always in that order. It asks
        /// ModuleRegionHost.IsRegionAvailable rather than Regions, unlike the nullable overload
        /// further down.
        /// </summary>
        public IEnumerable<MirrorKind> GetMirrorKind(KnittingTechnology knittingTechnology)
        {
            var mirrorKinds = new List<MirrorKind>();
            bool contains0 = false;
            bool contains1 = false;
            // Any technology other than AllNeedles or OneXOne matches no case, leaves both flags
            // false and yields an empty list.
            switch (knittingTechnology)
            {
                case KnittingTechnology.AllNeedles:
                    contains0 = ModuleRegionHost.IsRegionAvailable((ModuleRegionKind.RegionStandardLeft));
                    contains1 = ModuleRegionHost.IsRegionAvailable((ModuleRegionKind.RegionStandardRight));
                    break;
                case KnittingTechnology.OneXOne:
                    contains0 = ModuleRegionHost.IsRegionAvailable((ModuleRegionKind.Region1x1L1Left));
                    contains1 = ModuleRegionHost.IsRegionAvailable((ModuleRegionKind.Region1x1L1Right));
                    break;
            }
            if (contains0)
            {
                mirrorKinds.Add(MirrorKind.NotMirrored);
            }

            if (contains1)
            {
                mirrorKinds.Add(MirrorKind.Mirrored);
            }

            return mirrorKinds;
        }

        /// <summary>
        /// Knit-layer variant. A given layer checks only that layer's left and right regions. A
        /// null layer asks for a kind that works on both layers at once.
        /// </summary>
        public IEnumerable<MirrorKind?> GetMirrorKind(KwLayer? kwLayer)
        {
            var mirrorKinds = new List<MirrorKind?>();
            bool contains0 = false;
            bool contains1 = false;
            if (kwLayer != null)
                switch (kwLayer)
                {
                    case KwLayer.L0:
                        contains0 = Regions.Contains((ModuleRegionKind.RegionKwL0Left));
                        contains1 = Regions.Contains((ModuleRegionKind.RegionKwL0Right));
                        break;
                    case KwLayer.L1:
                        contains0 = Regions.Contains((ModuleRegionKind.RegionKwL1Left));
                        contains1 = Regions.Contains((ModuleRegionKind.RegionKwL1Right));
                        break;
                }
            else
            {
                // With no layer chosen, a side counts only if L0 and L1 both have it. For example,
                // Regions {KwL0Left, KwL1Left, KwL0Right} gives [NotMirrored], because KwL1Right
                // is missing.
                contains0 = Regions.Contains(ModuleRegionKind.RegionKwL0Left) && Regions.Contains(ModuleRegionKind.RegionKwL1Left);
                contains1 = Regions.Contains(ModuleRegionKind.RegionKwL0Right) && Regions.Contains(ModuleRegionKind.RegionKwL1Right);
            }

            if (contains0)
            {
                mirrorKinds.Add(MirrorKind.NotMirrored);
            }
            if (contains1)
            {
                mirrorKinds.Add(MirrorKind.Mirrored);
            }

            return mirrorKinds;
        }

        /// <summary>
        /// The changed property is not inspected. Every metadata change raises a notification for
        /// all properties, so bindings refresh wholesale.
        /// </summary>
        internal void UpdateMetaData(ModuleMetaDataProperties changedProperty)
        {
            OnAllPropertiesChanged();
        }

        /// <summary>
        /// Called after ActiveRegionKind changes. The second notification is needed because
        /// ActiveRegionizedModuleViewModel is computed from ActiveRegionKind and raises nothing of
        /// its own.
        /// </summary>
        internal void UpdateActiveRegionKind()
        {
            OnPropertyChanged(() => ActiveRegionKind);
            OnPropertyChanged(() => ActiveRegionizedModuleViewModel);
        }

        /// <summary>
        /// Discards the cached region view models so the next read of RegionizedModuleViewModels
        /// rebuilds them from the current state data.
        /// </summary>
        internal void ReloadRegions()
        {
            // When nothing was built yet there is nothing to clean up, but the notifications below
            // are still raised.
            if (moduleRegionDictionary != null)
            {
                // Each region view model is cleaned up before its references are dropped.
                foreach(var item in moduleRegionDictionary.Values)
                    item.Cleanup();
                moduleRegionDictionary.Clear();
                // Setting the dictionary to null, not just clearing it, is what makes the lazy
                // getter rebuild. The backing fields are nulled directly so no per-property
                // notification fires mid-reset.
                moduleRegionDictionary = null;
                regionKwL1RightViewModel = null;
                regionKwL1LeftViewModel = null;
                regionKwL0RightViewModel = null;
                regionKwL0LeftViewModel = null;
                region1X1RightViewModel = null;
                region1X1LeftViewModel = null;
                regionStandardRightViewModel = null;
                regionStandardLeftViewModel = null;
            }
            // Bindings re-read RegionizedModuleViewModels after this notification, and that read
            // repopulates the cache and the per-region properties.
            OnPropertyChanged(() => RegionizedModuleViewModels);
            OnPropertyChanged(() => RegionStandardLeftViewModel);
            OnPropertyChanged(() => RegionStandardRightViewModel);
            OnPropertyChanged(() => Region1x1LeftViewModel);
            OnPropertyChanged(() => Region1x1RightViewModel);
            OnPropertyChanged(() => RegionKwL0LeftViewModel);
            OnPropertyChanged(() => RegionKwL0RightViewModel);
            OnPropertyChanged(() => RegionKwL1LeftViewModel);
            OnPropertyChanged(() => RegionKwL1RightViewModel);
            OnPropertyChanged(() => ActiveRegionizedModuleViewModel);
        }
        

        private bool hasDocumentFocus;
        public bool HasDocumentFocus
        {
            get { return hasDocumentFocus; }
            set
            {
                // Equal values return early, so setting the same state raises no notification. The
                // two flags below follow the same pattern.
                if (HasDocumentFocus.Equals(value))
                    return;
                hasDocumentFocus = value;
                OnAutoPropertyChanged();
            }
        }

        private bool hasDocumentSelection;
        public bool HasDocumentSelection
        {
            get { return hasDocumentSelection; }
            set
            {
                if (HasDocumentSelection.Equals(value))
                    return;
                hasDocumentSelection = value;
                OnAutoPropertyChanged();
            }
        }

        private bool hasDocumentOpen;
        public bool HasDocumentOpen
        {
            get { return hasDocumentOpen; }
            set
            {
                if (HasDocumentOpen.Equals(value))
                    return;
                hasDocumentOpen = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// These three setters route through the properties, so a notification fires only on an
        /// actual change.
        /// </summary>
        public void SetDocumentOpen(bool value)
        {
            HasDocumentOpen = value;
        }

        public void SetDocumentFocus(bool value)
        {
            HasDocumentFocus = value;
        }

        public void SetDocumentSelection(bool value)
        {
            HasDocumentSelection = value;
        }

        /// <summary>
        /// Assigned internally. ChangeLanguage and Cleanup cast it to ModuleMetaDataViewModel, so
        /// any other non-null implementation would throw InvalidCastException there.
        /// </summary>
        public IModuleMetaDataViewModel MetaDataViewModel { get; internal set; }

        private bool isUsed;
        public bool IsUsed
        {
            get { return isUsed; }
            set
            {
                if (IsUsed == value)
                    return;
                isUsed = value;
                OnAutoPropertyChanged();
            }
        }

        private bool isReferenced;
        public bool IsReferenced
        {
            get { return isReferenced; }
            set
            {
                if (IsReferenced == value)
                    return;
                isReferenced = value;
                OnAutoPropertyChanged();
            }
        }

        public KnittingElementTypes KnittingElementType => KnittingElementTypes.Module;

        /// <summary>
        /// Searched in the factory's module-type list on every read. Returns null when no item has
        /// this module's ModuleType.
        /// </summary>
        public IModuleTypesItemViewModel ModuleTypesItemViewModel
        {
            get
            {
                return ViewModel.Factory.GetModuleTypesViewModel().Items
                    .FirstOrDefault(itm => itm.Value == ModuleType);
            }
        }

        /// <summary>
        /// Based on ModuleRegionHost availability. A technology is listed when either side of it is
        /// available, with OneXOne always before AllNeedles. For example, only StandardRight
        /// available gives [AllNeedles].
        /// </summary>
        public IEnumerable<KnittingTechnology> PossibleKnittingTechnologies
        {
            get
            {
                bool containsTechnology1 = ModuleRegionHost.IsRegionAvailable ((ModuleRegionKind.Region1x1L1Left)) ||
                                            ModuleRegionHost.IsRegionAvailable ((ModuleRegionKind.Region1x1L1Right));

                bool containsStandard = ModuleRegionHost.IsRegionAvailable((ModuleRegionKind.RegionStandardLeft)) ||
                                       ModuleRegionHost.IsRegionAvailable((ModuleRegionKind.RegionStandardRight));
                var knittingTechnologies = new List<KnittingTechnology>();
                if (containsTechnology1)
                {
                    knittingTechnologies.Add(KnittingTechnology.OneXOne);
                }

                if (containsStandard)
                {
                    knittingTechnologies.Add(KnittingTechnology.AllNeedles);
                }
                return knittingTechnologies;
            }
        }

        /// <summary>
        /// Nullable-technology variant, which checks Regions instead of ModuleRegionHost. Left
        /// regions give NotMirrored and right regions give Mirrored. A technology outside the two
        /// cases yields an empty list.
        /// </summary>
        public IEnumerable<MirrorKind?> GetMirrorKind(KnittingTechnology? knittingTechnology)
        {
            var mirrorKinds = new List<MirrorKind?>();
            bool contains0 = false;
            bool contains1 = false;
            if (knittingTechnology != null)
                switch (knittingTechnology)
                {
                    case KnittingTechnology.AllNeedles:
                        contains0 = Regions.Contains(ModuleRegionKind.RegionStandardLeft);
                        contains1 = Regions.Contains(ModuleRegionKind.RegionStandardRight);
                        break;
                    case KnittingTechnology.OneXOne:
                        contains0 = Regions.Contains(ModuleRegionKind.Region1x1L1Left);
                        contains1 = Regions.Contains(ModuleRegionKind.Region1x1L1Right);
                        break;
                }
            else
            {
                // A null technology asks for a side usable with both technologies. For example,
                // {StandardLeft, 1x1L1Left, StandardRight} gives only NotMirrored, since
                // 1x1L1Right is absent.
                contains0 = Regions.Contains(ModuleRegionKind.RegionStandardLeft) && Regions.Contains(ModuleRegionKind.Region1x1L1Left);
                contains1 = Regions.Contains(ModuleRegionKind.RegionStandardRight) && Regions.Contains(ModuleRegionKind.Region1x1L1Right);
            }

            if (contains0)
            {
                mirrorKinds.Add(MirrorKind.NotMirrored);
            }
            if (contains1)
            {
                mirrorKinds.Add(MirrorKind.Mirrored);
            }

            return mirrorKinds;
        }

        /// <summary>
        /// Same rule as PossibleKnittingTechnologies but read from Regions and typed nullable, so
        /// the result can feed the nullable GetMirrorKind and IsAutoMirrorKindPossible overloads.
        /// </summary>
        public IEnumerable<KnittingTechnology?> KnittingTechnologies
        {
            get
            {
                bool containsTechnology1 = Regions.Contains(ModuleRegionKind.Region1x1L1Left) ||
                                           Regions.Contains(ModuleRegionKind.Region1x1L1Right);
                bool containsStandard = Regions.Contains(ModuleRegionKind.RegionStandardLeft) ||
                                        Regions.Contains(ModuleRegionKind.RegionStandardRight);
                var knittingTechnologies = new List<KnittingTechnology?>();
                if (containsTechnology1)
                {
                    knittingTechnologies.Add(KnittingTechnology.OneXOne);
                }

                if (containsStandard)
                {
                    knittingTechnologies.Add(KnittingTechnology.AllNeedles);
                }
                return knittingTechnologies;
            }
        }

        /// <summary>
        /// L0 is listed when either L0 region exists, and L1 when either L1 region exists, in that
        /// order.
        /// </summary>
        public IEnumerable<KwLayer?> KwLayers
        {
            get
            {
                bool containsKwLayerLeft = Regions.Contains(ModuleRegionKind.RegionKwL0Left) ||
                                           Regions.Contains(ModuleRegionKind.RegionKwL0Right);
                bool containsKwLayerRight = Regions.Contains(ModuleRegionKind.RegionKwL1Left) ||
                                            Regions.Contains(ModuleRegionKind.RegionKwL1Right);
                var kwLayers = new List<KwLayer?>();
                if (containsKwLayerLeft)
                {
                    kwLayers.Add(KwLayer.L0);
                }

                if (containsKwLayerRight)
                {
                    kwLayers.Add(KwLayer.L1);
                }

                return kwLayers;
            }
        }

        /// <summary>
        /// True only when the chosen technology has both its left and its right region, so both
        /// mirror kinds can be picked. Any other technology value stays false.
        /// </summary>
        public bool IsAutoMirrorKindPossible(KnittingTechnology? knittingTechnology)
        {
            var isPossible = false;
            if (knittingTechnology != null)
                switch (knittingTechnology)
                {
                    case KnittingTechnology.AllNeedles:
                        isPossible = Regions.Contains(ModuleRegionKind.RegionStandardLeft) &&
                                        Regions.Contains(ModuleRegionKind.RegionStandardRight);
                        break;
                    case KnittingTechnology.OneXOne:
                        isPossible = Regions.Contains(ModuleRegionKind.Region1x1L1Left) &&
                                    Regions.Contains(ModuleRegionKind.Region1x1L1Right);
                        break;
                }
            else
            {
                // With no technology chosen, both technologies must each have both sides. The &=
                // means all four regions must be present.
                isPossible = Regions.Contains(ModuleRegionKind.RegionStandardLeft) &&
                                      Regions.Contains(ModuleRegionKind.RegionStandardRight);
                isPossible &= Regions.Contains(ModuleRegionKind.Region1x1L1Left) &&
                             Regions.Contains(ModuleRegionKind.Region1x1L1Right);
            }
            return isPossible;
        }

        /// <summary>
        /// Knit-layer counterpart. A layer needs its left and right region. A null layer needs all
        /// four knit-layer regions.
        /// </summary>
        public bool IsAutoMirrorKindPossible(KwLayer? kwLayer)
        {
            var isPossible = false;
            if (kwLayer != null)
                switch (kwLayer)
                {
                    case KwLayer.L0:
                        isPossible = Regions.Contains(ModuleRegionKind.RegionKwL0Left) && Regions.Contains(ModuleRegionKind.RegionKwL0Right);
                        break;
                    case KwLayer.L1:
                        isPossible = Regions.Contains(ModuleRegionKind.RegionKwL1Left) &&
                                     Regions.Contains(ModuleRegionKind.RegionKwL1Right);
                        break;
                }
            else
            {
                isPossible = Regions.Contains(ModuleRegionKind.RegionKwL0Left) &&
                                      Regions.Contains(ModuleRegionKind.RegionKwL0Right);
                isPossible &= Regions.Contains(ModuleRegionKind.RegionKwL1Left) &&
                              Regions.Contains(ModuleRegionKind.RegionKwL1Right);
            }
            return isPossible;
        }

        public IGeneralOptionViewModel GeneralOptionViewModel => ViewModel.Factory.GetOptionManagementViewModel().GeneralOptionViewModel;

        /// <summary>
        /// Falls back to the first region when none matches ActiveRegionKind. It is null only when
        /// there are no regions. Reading it also triggers the lazy build.
        /// </summary>
        public IRegionizedModuleViewModel ActiveRegionizedModuleViewModel =>
            RegionizedModuleViewModels.FirstOrDefault(itm => itm.RegionKind == ActiveRegionKind)
            ?? RegionizedModuleViewModels.FirstOrDefault();

        /// <summary>
        /// True when at least one side has both the 1x1 and the standard region, so either
        /// technology could be used there.
        /// </summary>
        public bool IsAutoTechnologyPossible =>
            (Regions.Contains(ModuleRegionKind.Region1x1L1Left) && Regions.Contains(ModuleRegionKind.RegionStandardLeft)) ||
            (Regions.Contains(ModuleRegionKind.Region1x1L1Right) && Regions.Contains(ModuleRegionKind.RegionStandardRight));

        /// <summary>
        /// True when at least one knit layer has both its left and its right region.
        /// </summary>
        public bool IsAutoKwLayerPossible =>
            (Regions.Contains(ModuleRegionKind.RegionKwL0Left) && Regions.Contains(ModuleRegionKind.RegionKwL0Right)) ||
            (Regions.Contains(ModuleRegionKind.RegionKwL1Left) && Regions.Contains(ModuleRegionKind.RegionKwL1Right));

        /// <summary>
        /// Cache keyed by region kind. Null means not built yet. An empty instance means built with
        /// nothing to show.
        /// </summary>
        private Dictionary<ModuleRegionKind, RegionizedModuleViewModel> moduleRegionDictionary;
        public IEnumerable<IRegionizedModuleViewModel> RegionizedModuleViewModels
        {
            get
            {
                // Once built, the cached values are returned without looking at ModuleData again,
                // until ReloadRegions sets the field back to null.
                if (moduleRegionDictionary != null) return moduleRegionDictionary.Values;
                moduleRegionDictionary = new Dictionary<ModuleRegionKind, RegionizedModuleViewModel>();
                // The empty dictionary is cached even here, so a module without data keeps
                // reporting no regions until ReloadRegions runs.
                if (ModuleData == null)
                    return moduleRegionDictionary.Values;
                foreach (var regionData in ModuleData.StateData.Regions)
                {
                    // Each region in the state data gets its own view model. The switch also
                    // publishes it through the matching typed property, whose setter raises a
                    // notification as the build runs.
                    var vm = new RegionizedModuleViewModel(this, regionData);
                    switch (regionData.RegionKind)
                    {
                        case ModuleRegionKind.RegionStandardLeft:
                            RegionStandardLeftViewModel = vm;
                            break;
                        case ModuleRegionKind.RegionStandardRight:
                            RegionStandardRightViewModel = vm;
                            break;
                        case ModuleRegionKind.Region1x1L1Left:
                            Region1x1LeftViewModel = vm;
                            break;
                        case ModuleRegionKind.Region1x1L1Right:
                            Region1x1RightViewModel = vm;
                            break;
                        case ModuleRegionKind.RegionKwL0Left:
                            RegionKwL0LeftViewModel = vm;
                            break;
                        case ModuleRegionKind.RegionKwL0Right:
                            RegionKwL0RightViewModel = vm;
                            break;
                        case ModuleRegionKind.RegionKwL1Left:
                            RegionKwL1LeftViewModel = vm;
                            break;
                        case ModuleRegionKind.RegionKwL1Right:
                            RegionKwL1RightViewModel = vm;
                            break;
                    }
                    // Add throws ArgumentException if the state data lists the same RegionKind
                    // twice. A kind outside the switch is still cached, but it gets no typed
                    // property.
                    moduleRegionDictionary.Add(regionData.RegionKind, vm);
                }
                return moduleRegionDictionary.Values;
            }
        }

        private RegionizedModuleViewModel regionKwL1RightViewModel;
        public IRegionizedModuleViewModel RegionKwL1RightViewModel
        {
            get { return regionKwL1RightViewModel; }
            set
            {
                // The cast means only RegionizedModuleViewModel instances, or null, can be
                // assigned. The seven region properties below behave the same way.
                regionKwL1RightViewModel = (RegionizedModuleViewModel)value;
                OnPropertyChanged(() => RegionKwL1RightViewModel);
            }
        }

        private RegionizedModuleViewModel regionKwL1LeftViewModel;
        public IRegionizedModuleViewModel RegionKwL1LeftViewModel
        {
            get { return regionKwL1LeftViewModel; }
            set
            {
                regionKwL1LeftViewModel = (RegionizedModuleViewModel)value;
                OnPropertyChanged(() => RegionKwL1LeftViewModel);
            }
        }

        private RegionizedModuleViewModel regionKwL0RightViewModel;
        public IRegionizedModuleViewModel RegionKwL0RightViewModel
        {
            get { return regionKwL0RightViewModel; }
            set
            {
                regionKwL0RightViewModel = (RegionizedModuleViewModel)value;
                OnPropertyChanged(() => RegionKwL0RightViewModel);
            }
        }

        private RegionizedModuleViewModel regionKwL0LeftViewModel;
        public IRegionizedModuleViewModel RegionKwL0LeftViewModel
        {
            get { return regionKwL0LeftViewModel; }
            set
            {
                regionKwL0LeftViewModel = (RegionizedModuleViewModel)value;
                OnPropertyChanged(() => RegionKwL0LeftViewModel);
            }
        }

        private RegionizedModuleViewModel region1X1RightViewModel;
        public IRegionizedModuleViewModel Region1x1RightViewModel
        {
            get { return region1X1RightViewModel; }
            set
            {
                region1X1RightViewModel = (RegionizedModuleViewModel)value;
                OnPropertyChanged(() => Region1x1RightViewModel);
            }
        }

        private RegionizedModuleViewModel region1X1LeftViewModel;
        public IRegionizedModuleViewModel Region1x1LeftViewModel
        {
            get { return region1X1LeftViewModel; }
            set
            {
                region1X1LeftViewModel = (RegionizedModuleViewModel)value;
                OnPropertyChanged(() => Region1x1LeftViewModel);
            }
        }

        private RegionizedModuleViewModel regionStandardRightViewModel;
        public IRegionizedModuleViewModel RegionStandardRightViewModel
        {
            get { return regionStandardRightViewModel; }
            set
            {
                regionStandardRightViewModel = (RegionizedModuleViewModel)value;
                OnPropertyChanged(() => RegionStandardRightViewModel);
            }
        }

        private RegionizedModuleViewModel regionStandardLeftViewModel;
        public IRegionizedModuleViewModel RegionStandardLeftViewModel
        {
            get { return regionStandardLeftViewModel; }
            set
            {
                regionStandardLeftViewModel = (RegionizedModuleViewModel)value;
                OnPropertyChanged(() => RegionStandardLeftViewModel);
            }
        }


        /// <summary>
        /// Resolves through the key's ModuleRegionKind, so both overloads share the lookup below.
        /// </summary>
        public IRegionizedModuleViewModel GetRegionizedModuleViewModel(KeKey16 keKey16)
        {
            return GetRegionizedModuleViewModel(keKey16.ModuleRegionKind);
        }

        /// <summary>
        /// Forces the lazy build if needed. Returns null when the module has no region of that
        /// kind.
        /// </summary>
        public IRegionizedModuleViewModel GetRegionizedModuleViewModel(ModuleRegionKind moduleRegion)
        {
            return RegionizedModuleViewModels.FirstOrDefault(itm => itm.RegionKind == moduleRegion);
        }

        /// <summary>
        /// Orders modules by Name with an ordinal, case-sensitive comparison, so "B" sorts before
        /// "a". A null other throws.
        /// </summary>
        public virtual int CompareTo(IModuleViewModelBase other)
        {
            return string.Compare(Name, other.Name, StringComparison.Ordinal);
        }

        /// <summary>
        /// The metadata view model switches language first, then the base class does its own
        /// switch. The null-conditional call skips a missing metadata view model.
        /// </summary>
        public override void ChangeLanguage()
        {
            var vm = (ModuleMetaDataViewModel)MetaDataViewModel;
            vm?.ChangeLanguage();
            base.ChangeLanguage();
        }

        /// <summary>
        /// Cleans up the metadata view model and every cached region. The emptied dictionary stays
        /// in place rather than being set to null, so later reads return no regions instead of
        /// rebuilding.
        /// </summary>
        public override void Cleanup()
        {
            var vm = (ModuleMetaDataViewModel)MetaDataViewModel;
            vm?.Cleanup();
            if (moduleRegionDictionary != null)
            {
                foreach(var item in moduleRegionDictionary)
                    item.Value.Cleanup();
                moduleRegionDictionary.Clear();
            }
        }

        /// <summary>
        /// Reads through ModuleData and throws NullReferenceException when a subclass returns null
        /// for it.
        /// </summary>
        public IStateDataBase StateData => ModuleData.StateData;

        /// <summary>
        /// Only modules are compared by name. Any other knitting element compares as equal (0) to a
        /// module.
        /// </summary>
        public int CompareTo(IKnittingElementViewModelBase other)
        {
            return other is IModuleViewModelBase ? CompareTo(other as IModuleViewModelBase) : 0;
        }

        /// <summary>
        /// Supplied by the subclass as the module's identity.
        /// </summary>
        public abstract Guid Id { get; }
    }
}
