using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSurrounding;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSurrounding;

/// <summary>
/// The contract of ControlDataTransferSurroundingViewModel, as its callers use it.
/// </summary>
public interface IControlDataTransferSurroundingViewModel : IControlDataRepository<IControlDataItemTransferSurroundingViewModel, IControlDataTransferSurroundingRw>
{
}
