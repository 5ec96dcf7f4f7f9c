/*
 * Declares a module subtype repository item with an icon and one flag per category: jacquard,
 * drawing attribute, technic, design technic, Kw widening and Kw start.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KnittingElementSubTypes;

public interface IModuleSubTypesItemViewModel
    : IStaticRepositoryItem<ModuleSubTypes>, IIndicatorWithIconResourceViewModel
{
    bool IsJacquardType { get; }
    bool IsDrawingAttributeType { get; }
    bool IsTechnicType { get; }
    bool IsDesignTechnicType { get; }
    bool IsKwWideningType { get; }
    bool IsKwStartType { get; }
}
