using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YpiAdditional;

/// <summary>
/// The contract of ControlDataYpiAdditionalViewModel, as its callers use it.
/// </summary>
public interface IControlDataYpiAdditionalViewModel : IControlDataRepository<IControlDataItemYpiAdditionalViewModel, IControlDataYpiRw>
{
}
