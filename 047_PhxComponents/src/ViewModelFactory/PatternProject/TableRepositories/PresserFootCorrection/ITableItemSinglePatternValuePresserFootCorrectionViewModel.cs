/*
 * Read-only contract for one presser-foot-correction item as seen from a single pattern, with
 * nullable down and up corrections in W and E variants, plus change notification and cleanup
 * through ICleanup.
 */
using Phx.Components.Infrastructure;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection
{
	public interface ITableItemSinglePatternValuePresserFootCorrectionViewModel : ITableItemSinglePatternValuesViewModelBase, INotifyPropertyChanged, ICleanup
	{
		double? WPresserFootDownCorrectionNic32 { get; }
		double? WPresserFootUpCorrectionNic32 { get; }
		double? EPresserFootDownCorrectionNic32 { get; }
		double? EPresserFootUpCorrectionNic32 { get; }
	}
}
