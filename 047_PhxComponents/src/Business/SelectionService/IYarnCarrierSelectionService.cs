/*
 * Groups three independent selections used around yarn carriers: color parameter table items, yarn
 * areas identified by unsigned numbers, and yarn carrier table items.
 */
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;

namespace Phx.Components.Business.SelectionService;

public interface IYarnCarrierSelectionService
{
	ISelectedElements<ITableItemColorParameterViewModel> SelectedColorParameterViewModels { get; }

	ISelectedElements<uint> SelectedYarnAreas { get; }

	ISelectedElements<ITableItemYcViewModel> SelectedYarnCarrierViewModels { get; }
}
