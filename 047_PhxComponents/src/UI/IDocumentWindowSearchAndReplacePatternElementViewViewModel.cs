using Phx.Components.Data.PatternData.State;
using System.Windows.Ink;
using System.Windows;

namespace Phx.Components.UI
{
	/// <summary>
	/// Interface for DocumentWindowSearchAndReplacePatternElementView.
	/// </summary>
	public interface IDocumentWindowSearchAndReplacePatternElementViewViewModel : IDocumentWindowDrawingViewViewModelBase
	{
		/// <summary>
		/// Gets the state data.
		/// </summary>
		/// <value>The state data.</value>
		IPatternElementStateData StateData { get; }
	}
}
