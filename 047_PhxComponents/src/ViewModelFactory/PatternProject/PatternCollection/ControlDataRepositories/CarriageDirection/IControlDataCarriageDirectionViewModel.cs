using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CarriageDirection;

/// <summary>
/// The contract of ControlDataCarriageDirectionViewModel, as its callers use it.
/// </summary>
public interface IControlDataCarriageDirectionViewModel : IControlDataRepository<IControlDataItemCarriageDirectionViewModel, IControlDataCarriageDirectionRw>
{
}
