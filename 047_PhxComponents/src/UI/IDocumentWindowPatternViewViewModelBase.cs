using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using System.Windows.Ink;
using System.Windows;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI
{
	/// <summary>
	/// Contract for SinglePatternBaseView VM.
	/// </summary>
	public interface IDocumentWindowPatternViewViewModelBase : IDocumentWindowDrawingViewViewModelBase
	{
		/// <summary>
		/// Gets the order view model.
		/// </summary>
		/// <value>The order view model.</value>
		ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

		/// <summary>
		/// Gets the open view parameter.
		/// </summary>
		/// <value>The open view parameter.</value>
		OpenRasterViewSinglePatternViewParameterBase OpenViewParameter { get; }

		/// <summary>
		/// Gets the state data.
		/// </summary>
		/// <value>The state data.</value>
		ISinglePatternStateDataBase StateData { get; }
	}
}
