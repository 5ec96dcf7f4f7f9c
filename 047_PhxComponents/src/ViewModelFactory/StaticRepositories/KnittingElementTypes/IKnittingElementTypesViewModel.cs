using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KnittingElementTypes;

/// <summary>
/// Fixed list of KnittingElementTypes entries.
/// </summary>
public interface IKnittingElementTypesViewModel : IStaticRepository<IKnittingElementTypesItemViewModel>
{
}
