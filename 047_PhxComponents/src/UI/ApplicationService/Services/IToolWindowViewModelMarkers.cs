namespace Phx.Components.UI.ApplicationService.Services;

// The tool windows that IToolWindowManagerService hands out and whose view models (043) add no
// member that callers reach through these contracts: each one is a tool window (IToolWindowViewModel)
// of its own kind.

/// <summary>
/// Tool window of the colour arrangement list.
/// </summary>
public interface IToolWindowCaViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the global status monitor.
/// </summary>
public interface IToolWindowGlobalStatusMonitorViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the help.
/// </summary>
public interface IToolWindowHelpViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the knitting ranges.
/// </summary>
public interface IToolWindowKnittingRangeViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the module arrangement list.
/// </summary>
public interface IToolWindowMaViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the machine configuration.
/// </summary>
public interface IToolWindowMachineConfigurationViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the measurement.
/// </summary>
public interface IToolWindowMeasurementViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the needle actions.
/// </summary>
public interface IToolWindowNeedleActionViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the pattern management (order).
/// </summary>
public interface IToolWindowOrderViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the overview.
/// </summary>
public interface IToolWindowOverviewViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the pattern colours.
/// </summary>
public interface IToolWindowPatternColorViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the pattern element list.
/// </summary>
public interface IToolWindowPatternElementViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the row range marks of a module; the open table menu entry scrolls it to a mark.
/// </summary>
public interface IToolWindowRowRangeMarkViewModel : ITableToolWindowViewModel<Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef.ITableItemRowRangeMarkViewModel>
{
}

/// <summary>
/// Tool window of the shape attributes.
/// </summary>
public interface IToolWindowShapeAttributeViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the shape configuration.
/// </summary>
public interface IToolWindowShapeConfigurationViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the shape element properties.
/// </summary>
public interface IToolWindowShapeElementPropertyViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the shape grading configuration.
/// </summary>
public interface IToolWindowShapeGradingConfigurationViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the shape line attributes.
/// </summary>
public interface IToolWindowShapeLineAttributesViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the shape line details.
/// </summary>
public interface IToolWindowShapeLineDetailViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the shape line properties.
/// </summary>
public interface IToolWindowShapeLinePropertyViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the shape mark properties.
/// </summary>
public interface IToolWindowShapeMarkPropertyViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the shapes.
/// </summary>
public interface IToolWindowShapeViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the stitch densities.
/// </summary>
public interface IToolWindowStitchDensityViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the yarn table.
/// </summary>
public interface IToolWindowTableYarnViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the technical processing.
/// </summary>
public interface IToolWindowTechnicalProcessingViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the yarn elements.
/// </summary>
public interface IToolWindowYarnElementViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the yarn measure wheels.
/// </summary>
public interface IToolWindowYarnMeasureWheelViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the yarn to colour assignment.
/// </summary>
public interface IToolWindowYarnToColorAssignmentViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the colour table.
/// </summary>
public interface IToolWindowColorViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the colour combinations.
/// </summary>
public interface IToolWindowColorCombinationViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the colour parameter table.
/// </summary>
public interface IToolWindowColorParameterViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the comment of the active document.
/// </summary>
public interface IToolWindowCommentViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the debugging tree.
/// </summary>
public interface IToolWindowDebuggingViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the output messages.
/// </summary>
public interface IToolWindowOutputMessagesViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the presser foot correction table.
/// </summary>
public interface IToolWindowPresserFootCorrectionViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the racking correction table.
/// </summary>
public interface IToolWindowRackingCorrectionViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the shape configuration of knitted-to-shape patterns.
/// </summary>
public interface IToolWindowShapeKwConfigurationViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the stitch length group table.
/// </summary>
public interface IToolWindowStitchLengthGroupViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the yarn carriers.
/// </summary>
public interface IToolWindowYarnCarrierViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the yarn carrier configuration.
/// </summary>
public interface IToolWindowYarnCarrierConfigurationViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the Yc table.
/// </summary>
public interface IToolWindowYcViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the Yci table.
/// </summary>
public interface IToolWindowYciViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the YcWidth table.
/// </summary>
public interface IToolWindowYcWidthViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the Ydi table.
/// </summary>
public interface IToolWindowYdiViewModel : IToolWindowViewModel
{
}

/// <summary>
/// Tool window of the Ypi table.
/// </summary>
public interface IToolWindowYpiViewModel : IToolWindowViewModel
{
}
