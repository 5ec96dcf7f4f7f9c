/*
 * Options of the line filling tool: the filling option set without IsGrowDiagonal, plus
 * SearchDirection, matching the FillingLine_ entries 26 to 33 of Drawing2PropertyKind.
 * IsRackingMode has no FillingLine_ entry. The Guid attribute fixes the COM identity.
 */
using System.Runtime.InteropServices;
using Phx.Components.Business;
// ReSharper disable InconsistentNaming

namespace Phx.Components.Native.Drawing;

[Guid("B3371A9B-D9FC-4E89-90B3-48566AABA839")]
public interface IDrawing2FillingLine : IDrawing2
{
   DisplayBackgroundType                                     BackgroundMode                                               { get; set; }

   bool                                                      IsSearchBackgroundColor                                      { get; set; }

   bool                                                      IsSearchInOutShape                                           { get; set; }

   bool                                                      IsSearchNeedleactionKe                                       { get; set; }

   bool                                                      IsSearchSelection                                            { get; set; }

   bool                                                      IsRegardRegionBorder                                         { get; set; }

   /// <summary>
   /// The only member here whose type comes from Phx.Components.Business.
   /// </summary>
   SearchDirectionType                                       SearchDirection                                              { get; set; }

   int                                                       HorizontalStateOffset                                        { get; set; }

   bool                                                      IsRackingMode                                                { get; set; }
}
