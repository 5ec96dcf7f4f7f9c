/*
 * Options of the needle insert tool, matching the InsertNeedles_ entries 36 to 39 of
 * Drawing2PropertyKind, plus HorizontalStateOffset, which has no such entry.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Native.Drawing;

[Guid("8CB5A402-1A97-4C21-8B75-C19282FE4958")]
public interface IDrawing2InsertNeedles : IDrawing2
{
   /// <summary>
   /// A flags enum, so NeedleData | ControlData (3) selects both kinds of data.
   /// </summary>
   CopyModeKind                                              CopyMode                                                     { get; set; }

   InsertModeKind                                            InsertMode                                                   { get; set; }

   /// <summary>
   /// A ushort, so the count runs from 0 to 65535 and cannot be negative.
   /// </summary>
   ushort                                                    InsertCount                                                  { get; set; }

   InsertDirectionHorizontalKind                             InsertDirection                                              { get; set; }

   int                                                       HorizontalStateOffset                                        { get; set; }
}
