using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using System.Windows.Ink;
using System.Windows;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI
{
	/// <summary>
	/// Contract for RasterViewYarnCarrierView VM.
	/// </summary>
	public interface IDocumentWindowRasterViewYarnCarrierViewViewModel : IDocumentWindowStateDataViewModelBase
	{
		/// <summary>
		/// Gets the open view parameter.
		/// </summary>
		/// <value>The open view parameter.</value>
		OpenYarnCarrierViewParameter OpenViewParameter { get; }

		/// <summary>
		/// Gets the state data.
		/// </summary>
		/// <value>The state data.</value>
		IRecolorSlimStateData StateData { get; }

		/// <summary>
		/// Gets the order data view model.
		/// </summary>
		/// <value>The order data view model.</value>
		IOrderDataViewModel OrderDataViewModel { get; }
	}
}
