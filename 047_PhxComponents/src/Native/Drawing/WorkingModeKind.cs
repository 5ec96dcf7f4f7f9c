namespace Phx.Components.Native.Drawing
{
    /// <summary>Kind of differing cases <see langword="nd" />-bar-area has been filled.</summary>
    public enum WorkingModeKind
    {
        /// <summary>Idle mode.</summary>
        Idle,

        /// <summary>Raster mode between mouse down and mouse up.</summary>
        Active,

        /// <summary>Raster mode after mouse up until mouse down.</summary>
        Finalized,
        /// <summary>Raster mode of a cancelled action: the tool ends it without a grasper and without applying, and the pen starts a new stroke from it.</summary>
        CancelStateIsActive,

        /// <summary>Raster mode of the filling tools while a search selection is drawn; it is applied before the fill.</summary>
        DrawSearchSelection,

        /// <summary>Raster mode of the insert rows/columns/module tools in echo mode: a pending insert is applied before the next one starts.</summary>
        WithEcho,

        /// <summary>Raster mode of the insert rows/columns/module tools without echo: the insert starts right on the click.</summary>
        WithOutEcho,

        /// <summary>Raster mode of the move, uncovering and transform-move tools while they execute; the cursor echo is hidden.</summary>
        Execute,

        /// <summary>Raster mode of a selection drawing: the cursor echo and the view's state check treat it apart from drawing.</summary>
        Selection,

        /// <summary>Raster mode of an active vector symbol drawing whose parameters are applied before a copy.</summary>
        Symbol,

        /// <summary>Raster mode of an active vector shape drawing whose parameters are applied before a copy.</summary>
        Shape,

        /// <summary>Raster mode while hit points are moved: the global status visualizer is inactive.</summary>
        MovingWithHitpoints,

        /// <summary>Raster mode while a drawing is edited with its draw algorithm: the global status visualizer stays active.</summary>
        EditingWithDrawAlgorithm,

        /// <summary>Raster mode of the analysis: only here the suspend pattern element phenomenon honours the micro design flag.</summary>
        Analysis,

        /// <summary>Raster mode of the needle bar area showing knitting element data: the tooltip follows the mouse column.</summary>
        KeDataView,

        /// <summary>Raster mode of the control data area while a new line is drawn: the tooltip shows the drawing row range.</summary>
        NewLineDrawing,

        /// <summary>Raster mode with row 0 at the bottom: the mouse row of the hit point bounding rect is measured up from the host height.</summary>
        BottomUp,

        /// <summary>Raster mode without a pattern area: no hit point bounding rect is drawn; the value when no needle bar area drawing is active.</summary>
        NoPatternArea,

        /// <summary>Raster mode of an overview: the control data and needle bar area drawings are bound to the view's state and draw their echo.</summary>
        Overview,

        /// <summary>Raster mode of the move tool after an error: the pending hit point is applied before a new move starts.</summary>
        Error,

        /// <summary>Raster mode of a drawing that changes the values of a selection: the module view keeps it without drawing attributes.</summary>
        ChangeValues,

        /// <summary>Raster mode of a drawing that overwrites a selection: the module view keeps it without drawing attributes.</summary>
        OverwriteSelection,

        /// <summary>Raster mode of an executed overwrite: the echo destination and the circle tool visual are cleared.</summary>
        ExecuteOverwrite,

        /// <summary>Raster mode of a move that inserts instead of overwriting: the search area echo shows the source and the destination.</summary>
        InsertNotOverwrite,
    }
}
