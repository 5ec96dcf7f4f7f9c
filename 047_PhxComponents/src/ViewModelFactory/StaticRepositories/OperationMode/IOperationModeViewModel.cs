using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.OperationMode;

/// <summary>
/// Fixed list of OperationMode entries.
/// </summary>
public interface IOperationModeViewModel : IStaticRepository<IOperationModeItemViewModel>
{
}
