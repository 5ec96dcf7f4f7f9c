/*
 * Defines the evidence messages reported when a precondition check fails. Each sealed class
 * derives from EvidenceMessage and passes the PRE evidence kind, its own
 * CheckPreConditionsMessageKind value and true to the base constructor. The constructors differ
 * only in how they take back-references: one selection query with an optional pin, a list of
 * queries with one pin, or a list of queries with a sequence of pin tuples. Each constructor fills
 * the inherited pin list and, where it takes a context, the selection-query list and Context, then
 * sets a fixed DevelopmentMessage. The two type-conflict messages take no context or queries and
 * store their values as properties and through AddParameter.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Message for a row holding a main or sub color whose data differ; the German
    /// DevelopmentMessage text says this.
    /// </summary>
    public sealed class PRE_YcMainAndSubColorMessage : Components.Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Overload for a single selection query, where the pin is optional.
        /// </summary>
        public PRE_YcMainAndSubColorMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_YcMainAndSubColor, true)
        {
            // With a null pinPosition no pin is recorded, so the message refers back only through
            // the selection query and context.
            if (pinPosition.HasValue)
            {
                // Position<uint> is flattened into the (X, Y, control data) tuple the pin list
                // holds; default for the nullable control-data part means no control-data kind is
                // attached.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }
            DevelopmentMessage = "Reihe enthält eine Haupt- oder Unterfarbe mit unterschiedlichen Daten";
            // Target-typed new wraps the raw context object in the type of the inherited Context
            // property.
            Context = new(context);
            // Exactly one query is added here, so the selection list ends with at least this entry
            // even when the pin list stays empty.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Overload for several selection queries sharing one pin, which is required here because
        /// Position&lt;uint&gt; is not nullable.
        /// </summary>
        public PRE_YcMainAndSubColorMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_YcMainAndSubColor, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            DevelopmentMessage = "Reihe enthält eine Haupt- oder Unterfarbe mit unterschiedlichen Daten";
            Context = new(context);
            // Queries are added in the order the sequence yields them, and an empty sequence adds
            // none.
            selectionQueryList.ForEach(x => BackReferenceStateSelections.SelectionQueries.Add(x));
        }

        /// <summary>
        /// Most general overload: pins arrive as ready-made tuples, so callers can pass a nullable
        /// X or a control-data kind per pin.
        /// </summary>
        public PRE_YcMainAndSubColorMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_YcMainAndSubColor, true)
        {
            DevelopmentMessage = "Reihe enthält eine Haupt- oder Unterfarbe mit unterschiedlichen Daten";
            Context = new(context);
            selectionQueryList.ForEach(x => BackReferenceStateSelections.SelectionQueries.Add(x));
            // A null sequence is not an error; it takes the else branch instead of adding pins.
            if (pinPositions != null)
            {
                // Tuples are added unchanged, keeping any null X and any control-data kind the
                // caller set.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // For null input the pin list is cleared rather than left as is, so this
                // constructor guarantees the message carries no pin reference.
                BackReferencePins.PinPositions.Clear();
            }
        }



    }

    /// <summary>
    /// Message for a color that has no knitting needles assigned, matching its English
    /// DevelopmentMessage.
    /// </summary>
    public sealed class PRE_ColorWithoutNeedleactionMessage : Components.Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// With a null pinPosition only the selection query and context point back at the source.
        /// </summary>
        public PRE_ColorWithoutNeedleactionMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ColorWithoutNeedleaction, true)
        {
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }
            // Unlike the German texts of the sibling messages, this text is in English.
            DevelopmentMessage = "A color must have knitting needles assigned";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Single pin plus any number of queries; the pin is added first, before the queries.
        /// </summary>
        public PRE_ColorWithoutNeedleactionMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ColorWithoutNeedleaction, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            DevelopmentMessage = "A color must have knitting needles assigned";
            Context = new(context);
            selectionQueryList.ForEach(x => BackReferenceStateSelections.SelectionQueries.Add(x));
        }

        /// <summary>
        /// Same three-overload pattern as the other context-based messages, here with tuple pins.
        /// </summary>
        public PRE_ColorWithoutNeedleactionMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ColorWithoutNeedleaction, true)
        {
            DevelopmentMessage = "A color must have knitting needles assigned";
            Context = new(context);
            selectionQueryList.ForEach(x => BackReferenceStateSelections.SelectionQueries.Add(x));
            // A null pinPositions is handled in the else branch; an empty non-null sequence adds
            // nothing and clears nothing.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Clearing leaves the message without pins, whatever the pin list held before.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }

    /// <summary>
    /// Message for incompatible type values on one track; it carries no context or selection
    /// queries, only the two values and pins.
    /// </summary>
    public sealed class PRE_YcTypeConflictOnTrackMessage : Components.Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Track number reported in the message; it is set once in a constructor and then only
        /// read.
        /// </summary>
        public int Track
        {
            get; private set;
        }
        /// <summary>
        /// Text listing the conflicting types, kept as given by the caller.
        /// </summary>
        public string YcTypes
        {
            get; private set;
        }

        /// <summary>
        /// Overload with exactly one pin position.
        /// </summary>
        public PRE_YcTypeConflictOnTrackMessage(int Track, string YcTypes, Position<uint> pinPosition) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_YcTypeConflictOnTrack, true)
        {
            // Parameters are added Track first, then YcTypes, the same order as placeholders {0}
            // and {1} in the message text.
            this.AddParameter(nameof(Track), Track.ToString());
            this.AddParameter(nameof(YcTypes), YcTypes.ToString());
            // The property values are stored as well as the string parameters, so readers can use
            // the int Track without parsing it.
            this.Track = Track;
            this.YcTypes = YcTypes;

            // The single pin gets default as its control-data part, so no control-data kind is
            // attached.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            
            // The text says the types on track {0} are not compatible: {1}; its placeholders stay
            // unfilled in the string itself.
            DevelopmentMessage = "Die Fadenführertypen auf Schiene {0} sind nicht kompatibel: {1}";
        }

        /// <summary>
        /// Overload taking pin tuples; a null sequence yields a message with an empty pin list.
        /// </summary>
        public PRE_YcTypeConflictOnTrackMessage(int Track, string YcTypes, IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_YcTypeConflictOnTrack, true)
        {
            this.AddParameter(nameof(Track), Track.ToString());
            this.AddParameter(nameof(YcTypes), YcTypes.ToString());
            this.Track = Track;
            this.YcTypes = YcTypes;

            // Parameters and properties are set before the pins, so they are present even when no
            // pins are given.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // The null case clears the pin list instead of throwing.
                BackReferencePins.PinPositions.Clear();
            }

            // Same text as the single-pin overload, so both give identical wording for the same
            // Track and YcTypes.
            DevelopmentMessage = "Die Fadenführertypen auf Schiene {0} sind nicht kompatibel: {1}";
        }

    }

    /// <summary>
    /// Message for types the machine does not allow; unlike the track variant it has no track
    /// number.
    /// </summary>
    public sealed class PRE_YcTypeConflictMachineMessage : Components.Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Listing of the disallowed types, exposed read-only after construction.
        /// </summary>
        public string YcTypes
        {
            get; private set;
        }

        /// <summary>
        /// Overload with one pin; YcTypes must not be null, since calling ToString on null throws
        /// NullReferenceException before anything is stored.
        /// </summary>
        public PRE_YcTypeConflictMachineMessage(string YcTypes, Position<uint> pinPosition) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_YcTypeConflictMachine, true)
        {
            // This sole parameter matches placeholder {0} in the message text.
            this.AddParameter(nameof(YcTypes), YcTypes.ToString());
            this.YcTypes = YcTypes;

            // One pin with no control-data kind is recorded.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            // The text says these types are not allowed for the machine: {0}.
            DevelopmentMessage = "Diese Fadenführertypen sind für die Maschine nicht erlaubt: {0}";
        }

        /// <summary>
        /// Overload with a nullable sequence of pin tuples.
        /// </summary>
        public PRE_YcTypeConflictMachineMessage(string YcTypes, IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_YcTypeConflictMachine, true)
        {
            this.AddParameter(nameof(YcTypes), YcTypes.ToString());
            this.YcTypes = YcTypes;

            // Pins are copied one by one so the inherited list keeps its own entries.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }

            // The text is set last, after pins, in the same wording as the single-pin overload.
            DevelopmentMessage = "Diese Fadenführertypen sind für die Maschine nicht erlaubt: {0}";
        }

    }

    /// <summary>
    /// Message for needle actions allowed only on ADF machines; the text names weft thread and
    /// transfer with float as such actions.
    /// </summary>
    public sealed class PRE_NeedleactionForAdfMessage : Components.Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Single-query overload; the pin is optional and skipped when pinPosition is null.
        /// </summary>
        public PRE_NeedleactionForAdfMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleactionForAdf, true)
        {
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }
            // This message has no placeholders, so it adds no parameters.
            DevelopmentMessage = "Nadelaktionen 'Schussfaden / Umhängen nach hinten/vorne mit Flottung' nur bei ADF-Maschinen erlaubt";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Several queries with one pin; the pin is added before the queries.
        /// </summary>
        public PRE_NeedleactionForAdfMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleactionForAdf, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            DevelopmentMessage = "Nadelaktionen 'Schussfaden / Umhängen nach hinten/vorne mit Flottung' nur bei ADF-Maschinen erlaubt";
            Context = new(context);
            selectionQueryList.ForEach(x => BackReferenceStateSelections.SelectionQueries.Add(x));
        }

        /// <summary>
        /// Tuple-pin overload; selection queries are added before the pins are handled.
        /// </summary>
        public PRE_NeedleactionForAdfMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleactionForAdf, true)
        {
            DevelopmentMessage = "Nadelaktionen 'Schussfaden / Umhängen nach hinten/vorne mit Flottung' nur bei ADF-Maschinen erlaubt";
            Context = new(context);
            selectionQueryList.ForEach(x => BackReferenceStateSelections.SelectionQueries.Add(x));
            // A non-null sequence is added in full, including tuples whose X is null.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }



    }

    /// <summary>
    /// Message for a needle selection with invalid combinations, such as transfer and knitting in
    /// one row, as its text states.
    /// </summary>
    public sealed class PRE_NeedleActionWrongCombinationMessage : Components.Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Overload for one query and an optional pin.
        /// </summary>
        public PRE_NeedleActionWrongCombinationMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleActionWrongCombination, true)
        {
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }
            // Fixed text with no placeholders; context and query carry the details that locate the
            // problem.
            DevelopmentMessage = "Die Nadelauswahl beinhaltet ungültige Kombinationen (z.B. Umhängen und Stricken in einer Reihe)";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Overload for several queries sharing one required pin.
        /// </summary>
        public PRE_NeedleActionWrongCombinationMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleActionWrongCombination, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            DevelopmentMessage = "Die Nadelauswahl beinhaltet ungültige Kombinationen (z.B. Umhängen und Stricken in einer Reihe)";
            Context = new(context);
            selectionQueryList.ForEach(x => BackReferenceStateSelections.SelectionQueries.Add(x));
        }

        /// <summary>
        /// Overload for tuple pins; null pins leave the message with an empty pin list.
        /// </summary>
        public PRE_NeedleActionWrongCombinationMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleActionWrongCombination, true)
        {
            DevelopmentMessage = "Die Nadelauswahl beinhaltet ungültige Kombinationen (z.B. Umhängen und Stricken in einer Reihe)";
            Context = new(context);
            selectionQueryList.ForEach(x => BackReferenceStateSelections.SelectionQueries.Add(x));
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }

    /// <summary>
    /// Message for needle actions on auxiliary needle beds when the selected machine has only two
    /// needle beds, as its text states.
    /// </summary>
    public sealed class PRE_NeedleActionAuxNeedleBedMessage : Components.Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Overload with one query; without a pin only the query and context refer back.
        /// </summary>
        public PRE_NeedleActionAuxNeedleBedMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleActionAuxNeedleBed, true)
        {
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }
            // The bed count of two appears only in the text; this class takes no parameter for it.
            DevelopmentMessage = "Nadelaktionen für Zusatznadelbetten gefunden, obwohl die ausgewählte Maschine nur 2 Nadelbetten hat";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Overload with a required pin and a list of queries.
        /// </summary>
        public PRE_NeedleActionAuxNeedleBedMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleActionAuxNeedleBed, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            DevelopmentMessage = "Nadelaktionen für Zusatznadelbetten gefunden, obwohl die ausgewählte Maschine nur 2 Nadelbetten hat";
            Context = new(context);
            selectionQueryList.ForEach(x => BackReferenceStateSelections.SelectionQueries.Add(x));
        }

        /// <summary>
        /// Overload with tuple pins; an empty query sequence adds no queries.
        /// </summary>
        public PRE_NeedleActionAuxNeedleBedMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleActionAuxNeedleBed, true)
        {
            DevelopmentMessage = "Nadelaktionen für Zusatznadelbetten gefunden, obwohl die ausgewählte Maschine nur 2 Nadelbetten hat";
            Context = new(context);
            selectionQueryList.ForEach(x => BackReferenceStateSelections.SelectionQueries.Add(x));
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }



    }

    /// <summary>
    /// Message for a row that exceeds the maximum number of system functions, as its text states.
    /// </summary>
    public sealed class PRE_CountSysFuncExceededMessage : Components.Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// One query and an optional pin; the limit and actual count are not recorded as
        /// parameters.
        /// </summary>
        public PRE_CountSysFuncExceededMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_CountSysFuncExceeded, true)
        {
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }
            // Fixed text, the same in all three overloads of this class.
            DevelopmentMessage = "Maximale Anzahl der Systemfunktionen pro Reihe überschritten";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// The pin is recorded first, then the context and the query list.
        /// </summary>
        public PRE_CountSysFuncExceededMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_CountSysFuncExceeded, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            DevelopmentMessage = "Maximale Anzahl der Systemfunktionen pro Reihe überschritten";
            Context = new(context);
            selectionQueryList.ForEach(x => BackReferenceStateSelections.SelectionQueries.Add(x));
        }

        /// <summary>
        /// Overload for tuple pins; a null pinPositions clears the pin list.
        /// </summary>
        public PRE_CountSysFuncExceededMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_CountSysFuncExceeded, true)
        {
            DevelopmentMessage = "Maximale Anzahl der Systemfunktionen pro Reihe überschritten";
            Context = new(context);
            selectionQueryList.ForEach(x => BackReferenceStateSelections.SelectionQueries.Add(x));
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }

    /// <summary>
    /// Configuration message with neither context nor selection queries: a wrong module is assigned
    /// for knit-in before start, so it refers back through pins alone.
    /// </summary>
    public sealed class PRE_ClampDisabledAfterKnitInConflictMessage : Components.Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Overload with one required pin whose control-data part is default.
        /// </summary>
        public PRE_ClampDisabledAfterKnitInConflictMessage(Position<uint> pinPosition) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ClampDisabledAfterKnitInConflict, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            // The text says that when the setting for disabling clamps after knitting in is off,
            // the knit-in module must not contain the commands Y-CR0L and Y-CR0R.
            DevelopmentMessage = "Konfiguration: Falsches Modul für 'Einstricken vor Anfang' zugewiesen. Bei deaktivierter Einstellung 'Klemmen nach Einstricken der Fadenführer deaktivieren' darf das Einstrickmodul folgende Sintralbefehle nicht enthalten: Y-CR0L Y-CR0R.";
        }

        /// <summary>
        /// Overload with a nullable sequence of pin tuples, added unchanged.
        /// </summary>
        public PRE_ClampDisabledAfterKnitInConflictMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(Components.Infrastructure.EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ClampDisabledAfterKnitInConflict, true)
        {
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // With null pins the list is cleared, so the message then has no back-reference at
                // all.
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Konfiguration: Falsches Modul für 'Einstricken vor Anfang' zugewiesen. Bei deaktivierter Einstellung 'Klemmen nach Einstricken der Fadenführer deaktivieren' darf das Einstrickmodul folgende Sintralbefehle nicht enthalten: Y-CR0L Y-CR0R.";
        }
    }
}
