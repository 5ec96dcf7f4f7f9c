using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Framework;

namespace Phx.Components.ViewModelFactory.StaticRepositories.FabricType;

/// <summary>
/// Fixed list of FabricType entries.
/// </summary>
public interface IFabricTypeViewModel : IStaticRepository<IFabricTypeItemViewModel>
{
}
