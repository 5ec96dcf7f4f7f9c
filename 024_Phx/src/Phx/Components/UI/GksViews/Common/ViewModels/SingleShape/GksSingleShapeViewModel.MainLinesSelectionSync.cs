/*
 * Turns a global-status selection that can mix main lines and sublines into the selected main-line
 * view models, replacing each subline with its main line, and stores the result in
 * SelectedMainLineViewModels.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;

public partial class GksSingleShapeViewModel : ViewModelBase, ISelectable, IActionRibbonCommands
{
	private void SyncMainLinesSelectionWithMainAndSublinesOfGlobalStatus(IList<ITableItemShapeLineViewModel> gsMainAndSubSelectedTableItemShapeLineViewModels)
	{
		List<ITableItemShapeLineViewModel> mainLinesToSelect = gsMainAndSubSelectedTableItemShapeLineViewModels.Where(m => m.IsMainLine).ToList();
		// Sublines are mapped to their main lines, and grouping on the item itself removes
		// duplicates, so two sublines of one main line yield one entry.
		List<ITableItemShapeLineViewModel> mainLinesToSelectFromSublines = gsMainAndSubSelectedTableItemShapeLineViewModels.Where(m => !m.IsMainLine)
																							 .Select(m =>
																							 {
																								 return m.GetMainLine();
																							 })
																							 .GroupBy(item => item)
																							 .Select(group =>
																								 {
																									 return group.Key;
																								 })
																							 .ToList();
		// Main lines that were already chosen directly are not added a second time.
		foreach (ITableItemShapeLineViewModel mainLine in mainLinesToSelectFromSublines)
		{
			if (!mainLinesToSelect.Contains(mainLine))
			{
				mainLinesToSelect.Add(mainLine);
			}
		}

		// When nothing is chosen, the selection becomes an empty list rather than null.
		if (!mainLinesToSelect.Any())
		{
			SelectedMainLineViewModels = Enumerable.Empty<SingleShapePartViewModel>().ToList();
			return;
		}

		// Order follows MainShapeLineViewModelsOfAllShapeElements, not the input, and chosen lines
		// with no view model there are left out.
		SelectedMainLineViewModels = MainShapeLineViewModelsOfAllShapeElements.
			Where(vm => mainLinesToSelect.Contains(vm.TableItemShapeLineViewModel)).ToList();
	}
}
