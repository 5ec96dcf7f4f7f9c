/*
 * Shape editor table bound to one fixed single shape. The constructor calls Init with that shape.
 * The selection override ignores any element that belongs to a different shape, so selection
 * changes made elsewhere in the application only reach this table when they concern its own shape.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;

namespace Phx.Components.UI.VmControls.Shape.ShapeEditorTable
{
    [HelpTopic(HelpTopicId.ShapeEdit)]
    public class ShapeEditorTableSingleShapeSpecificShapeViewModel : ShapeEditorTableViewModelBase
    {
        /// <summary>
        /// The base constructor runs first, so the global selection handlers are already subscribed
        /// when Init builds the wrappers and picks the selected element.
        /// </summary>
        public ShapeEditorTableSingleShapeSpecificShapeViewModel(ISingleShapeDataViewModel singleShapeDataViewModel)
        {
            Init(singleShapeDataViewModel);
        }

        protected override void SetShapeElementSelection(IShapeElementDataViewModel shapeElementDataViewModel)
        {
            // Selecting an element of another shape would push it into
            // SelectedShapeElementDataViewModel and retarget the line table, so those elements are
            // dropped here.
            if (SingleShapeDataViewModel != shapeElementDataViewModel.SingleShapeDataViewModel)
            {
                return;
            }

            base.SetShapeElementSelection(shapeElementDataViewModel);
        }
    }
}
