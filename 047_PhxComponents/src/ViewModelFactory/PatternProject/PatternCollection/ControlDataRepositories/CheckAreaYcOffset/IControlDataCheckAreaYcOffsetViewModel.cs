using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CheckAreaYcOffset;

/// <summary>
/// The contract of ControlDataCheckAreaYcOffsetViewModel, as its callers use it.
/// </summary>
public interface IControlDataCheckAreaYcOffsetViewModel : IControlDataRepository<IControlDataItemCheckAreaYcOffsetViewModel, IControlDataCheckAreaYcOffsetRw>
{
}
