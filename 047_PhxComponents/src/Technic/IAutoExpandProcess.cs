using Phx.Components.Data.PatternData.Pattern;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
	/// <summary>
	/// Runs the automatic expand process units for a single pattern and notifies bound views of
	/// property changes.
	/// </summary>
	public interface IAutoExpandProcess : INotifyPropertyChanged
	{
		ReadOnlyCollection<IProcessUnitItemWrapper> ProcessUnits { get; }
		// Indicate whether a running process is allowed to access the UI while running.
		bool DoUIUpdates { get; set; }
		// Indicate whether a running process is publishing messages for the errors list
		bool PublishProcessingMessages { get; set; }
		/// <summary>
		/// Runs asynchronously. The caller awaits the returned task before reading the results of
		/// the process units.
		/// </summary>
		Task Update(ISinglePatternData singlePattern);
	}
}
