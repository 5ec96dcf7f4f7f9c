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
