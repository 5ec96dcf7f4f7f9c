/*
 * Defines the evidence messages raised by the yarn-carrier assignment step. Each is a sealed
 * EvidenceMessage subclass fixed to EvidenceMessageKind.YCA and to its own
 * RecolorCommonFunctionsMessageKind value. Each class has two constructors: one records a single
 * pin position, the other copies a sequence of back-reference tuples, so a caller can point at one
 * cell or at many. The third base argument is false only for the two Warning messages and
 * YCA_ZOrderIgnoredMessage, and true for all the others. Messages that name colors or carriers
 * pass those names to AddParameter and keep them in read-only properties, while DevelopmentMessage
 * holds fixed text with literal {0}/{1} placeholders.
 */
namespace Phx.Components.Technic.Messages;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

/// <summary>
/// Raised for a needle where the front and rear beds carry different colors; the true flag and the
/// text mark it as aborting.
/// </summary>
public sealed class YCA_ErrorDifferentColorOnBedsMessage : EvidenceMessage
{
    /// <summary>
    /// A bare Position carries no control-data kind, so the stored tuple is (X, Y, null), with X
    /// widened implicitly from uint to uint?.
    /// </summary>
    public YCA_ErrorDifferentColorOnBedsMessage(Position<uint> pinPosition)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_ErrorDifferentColorOnBeds, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // The $ prefix has no holes here, so this is a plain constant; the same text is repeated
        // in the second constructor, and both must change together.
        DevelopmentMessage = $"Different Color on the front and rear Needlebed found. Aborting";
    }

    /// <summary>
    /// Each tuple is (optional X, Y, optional ControlDataKind). It is added to BackReferencePins in
    /// the order the sequence yields it, so callers that already hold several positions need not
    /// build Position values.
    /// </summary>
    public YCA_ErrorDifferentColorOnBedsMessage(IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_ErrorDifferentColorOnBeds, true)
    {
        // A null sequence is not an error: the ForEach call is skipped, which avoids calling it on
        // null, and the else branch runs instead.
        if (pinPositions is not null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // Clear empties whatever the base constructor may have put in PinPositions, so a null
            // argument leaves a message with no back references at all rather than a partial list.
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = $"Different Color on the front and rear Needlebed found. Aborting";
    }
}

/// <summary>
/// Warning, flag false, reporting that the carrier assignment had to be recomputed because plating
/// or multisystem colors occur in the pattern.
/// </summary>
public sealed class YCA_WarningInitialisationWasRequiredDueToPlatingORMultisystemMessage : EvidenceMessage
{
    /// <summary>
    /// Same single-pin form as in the other classes: one (X, Y, null) entry.
    /// </summary>
    public YCA_WarningInitialisationWasRequiredDueToPlatingORMultisystemMessage(Position<uint> pinPosition)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_WarningInitialisationWasRequiredDueToPlatingORMultisystem, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = $"Neuberechnung der Fadenführerzuordnung war notwendig da Platier- oder Multisystemfarben im Muster verwendet werden";
    }

    /// <summary>
    /// Copies the given tuples, or clears the back references when the sequence is null.
    /// </summary>
    public YCA_WarningInitialisationWasRequiredDueToPlatingORMultisystemMessage(IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_WarningInitialisationWasRequiredDueToPlatingORMultisystem, false)
    {
        if (pinPositions is not null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = $"Neuberechnung der Fadenführerzuordnung war notwendig da Platier- oder Multisystemfarben im Muster verwendet werden";
    }
}

/// <summary>
/// Warning, flag false, for a recomputation forced by the number of yarn areas. The 400 appears
/// only in the class name and text; nothing here counts areas, so the caller decides when to raise
/// it.
/// </summary>
public sealed class YCA_WarningInitialisationWasRequiredDueToMoreThan400YarnAreasMessage : EvidenceMessage
{
    public YCA_WarningInitialisationWasRequiredDueToMoreThan400YarnAreasMessage(Position<uint> pinPosition)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_WarningInitialisationWasRequiredDueToMoreThan400YarnAreas, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = $"Neuberechnung der Fadenführerzuordnung war notwendig da mehr als 400 Garnbereiche im Muster vorkommen";
    }

    /// <summary>
    /// Sequence form; with an empty but non-null sequence nothing is added and Clear is not called.
    /// </summary>
    public YCA_WarningInitialisationWasRequiredDueToMoreThan400YarnAreasMessage(IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_WarningInitialisationWasRequiredDueToMoreThan400YarnAreas, false)
    {
        if (pinPositions is not null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = $"Neuberechnung der Fadenführerzuordnung war notwendig da mehr als 400 Garnbereiche im Muster vorkommen";
    }
}

/// <summary>
/// Error, flag true, stating that calculating the carrier base setting did not succeed; it carries
/// no parameters, only positions.
/// </summary>
public sealed class YCA_ErrorYarnCarrierAssignmentFailedMessage : EvidenceMessage
{
    public YCA_ErrorYarnCarrierAssignmentFailedMessage(Position<uint> pinPosition)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_ErrorYarnCarrierAssignmentFailed, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = $"Die Berechnung der FDF Grundstellung wurde nicht erfolgreich durchgeführt";
    }

    /// <summary>
    /// Sequence form of the failure message; tuples are stored unchanged, including any
    /// ControlDataKind they carry.
    /// </summary>
    public YCA_ErrorYarnCarrierAssignmentFailedMessage(IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_ErrorYarnCarrierAssignmentFailed, true)
    {
        if (pinPositions is not null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = $"Die Berechnung der FDF Grundstellung wurde nicht erfolgreich durchgeführt";
    }
}

/// <summary>
/// Error naming a carrier that the current knitting machine does not offer; the name travels both
/// as parameter "Color" and as the Color property.
/// </summary>
public sealed class YCA_YarnCarrierIsNotValidForCurrentKnittingMachineMessage: EvidenceMessage
{
    /// <summary>
    /// Color must not be null, because ToString is called on it before anything else runs, and a
    /// null throws NullReferenceException before any pin is stored.
    /// </summary>
    public YCA_YarnCarrierIsNotValidForCurrentKnittingMachineMessage(string Color, Position<uint> pinPosition)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_YarnCarrierIsNotValidForCurrentKnittingMachine, true)
    {
        // nameof(Color) yields "Color", so the parameter key follows the constructor parameter
        // name; renaming that parameter changes the key other code may look up.
        AddParameter(nameof(Color), Color.ToString());
        this.Color = Color;
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // The doubled braces survive interpolation as a literal {0}, the slot for the single
        // parameter added above.
        DevelopmentMessage = $"Fadenführer auf der aktuellen Strickmaschine nicht verfügbar: ({{0}})";
    }

    /// <summary>
    /// Same parameter handling as the single-pin constructor, then the null or copy handling of the
    /// positions.
    /// </summary>
    public YCA_YarnCarrierIsNotValidForCurrentKnittingMachineMessage(string Color, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_YarnCarrierIsNotValidForCurrentKnittingMachine, true)
    {
        AddParameter(nameof(Color), Color.ToString());
        this.Color = Color;
        if (pinPositions is not null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = $"Fadenführer auf der aktuellen Strickmaschine nicht verfügbar: ({{0}})";
    }

    /// <summary>
    /// Set only in the constructors; holds the same string that was passed to AddParameter.
    /// </summary>
    public string Color { get; private set; }
}

/// <summary>
/// Error reporting two carriers, FDF1 and FDF2, that collide while knitting in.
/// </summary>
public sealed class YCA_YarnCarrierCollisionDuringKnitInMessage : EvidenceMessage
{
    /// <summary>
    /// Both names must be non-null because each is converted with ToString; FDF1 is checked first,
    /// so a null FDF1 throws before FDF2 is looked at.
    /// </summary>
    public YCA_YarnCarrierCollisionDuringKnitInMessage(string FDF1, string FDF2, Position<uint> pinPosition)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_YarnCarrierCollisionDuringKnitIn, true)
    {
        // FDF1 is added before FDF2, matching the order of the {0} and {1} placeholders in the
        // text below.
        AddParameter(nameof(FDF1), FDF1.ToString());
        AddParameter(nameof(FDF2), FDF2.ToString());
        this.FDF1 = FDF1;
        this.FDF2 = FDF2;
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = $"Fadenführer ({{0}}) kollidiert beim Einstricken mit Fadenführer ({{1}})";
    }

    /// <summary>
    /// Sequence form; the parameter order FDF1 then FDF2 is kept the same as in the single-pin
    /// constructor.
    /// </summary>
    public YCA_YarnCarrierCollisionDuringKnitInMessage(string FDF1, string FDF2, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_YarnCarrierCollisionDuringKnitIn, true)
    {
        AddParameter(nameof(FDF1), FDF1.ToString());
        AddParameter(nameof(FDF2), FDF2.ToString());
        this.FDF1 = FDF1;
        this.FDF2 = FDF2;
        if (pinPositions is not null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = $"Fadenführer ({{0}}) kollidiert beim Einstricken mit Fadenführer ({{1}})";
    }

    /// <summary>
    /// First carrier name, fixed after construction by the private setter.
    /// </summary>
    public string FDF1 { get; private set; }
    
    /// <summary>
    /// Second carrier name, the one the text places in {1}.
    /// </summary>
    public string FDF2 { get; private set; }
}

/// <summary>
/// Same layout as the knit-in collision, with its own message kind and text for the knitting-out
/// phase.
/// </summary>
public sealed class YCA_YarnCarrierCollisionDuringKnitOutMessage : EvidenceMessage
{
    public YCA_YarnCarrierCollisionDuringKnitOutMessage(string FDF1, string FDF2, Position<uint> pinPosition)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_YarnCarrierCollisionDuringKnitOut, true)
    {
        AddParameter(nameof(FDF1), FDF1.ToString());
        AddParameter(nameof(FDF2), FDF2.ToString());
        this.FDF1 = FDF1;
        this.FDF2 = FDF2;
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // {0} receives FDF1 and {1} receives FDF2, since the escaped braces stay literal in the
        // interpolated string.
        DevelopmentMessage = $"Fadenführer ({{0}}) kollidiert beim Ausstricken mit Fadenführer ({{1}})";
    }

    /// <summary>
    /// Sequence form; a null sequence gives a collision message without any back-reference pins.
    /// </summary>
    public YCA_YarnCarrierCollisionDuringKnitOutMessage(string FDF1, string FDF2, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_YarnCarrierCollisionDuringKnitOut, true)
    {
        AddParameter(nameof(FDF1), FDF1.ToString());
        AddParameter(nameof(FDF2), FDF2.ToString());
        this.FDF1 = FDF1;
        this.FDF2 = FDF2;
        if (pinPositions is not null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = $"Fadenführer ({{0}}) kollidiert beim Ausstricken mit Fadenführer ({{1}})";
    }

    /// <summary>
    /// First carrier name of the pair.
    /// </summary>
    public string FDF1 { get; private set; }
    
    /// <summary>
    /// Second carrier name of the pair.
    /// </summary>
    public string FDF2 { get; private set; }
}

/// <summary>
/// Collision message with no phase given in its text, otherwise built exactly like the knit-in and
/// knit-out variants.
/// </summary>
public sealed class YCA_YarnCarrierCollisionMessage : EvidenceMessage
{
    public YCA_YarnCarrierCollisionMessage(string FDF1, string FDF2, Position<uint> pinPosition)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_YarnCarrierCollision, true)
    {
        AddParameter(nameof(FDF1), FDF1.ToString());
        AddParameter(nameof(FDF2), FDF2.ToString());
        this.FDF1 = FDF1;
        this.FDF2 = FDF2;
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = $"Fadenführer ({{0}}) kollidiert mit Fadenführer ({{1}})";
    }

    /// <summary>
    /// Copies the supplied tuples after storing the two names, so the parameters exist even when no
    /// positions are given.
    /// </summary>
    public YCA_YarnCarrierCollisionMessage(string FDF1, string FDF2, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_YarnCarrierCollision, true)
    {
        AddParameter(nameof(FDF1), FDF1.ToString());
        AddParameter(nameof(FDF2), FDF2.ToString());
        this.FDF1 = FDF1;
        this.FDF2 = FDF2;
        if (pinPositions is not null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = $"Fadenführer ({{0}}) kollidiert mit Fadenführer ({{1}})";
    }

    public string FDF1 { get; private set; }
    
    public string FDF2 { get; private set; }
}

/// <summary>
/// Warning, flag false, stating that the ZOrder was ignored because the base setting could not be
/// calculated otherwise.
/// </summary>
public sealed class YCA_ZOrderIgnoredMessage : EvidenceMessage
{
    public YCA_ZOrderIgnoredMessage(Position<uint> pinPosition)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_ZOrderIgnored, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = $"Zierstichlage wurde ignoriert. Grundstellung sonst nicht berechnenbar";
    }

    /// <summary>
    /// Sequence form of the same warning; nothing besides the positions and the text is recorded.
    /// </summary>
    public YCA_ZOrderIgnoredMessage(IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_ZOrderIgnored, false)
    {
        if (pinPositions is not null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = $"Zierstichlage wurde ignoriert. Grundstellung sonst nicht berechnenbar";
    }
}

/// <summary>
/// Error for a plating color whose number of member colors is invalid; the offending color name is
/// the single parameter.
/// </summary>
public sealed class YCA_PTErrorWrongNumberOfColorsMessage : EvidenceMessage
{
    /// <summary>
    /// ColorName must be non-null, as ToString is called on it first.
    /// </summary>
    public YCA_PTErrorWrongNumberOfColorsMessage(string ColorName, Position<uint> pinPosition)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_PTErrorWrongNumberOfColors, true)
    {
        AddParameter(nameof(ColorName), ColorName.ToString());
        this.ColorName = ColorName;
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // Unlike several German texts above, this one is English; {0} is filled by ColorName.
        DevelopmentMessage = $"Plating Color contains invalid number of member Colors: {{0}}";
    }

    /// <summary>
    /// Same parameter handling, then the tuple copy or the clear on null.
    /// </summary>
    public YCA_PTErrorWrongNumberOfColorsMessage(string ColorName, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_PTErrorWrongNumberOfColors, true)
    {
        AddParameter(nameof(ColorName), ColorName.ToString());
        this.ColorName = ColorName;
        if (pinPositions is not null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = $"Plating Color contains invalid number of member Colors: {{0}}";
    }

    /// <summary>
    /// The plating color name passed in, readable after construction.
    /// </summary>
    public string ColorName { get; private set; }
}

/// <summary>
/// Error for a plating color that lists one member color more than once.
/// </summary>
public sealed class YCA_PTErrorSameColorMoreThanOnceMessage : EvidenceMessage
{
    /// <summary>
    /// Single-pin form; the duplicate itself is not named, only the plating color.
    /// </summary>
    public YCA_PTErrorSameColorMoreThanOnceMessage(string ColorName, Position<uint> pinPosition)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_PTErrorSameColorMoreThanOnce, true)
    {
        AddParameter(nameof(ColorName), ColorName.ToString());
        this.ColorName = ColorName;
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = $"Plating Color contains the same Color more than once: {{0}}";
    }

    /// <summary>
    /// Sequence form; the positions are stored as given, without checks on their content.
    /// </summary>
    public YCA_PTErrorSameColorMoreThanOnceMessage(string ColorName, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_PTErrorSameColorMoreThanOnce, true)
    {
        AddParameter(nameof(ColorName), ColorName.ToString());
        this.ColorName = ColorName;
        if (pinPositions is not null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = $"Plating Color contains the same Color more than once: {{0}}";
    }

    /// <summary>
    /// Plating color name, kept alongside the "ColorName" parameter.
    /// </summary>
    public string ColorName { get; private set; }
}

/// <summary>
/// Error, flag true, that the text calls internal: the assignment received state data it cannot
/// use. It carries no parameters.
/// </summary>
public sealed class YCA_ErrorInvalidStateMessage : EvidenceMessage
{
    public YCA_ErrorInvalidStateMessage(Position<uint> pinPosition)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_ErrorInvalidState, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = $"Yarn Carrier Assignment was called with invalid state Data. This is an internal Error";
    }

    /// <summary>
    /// With a null sequence this message ends up with neither parameters nor back references.
    /// </summary>
    public YCA_ErrorInvalidStateMessage(IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_ErrorInvalidState, true)
    {
        if (pinPositions is not null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = $"Yarn Carrier Assignment was called with invalid state Data. This is an internal Error";
    }
}

/// <summary>
/// Error for a plating color whose member colors form an invalid combination.
/// </summary>
public sealed class YCA_PtErrorWrongColorCombinationMessage : EvidenceMessage
{
    public YCA_PtErrorWrongColorCombinationMessage(string ColorName, Position<uint> pinPosition)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_PtErrorWrongColorCombination, true)
    {
        AddParameter(nameof(ColorName), ColorName.ToString());
        this.ColorName = ColorName;
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // The rule in the text, one to four colors with none repeated, is not checked here; the
        // caller tests it and raises this message.
        DevelopmentMessage = $"Plating color contains an invalid combination of colors: {{0}}. Valid combinations: Between one and 4 non identical colors";
    }

    /// <summary>
    /// Sequence form; ColorName is stored before the positions are handled.
    /// </summary>
    public YCA_PtErrorWrongColorCombinationMessage(string ColorName, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_PtErrorWrongColorCombination, true)
    {
        AddParameter(nameof(ColorName), ColorName.ToString());
        this.ColorName = ColorName;
        if (pinPositions is not null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = $"Plating color contains an invalid combination of colors: {{0}}. Valid combinations: Between one and 4 non identical colors";
    }

    /// <summary>
    /// Plating color name that the text reports in place of {0}.
    /// </summary>
    public string ColorName { get; private set; }
}
