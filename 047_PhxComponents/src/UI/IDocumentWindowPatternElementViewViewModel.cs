using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using System.Windows.Ink;
using System.Windows;
using Phx.Components.Data.PatternData.State;
using JetBrains.Annotations;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI
{
	/// <summary>
	/// Contract for PatternElementView VM.
	/// </summary>
	public interface IDocumentWindowPatternElementViewViewModel : IDocumentWindowPatternElementViewViewModelBase
	{
		/// <summary>
		/// Gets the raster view options pattern element view model.
		/// </summary>
		/// <value>The raster view options pattern element view model.</value>
		[CanBeNull]
		IVmfPatternElementViewOptionsViewModel VmfRasterViewOptionsBaseViewModel { get; }

		/// <summary>
		/// Gets the open view parameter.
		/// </summary>
		/// <value>The open view parameter.</value>
		OpenRasterViewPatternElementParameter OpenViewParameter { get; }
	}
}
