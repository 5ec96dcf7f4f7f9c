using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SeparateKnitAndTransfer
{
	/// <summary>
	/// Interface of the separate knit and transfer control data ViewModel class.
	/// </summary>
	public interface IControlDataItemSeparateKnitAndTransferViewModel : IControlDataRepositoryItem<IControlDataSeparateKnitAndTransferRw>
	{
		/// <summary>
		/// Gets or sets the value of the <see cref="IsSeparation"/> property.
		/// </summary>
		/// <value>
		/// More information: <see cref="IControlDataSeparateKnitAndTransferRw.IsSeparation"/>
		/// </value>
		bool? IsSeparation { get; set; }
	}
}
