/*
 * Read-only per-pattern reclaiming value, a non-nullable short unlike the node's nullable double,
 * with change notification and cleanup.
 */
using Phx.Components.Infrastructure;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef
{
	public interface ITableItemSinglePatternValueReclaimingViewModel : ITableItemSinglePatternValuesViewModelBase, INotifyPropertyChanged, ICleanup
	{
		short Value { get; }
	}
}
