using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot;

/// <summary>
/// The contract of ControlDataPresserFootEViewModel, as its callers use it.
/// </summary>
public interface IControlDataPresserFootEViewModel : IControlDataRepository<IControlDataItemPresserFootEViewModel, IControlDataPresserFootERw>
{
}
