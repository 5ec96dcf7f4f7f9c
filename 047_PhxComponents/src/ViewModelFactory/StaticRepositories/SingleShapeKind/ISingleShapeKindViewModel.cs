using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SingleShapeKind;

/// <summary>
/// Fixed list of SingleShapeKind entries.
/// </summary>
public interface ISingleShapeKindViewModel : IStaticRepository<ISingleShapeKindItemViewModel>
{
}
