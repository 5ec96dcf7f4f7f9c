/*
 * Options of the line tool on top of IDrawing2, matching the Line_ entries 102 to 111 of
 * Drawing2PropertyKind. The Guid attribute fixes its COM identity.
 */
using System;
using System.Runtime.InteropServices;

namespace Phx.Components.Native.Drawing;

[Guid("0A608EC6-48BB-4525-A152-C3A8D589A8E5")]
public interface IDrawing2Line : IDrawing2
{
   int                                   Dots                                                                { get; set; }

   LineTypeKind                          LineType                                                            { get; set; }

   int                                   Spaces                                                              { get; set; }

   int                                   Thickness                                                           { get; set; }

   /// <summary>
   /// In Adjustment, CenteredOutward equals Centered (0), so once set the two cannot be told apart.
   /// </summary>
   Adjustment                            ThicknessAdjustment                                                 { get; set; }

   SteppingPresetKind                    SteppingPresetModeX                                                 { get; set; }

   SteppingPresetKind                    SteppingPresetModeY                                                 { get; set; }

   /// <summary>
   /// Both stepping presets are ushort values from 0 to 65535, each paired with a
   /// SteppingPresetKind mode for its axis.
   /// </summary>
   ushort                                SteppingPresetX                                                     { get; set; }

   ushort                                SteppingPresetY                                                     { get; set; }

   /// <summary>
   /// Matches Line_SteppingPreset_IsFirstHorizontalThenVertical in Drawing2PropertyKind.
   /// </summary>
   bool                                  IsFirstHorizontalThenVertical                                       { get; set; }

   /// <summary>
   /// The only method added to IDrawing2 here; the implementation builds the returned text.
   /// </summary>
   string                                GetScreenInfoText                                                   ();
}
