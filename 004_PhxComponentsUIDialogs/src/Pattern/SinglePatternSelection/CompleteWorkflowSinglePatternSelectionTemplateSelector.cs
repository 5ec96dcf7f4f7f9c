/*
 * Chooses the row template for the complete-workflow pattern selection list from the item's type
 * and its parent view model's flags; the checks run in order and the first match wins.
 */
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.Dialogs.Pattern.SinglePatternSelection;

public class CompleteWorkflowSinglePatternSelectionTemplateSelector: DataTemplateSelector
{
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is SinglePatternSelectionGroupItemViewModel { ParentViewModel.ShowGroups: true })
        {
            return GroupSelectionTemplate;
        }

        if (item is SinglePatternSelectionOrderItemViewModel { ParentViewModel.ShowOrders: true })
        {
            return OrderSelectionTemplate;
        }

        if (item is SinglePatternSelectionContainerItemViewModelBase { ParentViewModel.OnlySinglePatternShown: true })
        {
            return SinglePatternSelectionDataTemplate;
        }

        // Anything unmatched, including an item whose ParentViewModel is null, falls to the base
        // selector, which returns null.
        return base.SelectTemplate(item, container);
    }

    public DataTemplate SinglePatternSelectionDataTemplate { get; set; }
    public DataTemplate GroupSelectionTemplate { get; set; }
    public DataTemplate OrderSelectionTemplate { get; set; }
}
