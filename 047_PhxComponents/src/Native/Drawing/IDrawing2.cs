/*
 * Contract shared by the raster drawing tools; every tool interface in this document except
 * IDrawing2CdAreaBase derives from it and adds its own options. A caller places graspers, and the
 * implementation exposes the resulting hit points through CloudOfPoints, CountOfHitPoints and
 * HitPointsBoundingRectangle. Besides PropertyChanged from INotifyPropertyChanged, two events are
 * declared: DrawingPropertyChanged, whose argument is a Drawing2PropertyKind value, and
 * CloudOfPointsChanged. Instances are disposable through IDisposable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Native.Drawing;

public interface IDrawing2 : IDisposable, INotifyPropertyChanged, IKwDrawing2
{
   /// <summary>
   /// The returned object exposes IsEmpty and a raw pointer to the hit points through GetHitPoints,
   /// so reading the points needs an unsafe context.
   /// </summary>
   ICloudOfPointsInformation                       CloudOfPoints                                                               { get; }
   int                                             CountOfDrawingElements                                                      { get; }
   int                                             CountOfHitPoints                                                            { get; }
   IStateDataBase                                  CurrentActiveState                                                          { get; }
   IStateFilter                                    CurrentFilter                                                               { get; }
   /// <summary>
   /// Settable, unlike the state members above it; it takes a read-only list of the byte-backed
   /// RasterImageControlDataKind.
   /// </summary>
   IReadOnlyList<RasterImageControlDataKind>       VisibleControlDataKinds                                                     { get; set; }

   /// <summary>
   /// CurrentActiveState and CurrentFilter have no setters here, so these two overloads are how a
   /// caller changes them. The argument's static type picks the overload, so a bare null is
   /// ambiguous and does not compile; cast it to one of the two interfaces.
   /// </summary>
   void                                            SetCurrentActiveStateOrFilter                                               (IStateDataBase state);
   void                                            SetCurrentActiveStateOrFilter                                               (IStateFilter   state);
   // general properties
   RasterImageDesignViewMode                       DesignViewMode                                                              { get; set; }
   bool                                            ShowFormSymbolsMode                                                         { get; set; }
   WorkingModeKind                                 WorkingMode                                                                 { get; set; }
   DrawingToolKind                                 ToolKind                                                                    { get; set; }
   EdgingType                                      EdgingMode                                                                  { get; set; }
   /// <summary>
   /// The list is IReadOnlyList, so callers change graspers through the grasper methods below and
   /// not through the list itself.
   /// </summary>
   IReadOnlyList<Position<int>>                    Graspers                                                                    { get; }
   bool                                            HasFixedNumberOfGraspers                                                    { get; }
   Int32Rect                                       HitPointsBoundingRectangle                                                  { get; }
   bool                                            IsLastGrasperTheTemporaryGrasper                                            { get; set; }
   int                                             MaxGraspers                                                                 { get; }
   Dimension<int>                                  SizeOfDrawingElement                                                        { get; set; }

   // general methods
   bool                                            AddGrasper                                                                  (ref Position<int> position);
   void                                            AddGraspers                                                                 (IEnumerable<Position<int>> positions);
   /// <summary>
   /// AddGrasper, AddTemporaryGrasper and MoveGrasper take the position by ref, so an
   /// implementation may write a changed position back into the caller's variable; read it again
   /// after the call.
   /// </summary>
   bool                                            AddTemporaryGrasper                                                         (ref Position<int> position);

   /// <summary>
   /// BeginInit and EndInit are declared as a pair, named as in ISupportInitialize, which this
   /// interface does not inherit.
   /// </summary>
   void                                            BeginInit                                                                   ();

   bool                                            CanResetDefaultOptions                                                      ();

   event           EventHandler                    CloudOfPointsChanged;
   /// <summary>
   /// The argument is the Drawing2PropertyKind value itself, not an EventArgs subclass, so handlers
   /// switch on it directly.
   /// </summary>
   event           EventHandler<Drawing2PropertyKind>   DrawingPropertyChanged;
   void                                            EndInit                                                                     ();

   bool                                            MoveGrasper                                                                 (int grasperIndex, ref Position<int> position);
   /// <summary>
   /// Takes relative offsets for both axes, unlike MoveGrasper, which takes one grasper's index and
   /// a target position.
   /// </summary>
   bool                                            MoveHitSpansAndGraspers                                                     (int offsetX, int  offsetY);

   void                                            Reset                                                                       ();
   void                                            ResetAllGraspers                                                            ();

   void                                            ResetOptions                                                                ();
}
