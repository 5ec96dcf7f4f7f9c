using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YcPreset;

/// <summary>
/// The contract of ControlDataYcPresetViewModel, as its callers use it.
/// </summary>
public interface IControlDataYcPresetViewModel : IControlDataRepository<IControlDataItemYcPresetViewModel, IControlDataYcPresetRw>
{
}
