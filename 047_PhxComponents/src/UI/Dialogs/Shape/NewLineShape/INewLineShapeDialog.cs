using System.Runtime.InteropServices;

namespace Phx.Components.UI.Dialogs.Shape.NewLineShape;

/// <summary> Dialog that creates a new line shape of a fully fashion pattern. </summary>
[Guid("5393D4CC-D7C7-4EBE-9828-40074D713B8A")]
public interface INewLineShapeDialog : INewLineShapeDialogBase
{
}
