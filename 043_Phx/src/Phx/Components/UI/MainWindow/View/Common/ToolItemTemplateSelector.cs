/*
 * Picks the DataTemplate that renders a tool window's content from the runtime type of the view
 * model it is given. Templates are not looked up by key. Each one is handed in through its own
 * DataTemplate property, and SelectTemplate maps each recognised view-model type to one of those
 * properties in a single switch expression. The selector keeps no other state, so the result
 * depends only on the item's type and on which properties were set. Items with no matching arm are
 * passed to the base DataTemplateSelector.
 */
using System.Windows;
using System.Windows.Controls;

using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

namespace Phx.Components.UI.MainWindow.View.Common {
    /// <summary>
    /// Deriving from DataTemplateSelector lets WPF call SelectTemplate whenever an item needs a
    /// template, passing the item and the element that will display it.
    /// </summary>
    public class ToolItemTemplateSelector : DataTemplateSelector {

        /// <summary>
        /// These are plain auto-properties with no change notification, so they are meant to be
        /// filled before the selector is used. Nothing here asks WPF to reselect after one changes.
        /// A property left null is returned as null for its view model, because the switch hands
        /// back the property value without checking it.
        /// </summary>
        public DataTemplate ToolWindowCarriageSpeedTemplate { get; set; }
        /// <summary>
        /// Paired in SelectTemplate with ToolWindowCaViewModel, so searching for a view model by
        /// this template's name will not find it.
        /// </summary>
        public DataTemplate ToolWindowColorArrangementsTemplate { get; set; }
        public DataTemplate ToolWindowColorCombinationTemplate { get; set; }
        public DataTemplate ToolWindowColorParameterTemplate { get; set; }
        /// <summary>
        /// ToolWindowColorViewModel is tested after other colour view models such as
        /// ToolWindowMultiSystemColorViewModel and ToolWindowPatternColorViewModel. If any of those
        /// inherits from it, that view model still gets its own template.
        /// </summary>
        public DataTemplate ToolWindowColorTemplate { get; set; }
        public DataTemplate ToolWindowConfigurationTemplate { get; set; }
        public DataTemplate ToolWindowDebuggingTemplate { get; set; }
        public DataTemplate ToolWindowFileReportTemplate { get; set; }
        public DataTemplate ToolWindowGlobalStatusMonitorTemplate { get; set; }
        public DataTemplate ToolWindowHelpTemplate { get; set; }
        public DataTemplate ToolWindowJacquardTemplate { get; set; }
        public DataTemplate ToolWindowKnittingElementTemplate { get; set; }
        public DataTemplate ToolWindowKnittingRangeTemplate { get; set; }
        public DataTemplate ToolWindowMeasurementTemplate { get; set; }
        /// <summary>
        /// Paired with ToolWindowModuleArrangements's counterpart ToolWindowMaViewModel in the same
        /// way.
        /// </summary>
        public DataTemplate ToolWindowModuleArrangementsTemplate { get; set; }
        public DataTemplate ToolWindowMultiSystemColorTemplate { get; set; }
        public DataTemplate ToolWindowMultiSystemYarnCarrierTemplate { get; set; }
        
        public DataTemplate ToolWindowNeedleActionTemplate { get; set; }
        
        /// <summary>
        /// The order of these properties has no effect on matching; only the order of the arms in
        /// SelectTemplate matters.
        /// </summary>
        public DataTemplate ToolWindowOrderTemplate { get; set; }
        public DataTemplate ToolWindowOverviewTemplate { get; set; }
        public DataTemplate ToolWindowPatternColorTemplate { get; set; }
        public DataTemplate ToolWindowPatternElementTemplate { get; set; }
        public DataTemplate ToolWindowPredefinedDistortionListTemplate { get; set; }
        public DataTemplate ToolWindowYarnElementTemplate { get; set; }
        public DataTemplate ToolWindowPlatingColorTemplate { get; set; }
        public DataTemplate ToolWindowPlatingYarnCarrierTemplate { get; set; }
        public DataTemplate ToolWindowPresserFootCorrectionTemplate { get; set; }
        public DataTemplate ToolWindowRackingCorrectionTemplate { get; set; }
        public DataTemplate ToolWindowRowRangeMarkTemplate { get; set; }
        public DataTemplate ToolWindowFormBorderColorTemplate { get; set; }
        public DataTemplate ToolWindowFormMarksTemplate { get; set; }
        public DataTemplate ToolWindowRowSintralFunctionCallTemplate { get; set; }
        public DataTemplate ToolWindowSetupEditorTemplate { get; set; }
        public DataTemplate ToolWindowShapeAttributeTemplate { get; set; }
        public DataTemplate ToolWindowShapeConfigurationTemplate { get; set; }
        public DataTemplate ToolWindowShapeKwConfigurationTemplate { get; set; }
        public DataTemplate ToolWindowMachineConfigurationTemplate { get; set; }
        public DataTemplate ToolWindowShapeElementPropertyTemplate { get; set; }
        public DataTemplate ToolWindowShapeGradingConfigurationTemplate { get; set; }
        /// <summary>
        /// Returned for ToolWindowShapeLineAttributesViewModel. The view-model name is plural while
        /// this property's is singular, so keep both spellings in mind when renaming either one.
        /// </summary>
        public DataTemplate ToolWindowShapeLineAttributeTemplate { get; set; }
        public DataTemplate ToolWindowShapeLineDetailTemplate { get; set; }
        public DataTemplate ToolWindowShapeLinePropertyTemplate { get; set; }
        public DataTemplate ToolWindowSingleShapeShapeTableTemplate { get; set; }
        public DataTemplate ToolWindowShapeMarkPropertyTemplate { get; set; }
        public DataTemplate ToolWindowShapeTemplate { get; set; }
        public DataTemplate ToolWindowSintralPrintTemplate { get; set; }
        public DataTemplate ToolWindowStitchDensityTemplate { get; set; }
        public DataTemplate ToolWindowStitchLengthConfigurationTemplate { get; set; }
        public DataTemplate ToolWindowStitchLengthGroupTemplate { get; set; }
        public DataTemplate ToolWindowStitchLengthTemplate { get; set; }
        public DataTemplate ToolWindowTableYarnTemplate { get; set; }
        public DataTemplate ToolWindowTakeDownConfigurationTemplate { get; set; }
        public DataTemplate ToolWindowTechnicalProcessingTemplate { get; set; }
        public DataTemplate ToolWindowYarnCarrierConfigurationTemplate { get; set; }
        /// <summary>
        /// ToolWindowYarnCarrierViewModel is tested after the plating, multi-system and
        /// configuration yarn carrier view models. Any of those that inherits from it still reaches
        /// its own arm first.
        /// </summary>
        public DataTemplate ToolWindowYarnCarrierTemplate { get; set; }
        public DataTemplate ToolWindowYarnConsumptionTemplate { get; set; }
        public DataTemplate ToolWindowYarnMeasureWheelTemplate { get; set; }
        public DataTemplate ToolWindowYarnToColorAssignmentTemplate { get; set; }
        /// <summary>
        /// This and the other short-named templates below are each matched by the view model of the
        /// same stem, for example ToolWindowYciViewModel to this property.
        /// </summary>
        public DataTemplate ToolWindowYciTemplate { get; set; }
        public DataTemplate ToolWindowYarnFeedingTemplate { get; set; }
        public DataTemplate ToolWindowYcTemplate { get; set; }
        public DataTemplate ToolWindowYcWidthTemplate { get; set; }
        public DataTemplate ToolWindowYdiTemplate { get; set; }
        public DataTemplate ToolWindowYpiTemplate { get; set; }
        /// <summary>
        /// Adding a tool window means adding a property here, setting it where the selector is
        /// created, and adding an arm to the switch. Without the arm, the new view model falls
        /// through to the base selector.
        /// </summary>
        public DataTemplate ToolWindowCommentTemplate { get; set; }
        public DataTemplate ToolWindowOutputMessagesTemplate { get; set; }

        /// <summary>
        /// Only the item's type decides the result. The container is not read here except when it
        /// is forwarded to the base implementation on the fallback path.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            // The arms are tried top to bottom, and the first type pattern that fits wins,
            // including fits through base classes. For example, a ToolWindowYcWidthViewModel
            // passes every earlier arm and returns ToolWindowYcWidthTemplate. If it derived from
            // ToolWindowYcViewModel, the Yc arm just above would catch it first and return
            // ToolWindowYcTemplate instead, so a derived view model must sit above its base. A
            // null item fits no type pattern and, like an unknown type, reaches the discard arm,
            // where the base DataTemplateSelector returns null.
            return item switch {
                ToolWindowConfigurationViewModel => ToolWindowConfigurationTemplate,
                ToolWindowShapeMarkPropertyViewModel => ToolWindowShapeMarkPropertyTemplate,
                // other version (plating colour tool window): ToolWindowPlatingColorViewModel => ToolWindowPlatingColorTemplate,
                ToolWindowMultiSystemColorViewModel => ToolWindowMultiSystemColorTemplate,
                ToolWindowGlobalStatusMonitorViewModel => ToolWindowGlobalStatusMonitorTemplate,
                ToolWindowFileReportViewModel => ToolWindowFileReportTemplate,
                ToolWindowOverviewViewModel => ToolWindowOverviewTemplate,
                ToolWindowTechnicalProcessingViewModel => ToolWindowTechnicalProcessingTemplate,
                ToolWindowShapeViewModel => ToolWindowShapeTemplate,
                ToolWindowPatternElementViewModel => ToolWindowPatternElementTemplate,
                ToolWindowYarnElementViewModel => ToolWindowYarnElementTemplate,
                ToolWindowSetupEditorViewModel => ToolWindowSetupEditorTemplate,
                ToolWindowKnittingElementViewModel => ToolWindowKnittingElementTemplate,
                ToolWindowCaViewModel => ToolWindowColorArrangementsTemplate,
                ToolWindowMaViewModel => ToolWindowModuleArrangementsTemplate,
                ToolWindowStitchLengthViewModel => ToolWindowStitchLengthTemplate,
                ToolWindowStitchLengthGroupViewModel => ToolWindowStitchLengthGroupTemplate,
                ToolWindowNeedleActionViewModel => ToolWindowNeedleActionTemplate,
                ToolWindowShapeAttributeViewModel => ToolWindowShapeAttributeTemplate,
                ToolWindowPatternColorViewModel => ToolWindowPatternColorTemplate,
                ToolWindowJacquardViewModel => ToolWindowJacquardTemplate,
                ToolWindowYarnMeasureWheelViewModel => ToolWindowYarnMeasureWheelTemplate,
                ToolWindowYarnToColorAssignmentViewModel => ToolWindowYarnToColorAssignmentTemplate,
                ToolWindowTableYarnViewModel => ToolWindowTableYarnTemplate,
                ToolWindowRowSintralFunctionCallViewModel => ToolWindowRowSintralFunctionCallTemplate,
                ToolWindowSintralPrintViewModel => ToolWindowSintralPrintTemplate,
                ToolWindowRowRangeMarkViewModel => ToolWindowRowRangeMarkTemplate,
                ToolWindowFormBorderColorViewModel => ToolWindowFormBorderColorTemplate,
                ToolWindowFormMarksViewModel => ToolWindowFormMarksTemplate,
                ToolWindowMeasurementViewModel => ToolWindowMeasurementTemplate,
                ToolWindowKnittingRangeViewModel => ToolWindowKnittingRangeTemplate,
                ToolWindowStitchDensityViewModel => ToolWindowStitchDensityTemplate,
                ToolWindowShapeLineDetailViewModel => ToolWindowShapeLineDetailTemplate,
                ToolWindowShapeLineAttributesViewModel => ToolWindowShapeLineAttributeTemplate,
                ToolWindowShapeLinePropertyViewModel => ToolWindowShapeLinePropertyTemplate,
                ToolWindowYarnConsumptionViewModel => ToolWindowYarnConsumptionTemplate,
                ToolWindowHelpViewModel => ToolWindowHelpTemplate,
                ToolWindowShapeElementPropertyViewModel => ToolWindowShapeElementPropertyTemplate,
                ToolWindowShapeConfigurationViewModel => ToolWindowShapeConfigurationTemplate,
                ToolWindowShapeKwConfigurationViewModel => ToolWindowShapeKwConfigurationTemplate,
                ToolWindowMachineConfigurationViewModel => ToolWindowMachineConfigurationTemplate,
                ToolWindowShapeGradingConfigurationViewModel => ToolWindowShapeGradingConfigurationTemplate,
                ToolWindowColorParameterViewModel => ToolWindowColorParameterTemplate,
                ToolWindowPlatingYarnCarrierViewModel => ToolWindowPlatingYarnCarrierTemplate,
                ToolWindowMultiSystemYarnCarrierViewModel => ToolWindowMultiSystemYarnCarrierTemplate,
                ToolWindowOrderViewModel => ToolWindowOrderTemplate,
                ToolWindowColorViewModel => ToolWindowColorTemplate,
                ToolWindowDebuggingViewModel => ToolWindowDebuggingTemplate,
                ToolWindowYarnFeedingViewModel => ToolWindowYarnFeedingTemplate,
                ToolWindowColorCombinationViewModel => ToolWindowColorCombinationTemplate,
                ToolWindowCarriageSpeedViewModel => ToolWindowCarriageSpeedTemplate,
                ToolWindowYciViewModel => ToolWindowYciTemplate,
                ToolWindowYcViewModel => ToolWindowYcTemplate,
                ToolWindowYcWidthViewModel => ToolWindowYcWidthTemplate,
                ToolWindowYdiViewModel => ToolWindowYdiTemplate,
                ToolWindowYpiViewModel => ToolWindowYpiTemplate,
                ToolWindowRackingCorrectionViewModel => ToolWindowRackingCorrectionTemplate,
                ToolWindowPresserFootCorrectionViewModel => ToolWindowPresserFootCorrectionTemplate,
                ToolWindowYarnCarrierConfigurationViewModel => ToolWindowYarnCarrierConfigurationTemplate,
                ToolWindowTakeDownConfigurationViewModel => ToolWindowTakeDownConfigurationTemplate,
                ToolWindowStitchLengthConfigurationViewModel => ToolWindowStitchLengthConfigurationTemplate,
                ToolWindowYarnCarrierViewModel => ToolWindowYarnCarrierTemplate,
                ToolWindowCommentViewModel => ToolWindowCommentTemplate,
                ToolWindowSingleShapeShapeTableViewModel => ToolWindowSingleShapeShapeTableTemplate,
                ToolWindowOutputMessagesViewModel => ToolWindowOutputMessagesTemplate,
                ToolWindowPredefinedDistortionListViewModel => ToolWindowPredefinedDistortionListTemplate,
                _ => base.SelectTemplate(item, container),
            };
        }
    }
}
