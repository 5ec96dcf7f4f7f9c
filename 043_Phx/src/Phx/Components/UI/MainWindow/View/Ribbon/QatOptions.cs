/*
 * Lists identifiers for commands that can be placed on the quick access toolbar.
 */
namespace Phx.Components.UI.MainWindow.View.Ribbon
{
    /// <summary>
    /// Members have no explicit values, so each member's number is its position counted from 0.
    /// Inserting or reordering members changes the numbers of the members after them, which matters
    /// wherever a number is stored instead of a name.
    /// </summary>
    public enum QatOptions
    {
        OpenCommand,
        LoadCommand,
        DatabaseExplorerCommand,
        NewPatternQuickAccessCommand,
        SaveCommand,
        UndoCommand,
        RedoCommand,
        ShowPatternConfigurationCommand,
        OpenArgyleDialogCommand,
        ShowYcViewCommand,
        StartTechnicalProcessCommand,
        CreateSintralFromTechnicCommand,
        NewKnittingElementQuickAccessCommand,
        NewKwPatternQuickAccessCommand,
        NewMcJacquardQuickAccessCommand,
        NewDesignPatternQuickAccessCommand,
        PrintCommand,
        NewGradingShapeQuickAccessCommand,
        NewShapeQuickAccessCommand,
        ShowShapeLineDetailsViewCommand,
        ShowShapeElementPropertiesCommand,
        ShowShapeMarkPropertiesCommand,
        ShowShapeLineAttributesCommand,
        ShowTableStitchLengthCommand,
        ShowTableStitchDensityCommand,
        ShowKnittingRangeQuickAccessCommand,
        NewShapeKwQuickAccessCommand
    }
}
