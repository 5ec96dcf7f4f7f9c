using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using System.Windows.Ink;
using System.Windows;
using JetBrains.Annotations;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI
{
	/// <summary>
	/// Contract for ModuleView VM.
	/// </summary>
	public interface IDocumentWindowModuleViewViewModel : IDocumentWindowDrawingViewViewModelBase
	{
		/// <summary>
		/// Gets the raster view options module element view model.
		/// </summary>
		/// <value>The raster view options module element view model.</value>
		[CanBeNull]
		IVmfKnittingElementViewOptionsViewModel VmfRasterViewOptionsBaseViewModel { get; }

		/// <summary>
		/// Gets the open view parameter.
		/// </summary>
		/// <value>The open view parameter.</value>
		OpenRasterViewKnittingElementParameter OpenViewParameter { get; }

		/// <summary>
		/// Gets the module view model base.
		/// </summary>
		/// <value>The module view model base.</value>
		IModuleViewModelBase ModuleViewModelBase { get; }

		/// <summary>
		/// Gets the state data.
		/// </summary>
		/// <value>The state data.</value>
		IModuleStateData StateData { get; }

		/// <summary>
		/// Gets the module local in edit mode view model.
		/// </summary>
		/// <value>The module local in edit mode view model.</value>
		IModuleLocalTemporaryViewModel ModuleLocalInEditModeViewModel { get; }

		/// <summary>
		/// Gets a value indicating whether the knitting element from current view is
		/// configured to the correct design row or not.
		/// </summary>
		/// <value><c>true</c> if is determine control data to design row; otherwise, <c>false</c>.</value>
		bool IsDetermineControlDataToDesignRow { get; }
	}
}
