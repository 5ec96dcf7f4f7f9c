using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalRearValue;

/// <summary>
/// The contract of ControlDataRackingAdditionalRearValueViewModel, as its callers use it.
/// </summary>
public interface IControlDataRackingAdditionalRearValueViewModel : IControlDataRepository<IControlDataItemRackingAdditionalRearValueViewModel, IControlDataRackingAdditionalRearValueRw>
{
}
