/*
 * When a Border whose data context is an IShapeSizeDataViewModel is left-clicked, that shape
 * size's Id becomes the SelectedShapeSizeId of its grading data. A request to clear the selection
 * of shape objects is then published through the global selection service.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;

namespace Phx.Components.UI.GksViews.Common.Behaviors;

public class ShapeSizeBorderInViewBehavior : BehaviorBase<Border>
{
    public override void AttachEvents()
    {
        AssociatedObject.MouseLeftButtonDown += AssociatedObjectOnMouseLeftButtonDown;
        base.AttachEvents();
    }

    public override void DetachEvents()
    {
        AssociatedObject.MouseLeftButtonDown -= AssociatedObjectOnMouseLeftButtonDown;
        base.DetachEvents();
    }

    private void AssociatedObjectOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // A click on a border with any other data context is ignored.
        if (AssociatedObject.DataContext is not IShapeSizeDataViewModel shapeSizeViewModel)
        {
            return;
        }

        shapeSizeViewModel.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeId = shapeSizeViewModel.Id;
        DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.PublishClearSelectionOfShapeObjects();
    }
}
