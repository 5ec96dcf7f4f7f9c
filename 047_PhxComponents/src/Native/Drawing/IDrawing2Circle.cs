/*
 * Options of the circle tool on top of IDrawing2, one property for each Circle_ entry of
 * Drawing2PropertyKind (95 to 100). The Guid attribute fixes the interface's COM identity, so
 * changing it makes it a different interface to COM clients.
 */
using System.Runtime.InteropServices;
using Phx.Components.Data;

namespace Phx.Components.Native.Drawing;

[Guid("91860EC1-1D94-4473-B7E5-F38883EE59C3")]
public interface IDrawing2Circle : IDrawing2
{
   bool                                                      IsFilled                                                     { get; set; }

   bool                                                      IsCircle                                                     { get; set; }

   /// <summary>
   /// A double, unlike the integer Thickness and Offset.
   /// </summary>
   double                                                    ScaleFactorY                                                 { get; set; }

   StartpointType                                            StartOn                                                      { get; set; }

   int                                                       Thickness                                                    { get; set; }

   Dimension<int>                                            Offset                                                       { get; set; }
}
