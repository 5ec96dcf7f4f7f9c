/*
 * Describes a grading view. Init binds it to an IShapeCollection, View supplies the WPF element to
 * host, and a set of ICommand properties selects the drawing tool. Other members build
 * stepping-info controls for a fabric piece, save the layout, refresh, and move or query positions
 * in the view by row and by needle or column.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.Data;

namespace Phx.Components.UI.IGksViews;

/// <summary>
/// Type.GUID reports this fixed value, so the interface keeps the same identity even if it is
/// renamed or moved to another namespace.
/// </summary>
[Guid("9A2BF789-6C4C-405E-901F-ACD1C4DBD0B4")]
public interface IGradingView : IHotKeyClient
{
    void Init (IShapeCollection shapeCollection);

    FrameworkElement View { get; }

    ICommand PointerDrawingToolCommand { get; }
    ICommand EraserDrawingToolCommand { get; }

    ICommand NewHorizontalDimensionDrawingToolCommand { get; }

    ICommand NewVerticalDimensionDrawingToolCommand { get; }

    /// <summary>
    /// The control-dimension tools and the join tools are exposed as one command each, while
    /// DrawingToolKind splits these tools into separate _GKS and _NLS entries.
    /// </summary>
    ICommand NewVerticalControlDimensionDrawingToolCommand { get; }

    ICommand NewHorizontalControlDimensionDrawingToolCommand { get; }

    ICommand NewSymmetricalEndPointDrawingToolCommand { get; }

    ICommand NewAsymmetricalEndPointDrawingToolCommand { get; }

    ICommand NewSymmetricalMarkPointDrawingToolCommand { get; }

    ICommand NewAsymmetricalMarkPointDrawingToolCommand { get; }

    ICommand MakeAsymmetricalDrawingToolCommand { get; }

    ICommand MakeSymmetricalDrawingToolCommand { get; }

    ICommand MirrorPointsVerticalOnOriginAxisDrawingToolCommand { get; }
    ICommand MirrorPointsHorizontalOnAnyPointAxisDrawingToolCommand { get; }
    ICommand MirrorPointsVerticalOnAnyPointAxisDrawingToolCommand { get; }

    ICommand JoinPointsHorizontalDrawingToolCommand { get; }
    ICommand JoinPointsVerticalDrawingToolCommand { get; }
    ICommand RemoveJoinOfPointsDrawingToolCommand { get; }

    ICommand CombineFabricPiecesDrawingToolCommand { get; }

    ICommand CopyPropertiesDrawingToolCommand { get; }

    ICommand CopyDimensionDrawingToolCommand { get; }

    ICommand NewKnittingRangeDrawingToolCommand { get; }

    ICommand RefreshCommand { get; }

    /// <summary>
    /// The selected knitting range is identified by a Key16 and can be both read and set.
    /// </summary>
    Key16 SelectedKnittingRangeKey { get; set; }

    /// <summary>
    /// Five builders each take a fabric piece's table item view model and return a FrameworkElement
    /// for one part of the active size's stepping info: contour, start, knitting range, free shape
    /// marks or summary.
    /// </summary>
    FrameworkElement GetSteppingInfoActiveSizeContourControl (ITableItemFabricPieceViewModel tableItemFabricPieceViewModel);

    FrameworkElement GetSteppingInfoActiveSizeStartControl (ITableItemFabricPieceViewModel tableItemFabricPieceViewModel);

    FrameworkElement GetSteppingInfoActiveSizeKnittingRangeControl (ITableItemFabricPieceViewModel tableItemFabricPieceViewModel);

    FrameworkElement GetSteppingInfoActiveSizeFreeShapeMarksControl (ITableItemFabricPieceViewModel tableItemFabricPieceViewModel);

    FrameworkElement GetSteppingInfoActiveSizeSummaryControl (ITableItemFabricPieceViewModel tableItemFabricPieceViewModel);

    void SaveLayout ();
    /// <summary>
    /// CenterView and IsPositionVisible take the row first and the needle second, while
    /// SyncMousePosition and GetMouseOverStatePosition put the column first. Rows are uint and
    /// needle or column indexes are int, so most swapped arguments fail to compile.
    /// </summary>
    void CenterView (uint rowId, int needleIndex);
    void SyncMousePosition (int columnIndex, uint rowId);
    /// <summary>
    /// As out parameters, columnIndex and rowId must be assigned by any implementation on every
    /// return, including one that returns false.
    /// </summary>
    bool GetMouseOverStatePosition (out int columnIndex, out uint rowId);
    bool IsPositionVisible (uint rowId, int needleIndex);
}
