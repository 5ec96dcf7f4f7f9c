using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SintralInstructionPosition;

/// <summary>
/// Fixed list of SintralInstructionPosition entries.
/// </summary>
public interface ISintralInstructionPositionViewModel : IStaticRepository<ISintralInstructionPositionItemViewModel>
{
}
