namespace Phx.Components.UI;

// Markers of the window types under which the hotkey configuration lists its hotkeys.
// HotkeyConfiguration matches a hotkey's window type against the names of the interfaces the
// sender implements, so each view or view model implements the marker of its own kind.

/// <summary>
/// Hotkeys of the ArgyleDrawingView.
/// </summary>
public interface IHotkeyConfigurationArgyleDrawingView
{
}

/// <summary>
/// Hotkeys of the ColorPicker.
/// </summary>
public interface IHotkeyConfigurationColorPicker
{
}

/// <summary>
/// Hotkeys of the DataGrid.
/// </summary>
public interface IHotkeyConfigurationDataGrid
{
}

/// <summary>
/// Hotkeys of the DrawingView.
/// </summary>
public interface IHotkeyConfigurationDrawingView
{
}

/// <summary>
/// Hotkeys of the FabricView.
/// </summary>
public interface IHotkeyConfigurationFabricView
{
}

/// <summary>
/// Hotkeys of the GksViewViewModel.
/// </summary>
public interface IHotkeyConfigurationGksViewViewModel
{
}

/// <summary>
/// Hotkeys of the KnitExplorer2.
/// </summary>
public interface IHotkeyConfigurationKnitExplorer2
{
}

/// <summary>
/// Hotkeys of the KnittingElementList.
/// </summary>
public interface IHotkeyConfigurationKnittingElementList
{
}

/// <summary>
/// Hotkeys of the LayoutManagementDialogViewModel.
/// </summary>
public interface IHotkeyConfigurationLayoutManagementDialogViewModel
{
}

/// <summary>
/// Hotkeys of the McJacqardDrawingView.
/// </summary>
public interface IHotkeyConfigurationMcJacqardDrawingView
{
}

/// <summary>
/// Hotkeys of the MainWindowViewModel.
/// </summary>
public interface IHotkeyConfigurationMainWindowViewModel
{
}

/// <summary>
/// Hotkeys of the OrderManagementViewModel.
/// </summary>
public interface IHotkeyConfigurationOrderManagementViewModel
{
}

/// <summary>
/// Hotkeys of the PatternElementList.
/// </summary>
public interface IHotkeyConfigurationPatternElementList
{
}

/// <summary>
/// Hotkeys of the RasterView.
/// </summary>
public interface IHotkeyConfigurationRasterView
{
}

/// <summary>
/// Hotkeys of the RearrangeDrawingTools.
/// </summary>
public interface IHotkeyConfigurationRearrangeDrawingTools
{
}

/// <summary>
/// Hotkeys of the SearchAndReplaceViewModel.
/// </summary>
public interface IHotkeyConfigurationSearchAndReplaceViewModel
{
}

/// <summary>
/// Hotkeys of the SetupEditorControlViewModel.
/// </summary>
public interface IHotkeyConfigurationSetupEditorControlViewModel
{
}

/// <summary>
/// Hotkeys of the ShapeListViewModel.
/// </summary>
public interface IHotkeyConfigurationShapeListViewModel
{
}

/// <summary>
/// Hotkeys of the TableControlBase.
/// </summary>
public interface IHotkeyConfigurationTableControlBase
{
}

/// <summary>
/// Hotkeys of the TableShapeLine.
/// </summary>
public interface IHotkeyConfigurationTableShapeLine
{
}

/// <summary>
/// Hotkeys of the YarnElementList.
/// </summary>
public interface IHotkeyConfigurationYarnElementList
{
}

/// <summary>
/// Hotkeys of the YcView.
/// </summary>
public interface IHotkeyConfigurationYcView
{
}

/// <summary>
/// Hotkeys of the information panes (pattern and shape properties, grading description): their
/// custom data commands.
/// </summary>
public interface IHotkeyInformationPaneViewModel
{
}

/// <summary>
/// Hotkeys of the comment tool window.
/// </summary>
public interface IHotkeyCommentControlViewModel
{
}

/// <summary>
/// Hotkeys of the yarn carrier dialog.
/// </summary>
public interface IHotkeyYarnCarrierDialogViewModel
{
}
