using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using System.Windows.Ink;
using System.Windows;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.UI
{
	/// <summary>
	/// Contract for PatternElementView VM.
	/// </summary>
	public interface IDocumentWindowPatternElementViewViewModelBase : IDocumentWindowDrawingViewViewModelBase
	{
		/// <summary>
		/// Gets the pattern element local view model.
		/// </summary>
		/// <value>The pattern element local view model.</value>
		IPatternElementLocalViewModel PatternElementLocalViewModel { get; }

		/// <summary>
		/// Gets the state data.
		/// </summary>
		/// <value>The state data.</value>
		IPatternElementStateData StateData { get; }

		/// <summary>
		/// Gets the pattern element local in edit mode view model.
		/// </summary>
		/// <value>The pattern element local in edit mode view model.</value>
		IPatternElementLocalViewModel PatternElementLocalInEditModeViewModel { get; }
	}
}
