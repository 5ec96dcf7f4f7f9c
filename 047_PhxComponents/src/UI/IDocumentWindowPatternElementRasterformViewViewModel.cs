using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using System.Windows.Ink;
using System.Windows;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using JetBrains.Annotations;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI
{
	/// <summary>
	/// Interface for RasterformView VM.
	/// </summary>
	public interface IDocumentWindowPatternElementRasterformViewViewModel : IDocumentWindowPatternElementViewViewModelBase
	{
		/// <summary>
		/// Gets the raster view options rasterform view model.
		/// </summary>
		/// <value>The raster view options rasterform view model.</value>
		[CanBeNull]
		public IVmfPatternElementRasterformViewOptionsViewModel VmfRasterViewOptionsBaseViewModel { get; }

		/// <summary>
		/// Gets the open view parameter.
		/// </summary>
		/// <value>The open view parameter.</value>
		OpenRasterViewPatternElementRasterformParameter OpenViewParameter { get; }
	}
}
