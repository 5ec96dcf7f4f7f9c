using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownFront;

/// <summary>
/// The contract of ControlDataHoldDownFrontViewModel, as its callers use it.
/// </summary>
public interface IControlDataHoldDownFrontViewModel : IControlDataRepository<IControlDataItemHoldDownFrontViewModel, IControlDataHoldDownFrontRw>
{
}
