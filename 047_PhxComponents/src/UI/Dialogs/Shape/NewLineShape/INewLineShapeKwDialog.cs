using System.Runtime.InteropServices;

namespace Phx.Components.UI.Dialogs.Shape.NewLineShape;

/// <summary> Dialog that creates a new line shape of a knitted-to-shape (Kw) pattern. </summary>
[Guid("787812D0-2397-4F2E-A194-0A6676245554")]
public interface INewLineShapeKwDialog : INewLineShapeDialogBase
{
}
