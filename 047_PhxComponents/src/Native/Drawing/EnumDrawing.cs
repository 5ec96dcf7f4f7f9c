namespace Phx.Components.Native.Drawing
{
    /// <summary>Insert drawing element is inserted horizontally.</summary>
    // ReSharper disable once InconsistentNaming
    public enum InsertDirectionHorizontalKind
    {
        /// <summary>The <see langword="CYC" /> is inserted from left to right.</summary>
        Left,

        /// <summary>The <see langword="CYC" /> is inserted from right to left.</summary>
        Right,
    }

    /// <summary>Insert drawing element is inserted vertically.</summary>
    // ReSharper disable once InconsistentNaming
    public enum InsertDirectionVerticalKind
    {
        /// <summary>The <see langword="CYC" /> is inserted from bottom to top.</summary>
        Above,

        /// <summary>The <see langword="CYC" /> is inserted from top to bottom.</summary>
        Below,
    }

    /// <summary>Defines what is inserted by an insert operation.</summary>
    public enum InsertModeKind
    {
        /// <summary>The drawing attributes are inserted.</summary>
        InsertDrawingAttributes,

        /// <summary>The content is duplicated.</summary>
        Duplicate,

        /// <summary>Empty content is inserted.</summary>
        Empty,
    }

    /// <summary>Defines the algorithm to use for inserting into middle columns.</summary>
    public enum MoveModeKind
    {
        /// <summary>Replaces the data</summary>
        Overwrite,

        /// <summary>Concerns <see langword="col-insert" /> or <see langword="row-insert" /> operations. This function moves down existing rows to insert new rows above.</summary>
        InsertAbove,

        /// <summary>Concerns <see langword="col-insert" /> or <see langword="row-insert" /> operations. This function moves up existing rows to insert new rows below.</summary>
        InsertBelow,

        /// <summary>Concerns <see langword="col-insert" /> operation. This function moves right existing rows to insert new columns from left.</summary>
        InsertRight,

        /// <summary>Concerns <see langword="col-insert" /> operation. This function moves down existing rows to insert new from right.</summary>
        InsertLeft,
        /// <summary>Move with insert: the moved rows are inserted after the row nearest the mouse (the mouse is closer to the next row).</summary>
        InsertRow,
        /// <summary>Move with insert: the moved rows are inserted at the index of the row nearest the mouse (the mouse is closer to the previous row).</summary>
        InsertRowToIndex,
        /// <summary>Move with insert: the moved columns are inserted after the column (segment end) nearest the mouse.</summary>
        InsertColumn,
        /// <summary>Move with insert: the moved columns are inserted at the index of the column (segment start) nearest the mouse.</summary>
        InsertColumnToIndex,
    }

    /// <summary>Enumeration for the calculation of the move range.</summary>
    public enum MoveRangeKindCalculation
    {
        /// <summary>Value for ND area cell (row and column).</summary>
        NdAreaCell,

        /// <summary>Value for row only.</summary>
        Row,

        /// <summary>Value for column only.</summary>
        Column,
        /// <summary>The moved range is given by closed needles: the move inserts rows.</summary>
        NeedlesClosed,
        /// <summary>A complex area (control data area): the control data area echo of the move is drawn for it.</summary>
        ComplexArea,
        /// <summary>A needle range area (needle bar area): the needle bar area echo of the move is drawn for it.</summary>
        NdRangeArea,
        /// <summary>A simple sequence range: the nd area echo of the move is drawn for it.</summary>
        SimpleSequenceRange,
        /// <summary>The range is given by the view model (search area echo of the CA/MA views).</summary>
        ViewModel,
    }

    /// <summary>Enumeration for selection move range in UI.</summary>
    public enum MoveRangeKindUi
    {
        /// <summary>No restriction on moving.</summary>
        None = 0,

        /// <summary>Allow moving a segment row only, i.e. cells not across rows.</summary>
        SegmentRow = 1,

        /// <summary>Restrict moving the selection only to a single cell.</summary>
        Cell = 2,
        /// <summary>Move the area of the same architecture (Shift widens it to the current one with the same architecture).</summary>
        AreaArchitecture = 3,
        /// <summary>Move the current range only.</summary>
        Current = 4,
        /// <summary>Move the current range together with the ranges of the same architecture (while Shift is held).</summary>
        CurrentWithSameArchitecture = 5,
    }

    /// <summary>An empty delegate to notify an UI.</summary>
    public delegate void NotifyDrawingText();

    /// <summary>Enumeration of the different types of <see langword="3d" /> rasters.</summary>
    public enum RasterType
    {
        /// <summary>Raster consisting only of 1 × 1 basic tile.</summary>
        OneTimesOne,

        /// <summary>Raster formed of substitution patterns, draw threads, and dragging threads.</summary>
        Knittingelement,
    }
}
