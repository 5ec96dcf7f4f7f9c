using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI
{
	/// <summary>
	/// Contract for SyntaxEditorView VM.
	/// </summary>
	public interface IDocumentWindowSyntaxEditorViewModel : IDocumentWindowViewModelBase
	{
		/// <summary>
		/// Gets the open view parameter.
		/// </summary>
		/// <value>The open view parameter.</value>
		OpenSyntaxEditorViewParameter OpenViewParameter { get; }

		/// <summary>
		/// Gets the single pattern data.
		/// </summary>
		/// <value>The single pattern data.</value>
		ISinglePatternData SinglePatternData { get; }
	}
}
