using System.Windows.Ink;
using System.Windows;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI
{
	/// <summary>
	/// Contract for StitchNotationViewTechnic VM.
	/// </summary>
	public interface IDocumentWindowStitchNotationViewTechnicViewModel : IDocumentWindowStitchNotationViewViewModelBase
	{
		/// <summary>
		/// Gets the state data.
		/// </summary>
		/// <value>The state data.</value>
		ITechnicStateData StateData { get; }

		/// <summary>
		/// Gets the open view parameter.
		/// </summary>
		/// <value>The open view parameter.</value>
		OpenStitchNotationViewTechnicStateParameter OpenViewParameter { get; }
	}
}
