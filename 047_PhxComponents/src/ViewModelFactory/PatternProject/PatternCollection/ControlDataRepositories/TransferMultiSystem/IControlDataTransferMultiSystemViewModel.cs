using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferMultiSystem;

/// <summary>
/// The contract of ControlDataTransferMultiSystemViewModel, as its callers use it.
/// </summary>
public interface IControlDataTransferMultiSystemViewModel : IControlDataRepository<IControlDataItemTransferMultiSystemViewModel, IControlDataTransferMultiSystemRw>
{
}
