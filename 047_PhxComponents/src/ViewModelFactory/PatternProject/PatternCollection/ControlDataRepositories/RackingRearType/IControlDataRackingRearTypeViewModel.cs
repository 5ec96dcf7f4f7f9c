using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearType;

/// <summary>
/// The contract of ControlDataRackingRearTypeViewModel, as its callers use it.
/// </summary>
public interface IControlDataRackingRearTypeViewModel : IControlDataRepository<IControlDataItemRackingRearTypeViewModel, IControlDataRackingRearTypeRw>
{
}
