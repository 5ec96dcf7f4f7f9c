/*
 * Selection view model for the multiple-extract dialog: it reuses the base single-pattern
 * selection and only switches on extract mode.
 */
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.Dialogs.Pattern.SinglePatternSelection;

public class MultipleExtractSinglePatternSelectionDialogViewModel: SinglePatternSelectionDialogViewModel
{
    public MultipleExtractSinglePatternSelectionDialogViewModel(
        IPatternProjectDataViewModel patternProjectDataViewModel, string title,
        System.Func<ISinglePatternDataViewModel, bool> isSinglePatternAvailableFunction)
        : base(patternProjectDataViewModel, title, isSinglePatternAvailableFunction)
    {
        // Set after the base constructor has finished, so the base constructor still sees
        // IsExtract at its default.
        IsExtract = true;
    }
}
