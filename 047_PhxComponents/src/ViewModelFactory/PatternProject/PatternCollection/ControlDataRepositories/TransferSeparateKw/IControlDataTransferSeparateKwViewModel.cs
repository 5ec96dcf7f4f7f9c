using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSeparateKw;

/// <summary>
/// The contract of ControlDataTransferSeparateKwViewModel, as its callers use it.
/// </summary>
public interface IControlDataTransferSeparateKwViewModel : IControlDataRepository<IControlDataItemTransferSeparateKwViewModel, IControlDataTransferSeparateKwRw>
{
}
