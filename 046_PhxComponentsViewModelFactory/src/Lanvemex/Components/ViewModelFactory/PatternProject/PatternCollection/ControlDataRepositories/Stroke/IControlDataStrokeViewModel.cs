using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Stroke
{
	/// <summary>
	/// Interface of the stroke control data repository ViewModel class.
	/// </summary>
	public interface IControlDataStrokeViewModel : IControlDataRepository<IControlDataItemStrokeViewModel, IControlDataStrokeRw>
	{
	}
}
