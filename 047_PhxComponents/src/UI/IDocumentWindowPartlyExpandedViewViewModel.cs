using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using System.Windows.Ink;
using System.Windows;
using Phx.Components.Data.PatternData.State;
using JetBrains.Annotations;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI
{
	/// <summary>
	/// Contract for PartlyExpandedView VM.
	/// </summary>
	public interface IDocumentWindowPartlyExpandedViewViewModel : IDocumentWindowPatternViewViewModelBase
	{
		/// <summary>
		/// Gets the open view parameter.
		/// </summary>
		/// <value>The open view parameter.</value>
		OpenRasterViewSinglePatternPartlyExpandedViewParameter OpenViewParameter { get; }

		/// <summary>
		/// Gets the state data.
		/// </summary>
		/// <value>The state data.</value>
		IExpandedStateData StateData { get; }

		/// <summary>
		/// Gets the raster view options partly expanded view model.
		/// </summary>
		/// <value>The raster view options partly expanded view model.</value>
		[CanBeNull]
		IVmfPartlyExpandedViewOptionsViewModel VmfRasterViewOptionsBaseViewModel { get; }

		/// <summary>
		/// The command to select a message.
		/// </summary>
		/// <param name="messageData">The message data to select.</param>
		void SelectEvidenceMessage(IEvidenceMessageData messageData);
	}
}
