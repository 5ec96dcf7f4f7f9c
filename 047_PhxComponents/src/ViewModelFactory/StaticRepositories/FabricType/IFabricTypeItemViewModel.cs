using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Framework;

namespace Phx.Components.ViewModelFactory.StaticRepositories.FabricType;

/// <summary>
/// One entry of the fixed list that FabricTypeViewModel holds.
/// </summary>
public interface IFabricTypeItemViewModel : IStaticRepositoryItem<Data.PatternData.FabricType?>
{
}
