using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearValue;

/// <summary>
/// The contract of ControlDataRackingRearValueViewModel, as its callers use it.
/// </summary>
public interface IControlDataRackingRearValueViewModel : IControlDataRepository<IControlDataItemRackingRearValueViewModel, IControlDataRackingRearValueRw>
{
}
