/*
 * Contract for the cd area drawings, standing beside IDrawing2 rather than deriving from it. It
 * shares IKwDrawing2 but not IDisposable or INotifyPropertyChanged. Its cloud of points is a list
 * of PositionOfCdArea instead of a pointer-based ICloudOfPointsInformation, and graspers are
 * placed through start, move and end setters. Its members match the DrawingCdArea_ entries of
 * Drawing2PropertyKind.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Native.Drawing;

public interface IDrawing2CdAreaBase : IKwDrawing2
{
   event           EventHandler                              CloudOfPointsChanged;

   event           EventHandler<Drawing2PropertyKind>        DrawingPropertyChanged;

   /// <summary>
   /// Unlike in IDrawing2, the active state and the filter have plain setters here, and
   /// CurrentFilter may be null.
   /// </summary>
   IStateDataBase                                            CurrentActiveState                                           { get; set; }

   IStateFilter?                                             CurrentFilter                                                { get; set; }

   IReadOnlyList<RasterImageControlDataKind>                 VisibleControlDataKinds                                      { get; set; }

   Dimension<int>                                            SizeOfDrawingElement                                         { get; set; }

   WorkingModeKind                                           WorkingMode                                                  { get; set; }

   DrawingToolKind                                           ToolKind                                                     { get; set; }

   /// <summary>
   /// CloudEffectKind is a flags enum, so the value can be Both, one bit, or Undefined (0); test
   /// bits with a mask or HasFlag rather than equality.
   /// </summary>
   CloudEffectKind                                           CloudKind                                                    { get; }

   /// <summary>
   /// NotNull is a JetBrains annotation for static analysis only and adds no runtime check.
   /// </summary>
   [NotNull] IReadOnlyList<PositionOfCdArea>                 CloudOfPoints                                                { get; }

   /// <summary>
   /// Bottom, Top and Height give only the vertical extent; this interface declares no horizontal
   /// bounds.
   /// </summary>
   int                                                       BoundingBottom                                               { get; }

   int                                                       BoundingTop                                                  { get; }

   int                                                       BoundingHeight                                               { get; }

   IReadOnlyList<PositionOfCdArea>                           Graspers                                                     { get; }

   /// <summary>
   /// Each of the three setters takes a PositionOfCdArea without ref and returns nothing, so unlike
   /// IDrawing2 no result reports whether the grasper was taken.
   /// </summary>
   void                                                      SetStartGrasper                                              (PositionOfCdArea position);

   void                                                      SetMoveGrasper                                               (PositionOfCdArea position);

   void                                                      SetEndGrasper                                                (PositionOfCdArea position);

   void                                                      ResetAllGraspers                                             ();

   void                                                      Reset                                                        ();
}
