/*
 * Options of the manual filling tool: the fill region as an array of BitArray, a flag for drawing
 * with the selection, and two setters that take drawing element positions for areas and for insert
 * points.
 */
using System.Collections;
using System.Runtime.InteropServices;
using Phx.Components.Data;

namespace Phx.Components.Native.Drawing;

[Guid("656C8F0B-D1B6-4B1A-BC1F-DCECDE548348")]
public interface IDrawing2FillingManual : IDrawing2
{
   BitArray[]                                                FillingArea                                                  { get; set; }

   bool                                                      IsDrawingWithSelection                                       { get; set; }

   void                                                      SetDrawingElementsAreas                                      (Position<int>[] dePositions);

   void                                                      SetDrawingElementsInsertPoints                               (Position<int>[] dePositions);
}
