/*
 * Chooses the container style for each tool window item from its view model type. A few tool
 * windows get styles of their own, and a group of others share ToolWindowDarkStyle. Every other
 * item, null included, gets ToolWindowDefaultStyle.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

namespace Phx.Components.UI.MainWindow.View.Common
{
    public class ToolItemStyleSelector : StyleSelector
    {
        /// <summary>
        /// Styles are assigned from outside; an unassigned one is null, and returning it gives the
        /// container no style from this selector.
        /// </summary>
        public Style ToolWindowDefaultStyle { get; set; }
        public Style ToolWindowDarkStyle { get; set; }
        public Style ToolWindowShapeLineAttributesStyle { get; set; }
        public Style ToolWindowShapeLinePropertyStyle { get; set; }
        public Style ToolWindowShapeMarkPropertyStyle { get; set; }
        public Style ToolWindowShapeElementPropertyStyle { get; set; }
        public Style ToolWindowSingleShapeShapeTableStyle { get; set; }
        public Style ToolWindowFormBorderColorStyle { get; set; }
        public Style ToolWindowFormMarksStyle { get; set; }
        public Style ToolWindowPlatingYarnCarrierStyle { get; set; }
        public Style ToolWindowMultiSystemYarnCarrierStyle { get; set; }
        public Style ToolWindowYarnFeedingStyle { get; set; }
        public Style ToolWindowYarnCarrierStyle { get; set; }

        /// <summary>
        /// container is not read; the choice depends only on the item's type.
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // Arms are type patterns checked top to bottom with the first match winning, so a view
            // model type that derives from one listed earlier gets that earlier style. Several
            // arms share ToolWindowDarkStyle. Adding a tool window to that dark group takes one
            // more arm here, while one needing its own style takes a new property as well as an
            // arm. Because of the discard arm, this selector never defers to the base
            // StyleSelector.
            return item switch
            {
                ToolWindowShapeMarkPropertyViewModel => ToolWindowShapeMarkPropertyStyle,
                ToolWindowShapeLinePropertyViewModel => ToolWindowShapeLinePropertyStyle,
                ToolWindowShapeLineAttributesViewModel => ToolWindowShapeLineAttributesStyle,
                ToolWindowShapeElementPropertyViewModel => ToolWindowShapeElementPropertyStyle,
                ToolWindowPlatingYarnCarrierViewModel => ToolWindowPlatingYarnCarrierStyle,
                ToolWindowMultiSystemYarnCarrierViewModel => ToolWindowMultiSystemYarnCarrierStyle,
                ToolWindowYarnFeedingViewModel => ToolWindowYarnFeedingStyle,
                ToolWindowYarnCarrierViewModel => ToolWindowYarnCarrierStyle,
                ToolWindowRowSintralFunctionCallViewModel => ToolWindowDarkStyle,
                ToolWindowSintralPrintViewModel => ToolWindowDarkStyle,
                ToolWindowTableYarnViewModel => ToolWindowDarkStyle,
                ToolWindowYarnToColorAssignmentViewModel => ToolWindowDarkStyle,
                ToolWindowTakeDownConfigurationViewModel => ToolWindowDarkStyle,
                ToolWindowShapeConfigurationViewModel => ToolWindowDarkStyle,
                ToolWindowKnittingRangeViewModel => ToolWindowDarkStyle,
                ToolWindowStitchDensityViewModel => ToolWindowDarkStyle,
                ToolWindowYarnMeasureWheelViewModel => ToolWindowDarkStyle,
                ToolWindowJacquardViewModel => ToolWindowDarkStyle,
                ToolWindowColorViewModel => ToolWindowDarkStyle,
                ToolWindowYarnConsumptionViewModel => ToolWindowDarkStyle,
                // other version (plating colour tool window): ToolWindowPlatingColorViewModel => ToolWindowDarkStyle,
                ToolWindowSingleShapeShapeTableViewModel => ToolWindowSingleShapeShapeTableStyle,
                ToolWindowFormBorderColorViewModel => ToolWindowFormBorderColorStyle,
                ToolWindowFormMarksViewModel => ToolWindowFormMarksStyle,
                _ => ToolWindowDefaultStyle,
            };
        }
    }
}
