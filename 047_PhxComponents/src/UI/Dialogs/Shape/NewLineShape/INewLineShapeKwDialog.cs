namespace Phx.Components.UI.Dialogs.Shape.NewLineShape;

/// <summary> Dialog that creates a new line shape of a knitted-to-shape (Kw) pattern. </summary>
public interface INewLineShapeKwDialog : INewLineShapeDialogBase
{
}
