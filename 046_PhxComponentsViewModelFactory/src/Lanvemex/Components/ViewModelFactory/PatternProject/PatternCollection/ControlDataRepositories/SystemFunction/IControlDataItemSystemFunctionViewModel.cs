using Phx.Components.Data.PatternData.State;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Components.ViewModelFactory.Base;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SystemFunction
{
	/// <summary>
	/// Interface of the system function control data ViewModel class.
	/// </summary>
	[SuppressMessage("Minor Code Smell", "S101:Types should be named in PascalCase", Justification = "TALMERO Window11 exception necessary: <Interface><Lanvemex><Projectname><Classname)>")]
	public interface IControlDataItemSystemFunctionViewModel : IControlDataRepositoryItem<IControlDataSystemFunctionRw>
	{
		/// <summary>
		/// Gets or sets the value of the <see cref="SystemFunction"/> property.
		/// </summary>
		/// <value>
		/// More information: <see cref="IControlDataSystemFunctionRw.SystemFunction"/>
		/// </value>
		SystemFunctionKind? SystemFunction { get; set; }
	}
}
