namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Defines all table kinds which are supported by the table manager.
    /// </summary>
    [M1PlusImport]
    [EnumNativeExport(true)]
    public enum TableKind
    {
        /// <summary>
        /// The carriage speed table.
        /// </summary>
        CarriageSpeed = 1,

        /// <summary>
        /// The color table.
        /// </summary>
        Color = 2,

        /// <summary>
        /// The color parameter table.
        /// </summary>
        ColorParameter = 3,

        /// <summary>
        /// The cycle table.
        /// </summary>
        Cycle = 4,

        /// <summary>
        /// The platining color table.
        /// </summary>
        PlatingColor = 5,

        /// <summary>
        /// The racking correction table.
        /// </summary>
        RackingCorrection = 6,

        /// <summary>
        /// The reclaiming table.
        /// </summary>
        Reclaiming = 7,

        /// <summary>
        /// The stitchlength group table.
        /// </summary>
        StitchLengthGroup = 8,

        /// <summary>
        /// The stitch length table.
        /// </summary>
        StitchLength = 9,

        /// <summary>
        /// The second stitch length table.
        /// </summary>
        StitchLengthSecond = 10,

        /// <summary>
        /// The take down auxiliary table.
        /// </summary>
        TakeDownAuxiliary = 11,

        /// <summary>
        /// The take down main table.
        /// </summary>
        TakeDownMain = 12,

        /// <summary>
        /// The yci table.
        /// </summary>
        Yci = 13,

        /// <summary>
        /// The yc table.
        /// </summary>
        Yc = 14,

        /// <summary>
        /// The yc track table.
        /// </summary>
        YcTrack = 15,

        /// <summary>
        /// The ydi table.
        /// </summary>
        Ydi = 16,

        /// <summary>
        /// The ypi table.
        /// </summary>
        Ypi = 17,

        /// <summary>
        /// The shape line table.
        /// </summary>
        ShapeLine = 18,

        /// <summary>
        /// The shape mark table.
        /// </summary>
        ShapeMark = 19,

        /// <summary>
        /// The sintral print table.
        /// </summary>
        SintralPrint = 20,

        /// <summary>
        /// The row range mark table.
        /// </summary>
        RowRangeMark = 21,

        /// <summary>
        /// The multi system color table.
        /// </summary>
        MultiSystemColor = 22,

        /// <summary>
        /// The row sintral function call table.
        /// </summary>
        RowSintralFunctionCall = 23,

        /// <summary>
        /// The global sintral function call table.
        /// </summary>
        GlobalSintralFunctionCall = 24,

        /// <summary>
        /// Measurement table.
        /// </summary>
        Measurement2 = 25,

        /// <summary>
        /// Formula table.
        /// </summary>
        Formula = 26,

        /// <summary>
        /// Dimensioning table.
        /// </summary>
        Dimensioning = 27,

        /// <summary>
        /// Fabric piece table.
        /// </summary>
        FabricPiece = 28,

        /// <summary>
        /// Grading point table.
        /// </summary>
        GradingPoint = 29,

        /// <summary>
        /// Grading point grouping table.
        /// </summary>
        GradingPointGrouping = 30,

        /// <summary>
        /// StitchDensity table.
        /// </summary>
        StitchDensity = 31,

        /// <summary>
        /// Control orientation of dimension table.
        /// </summary>
        ControlDimensioning = 32,

        /// <summary>
        /// Knitting range type table.
        /// </summary>
        KnittingRangeType = 33,

        /// <summary>
        /// Yarn table.
        /// </summary>
        Yarn = 34,

        /// <summary>
        /// Define to which color yarn is assigned.
        /// </summary>
        YarnToColorAssignment = 35,

        /// <summary>
        /// background images table.
        /// </summary>
        BackgroundImages = 36,

        /// <summary>
        /// Jacquard instructions table.
        /// </summary>
        Jacquard = 37,

        /// <summary>
        /// Yarn measure wheel Table.
        /// </summary>
        YarnMeasureWheel = 38,

        /// <summary>
        /// Plating yarn carriers Table.
        /// </summary>
        PlatingYarnCarrier = 39,

        /// <summary>
        /// Converter from Yarn and flags to plating key.
        /// </summary>
        MultiSystemYarnCarrier = 40,

        /// <summary>
        /// Presser foot correction table.
        /// </summary>
        PresserFootCorrection = 42,

        /// <summary>
        /// Yarn feeding table.
        /// </summary>
        YarnFeeding = 43,

        /// <summary>
        /// Single pattern group table.
        /// </summary>
        SinglePatternGroups = 44,

        /// <summary>
        /// Color combination table.
        /// </summary>
        ColorCombination = 45,

        /// <summary>
        /// Color schema table.
        /// </summary>
        ColorSchema = 46,

        /// <summary>
        /// Fournisseur Index table.
        /// </summary>
        FournisseurIndex = 47,

        /// <summary>
        /// SFO table.
        /// </summary>
        Sfo = 48,

        /// <summary>
        /// Auxiliary data for SFO user interface.
        /// </summary>
        SfoInit = 49,

        /// <summary>
        /// Fournisseur Index groups table.
        /// </summary>
        FournisseurGroups = 50,

        /// <summary>
        /// Form border table.
        /// </summary>
        FormBorderColor = 51,

        /// <summary>
        /// Form mark table.
        /// </summary>
        FormMarks = 52,


        /// <summary>
        /// The yarn measure manually.
        /// </summary>
        YarnMeasureNp = 53,

        /// <summary>
        /// The technic color schema.
        /// </summary>
        TechnicColor = 54,

        /// <summary>
        /// The form pieces.
        /// </summary>
        FormPiece = 55,

        /// <summary>
        /// The needle bed distance.
        /// </summary>
        NeedleBedDistance = 56,

        /// <summary>
        /// The yc level indexing.
        /// </summary>
        Ycli = 57,

        /// <summary>
        /// The column cycles.
        /// </summary>
        ColumnCycle = 58,
    }
}
