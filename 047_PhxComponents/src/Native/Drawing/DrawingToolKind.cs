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
   SuspendInsert,
   /// <summary>The tool that suspends a pattern element phenomenon (its visibility converter shows the micro design flag for it).</summary>
   SuspendPatternElementPhenomenon,
   /// <summary>Inserting body modules into a module view (needs the technic rows visible).</summary>
   BodyInsertModule,
   /// <summary>The delete tool: a moveable item under the mouse is not picked up with it.</summary>
   Delete,
   /// <summary>CPS cut tool: the CA/MA cursor echo is hidden for it.</summary>
   CpsCut,
   /// <summary>Nec cut tool: the CA/MA cursor echo is hidden for it.</summary>
   NecCut,
   /// <summary>Nec CPS cut tool: the CA/MA cursor echo is hidden for it.</summary>
   NecCpsCut,
   /// <summary>Cligs tool: the CA/MA cursor echo is hidden for it.</summary>
   Cligs,
   /// <summary>Paste image tool: the CA/MA cursor echo is hidden for it.</summary>
   PasteImage,
   /// <summary>Select tool: the cursor echo is not shown for it.</summary>
   Select,
   /// <summary>Shape select tool: the cursor echo is not shown for it.</summary>
   SelectShape,
   /// <summary>System modification select tool: the cursor echo is not shown for it.</summary>
   SelectSystemModification,
   /// <summary>Segment filter tool: the cursor echo is not shown for it.</summary>
   FilterSegments,
   /// <summary>Uncovering area tool: the cursor echo is hidden while it executes.</summary>
   UncoveringArea,
   /// <summary>Transform-move area tool: the cursor echo is hidden while it executes.</summary>
   TransformMoveArea,
   /// <summary>Shape magic wand tool: the cursor echo is handled apart for it.</summary>
   ShapeMagicWand,
   /// <summary>Editing the data separation in the nd area: no hit point highlight is drawn.</summary>
   NdArea_EditDataSeparation,
   /// <summary>Eraser tool: the current nd area drawing tool stays as it is.</summary>
   Eraser,
   /// <summary>Module edit tool of the module view.</summary>
   Edit,
   /// <summary>Module positioning tool of the module view.</summary>
   Positioning,
   /// <summary>Separator line tool of the module view.</summary>
   SeparatorToolLine,
   /// <summary>Separator module tool of the module view.</summary>
   SeparatorToolModule,
   /// <summary>Mirror mask tool of the module view.</summary>
   MirrorMask,
   /// <summary>Change needle tool of the module view.</summary>
   ChangeNeedle,
   /// <summary>Change values tool of the module view.</summary>
   ChangeValues
}
