/*
 * Stands in a repository folder for another module repository view model, the real action passed
 * to the constructor, and forwards nearly every module member to it. Reads of regions,
 * technologies, mirror kinds, metadata and document state return the real element's values. The
 * setters for active region and document state change the real element, so the link and the
 * original stay in step. Only a few values belong to the link itself: the usage and reference
 * flags are always false, the element type is fixed to Module, and general options come from the
 * view model factory.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements
{
    using System.Collections.Generic;
    using Base;
    using Business;
    using Data;
    using Data.PatternData;
    using Data.PatternData.KnittingElements;
    using Data.PatternData.State;
    using Folder;
    using KnittingElementCollection;
    using PatternCollection.Order.SinglePattern.Thumbnail;
    using PatternProject;
    using StaticRepositories.ModuleTypes;

    public class ModuleRepositoryLinkViewModel : KnittingActionRepositoryLinkViewModel, IModuleRepositoryViewModel
    {
        public ModuleRepositoryLinkViewModel(KnittingActionRepositoryFolderViewModel parentFolder, IRepositoryLink repositoryLink, IModuleRepositoryViewModel realAction)
            : base(parentFolder, repositoryLink, realAction)
        {
        }

        public override IPatternProjectDataViewModel PatternProjectDataViewModel => RealKnittingElement.PatternProjectDataViewModel;

        /// <summary>
        /// RealAction must implement IModuleRepositoryViewModel; otherwise the as cast yields null
        /// and every forwarding member below throws a NullReferenceException.
        /// </summary>
        public IModuleRepositoryViewModel RealKnittingElement => this.RealAction as IModuleRepositoryViewModel;

        /// <summary>
        /// Ordering is delegated to the real element's comparison against any knitting element. The
        /// cast throws InvalidCastException if the real element lacks that IComparable
        /// implementation.
        /// </summary>
        public int CompareTo(IModuleViewModelBase other) => ((System.IComparable<IKnittingElementViewModelBase>)this.RealKnittingElement).CompareTo(other);

       
        /// <summary>
        /// Document state is not stored on the link. These members cast the real element to
        /// IDocumentContentInformation, so the focus, selection and open state shown by the link
        /// belong to the real element, and setting them here changes the original.
        /// </summary>
        public bool HasDocumentSelection => ((IDocumentContentInformation)RealKnittingElement).HasDocumentSelection;

        public bool HasDocumentOpen => ((IDocumentContentInformation)this.RealKnittingElement).HasDocumentOpen;

        public void SetDocumentFocus(bool value)
        {
            ((IDocumentContentInformation)this.RealKnittingElement).SetDocumentFocus(value);
        }

        public void SetDocumentOpen(bool value)
        {
            ((IDocumentContentInformation)this.RealKnittingElement).SetDocumentOpen(value);
        }

        public void SetDocumentSelection(bool value)
        {
            ((IDocumentContentInformation)this.RealKnittingElement).SetDocumentSelection(value);
        }

        public bool HasDocumentFocus => ((IDocumentContentInformation)this.RealKnittingElement).HasDocumentFocus;

        /// <summary>
        /// Reaches the state data through ModuleData, which is read from the real element on each
        /// access.
        /// </summary>
        public IStateDataBase StateData => this.ModuleData.StateData;

        public IThumbnailViewModel ThumbnailViewModel => this.RealKnittingElement.ThumbnailViewModel;

        public IModuleMetaDataViewModel MetaDataViewModel => RealKnittingElement.MetaDataViewModel;

        public IEnumerable<KnittingTechnology> PossibleKnittingTechnologies => this.RealKnittingElement.PossibleKnittingTechnologies;

        /// <summary>
        /// The three GetMirrorKind overloads differ only in argument type and nullability. The
        /// compiler picks one by the argument's static type, and each forwards to the matching
        /// overload of the real element.
        /// </summary>
        public IEnumerable<MirrorKind> GetMirrorKind(KnittingTechnology knittingTechnology)
        {
            return this.RealKnittingElement.GetMirrorKind(knittingTechnology);
        }

        public IEnumerable<MirrorKind?> GetMirrorKind(KwLayer? kwLayer)
        {
            return this.RealKnittingElement.GetMirrorKind(kwLayer);
        }

        public DataColor DataColor => this.RealKnittingElement.DataColor;

        /// <summary>
        /// A link reports neither usage nor references, whatever the real element reports.
        /// </summary>
        public bool IsUsed => false;

        public bool IsReferenced => false;

        public override bool IsFileVersionIncompatible => RealKnittingElement.IsFileVersionIncompatible;

        /// <summary>
        /// Writes go to the real element, so switching the region through the link also switches it
        /// on the original.
        /// </summary>
        public ModuleRegionKind ActiveRegionKind
        {
            get => this.RealKnittingElement.ActiveRegionKind;
            set => this.RealKnittingElement.ActiveRegionKind = value;
        }

        public bool IsAutoTechnologyPossible => this.RealKnittingElement.IsAutoTechnologyPossible;

        public bool IsAutoKwLayerPossible => this.RealKnittingElement.IsAutoKwLayerPossible;

        public IModuleData ModuleData => this.RealKnittingElement.ModuleData;

        public IModuleRegionHost ModuleRegionHost => this.RealKnittingElement.ModuleRegionHost;

        public ModuleSubTypes ModuleSubType => this.RealKnittingElement.ModuleSubType;

        public ModuleTypes ModuleType => this.RealKnittingElement.ModuleType;

        /// <summary>
        /// Fixed to Module; unlike most members here, it is not read from the real element.
        /// </summary>
        public KnittingElementTypes KnittingElementType => KnittingElementTypes.Module;

        public IModuleTypesItemViewModel ModuleTypesItemViewModel => this.RealKnittingElement.ModuleTypesItemViewModel;

        public IEnumerable<KnittingTechnology?> KnittingTechnologies => this.RealKnittingElement.KnittingTechnologies;

        public IEnumerable<KwLayer?> KwLayers => this.RealKnittingElement.KwLayers;

        public IEnumerable<IRegionizedModuleViewModel> RegionizedModuleViewModels => this.RealKnittingElement.RegionizedModuleViewModels;

        /// <summary>
        /// Both region lookups forward unchanged: one by region key, the other by region kind.
        /// </summary>
        public IRegionizedModuleViewModel GetRegionizedModuleViewModel(KeKey16 keKey16)
        {
            return this.RealKnittingElement.GetRegionizedModuleViewModel(keKey16);
        }

        public IRegionizedModuleViewModel GetRegionizedModuleViewModel(ModuleRegionKind moduleRegion)
        {
            return this.RealKnittingElement.GetRegionizedModuleViewModel(moduleRegion);
        }

        public IRegionizedModuleViewModel ActiveRegionizedModuleViewModel => this.RealKnittingElement.ActiveRegionizedModuleViewModel;

        public int VisualRowHeight => this.RealKnittingElement.VisualRowHeight;

        public int Width => this.RealKnittingElement.Width;

        public IEnumerable<ModuleRegionKind> Regions => this.RealKnittingElement.Regions;

        public IRegionizedModuleViewModel RegionKwL1RightViewModel => this.RealKnittingElement.RegionKwL1RightViewModel;

        public IRegionizedModuleViewModel RegionKwL1LeftViewModel => this.RealKnittingElement.RegionKwL1LeftViewModel;

        public IRegionizedModuleViewModel RegionKwL0RightViewModel => this.RealKnittingElement.RegionKwL0RightViewModel;

        public IRegionizedModuleViewModel RegionKwL0LeftViewModel => this.RealKnittingElement.RegionKwL0LeftViewModel;

        public IRegionizedModuleViewModel Region1x1RightViewModel => this.RealKnittingElement.Region1x1RightViewModel;

        public IRegionizedModuleViewModel Region1x1LeftViewModel => this.RealKnittingElement.Region1x1LeftViewModel;

        public IRegionizedModuleViewModel RegionStandardRightViewModel => this.RealKnittingElement.RegionStandardRightViewModel;

        public IRegionizedModuleViewModel RegionStandardLeftViewModel => this.RealKnittingElement.RegionStandardLeftViewModel;

        public IEnumerable<MirrorKind?> GetMirrorKind(KnittingTechnology? knittingTechnology)
        {
            return this.RealKnittingElement.GetMirrorKind(knittingTechnology);
        }

        public bool IsAutoMirrorKindPossible(KnittingTechnology? knittingTechnology)
        {
            return this.RealKnittingElement.IsAutoMirrorKindPossible(knittingTechnology);
        }

        public bool IsAutoMirrorKindPossible(KwLayer? kwLayer)
        {
            return this.RealKnittingElement.IsAutoMirrorKindPossible(kwLayer);
        }

        public IRowRangeGrouperCache RowRangeGrouperCache => this.RealKnittingElement.RowRangeGrouperCache;

        public IRepositoryModule RepositoryModule => this.RealKnittingElement.RepositoryModule;

        public bool IsKnittingElementDataLoaded => this.RealKnittingElement.IsKnittingElementDataLoaded;

        public override bool IsHidden => RealKnittingElement.IsHidden;

        /// <summary>
        /// Read from the option management view model that the factory returns on every access, not
        /// from the real element.
        /// </summary>
        public Option.IGeneralOptionViewModel GeneralOptionViewModel => ViewModel.Factory.GetOptionManagementViewModel().GeneralOptionViewModel;

        /// <summary>
        /// Hides the base CompareTo instead of overriding it, so a call through a reference of the
        /// base class type runs the base version. Module elements go through
        /// CompareTo(IModuleViewModelBase) and so through the real element's comparison; any other
        /// element compares as equal and returns 0.
        /// </summary>
        public new int CompareTo(IKnittingElementViewModelBase other)
        {
            if (other is IModuleViewModelBase moduleViewModelBase)
            {
                return CompareTo(moduleViewModelBase);
            }
            return 0;
        }
    }
}
