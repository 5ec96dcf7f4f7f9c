/*
 * Exposes a read-only collection of process unit wrappers and raises property-change
 * notifications.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Phx.Components.Technic
{
	public interface IAutoTechnicProcess : INotifyPropertyChanged
	{
		ReadOnlyCollection<IProcessUnitItemWrapper> ProcessUnits { get; }

	}
}
