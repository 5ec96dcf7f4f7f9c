using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalFrontValue;

/// <summary>
/// The contract of ControlDataRackingAdditionalFrontValueViewModel, as its callers use it.
/// </summary>
public interface IControlDataRackingAdditionalFrontValueViewModel : IControlDataRepository<IControlDataItemRackingAdditionalFrontValueViewModel, IControlDataRackingAdditionalFrontValueRw>
{
}
