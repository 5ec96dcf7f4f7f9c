using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot;

/// <summary>
/// The contract of ControlDataPresserFootSViewModel, as its callers use it.
/// </summary>
public interface IControlDataPresserFootSViewModel : IControlDataRepository<IControlDataItemPresserFootSViewModel, IControlDataPresserFootSRw>
{
}
