using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Yarn;
using YElement = System.Xml.Linq.YElement;

namespace Phx.Components.Data.PatternData.State;

#region Interface Declaration

/// <summary>
/// YC-Zuteilung writable
/// </summary>
public interface IControlDataYcRw : IDataContract
{
    /// <summary>
    /// multiColorNumber. Maximal 101 Farben (0dez - 100dez).
    /// </summary>
    Key16 YcColorKey
    {
        // The comment limits the key to values 0 to 100, but nothing in this interface checks that
        // range.
        get;
        set;
    }

    /// <summary>
    /// wenn YC-Definition erreicht, wird an die StateRows die Farbe ab da in dieses Attribut geschrieben.
    /// </summary>
    Key16 UsedYcPlatingColorKey
    {
        // This is filled in on the state rows once the carrier definition is reached, so it may be
        // unset before that point.
        get;
        set;
    }

    /// <summary>
    /// wenn YC-Definition erreicht, wird an die StateRows die Farbe ab da in dieses Attribut geschrieben.
    /// </summary>
    Key16 UsedYcDefinitionColorKey
    {
        get;
        set;
    }

    /// <summary>
    /// wenn YC-Definition erreicht, wird an die StateRows der Design-Color ab da in dieses Attribut geschrieben.
    /// </summary>
    Key16 UsedDesignColorKey
    {
        get;
        set;
    }

    /// <summary>
    /// Requesting left end correction of YC position optional.
    /// </summary>
    short CorrectionLeftDeziNic
    {
        get;
        set;
    }
    /// <summary>
    /// A correction of 0 may be a real value, so callers must check this flag instead of comparing
    /// the value with zero.
    /// </summary>
    bool IsCorrectionLeftDeziNicEmpty { get; }

    /// <summary>
    /// Requesting right end correction of YC position optional.
    /// </summary>
    short CorrectionRightDeziNic
    {
        get;
        set;
    }
    bool IsCorrectionRightDeziNicEmpty { get; }

    /// <summary>
    /// swing position optional
    /// </summary>
    IControlDataEnums.YCBorderPos BorderPos
    {
        get;
        set;
    }

    /// <summary>
    /// This is a needle offset that applies to BorderPos.
    /// </summary>
    ushort BorderPosOffsetNeedle
    {
        get;
        set;
    }

    /// <summary>
    /// Requesting home position of yarn (on left clamp row).
    /// </summary>
    byte? HomePosLeft
    {
        // HomePosLeft is nullable and also has its own empty flag, so check IsHomePosLeftEmpty
        // instead of assuming that null means empty.
        get;
        set;
    }
    bool IsHomePosLeftEmpty { get; }

    /// <summary>
    /// Requesting desired right YC home position.
    /// </summary>
    byte? HomePosRight
    {
        get;
        set;
    }
    bool IsHomePosRightEmpty { get; }

    /// <summary>
    /// This flag marks a left home position that was set by a processing step and not by the user,
    /// so the two sources can be told apart.
    /// </summary>
    bool IsHomePosLeftSetByProcessUnit
    {
        get;
        set;
    }

    /// <summary>
    /// This is the right-hand counterpart of IsHomePosLeftSetByProcessUnit.
    /// </summary>
    bool IsHomePosRightSetByProcessUnit
    {
        get;
        set;
    }

    /// <summary>
    /// Shall YC perform swing?
    /// </summary>
    bool IsSwing
    {
        get;
        set;
    }

    /// <summary>
    /// Shall YC be plated on all needles?
    /// </summary>
    bool IsPlatingAutarc
    {
        get;
        set;
    }

    /// <summary>
    /// Is YC not to move along needle rows?
    /// </summary>
    bool IsWeft
    {
        get;
        set;
    }

    /// <summary>
    /// Is quilt stitch YC?
    /// </summary>
    bool IsQs
    {
        get;
        set;
    }

    /// <summary>
    /// Shall YC ignore all movements?
    /// </summary>
    bool IsNoAutarcicMovement
    {
        get;
        set;
    }

    /// <summary>
    /// YC clamping instruction
    /// </summary>
    ClampInstruction Clamp
    {
        get;
        set;
    }

    /// <summary>
    /// row clamp offset as deci row
    /// </summary>
    ushort ClampOffsetRow
    {
        // The offset is counted in tenths of a row, so a value of 20 means two rows.
        get;
        set;
    }

    /// <summary>
    /// index of replacing color
    /// </summary>
    byte ReplacingColorId
    {
        get;
        set;
    }

    /// <summary>
    /// machine shall move YC in reverse run?
    /// </summary>
    bool IsReverseRun
    {
        get;
        set;
    }

    /// <summary>
    /// needle numbers of YC limits if offset positions are used
    /// </summary>
    ushort ColorPosLeftNeedle
    {
        // This needle limit only means something when offset positions are in use, and
        // IsColorPosLeftNeedleEmpty tells whether it is set.
        get;
        set;
    }
    bool IsColorPosLeftNeedleEmpty { get; }

    ushort ColorPosRightNeedle
    {
        get;
        set;
    }
    bool IsColorPosRightNeedleEmpty { get; }

    /// <summary>
    /// current offset position from leftmost needle [1/10 needle step], only set by SH9560/PDS. Negative value means guide position left of needle 0.
    /// </summary>
    short OffsetPosLeftDeziNic
    {
        // The offset is counted in tenths of a needle step, so -5 means half a needle step left of
        // needle 0.
        get;
        set;
    }
    /// <summary>
    /// This is the upper bound for OffsetPosLeftDeziNic, in the same tenth-of-a-needle units.
    /// </summary>
    short MaxOffsetPosLeftDeziNic
    {
        get;
        set;
    }
    bool IsOffsetPosLeftDeziNicEmpty { get; }

    /// <summary>
    /// The offset is counted in tenths of a needle step, the same unit as OffsetPosLeftDeziNic.
    /// </summary>
    short OffsetPosRightDeziNic
    {
        get;
        set;
    }

    /// <summary>
    /// um wieviel die YC von NULL nach rechts verschiebbar ist
    /// </summary>
    short MaxOffsetPosRightDeziNic
    {
        get;
        set;
    }
    bool IsOffsetPosRightDeziNicEmpty { get; }

    /// <summary>
    /// YC is leaving the working area.
    /// </summary>
    bool IsOutside
    {
        get;
        set;
    }

    /// <summary>
    /// Y-Position, 1/10 needle, always positive
    /// </summary>
    short AbsoluteYcPosNic32
    {
        // The position is in tenths of a needle, so a value of 123 means 12.3 needles; the
        // property is a signed short even though the comment calls it always positive.
        get;
        set;
    }

    /// <summary>
    /// This is the start position in the same tenth-of-a-needle units as AbsoluteYcPosNic32.
    /// </summary>
    short AbsoluteYcStartPosNic32
    {
        get;
        set;
    }

    /// <summary>
    /// This is the upper bound for AbsoluteYcPosNic32, in the same units.
    /// </summary>
    short MaxAbsoluteYcPosNic32
    {
        get;
        set;
    }

    /// <summary>
    /// The value is in tenths of a needle, and IsYdOptimizeLeftDeziNicEmpty must be checked first,
    /// because zero can be a valid value.
    /// </summary>
    short YdOptimizeLeftDeziNic
    {
        get;
        set;
    }
    bool IsYdOptimizeLeftDeziNicEmpty { get; }

    short YdOptimizeRightDeziNic
    {
        get;
        set;
    }

   
    /// <summary>
    /// This reports whether the carrier's current movement is toward its clamp position.
    /// </summary>
    bool IsMovementToClampPos();

    /// <summary>
    /// A value of 0 may be valid, so callers must test this flag instead of the value itself.
    /// </summary>
    bool IsYdOptimizeRightDeziNicEmpty { get; }
}

#endregion Interface Declaration
