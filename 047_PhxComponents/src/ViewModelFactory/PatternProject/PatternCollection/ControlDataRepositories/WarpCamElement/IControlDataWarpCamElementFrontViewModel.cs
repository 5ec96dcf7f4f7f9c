using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.WarpCamElement;

/// <summary>
/// The contract of ControlDataWarpCamElementFrontViewModel, as its callers use it.
/// </summary>
public interface IControlDataWarpCamElementFrontViewModel : IControlDataRepository<IControlDataItemWarpCamElementFrontViewModel, IControlDataWarpCamElementFrontRw>
{
}
