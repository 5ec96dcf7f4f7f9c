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
	/// Contract for TechnicView VM.
	/// </summary>
	public interface IDocumentWindowTechnicViewViewModel : IDocumentWindowPatternViewViewModelBase
	{
		/// <summary>
		/// Gets the open view parameter.
		/// </summary>
		/// <value>The open view parameter.</value>
		OpenRasterViewSinglePatternTechnicViewParameter OpenViewParameter { get; }

		/// <summary>
		/// Gets the state data.
		/// </summary>
		/// <value>The state data.</value>
		ITechnicStateData StateData { get; }

		/// <summary>
		/// Gets the raster view options technic view model.
		/// </summary>
		/// <value>The raster view options technic view model.</value>
		[CanBeNull]
		IVmfTechnicViewOptionsViewModel? VmfRasterViewOptionsBaseViewModel { get; }

		/// <summary>
		/// Saves center position for technical view. Must be handled separately because
		/// Center position can not be saved during change technic process.
		/// </summary>
		void SaveCenterPositionForTechnicProcessing();
	}
}
