using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownRear;

/// <summary>
/// The contract of ControlDataHoldDownRearViewModel, as its callers use it.
/// </summary>
public interface IControlDataHoldDownRearViewModel : IControlDataRepository<IControlDataItemHoldDownRearViewModel, IControlDataHoldDownRearRw>
{
}
