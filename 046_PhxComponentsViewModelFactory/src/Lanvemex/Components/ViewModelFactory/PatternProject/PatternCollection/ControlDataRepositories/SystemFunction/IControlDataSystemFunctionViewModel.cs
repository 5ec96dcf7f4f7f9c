using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SystemFunction
{
	/// <summary>
	/// Interface of the system function control data repository ViewModel class.
	/// </summary>
	[SuppressMessage("Minor Code Smell", "S101:Types should be named in PascalCase", Justification = "TALMERO Window11 exception necessary: <Interface><Lanvemex><Projectname><Classname)>")]
	public interface IControlDataSystemFunctionViewModel : IControlDataRepository<IControlDataItemSystemFunctionViewModel, IControlDataSystemFunctionRw>
	{
	}
}
