
namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// A static class used only to group the control-data enums; it holds no state.
/// </summary>
public static class IControlDataEnums
{
    [M1PlusImport]
    [EnumNativeExport]
    public enum KnittingSystem
    {
        /// <summary>
        /// S1 to S6 equal their system numbers; the YCA kinds and S0 sit from 100 upward so they
        /// never collide with real systems.
        /// </summary>
        None = 0,
        S1 = 1,
        S2 = 2,
        S3 = 3,
        S4 = 4,
        S5 = 5,
        S6 = 6,

        YCAWithoutOverrunPath = 100,
        YCAWithOverrunPath = 101,

        S0 = 102,
    }

    /// <summary>
    /// The bits combine; there is no zero member, so a value of 0 has no name.
    /// </summary>
    [Flags]
    public enum CheckAreaYcOffsetKind
    {
        NoMoveYc = 0x0001,
        KnitOverFloatYcOffset = 0x0002,
        KnitOverYcBack = 0x0004,
        TransferFloatingYcOffset = 0x0008,
        TransferFloatingYcBack = 0x0010,
    }

    [M1PlusImport]
    [EnumNativeExport]
    public enum TransferMultiSystem
    {
        Off,
        FirstFromLeftToFirstRow,
        FirstFromLeftToSecondRow,
        FirstFromLeftOrRightToFirstRow,
        FirstFromLeftOrRightToSecondRow,
        FreeDefinedOrder
    }

    [M1PlusImport]
    [EnumNativeExport]
    public enum TransferCastingOffCombine
    {
        Off,
        On
    }

    [M1PlusImport]
    [EnumNativeExport]
    public enum TransferSeparateKw
    {
        Off,
        LayerOpen,
        LayerCovered,
    }

    [M1PlusImport]
    [EnumNativeExport]
    public enum YCBorderPos
    {
        Undefined,
        SenPos,
        WPos,
        ClampPos
    }

    /// <summary>
    /// YCSwing is neither imported nor exported, unlike its neighbours.
    /// </summary>
    public enum YCSwing
    {
        Undefined,
        LeftAndRight,
        Not
    }

    /// <summary>
    /// End is 0, so the default stroke value is End.
    /// </summary>
    [M1PlusImport]
    [EnumNativeExport]
    public enum Stroke
    {
        End,
        Start
    }

    /// <summary>
    /// Not exported natively, only imported.
    /// </summary>
    [M1PlusImport]
    public enum NeedleBed
    {
        Undefined,
        Front,
        Rear,
        AuxFront,
        AuxRear
    }

    [M1PlusImport]
    [EnumNativeExport]
    public enum TakeDownFabricSensor
    {
        Off,
        On
    }

    /// <summary>
    /// Index is 0 and W0 is 1.
    /// </summary>
    [M1PlusImport]
    [EnumNativeExport]
    public enum TakeDownMain
    {
        Index,
        W0
    } 

    /// <summary>
    /// Value 2 is skipped; OpenCloseDelayed is pinned at 3.
    /// </summary>
    [M1PlusImport]
    [EnumNativeExport]
    public enum TakeDownMainOpen
    {
        Close,
        Open,
        OpenCloseDelayed = 3
    }

    [M1PlusImport]
    [EnumNativeExport]
    public enum TransferDirectionInstruction
    {
        ToFrontAndToRear,
        ToFront,
        ToRear
    }

    /// <summary>
    /// Die Range definiert, welche Sintralsysteme im prodCAD als KnittingSystem ausgewählt werden können.
    /// Neben den ersten 6 Systemen gibt es noch weitere Systeme, welche im prodCAD jedoch kein extra
    /// Knittingsystem darstellen (dazu gehören z.B. YCAWithOverrunPath, YCAWithoutOverrunPath, S0).
    /// Unabhängig davon darf natürlich ein YCA über das Systemen1-FT3 gefahren werden.
    /// </summary>
    public enum RealKnittingSystemRange
    {
        /// <summary>
        /// Tied to KnittingSystem, so S1 and S6 must stay the bounds of the selectable systems;
        /// values 1 to 6 inclusive.
        /// </summary>
        FirstSystem = (int)KnittingSystem.S1,
        LastSystem = (int)KnittingSystem.S6
    }

    /// <summary>
    /// Both sequence enums share the values 0 and 1 but are distinct types.
    /// </summary>
    public enum KwNarrowingSequence
    {
        Immediately,
        Delayed,
        /// <summary>The reset value of a KW narrowing sequence instruction: no sequence given.</summary>
        Unknown
    }

    public enum KwStructureTransferSequence
    {
        Immediately,
        Delayed,
        /// <summary>The reset value of a KW structure transfer sequence instruction: no sequence given.</summary>
        Unknown
    }
}
