using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using System.Windows.Ink;
using System.Windows;
using JetBrains.Annotations;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI
{
	/// <summary>
	/// Contract for MaView VM.
	/// </summary>
	public interface IDocumentWindowMaViewViewModel : IDocumentWindowDrawingViewViewModelBase
	{
		/// <summary>
		/// Gets the raster view options ma view model.
		/// </summary>
		/// <value>The raster view options ma view model.</value>
		[CanBeNull]
		IVmfMaViewOptionsViewModel VmfRasterViewOptionsBaseViewModel { get; }

		/// <summary>
		/// Gets the open view parameter.
		/// </summary>
		/// <value>The open view parameter.</value>
		OpenRasterViewMaParameter OpenViewParameter { get; }

		/// <summary>
		/// Gets the module arrangement local view model.
		/// </summary>
		/// <value>The module arrangement local view model.</value>
		IModuleArrangementLocalViewModel ModuleArrangementLocalViewModel { get; }

		/// <summary>
		/// Gets the state data.
		/// </summary>
		/// <value>The state data.</value>
		IModuleArrangementStateData StateData { get; }

		/// <summary>
		/// Gets the module arrangement local in edit mode view model.
		/// </summary>
		/// <value>The module arrangement local in edit mode view model.</value>
		IModuleArrangementLocalTemporaryViewModel ModuleArrangementLocalInEditModeViewModel { get; }
	}
}
