// ReSharper disable InconsistentNaming

namespace Phx.Components.Native.Drawing;

#pragma warning disable CA1069
/// <summary>
/// Each value identifies one drawing property and is sent through DrawingPropertyChanged. The
/// values run without gaps from 0 to 199 and are grouped by tool, so a new entry must take an
/// unused number and existing numbers must not change. CA1069 is suppressed for this enum because
/// of duplicate values.
/// </summary>
public enum Drawing2PropertyKind
{
   // general drawing
   Drawing_DesignViewMode                                             =   0,
   /// <summary>
   /// The Drawing_ entries 0 to 17 belong to the general drawing. Later groups reuse similar names
   /// with a tool prefix, and each tool raises its own value.
   /// </summary>
   Drawing_ShowFormSymbolsMode                                        =   1,
   Drawing_WorkingMode                                                =   2,
   Drawing_ToolKind                                                   =   3,
   Drawing_CurrentActiveState                                         =   4,
   Drawing_CurrentFilter                                              =   5,
   Drawing_EdgingMode                                                 =   6,
   Drawing_KwLayerMode                                                =   7,
   Drawing_KwLayersOfDrawingElement                                   =   8,
   Drawing_KwLayerFilterSizeOfDrawingElement                          =   9,
   Drawing_KwLayerInfoOfFirstRowColumnOfDrawingElement                =  10,
   Drawing_Graspers                                                   =  11,
   Drawing_IsLastGrasperTheTemporaryGrasper                           =  12,
   Drawing_SizeOfDrawingElement                                       =  13,
   Drawing_HitPointsBoundingRectangle                                 =  14,
   Drawing_CountOfDrawingElements                                     =  15,
   Drawing_CountOfHitPoints                                           =  16,
   Drawing_VisibleControlDataKinds                                    =  17,

   // Drawing.Drawing2Filling
   Filling_BackgroundMode                                             =  18,
   Filling_IsGrowDiagonal                                             =  19,
   Filling_IsRegardRegionBorder                                       =  20,
   Filling_IsSearchBackgroundColor                                    =  21,
   Filling_HorizontalStateOffset                                      =  22,
   Filling_IsSearchInOutShape                                         =  23,
   Filling_IsSearchNeedleactionKe                                     =  24,
   Filling_IsSearchSelection                                          =  25,
   /// <summary>
   /// FillingLine has its own copy of each Filling option, so the two tools keep separate settings.
   /// </summary>
   FillingLine_BackgroundMode                                         =  26,
   FillingLine_IsSearchBackgroundColor                                =  27,
   FillingLine_IsSearchInOutShape                                     =  28,
   FillingLine_IsSearchNeedleactionKe                                 =  29,
   FillingLine_IsSearchSelection                                      =  30,
   FillingLine_IsRegardRegionBorder                                   =  31,
   FillingLine_SearchDirection                                        =  32,
   FillingLine_HorizontalStateOffset                                  =  33,
   /// <summary>
   /// The selection filler exposes only the state offset.
   /// </summary>
   FillingSelection_HorizontalStateOffset                             =  34,
   FillingSaR_FillingArea                                             =  35,

   // Drawing.Drawing2InsertDeleteNeedles
   InsertNeedles_CopyMode                                             =  36,
   InsertNeedles_InsertMode                                           =  37,
   InsertNeedles_InsertCount                                          =  38,
   InsertNeedles_InsertDirection                                      =  39,

   // Drawing.Drawing2InsertDeleteRows
   InsertRows_CopyMode                                                =  40,
   InsertRows_InsertMode                                              =  41,
   InsertRows_InsertCount                                             =  42,
   InsertRows_InsertDirection                                         =  43,

   // Drawing.Drawing2Move
   Move_DestinationPosition                                           =  44,
   Move_SourcePosition                                                =  45,
   Move_SourceDimension                                               =  46,
   Move_MoveMode                                                      =  47,
   Move_DoClearSource                                                 =  48,
   Move_MoveRangeUi                                                   =  49,
   Move_MoveRangeCalculation                                          =  50,
   Move_CloudOfPointsToMove                                           =  51,
   /// <summary>
   /// Only this move property carries a note saying it is forwarded to the gui.
   /// </summary>
   Move_IsMovingOnlyFormData                                          =  52,     // forwarded to gui

   // Drawing.Drawing2MultiCopy
   MultiCopy_StartPosition                                            =  53,
   MultiCopy_Offset                                                   =  54,
   MultiCopy_NumberOfCopies                                           =  55,
   MultiCopy_IsManualGrasperMoving                                    =  56,
   MultiCopy_IsInsertOutsideFormLeft                                  =  57,
   MultiCopy_IsInsertOutsideFormRight                                 =  58,

   // Drawing.Drawing2Rectangle
   Rectangle_IsFilled                                                 =  59,
   Rectangle_IsSquare                                                 =  60,
   Rectangle_ScaleFactorY                                             =  61,
   Rectangle_Thickness                                                =  62,
   Rectangle_Offset                                                   =  63,
   Rectangle_IsStartOnCenter                                          =  64,

   // Drawing.Drawing2Rotate
   Rotate_Angle                                                       =  65,
   Rotate_IsFixedAngle                                                =  66,
   Rotate_PositionOfRotatedElement                                    =  67,
   Rotate_SourcePosition                                              =  68,
   Rotate_SizeOfRotatedDrawingElement                                 =  69,

   // Drawing.Drawing2RotateSelection
   RotateSelection_Angle                                              =  70,
   RotateSelection_IsFixedAngle                                       =  71,
   RotateSelection_SourcePosition                                     =  72,
   RotateSelection_SelectionArea                                      =  73,

   // Drawing.Drawing2Scale
   Scale_IsKeepRatio                                                  =  74,
   Scale_PositionOfScaledElement                                      =  75,
   Scale_Offset                                                       =  76,
   Scale_ScaleFixPoint                                                =  77,
   Scale_ScaleXY                                                      =  78,
   Scale_SourcePosition                                               =  79,
   Scale_SizeOfScaledDrawingElement                                   =  80,

   // Drawing.Drawing2ScaleSelection
   ScaleSelection_IsKeepRatio                                         =  81,
   ScaleSelection_Offset                                              =  82,
   ScaleSelection_ScaleFixPoint                                       =  83,
   ScaleSelection_ScaleXY                                             =  84,
   ScaleSelection_SelectionArea                                       =  85,
   ScaleSelection_SourcePosition                                      =  86,

   // Drawing.Drawing2SuspendInsert
   SuspendInsert_SuspendingRowsCount                                  =  87,
   SuspendInsert_KnitRowsCount                                        =  88,
   SuspendInsert_AdditionalRowsCount                                  =  89,
   SuspendInsert_IsInsertToTop                                        =  90,
   SuspendInsert_PositionOfElementWithSuspend                         =  91,
   SuspendInsert_SizeOfDrawingElementWithSuspend                      =  92,
   SuspendInsert_SourcePosition                                       =  93,
   SuspendInsert_ScaleFixPoint                                        =  94,

   // Drawing.Drawing2Circle
   Circle_IsFilled                                                    =  95,
   Circle_IsCircle                                                    =  96,
   Circle_ScaleFactorY                                                =  97,
   Circle_Thickness                                                   =  98,
   Circle_Offset                                                      =  99,
   /// <summary>
   /// Circle_StartOn maps to IDrawing2Circle.StartOn.
   /// </summary>
   Circle_StartOn                                                     = 100,

   // Drawing.Drawing2Pencil
   Pencil_Thickness                                                   = 101,

   // Drawing.Drawing2Line
   Line_Dots                                                          = 102,
   Line_LineType                                                      = 103,
   Line_Spaces                                                        = 104,
   Line_ThicknessAdjustment                                           = 105,
   Line_Thickness                                                     = 106,
   Line_SteppingPresetX                                               = 107,
   Line_SteppingPresetY                                               = 108,
   Line_SteppingPresetModeX                                           = 109,
   Line_SteppingPresetModeY                                           = 110,
   /// <summary>
   /// Maps to IDrawing2Line.IsFirstHorizontalThenVertical and sets the step order when both X and Y
   /// stepping presets apply.
   /// </summary>
   Line_SteppingPreset_IsFirstHorizontalThenVertical                  = 111,

   // Drawing.Drawing2Polygon
   Polygon_Dots                                                       = 112,
   Polygon_LineType                                                   = 113,
   Polygon_Spaces                                                     = 114,
   Polygon_ThicknessAdjustment                                        = 115,
   Polygon_Thickness                                                  = 116,
   Polygon_IsFilled                                                   = 117,
   Polygon_IsClosed                                                   = 118,
   Polygon_SteppingPresetX                                            = 119,
   Polygon_SteppingPresetY                                            = 120,
   Polygon_SteppingPresetModeX                                        = 121,
   Polygon_SteppingPresetModeY                                        = 122,
   /// <summary>
   /// Polygon repeats the line options and adds the filled and closed flags.
   /// </summary>
   Polygon_SteppingPreset_IsFirstHorizontalThenVertical               = 123,

   // Drawing.Drawing2Spline
   Spline_Dots                                                        = 124,
   Spline_Spaces                                                      = 125,
   Spline_ThicknessAdjustment                                         = 126,
   Spline_Thickness                                                   = 127,
   Spline_IsFilled                                                    = 128,
   /// <summary>
   /// Spline has no line type and no stepping presets, unlike Line and Polygon.
   /// </summary>
   Spline_IsClosed                                                    = 129,

   // Drawing.Drawing2Text
   Text_FontSpecification                                             = 130,
   Text_FontTypeFace                                                  = 131,
   Text_FontSize                                                      = 132,
   Text_HorizontalTextAlignment                                       = 133,
   Text_StartOn                                                       = 134,
   Text_Text                                                          = 135,
   Text_IsDoublingWidth                                               = 136,
   Text_IsKeepAspectRatio                                             = 137,
   Text_Offset                                                        = 138,
   Text_UseDesiredHeight                                              = 139,
   Text_UseDesiredWidth                                               = 140,
   Text_DesiredHeight                                                 = 141,
   Text_DesiredWidth                                                  = 142,
   /// <summary>
   /// Result sizes are computed outputs, whereas Desired sizes are the input only when the matching
   /// Use flag is set.
   /// </summary>
   Text_ResultHeight                                                  = 143,
   Text_ResultWidth                                                   = 144,
   Text_ResultHeightWithoutRotation                                   = 145,
   Text_ResultWidthWithoutRotation                                    = 146,
   Text_Angle                                                         = 147,
   Text_IsConsiderStitchDensity                                       = 148,
   Text_StitchDensityItem                                             = 149,
   Text_PreviewPatternElement                                         = 150,
   Text_RenderMode                                                    = 151,

   // Drawing.Drawing2SprayCan
   SprayCan_IsConsiderSelectionForUi                                  = 152,
   SprayCan_Density1                                                  = 153,
   SprayCan_Density2                                                  = 154,
   SprayCan_GradientMode                                              = 155,
   SprayCan_Thickness                                                 = 156,
   /// <summary>
   /// SprayCan_IsConsiderSelectionForUi and SprayCan_ConsiderSelectionKindForCalculation are two
   /// separate entries, one for the ui and one for the calculation.
   /// </summary>
   SprayCan_ConsiderSelectionKindForCalculation                       = 157,
      

   //  Drawing2CdArea: Properties from Drawing base class,
   //  which are not part of the general drawing property enum yet
   DrawingCdArea_CurrentActiveState                                   = 158,
   DrawingCdArea_CurrentFilter                                        = 159,
   DrawingCdArea_VisibleControlDataKinds                              = 160,
   DrawingCdArea_SizeOfDrawingElement                                 = 161,
   DrawingCdArea_WorkingMode                                          = 162,
   DrawingCdArea_ToolKind                                             = 163,

   //  Drawing2CdAreaBase: Properties from Drawing2CdAreaBase class
   DrawingCdArea_CloudKind                                            = 164,               // gui
   /// <summary>
   /// Bottom, top and height describe the vertical extent of the cloud over rows in the control
   /// data area.
   /// </summary>
   DrawingCdArea_BoundingBottom                                       = 165,
   DrawingCdArea_BoundingTop                                          = 166,               // used by modifierBase; not gui
   DrawingCdArea_BoundingHeight                                       = 167,               // used by modifierBase; not gui
   DrawingCdArea_Graspers                                             = 168,

   //  Drawing2CdAreaBase: Properties which already exist in Drawing, but should be overridden in Drawing2CdAreaBase
   DrawingCdArea_KwLayerMode                                          = 169,
   DrawingCdArea_KwLayersOfDrawingElement                             = 170,
   DrawingCdArea_KwLayerFilterSizeOfDrawingElement                    = 171,
   DrawingCdArea_KwLayerInfoOfFirstRowColumnOfDrawingElement          = 172,

   //  DrawingNdBarArea: Properties from Drawing base class,
   //  which are not part of the general drawing property enum yet
   DrawingNdBarArea_CurrentActiveState                                = 173,
   DrawingNdBarArea_CurrentFilter                                     = 174,
   DrawingNdBarArea_VisibleColumnDataKinds                            = 175,
   DrawingNdBarArea_SizeOfDrawingElement                              = 176,
   DrawingNdBarArea_WorkingMode                                       = 177,
   DrawingNdBarArea_ToolKind                                          = 178,

   //  Drawing2CdAreaBase: Properties from Drawing2CdAreaBase class (shared with the Drawing2CdAreaBase type)
   DrawingNdBarArea_CloudKind                                         = 179,                // gui
   /// <summary>
   /// Left, right and width are the horizontal counterparts of the control data area bounds 165 to
   /// 167.
   /// </summary>
   DrawingNdBarArea_BoundingLeft                                      = 180,
   DrawingNdBarArea_BoundingRight                                     = 181,                // used by modifierBase; not gui
   DrawingNdBarArea_BoundingWidth                                     = 182,                // used by modifierBase; not gui
   DrawingNdBarArea_Graspers                                          = 183,

   //  Drawing2CdAreaBase: Properties which already exist in Drawing, but should be overridden in Drawing2CdAreaBase (shared with the Drawing2CdAreaBase type)
   DrawingNdBarArea_KwLayerMode                                       = 184,
   DrawingNdBarArea_KwLayersOfDrawingElement                          = 185,
   DrawingNdBarArea_KwLayerFilterSizeOfDrawingElement                 = 186,
   DrawingNdBarArea_KwLayerInfoOfFirstRowColumnOfDrawingElement       = 187,
   /// <summary>Insert rows/needles: the ghost echo of the inserted rows or columns was switched on or off (cursor echo of the insert tools).</summary>
   DrawingShowGhosts                                                  = 188,
   /// <summary>The pattern elements of the drawing element changed (cursor echo update).</summary>
   PatternElements                                                    = 189,
   /// <summary>The pattern elements taken from the selection changed (cursor echo update).</summary>
   PatternElementsFromSelection                                       = 190,
   /// <summary>The origin index of the drawing element's pattern elements changed (cursor echo update).</summary>
   PatternElementsOriginIndex                                         = 191,
   /// <summary>The drawing element itself changed (cursor echo update).</summary>
   DrawingElement                                                     = 192,
   /// <summary>The index of the grasper in use changed; the nd area hit points are not recreated.</summary>
   GrasperIndex                                                       = 193,
   /// <summary>The data separation drawing changed; the nd area hit points are not recreated.</summary>
   DataSeparationDrawingViewModel                                     = 194,
   /// <summary>The adjacent state of the drawing changed; the nd area hit points are not recreated.</summary>
   AdjacentState                                                      = 195,
   /// <summary>The broken needle echo was switched; the nd area hit points are not recreated.</summary>
   HasBrokenNeedleEcho                                                = 196,
   /// <summary>The inactive mode of the drawing changed; the global status visualizer follows it.</summary>
   InactiveMode                                                       = 197,
   /// <summary>The repetition element data changed; the view-dependent tool properties and the echo attributes are renewed.</summary>
   RepetitionElementData                                              = 198,
   /// <summary>The cloud of points of the needle bar area drawing changed; the cursor echo visibility is renewed.</summary>
   NdBarCloudOfPoints                                                 = 199,
}
