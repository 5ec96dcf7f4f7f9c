using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using System.Windows.Ink;
using System.Windows;


namespace Phx.Components.UI
{
	/// <summary>
	/// Contract for KnittingActionViewModel (KnittingAction) middle view base.
	/// </summary>
	public interface IDocumentWindowKnittingActionItemViewViewModelBase : IDocumentWindowDrawingViewViewModelBase
	{
		/// <summary>
		/// Gets the knitting action view model base.
		/// </summary>
		/// <value>The knitting action view model base.</value>
		IKnittingActionViewModelBase KnittingActionViewModelBase { get; }
	}
}
