/*
 * Declares the module subtype repository, which besides its items exposes six read-only lists, one
 * each for drawing attribute, jacquard, technic, design technic, Kw widening and KwWStart types.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KnittingElementSubTypes;

public interface IModuleSubTypesViewModel
    : IStaticRepository<IModuleSubTypesItemViewModel>
{
    IReadOnlyList<IModuleSubTypesItemViewModel> DrawingAttributeTypes { get; }
    IReadOnlyList<IModuleSubTypesItemViewModel> JacquardTypes { get; }
    IReadOnlyList<IModuleSubTypesItemViewModel> TechnicTypes { get; }
    IReadOnlyList<IModuleSubTypesItemViewModel> DesignTechnicTypes { get; }
    IReadOnlyList<IModuleSubTypesItemViewModel> KwWideningTypes { get; }
    IReadOnlyList<IModuleSubTypesItemViewModel> KwWStartTypes { get; }
}
