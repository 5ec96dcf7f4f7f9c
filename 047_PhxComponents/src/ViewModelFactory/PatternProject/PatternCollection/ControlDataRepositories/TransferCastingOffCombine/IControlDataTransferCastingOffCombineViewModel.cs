using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferCastingOffCombine;

/// <summary>
/// The contract of ControlDataTransferCastingOffCombineViewModel, as its callers use it.
/// </summary>
public interface IControlDataTransferCastingOffCombineViewModel : IControlDataRepository<IControlDataItemTransferCastingOffCombineViewModel, IControlDataTransferCastingOffCombineRw>
{
}
