using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Stroke
{
	/// <summary>
	/// Interface of the stroke control data ViewModel class.
	/// </summary>
	public interface IControlDataItemStrokeViewModel : IControlDataRepositoryItem<IControlDataStrokeRw>
	{
		/// <summary>
		/// Gets or sets the value of the <see cref="StrokeInstruction"/> property.
		/// </summary>
		/// <value>
		/// More information: <see cref="IControlDataEnums.Stroke"/>
		/// </value>
		IControlDataEnums.Stroke? StrokeInstruction { get; set; }
	}
}
