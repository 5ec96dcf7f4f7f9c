using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.TableColorTypes;

/// <summary>
/// Fixed list of TableColorTypes entries.
/// </summary>
public interface ITableColorTypesViewModel : IStaticRepository<ITableColorTypesItemViewModel>
{
}
