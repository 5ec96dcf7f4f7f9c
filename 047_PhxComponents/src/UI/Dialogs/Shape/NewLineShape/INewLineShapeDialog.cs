namespace Phx.Components.UI.Dialogs.Shape.NewLineShape;

/// <summary> Dialog that creates a new line shape of a fully fashion pattern. </summary>
public interface INewLineShapeDialog : INewLineShapeDialogBase
{
}
