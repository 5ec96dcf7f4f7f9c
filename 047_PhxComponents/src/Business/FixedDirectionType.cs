namespace Phx.Components.Business
{
    /// <summary>
    /// Has no Flags attribute, yet Both is 3, which numerically equals Horizontal | Vertical.
    /// </summary>
    public enum FixedDirectionType
    {
        None,
        Horizontal,
        Vertical,
        Both,

        /// <summary>May move freely: the GKS pointer tool shows the move cursor and moves by the whole delta.</summary>
        All,
        /// <summary>
        /// Row movement only: the raster shape move keeps the delta's Y (X set to 0), the raster
        /// shape pointer tool shows the vertical move cursor (as Rows), the raster single shape
        /// pointer tool the horizontal one.
        /// </summary>
        Row,
        /// <summary>
        /// Column movement only: the raster shape move keeps the delta's X (Y set to 0), the raster
        /// shape pointer tool shows the horizontal move cursor (as Columns), the raster single shape
        /// pointer tool the vertical one.
        /// </summary>
        Column,
        /// <summary>May move in rows and columns: the raster shape move leaves the delta as it is.</summary>
        Diagonal,
        /// <summary>Fixed in X: an additional shape element with a point fixed in X (or a vertical dependency on the base origin).</summary>
        X,
        /// <summary>Fixed in Y: an additional shape element with a point fixed in Y (or a horizontal dependency on the base origin).</summary>
        Y,
        /// <summary>Fixed in X and Y: a locked or grouped additional shape element, or one with a point fixed in both.</summary>
        Xy,
        /// <summary>Moves horizontally only: the raster single shape move sets the delta's Y to 0.</summary>
        FixedHorizontalOnly,
        /// <summary>Moves vertically only: the raster single shape move sets the delta's X to 0.</summary>
        FixedVerticalOnly,
        /// <summary>May not move: the raster single shape move drops the delta.</summary>
        FixedNone,
        /// <summary>Moves in both directions: the raster single shape move leaves the delta as it is.</summary>
        FixedHorizontalVertical,
        /// <summary>Moving is bound to the left edge direction (the line dependent shape marks).</summary>
        LeftEdge,
        /// <summary>A grading point at a fixed position: the line shape view leaves such points out of the selection it moves.</summary>
        FixedPosition,
        /// <summary>The fixed direction of a background image view model (set once when it is built).</summary>
        NlsFixedDirectionType,

        // The aliases stand after the appended members, so these keep their own values.
        /// <summary>Fixed in both axes (the GKS grading points' name of Both).</summary>
        FullFixed = Both,
        /// <summary>Fixed (the GKS moveable visuals' name of Both: IsMovingFixed tests it).</summary>
        Fixed = Both,
        /// <summary>Fixed hard (the active additional shape element's name of Both: IsMovingFixed tests it).</summary>
        FixedHard = Both,
        /// <summary>Fixed in the horizontal direction (the GKS grading points' name of Horizontal).</summary>
        HorizontalFixed = Horizontal,
        /// <summary>Fixed in the vertical direction (the GKS grading points' name of Vertical).</summary>
        VerticalFixed = Vertical,
        /// <summary>Not fixed (the GKS grading points' name of None).</summary>
        Free = None,
        /// <summary>Not fixed (the GKS tool tips' name of None: no fixed direction line is shown).</summary>
        Non = None,

        /// <summary>Row movement only (the raster shape pointer tool's name of Row).</summary>
        Rows = Row,
        /// <summary>Column movement only (the raster shape pointer tool's name of Column).</summary>
        Columns = Column
    }
}
