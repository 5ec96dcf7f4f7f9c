// ReSharper disable InconsistentNaming

namespace Phx.Components.Native.Drawing;

/// <summary>
/// The values are implicit and follow declaration order, so a new tool should be added at the end
/// to keep existing numbers.
/// </summary>
public enum DrawingToolKind
{
   Pen,
   Rectangle,
   Line,
   Circle,
   Polygon,
   Spline,
   Filling,
   FillingLine,
   FillingSelection,
   FillingManual,
   DeleteRows,
   DeleteColumns,
   InsertRows,
   InsertColumns,
   Move,
   MoveShape,
   MultiCopy,
   RepetitionElementSizer,
   InsertModuleInMa,
   Text,
   Rotate,
   RotateSelection,
   SprayCan,
   SingleShapePointer,
   YcViewPointer,
   YcAreaFiller,
   CdAreaClickMove,
   CdAreaClickClick,
   NdBarAreaClickMove,
   NdBarAreaClickClick,
   Scale,
   ScaleSelection,
   SuspendInsert
}
