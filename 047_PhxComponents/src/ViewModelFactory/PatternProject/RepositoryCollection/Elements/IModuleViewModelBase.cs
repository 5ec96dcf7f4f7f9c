/*
 * Declares what a module view model offers on top of a knitting element. It exposes the module's
 * data, type, subtype, meta data and one optional child view model per region. The children can
 * also be read as a sequence, looked up by KeKey16 or by region kind, or reached through the
 * settable active region kind. Mirror kinds and whether an automatic choice is possible are
 * queried per knitting technology or per KwLayer.
 */
using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingElementInfo;
using Phx.Components.ViewModelFactory.StaticRepositories.ModuleTypes;

using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

public interface IModuleViewModelBase : IKnittingElementViewModelBase, IKnittingActionPropertyId
{
    /// <summary>
    /// The eight region properties are annotated CanBeNull, so a module may lack any of them; test
    /// each for null before use.
    /// </summary>
    [CanBeNull]
    IRegionizedModuleViewModel RegionStandardRightViewModel { get; }

    [CanBeNull]
    IRegionizedModuleViewModel RegionStandardLeftViewModel { get; }

    [CanBeNull]
    IRegionizedModuleViewModel RegionKwL0RightViewModel { get; }

    [CanBeNull]
    IRegionizedModuleViewModel RegionKwL0LeftViewModel { get; }

    [CanBeNull]
    IRegionizedModuleViewModel RegionKwL1RightViewModel { get; }

    [CanBeNull]
    IRegionizedModuleViewModel RegionKwL1LeftViewModel { get; }

    [CanBeNull]
    IRegionizedModuleViewModel Region1x1RightViewModel { get; }

    [CanBeNull]
    IRegionizedModuleViewModel Region1x1LeftViewModel { get; }

    IEnumerable<IRegionizedModuleViewModel> RegionizedModuleViewModels { get; }

    ModuleTypes ModuleType { get; }

    ModuleSubTypes ModuleSubType { get; }

    IModuleData ModuleData { get; }

    [CanBeNull]
    IModuleRegionHost ModuleRegionHost { get; }

    IEnumerable<ModuleRegionKind> Regions { get; }

    IModuleMetaDataViewModel MetaDataViewModel { get; }

    /// <summary>
    /// A plain KnittingTechnology argument binds to this overload and yields non-nullable kinds. A
    /// nullable argument picks one of the next two, and a bare null literal is ambiguous between
    /// them, so it needs a cast.
    /// </summary>
    IEnumerable<MirrorKind> GetMirrorKind(KnittingTechnology knittingTechnology);

    IEnumerable<MirrorKind?> GetMirrorKind(KwLayer? kwLayer);

    IEnumerable<MirrorKind?> GetMirrorKind(KnittingTechnology? knittingTechnology);

    bool IsAutoMirrorKindPossible(KnittingTechnology? knittingTechnology);

    bool IsAutoMirrorKindPossible(KwLayer? kwLayer);

    IRegionizedModuleViewModel GetRegionizedModuleViewModel(KeKey16 keKey16);

    IRegionizedModuleViewModel GetRegionizedModuleViewModel(ModuleRegionKind moduleRegion);

    /// <summary>
    /// ActiveRegionKind is the only settable member here; ActiveRegionizedModuleViewModel below is
    /// read-only.
    /// </summary>
    ModuleRegionKind ActiveRegionKind { get; set; }

    IRegionizedModuleViewModel ActiveRegionizedModuleViewModel { get; }

    bool IsAutoKwLayerPossible { get; }

    bool IsAutoTechnologyPossible { get; }

    IEnumerable<KwLayer?> KwLayers { get; }

    IEnumerable<KnittingTechnology?> KnittingTechnologies { get; }

    IEnumerable<KnittingTechnology> PossibleKnittingTechnologies { get; }

    IModuleTypesItemViewModel ModuleTypesItemViewModel { get; }

    IGeneralOptionViewModel GeneralOptionViewModel { get; }

    int VisualRowHeight { get; }
}
