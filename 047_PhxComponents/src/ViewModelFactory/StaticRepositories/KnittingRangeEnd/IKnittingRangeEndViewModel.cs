using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KnittingRangeEnd;

/// <summary>
/// Fixed list of KnittingRangeEnd entries.
/// </summary>
public interface IKnittingRangeEndViewModel : IStaticRepository<IKnittingRangeEndItemViewModel>
{
}
