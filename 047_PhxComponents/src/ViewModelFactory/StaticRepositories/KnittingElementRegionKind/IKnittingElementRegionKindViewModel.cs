using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KnittingElementRegionKind;

/// <summary>
/// Fixed list of KnittingElementRegionKind entries.
/// </summary>
public interface IKnittingElementRegionKindViewModel : IStaticRepository<IKnittingElementRegionKindItemViewModel>
{
}
