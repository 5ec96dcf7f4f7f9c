using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.Controls;
using System.Collections.Generic;

namespace Phx.Components.UI.ApplicationService.Services
{
	/// <summary>
	/// Interface for evidence message service
	/// </summary>
	public interface IEvidenceMessageService
	{
		/// <summary>
		/// Highlights the state or shape / module / pattern element <paramref name="evidenceMessageData"/>.
		/// </summary>
		/// <param name="evidenceMessageData">The evidence message data to highlight.</param>
		/// <param name="clearOldSelectionInState">if true the old selection is cleared</param>
		/// <param name="centerSelectionInView">if true the selection is centered</param>
		void HighlightMessage(IEvidenceMessageData evidenceMessageData, bool clearOldSelectionInState = true, bool centerSelectionInView = false);

			/// <summary>
		/// Highlights the state or shape / module / pattern element <paramref name="evidenceMessageDatas"/>.
		/// </summary>
		/// <param name="evidenceMessageDatas">The evidence message data to highlight.</param>
		/// <param name="clearOldSelectionInState">if true the old selection is cleared</param>
		/// <param name="centerSelectionInView">if true the selection is centered</param>
		void HighlightMessages(IReadOnlyList<IEvidenceMessageData> evidenceMessageDatas, bool clearOldSelectionInState = true, bool centerSelectionInView = false);
	}
}
