using Phx.Components.ViewModelFactory.Option.ViewOption.StitchNotation;
using Phx.Components.UI.Views;
using System.Windows.Ink;
using System.Windows;
using Phx.Components.Data.PatternData.State;
using JetBrains.Annotations;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI
{
	/// <summary>
	/// Contract for SingleStitchNotationView VM.
	/// </summary>
	public interface IDocumentWindowStitchNotationViewViewModelBase : IDocumentWindowStateDataViewModelBase
	{
		/// <summary>
		/// Gets the state data.
		/// </summary>
		/// <value>The state data.</value>
		ISinglePatternStateDataBase StateData { get; }

		/// <summary>
		/// Gets the open view parameter.
		/// </summary>
		/// <value>The open view parameter.</value>
		OpenStitchNotationViewParameterBase OpenViewParameter { get; }

		/// <summary>
		/// Gets the stitch notation view option view model.
		/// </summary>
		/// <value>The stitch notation view option view model.</value>
		[CanBeNull]
		IStitchNotationViewOptionViewModel? StitchNotationViewOptionViewModel { get; }

		/// <summary>
		/// Gets or initializes the stitch notation view.
		/// </summary>
		/// <value>The stitch notation view.</value>
		[CanBeNull]
		IStitchNotationView? StitchNotationView { get; }
	}
}
