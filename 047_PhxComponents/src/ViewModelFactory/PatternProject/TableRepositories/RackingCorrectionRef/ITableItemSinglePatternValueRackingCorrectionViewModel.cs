/*
 * Read-only per-pattern view of a racking-correction item limited to the rear needle bed. It holds
 * a direction with its item view model, a signed correction, an unsigned speed and a signed
 * overracking, each value type nullable. It raises property-change notifications and supports
 * cleanup through ICleanup.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.StaticRepositories.DirectionType;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef
{
	public interface ITableItemSinglePatternValueRackingCorrectionViewModel : ITableItemSinglePatternValuesViewModelBase, INotifyPropertyChanged, ICleanup
	{
		DirectionType? DirectionNeedleBedRear { get; }
		IDirectionTypeItemViewModel DirectionNeedleBedRearViewModel { get; }

		sbyte? CorrectionNeedleBedRear { get; }

		byte? SpeedNeedleBedRear { get; }

		sbyte? OverrackingNeedleBedRear { get; }
	}
}
