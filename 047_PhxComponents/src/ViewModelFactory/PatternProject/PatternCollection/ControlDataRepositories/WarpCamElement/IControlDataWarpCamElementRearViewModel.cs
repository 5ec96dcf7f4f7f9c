using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.WarpCamElement;

/// <summary>
/// The contract of ControlDataWarpCamElementRearViewModel, as its callers use it.
/// </summary>
public interface IControlDataWarpCamElementRearViewModel : IControlDataRepository<IControlDataItemWarpCamElementRearViewModel, IControlDataWarpCamElementRearRw>
{
}
