using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ylc;

/// <summary>
/// The contract of ControlDataYlcViewModel, as its callers use it.
/// </summary>
public interface IControlDataYlcViewModel : IControlDataRepository<IControlDataItemYlcViewModel, IControlDataYlcRw>
{
}
