/*
 * Options of the filling tool on top of IDrawing2, matching the Filling_ entries 18 to 25 of
 * Drawing2PropertyKind. IsRackingMode has no Filling_ entry. The Guid attribute fixes the COM
 * identity.
 */
using System.Runtime.InteropServices;
// ReSharper disable InconsistentNaming

namespace Phx.Components.Native.Drawing;

[Guid("A93F886F-8CDA-4721-B159-76CB919577EE")]
public interface IDrawing2Filling : IDrawing2
{
   /// <summary>
   /// The low hex digit picks the background kind and the 0x10 bit adds the border color; for
   /// example, YarnColorWithBorderColor is 0x01 | 0x10 = 0x11.
   /// </summary>
   DisplayBackgroundType                                     BackgroundMode                                               { get; set; }

   bool                                                      IsGrowDiagonal                                               { get; set; }

   bool                                                      IsSearchBackgroundColor                                      { get; set; }

   bool                                                      IsSearchInOutShape                                           { get; set; }

   bool                                                      IsSearchNeedleactionKe                                       { get; set; }

   bool                                                      IsSearchSelection                                            { get; set; }

   bool                                                      IsRegardRegionBorder                                         { get; set; }

   int                                                       HorizontalStateOffset                                        { get; set; }

   bool                                                      IsRackingMode                                                { get; set; }
}
