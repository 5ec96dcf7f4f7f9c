/*
 * Defines plain and flag enumerations for technical processing: needle actions and beds, racking,
 * carriage directions, span and color flags, and result codes. Three of them end in a member that
 * equals the count of the members before it, and two flag sets plus the needle action enum are
 * byte-backed.
 */
using System;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Flags combine by bitwise OR, e.g. KnitThroughNeckLeft | Separation gives 1 + 4 = 5;
    /// HasFlag(Undefined) is true for any value because Undefined is 0.
    /// </summary>
    [Flags]
    public enum AttribShapeFlags : byte
    {
        Undefined = 0,
        KnitThroughNeckLeft = 1,
        KnitThroughNeckRight = 2,
        Separation = 4,
    }

    [Flags]
    public enum AttributeInsideSpansWithinOutside : byte
    {
        Undefined = 0,
        InsideSpansWithinOutsideV = 1,
        InsideSpansWithinOutsideH = 2,
    }

    // ReSharper disable InconsistentNaming
    public enum CYCCarriageDirection
    {
        /// <summary>
        /// Here 0 means to the left, while in CarriageDir 0 is undefined and left-to-right is 1;
        /// convert between these direction enums by mapping members, not by casting the numbers.
        /// </summary>
        CD_ToTheLeft = 0,
        CD_ToTheRight = 1,
    }

    public enum CYCNeedleAction : byte
    {
        Nichts = 0,
        Masche = 1,
        Fang = 2,
        GebenNachHinten = 3,
        GebenNachVorne = 4,
        GebenAufZusatzHinten = 5,
        GebenAufZusatzVorne = 6,
        GebenNachHintenVonZusatz = 7,
        GebenNachVorneVonZusatz = 8,
        GebenSplitNachHinten = 9,
        GebenSplitNachVorne = 10,
        Abwerfen = 11,
        Kullieren = 12,
        Flottung = 13,
        NotSunkenTuck = 14,
        NotSunkenStitch = 15,
        /// <summary>
        /// Equals the number of actions before it (0 through 15), so it works as an array length or
        /// loop bound; an action added in front must raise it.
        /// </summary>
        NumNAs = 16,
    }

    internal enum CYCNeedleBed
    {
        NB_Front = 0,
        NB_Rear = 1,
        NB_AuxFront = 2,
        NB_AuxRear = 3,
    }

    public enum CYCRackingDifferenzListe
    {
        RC_V_H = 0,
        RC_V_HV = 1,
        RC_V_HH = 2,
        RC_V_HL = 3,
        RC_V_HR = 4,
        RC_Num_RCs = 5,
    }

    public enum CYCRackingKind
    {
        RC_Undefiniert = 0,
        RC_Unmoeglich = 1,
        RC_Normal = 2,
        RC_Halb = 3,
        RC_Umhaengen = 4,
    }
    // ReSharper restore InconsistentNaming

    [Flags]
    public enum CaAttribs
    {
        Undefined = 0,
        KnitData = 1,
        TransferData = 2,
        LoopSinkingAndCastOffData = 4,
        DeleteAligningData = 8,
        SplitData = 16,
        NaNot = 32,
        WarpData = 64,
        /// <summary>
        /// Union of all seven flags: 1 + 2 + 4 + 8 + 16 + 32 + 64 = 127, NaNot included; a new flag
        /// needs this value raised too.
        /// </summary>
        AnyData = 127,
    }

    public enum CamCurves
    {
        KnitCurve = 0,
        SplitCurve = 1,
        Transfer = 2,
        CastOff = 3,
    }

    // ReSharper disable InconsistentNaming
    public enum CarriageDir
    {
        undefined = 0,
        leftToRight = 1,
        rightToLeft = 2,
    }

    public enum CarriageDirectionForExpand
    {
        unknown = 0,
        toTheLeft = 1,
        toTheRight = 2,
    }

    public enum CheckTrackAssignmentErrorKind
    {
        noConflict = 0,
        invalidTypeOnTrack = 1,
        ycTypeConflict = 2,
        trackOrderConflict = 3,
    }
    // ReSharper restore InconsistentNaming

    public enum ClampDisabledAfterKnitInConflict
    {
        None = 0,
        ClampDisabledKeWithSinEntry = 1,
        ClampEnabledKeWithoutSinEntry = 2,
        KeWithSinEntrySelectedClampDisabled = 3,
        KeWithoutSinEntrySelectedClampEnabled = 4,
        DataAccessError = 5,
    }

    internal enum ConnectionModuleErrorKind
    {
        GeneralError = 0,
        CarriageDirectionError = 1,
    }

    // ReSharper disable InconsistentNaming
    [Flags]
    public enum ConnectionPointKind
    {
        Undefined = 0,
        Type_a = 1,
        Type_b = 2,
        /// <summary>
        /// Type_c equals Type_a | Type_b, so HasFlag(Type_a) and HasFlag(Type_b) are both true for
        /// it; compare with == to tell the three kinds apart.
        /// </summary>
        Type_c = 3,
        NoConnection = 4,
    }
    // ReSharper restore InconsistentNaming

    public enum CopyControlDataKindGroup
    {
        InsertRow = 0,
        SplitRow = 1,
        InsertKnitRow = 2,
    }

    public enum CreateCAFromSelectionResult
    {
        /// <summary>
        /// Failed is 0, so a default or unassigned result reads as Failed.
        /// </summary>
        Failed = 0,
        Ok = 1,
    }

    public enum CreateKAResult
    {
        Failed = 0,
        Ok = 1,
    }

    [Flags]
    internal enum CycSimpleNeedleActionMask
    {
        Nichts = 0,
        Stricken = 1,
        Umhängen = 2,
        Split = 4,
        Abwerfen = 8,
        Kullieren = 16,
    }

    [Flags]
    public enum CycSpanFlags
    {
        /// <summary>
        /// No member is 0, so default(CycSpanFlags), with no flag set, has no name of its own.
        /// </summary>
        HasBeenProcessed = 1,
        HasIncomingLinks = 2,
        HasOutgoingLinks = 4,
        CanNotBeMerged = 8,
        MoveHasBeenExecuted = 16,
        IsLeftOfCenter = 32,
        IsRightOfCenter = 64,
        HasBeenDrawn = 128,
    }

    internal enum ErrorSpanKind
    {
        DifferentColorsFrontAndRear = 0,
        YcNotSupportedOnCurrentMachine = 1,
        InvalidColor = 2,
        InvalidShapeSeparationFlags = 3,
        RepeatedPartNumber = 4,
        YarnCarrierPassesSeparationSymbol = 5,
        MagazinColorPassesSeparationSymbol = 6,
        NumErrorKinds = 7,
    }

    // ReSharper disable InconsistentNaming
    [Flags]
    public enum ExpandedColorFlags
    {
        leftEntryIsCovered = 1,
        rightEntryIsCovered = 2,
        leftExitIsCovered = 4,
        rightExitIsCovered = 8,
        LinkWasAdded = 16,
        KnitingIn = 32,
        KnitingOut = 64,
        ShouldBeKnittingOut = 128,
        KnitOutForcedLeft = 256,
        KnitOutForcedRight = 512,
        IsQ = 1024,
        IsQw = 2048,
        IsQt1 = 4096,
        IsQt2 = 8192,
        IsQt3 = 16384,
        /// <summary>
        /// IsQt1 | IsQt2 | IsQt3: 4096 + 8192 + 16384 = 28672; test with (flags &amp; MaskIsQt) !=
        /// 0.
        /// </summary>
        MaskIsQt = 28672,
        /// <summary>
        /// Adds IsQ and IsQw to the IsQt bits: 1024 + 2048 + 28672 = 31744.
        /// </summary>
        MaskIsSchussfaden = 31744,
        IsAbdeckfaden = 32768,
    }
    // ReSharper restore InconsistentNaming

    public enum GetColorArrangementResult
    {
        Success = 0,
        NotFound = 1,
        CaCheckFailed = 2,
        WrongFabricType = 3,
    }

    public enum GetKnittingElementResult
    {
        Success = 0,
        /// <summary>
        /// A second success code: checking only for Success misses results that carry
        /// SuccessAndLocalized.
        /// </summary>
        SuccessAndLocalized = 1,
        NotFound = 2,
        RegionNotFound = 3,
        KeCheckFailed = 4,
        WrongFabricType = 5,
        LocalizeFailed = 6,
    }
}
