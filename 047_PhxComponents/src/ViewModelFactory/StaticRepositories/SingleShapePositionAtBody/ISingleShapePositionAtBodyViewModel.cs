using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SingleShapePositionAtBody;

/// <summary>
/// Fixed list of SingleShapePositionAtBody entries.
/// </summary>
public interface ISingleShapePositionAtBodyViewModel : IStaticRepository<ISingleShapePositionAtBodyItemViewModel>
{
}
