using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SeparateKnitAndTransfer
{
	/// <summary>
	/// Interface of the separate knit and transfer control data repository ViewModel class.
	/// </summary>
	public interface IControlDataSeparateKnitAndTransferViewModel : IControlDataRepository<IControlDataItemSeparateKnitAndTransferViewModel, IControlDataSeparateKnitAndTransferRw>
	{
	}
}
