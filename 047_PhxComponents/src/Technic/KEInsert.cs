using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic;

/// <summary>
/// Insert-Procedure for Kefas
/// </summary>
internal partial class KEInsert : IKEInsert
{
    /// <summary>
    /// Rows are only ever added to this list, never replaced; the same instance is handed out by
    /// InsertedRowList, so callers that keep that reference see every later addition.
    /// </summary>
    private readonly List<Phx.Components.Data.PatternData.State.IRowData> insertedRowList = new();

    private List<List<Phx.Components.Technic.RowInfoData>> keRowInfoData;
    private List<List<Phx.Components.Technic.RowInfoData>> destRowInfoData;
    private HashSet<Phx.Components.Data.PatternData.State.IRowData> protectedDestinationRows;

    private bool destIsKA;
    private bool useSrcColorOnEmpty;
    private bool hasWriteXYSrcOffsetData;
    private bool hasIgnoreTypeOrder;
    private bool hasIgnoreEmptyRowsForRowComparison;
    private bool hasIgnoreTransparentAreaForRowComparison;

    /// <summary>
    /// Starts as true, so control data is inserted unless a caller turns DoInsertControlData off.
    /// </summary>
    private bool insertControlData = true;
    /// <summary>
    /// Starts as true, and no member shown here changes it.
    /// </summary>
    private bool isAlignmentDesignColor = true;

    /// <summary>
    /// -1 means no lower border row has been given; a real row uid has to be set through
    /// LowerBorderRowUid to take effect.
    /// </summary>
    private int lowerBorderRowUid = -1;
    /// <summary>
    /// -1 means no upper border row has been given, in the same way as the lower border.
    /// </summary>
    private int upperBorderRowUid = -1;

    private Phx.Components.Data.PatternData.State.ControlDataKind[] cDK;

    /// <summary>
    /// Resolved once per KEInsert through the dependency injection factory when the object is
    /// constructed, not on each use.
    /// </summary>
    private IKENeedleDataUsed ikNdUsed = DependencyInjectionFactory.GetInstance<IKENeedleDataUsed>();
    /// <summary>
    /// Snapshot of every ControlDataKind value, in the order Enum.GetValues returns them (ascending
    /// by underlying value), taken once per instance so it never changes during an insert.
    /// </summary>
    private Phx.Components.Data.PatternData.State.ControlDataKind[] controlDataKindsAll = (ControlDataKind[])Enum.GetValues(typeof(ControlDataKind));
    /// <summary>
    /// Snapshot of every NeedleDataKind value, in ascending order of underlying value, taken once
    /// per instance.
    /// </summary>
    private Phx.Components.Data.PatternData.State.NeedleDataKind[] needleDataKindsAll = (NeedleDataKind[])Enum.GetValues(typeof(NeedleDataKind));

    /// <summary>
    /// Only the back and front KE transparency edge kinds belong to this base set; both faces are
    /// listed so neither side is left out.
    /// </summary>
    private Phx.Components.Data.PatternData.State.NeedleDataKind[] needleDataKindCopyBase = { /* other version: NeedleDataKind.BackKeTransparencyEdge, NeedleDataKind.FrontKeTransparencyEdge */ };

    private Phx.Components.Data.PatternData.State.IRowData referenceRowDest;
    private Phx.Components.Data.PatternData.State.IRowData referenceRowSrc;

    private Phx.Components.Data.PatternData.State.KwLayer[] globalKwLayerArray;

    /// <summary>
    /// Color and every stitch length start as null, which leaves each of them unset until a caller
    /// assigns a value; transparency starts off.
    /// </summary>
    public KEInsert()
    {
        this.Color = null;
        this.StitchLengthFront = null;
        this.StitchLengthRear = null;
        this.StitchLengthSecondFront = null;
        this.StitchLengthSecondRear = null;
        // The other flags and numeric settings keep their type defaults: false, 0, or null.
        this.UseTransparency = false;
    }

    /// <summary>
    /// Gets or sets the front or rear color used for every inserted knitting row in a range of rows in the lower or upper loops.
    /// </summary>
    /// <remarks>
    /// If the Value is a index to a place of the terminal need color rotation bag or NULL.
    /// </remarks>
    public Phx.Components.Data.Key16? Color { get; set; }

    /// <summary>
    /// Gets or sets the free assignable color used for every inserted knitting row in a range of rows in the lower or upper loops.
    /// </summary>
    /// <remarks>
    /// If the Value is a index to a place of the terminal need color rotation bag or Null.
    /// </remarks>
    public Phx.Components.Data.Key16? YCColor { get; set; }

    /// <summary>
    /// Gets or sets the front  stitch length used for every inserted knitting row in a range of rows in the lower or upper loops.
    /// </summary>
    /// <remarks>
    /// If the Value is a index to a place of the terminal need stitch length bag or NULL.
    /// </remarks>
    public Phx.Components.Data.Key16? StitchLengthFront { get; set; }

    /// <summary>
    /// Gets or sets the rear stitch length used for every inserted knitting row in a range of rows in the lower or upper loops.
    /// </summary>
    /// <remarks>
    /// If the Value is a index to a place of the terminal need stitch length bag or NULL.
    /// </remarks>
    public Phx.Components.Data.Key16? StitchLengthRear { get; set; }

    /// <summary>
    /// Gets or sets the second front stitch length used for every inserted knitting row in a range of rows in the lower or upper loops.
    /// </summary>
    /// <remarks>
    /// If the Value is a index to a place of the terminal need stitch length bag or NULL.
    /// </remarks>
    public Phx.Components.Data.Key16? StitchLengthSecondFront { get; set; }

    /// <summary>
    /// Gets or sets the second rear stitch length used for every inserted knitting row in a range of rows in the lower or upper loops.
    /// </summary>
    /// <remarks>
    /// If the Value is a index to a place of the terminal need stitch length bag or NULL.
    /// </remarks>
    public Phx.Components.Data.Key16? StitchLengthSecondRear { get; set; }

    /// <summary>
    /// Gets or sets the flag for the Shape control flag used for every inserted knitting row in a range of rows in the lower or upper loops.
    /// </summary>
    public Phx.Components.Data.PatternData.FormFlags? ShapeFlag { get; set; }

    /// <summary>
    /// Gets or sets the flag for the Shape control flag L1 used for every inserted knitting row in a range of rows in the lower or upper loops.
    /// </summary>
    public Phx.Components.Data.PatternData.FormFlags? ShapeFlagL1 { get; set; }

    /// <summary>
    /// Gets the inserted patternrows.
    /// </summary>
    public IList<Phx.Components.Data.PatternData.State.IRowData> InsertedRowList
    {
        // Returns the live backing list rather than a copy, so whatever a caller adds or removes
        // through it changes this instance's result.
        get
        {
            return this.insertedRowList;
        }
    }

    /// <summary>
    /// Gets or sets the protected destination rows.
    /// </summary>
    /// <value>The protected destination rows.</value>
    public HashSet<Phx.Components.Data.PatternData.State.IRowData> ProtectedDestinationRows
    {
        // Holds null until a caller assigns a set; the constructor never creates one, so readers
        // have to allow for null.
        get
        {
            return this.protectedDestinationRows;
        }

        set
        {
            // The assigned set is stored by reference, so later changes the caller makes to it are
            // seen here.
            this.protectedDestinationRows = value;
        }
    }

    /// <summary>
    /// Gets or sets the fixed vertical increment between rows
    /// 0 is the default value and creates no vertical increment.
    /// </summary>
    public int OffsetMultipleInsert
    {
        // 0 is the default and means no vertical step between inserted copies; for example, a
        // value of 4 puts each further copy four rows higher.
        get;

        set;
    }

    /// <summary>
    /// Gets or sets the priority list fo the needle data used to place the insert data base on it
    /// 0 ... nothing set
    /// 1 ... ke
    /// 2 ... pattern
    /// If the last value is only set the rest must be set also.
    /// </summary>
    public int RackingPriority
    {
        // Uses the coding in the summary: 0 for nothing set, 1 for ke and 2 for pattern. The value
        // is stored as given and is not checked here.
        get;

        set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether the code should insert control data on injection. Default is true.
    /// </summary>
    public bool DoInsertControlData
    {
        get
        {
            return this.insertControlData;
        }

        set
        {
            this.insertControlData = value;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether is relative racking.
    /// </summary>
    public bool IsRelativeRacking
    {
        get;

        set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether is ke racking.
    /// </summary>
    public bool IsKeRacking
    {
        get;

        set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether is KW mode.
    /// </summary>
    public bool IsKwMode
    {
        get;

        set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether is technic mode.
    /// </summary>
    public bool IsTechnicMode
    {
        get;

        set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether is color alignment.
    /// </summary>
    public bool IsColorAlignment
    {
        get;

        set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether AutoCorrectionSourceRowAndNeedle is on.
    /// </summary>
    public bool IsAutoCorrectionSourceRowAndNeedle
    {
        get;

        set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether If any of the source rows has a reference block, on dest side (always KE if any DEST row has ke)
    /// For some cases functions need to offset the copp data, For instance the kokak alignment.
    /// </summary>
    public bool HasKeAnyReferenceRow
    {
        get;

        set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether it should not overwrite already existing patternrows with the new one.
    /// </summary>
    public bool HasNotOverWriteAdditionalRows
    {
        get;

        set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether should handle the copy data as pattern element, e.g. the transparem ce top and bottom get the used area
    /// as a transparency area.
    /// </summary>
    public bool HasHandleSourceAsPatternElement
    {
        get;

        set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether Use Transparency
    /// sets the transparency on the inserted rows the if set.
    /// </summary>
    public bool UseTransparency
    {
        get;

        set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether Use the src color to write if the src color is empty instead use src color.
    /// </summary>
    public bool UseSrcColorOnEmpty
    {
        get
        {
            return this.useSrcColorOnEmpty;
        }

        set
        {
            this.useSrcColorOnEmpty = value;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether probably the types are not in the right order.
    /// </summary>
    public bool HasIgnoreTypeOrder
    {
        get
        {
            return this.hasIgnoreTypeOrder;
        }

        set
        {
            this.hasIgnoreTypeOrder = value;
        }
    }
    
    /// <summary>
    /// Gets or sets a value indicating whether exclude empty rows from the row comparison
    /// Example: Node intarsia shift levin, exclude the top empty rows from the row comparison to have the correct results.
    /// </summary>
    public bool HasIgnoreEmptyRowsForRowComparison
    {
        get
        {
            return this.hasIgnoreEmptyRowsForRowComparison;
        }

        set
        {
            this.hasIgnoreEmptyRowsForRowComparison = value;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether exclude transparent areas from the row comparison
    /// Example: Node AppliqueØ shift levin, exclude the transparent areas from the row comparison to have the correct results.
    /// </summary>
    public bool HasIgnoreTransparentAreaForRowComparison
    {
        get
        {
            return this.hasIgnoreTransparentAreaForRowComparison;
        }

        set
        {
            this.hasIgnoreTransparentAreaForRowComparison = value;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether XY Src offset data should be inserted only for XY needle data (not ND pattern).
    /// </summary>
    public bool HasWriteXYSrcOffsetData
    {
        get
        {
            return this.hasWriteXYSrcOffsetData;
        }

        set
        {
            this.hasWriteXYSrcOffsetData = value;
        }
    }
    
    /// <summary>
    /// Gets or sets the lower border row uid.
    /// </summary>
    /// <value>The lower border row uid.</value>
    public int LowerBorderRowUid
    {
        get
        {
            // Stays -1 until a caller assigns a row uid.
            return this.lowerBorderRowUid;
        }

        set
        {
            this.lowerBorderRowUid = value;
        }
    }

    /// <summary>
    /// Gets or sets the upper border row uid.
    /// </summary>
    /// <value>The upper border row uid.</value>
    public int UpperBorderRowUid
    {
        get
        {
            // Stays -1 until a caller assigns a row uid.
            return this.upperBorderRowUid;
        }

        set
        {
            this.upperBorderRowUid = value;
        }
    }

    /// <summary>
    /// Gets or sets the ReferenceRowDest.
    /// </summary>
    /// <value>The reference row dest.</value>
    public Phx.Components.Data.PatternData.State.IRowData ReferenceRowDest
    {
        get
        {
            // Holds null until a caller sets it; the constructor never assigns it.
            return this.referenceRowDest;
        }

        set
        {
            this.referenceRowDest = value;
        }
    }
    
    /// <summary>
    /// Gets or sets the ReferenceRowSrc.
    /// </summary>
    /// <value>The reference row src.</value>
    public Phx.Components.Data.PatternData.State.IRowData ReferenceRowSrc
    {
        get
        {
            // Holds null until a caller sets it; the constructor never assigns it.
            return this.referenceRowSrc;
        }

        set
        {
            this.referenceRowSrc = value;
        }
    }

}
