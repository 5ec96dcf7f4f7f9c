/*
 * Row counterpart of IDrawing2InsertNeedles, matching the InsertRows_ entries 40 to 43. It uses a
 * vertical direction kind and has no HorizontalStateOffset.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Native.Drawing;

[Guid("5A1C5AF0-998D-4F87-A049-1FEE124F9810")]
public interface IDrawing2InsertRows : IDrawing2
{
   CopyModeKind                                              CopyMode                                                     { get; set; }

   InsertModeKind                                            InsertMode                                                   { get; set; }

   /// <summary>
   /// A ushort, so the count runs from 0 to 65535.
   /// </summary>
   ushort                                                    InsertCount                                                  { get; set; }

   InsertDirectionVerticalKind                               InsertDirection                                              { get; set; }
}
