using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SintralExecutionDefinitionType;

/// <summary>
/// Fixed list of SintralExecutionDefinitionType entries.
/// </summary>
public interface ISintralExecutionDefinitionTypeViewModel : IStaticRepository<ISintralExecutionDefinitionTypeItemViewModel>
{
}
