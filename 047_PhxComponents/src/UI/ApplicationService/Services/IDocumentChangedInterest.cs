using JetBrains.Annotations;

namespace Phx.Components.UI.ApplicationService.Services
{
	/// <summary>
	/// Interface for document changed interest
	/// </summary>
	public interface IDocumentChangedInterest
	{
		/// <summary>
		/// Called when a document has been changed.
		/// </summary>
		/// <param name="newDocumentWindowBaseViewModel">The new document window base view model.</param>
		void DocumentChanged([CanBeNull] IDocumentWindowViewModelBase newDocumentWindowBaseViewModel);
	}
}
