/*
 * Options of the move tool, matching the Move_ entries 44 to 52 of Drawing2PropertyKind.
 * IsShowRacking has no Move_ entry. The Guid attribute fixes its COM identity.
 */
using System;
using System.Runtime.InteropServices;
using Phx.Components.Data;

namespace Phx.Components.Native.Drawing;

[Guid("E1479F91-EB7D-49DA-9153-AF6488632CC2")]
public interface IDrawing2Move : IDrawing2
{
   Position<int>                                      DestinationPosition                                          { get; set; }

   Position<int>                                      SourcePosition                                               { get; set; }

   /// <summary>
   /// Get-only: the implementation supplies the source size, while callers set the source and
   /// destination positions.
   /// </summary>
   Dimension<int>                                     SourceDimension                                              { get; }

   MoveModeKind                                       MoveMode                                                     { get; set; }

   bool                                               DoClearSource                                                { get; set; }

   /// <summary>
   /// The range is held twice, once for the user interface and once for the calculation, each with
   /// its own enum.
   /// </summary>
   MoveRangeKindUi                                    MoveRangeUi                                                  { get; set; }

   MoveRangeKindCalculation                           MoveRangeCalculation                                         { get; set; }

   Position<int>[]                                    CloudOfPointsToMove                                          { get; set; }

   bool                                               IsMovingOnlyFormData                                         { get; set; }

   bool IsShowRacking                                                                                              { get; set; }
}
