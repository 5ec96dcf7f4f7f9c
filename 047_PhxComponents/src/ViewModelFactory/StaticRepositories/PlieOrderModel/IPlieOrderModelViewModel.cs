using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.PlieOrderModel;

/// <summary>
/// Fixed list of PlieOrderModel entries.
/// </summary>
public interface IPlieOrderModelViewModel : IStaticRepository<IPlieOrderModelItemViewModel>
{
}
