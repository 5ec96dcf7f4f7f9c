using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using System.Windows.Ink;
using System.Windows;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using JetBrains.Annotations;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI
{
	/// <summary>
	/// Contract for SingleShapeRasterformPreview VM.
	/// </summary>
	public interface IDocumentWindowSingleShapeRasterformPreviewViewModel : IDocumentWindowDrawingViewViewModelBase
	{
		/// <summary>
		/// Gets the raster view options single shape rasterform preview view model.
		/// </summary>
		/// <value>The raster view options single shape rasterform preview view model.</value>
		[CanBeNull]
		public IVmfRasterformPreviewOptionsViewModel VmfRasterViewOptionsBaseViewModel { get; }

		/// <summary>
		/// Gets the open view parameter.
		/// </summary>
		/// <value>The open view parameter.</value>
		OpenRasterViewSingleShapeRasterformPreviewParameter OpenViewParameter { get; }

		/// <summary>
		/// Gets the state data.
		/// </summary>
		/// <value>The state data.</value>
		IPatternElementStateData StateData { get; }

		/// <summary>
		/// Gets the pattern element unmanaged view model.
		/// </summary>
		/// <value>The pattern element unmanaged view model.</value>
		IPatternElementLocalTemporaryViewModel PatternElementUnmanagedViewModel { get; }
	}
}
