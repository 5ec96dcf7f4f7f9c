/*
 * Defines seven sealed stroke-generation evidence messages. Each one is a thin EvidenceMessage
 * subclass whose constructors fill in state inherited from the base: a fixed DevelopmentMessage
 * text, a Context wrapping the caller's object, selection queries in BackReferenceStateSelections
 * and pin coordinates in BackReferencePins. Every class has three constructor shapes that differ
 * only in how back-references arrive: one query with an optional single pin, several queries with
 * one required pin, or several queries with a ready-made and possibly null list of pin tuples. All
 * of them pass EvidenceMessageKind.STG and their own ProcessUnitStrokeGenerationMessageKind to the
 * base. Only the Qs-with-needle-selection message passes false as the third base argument; the
 * rest pass true.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Summary description for system messages.
    /// </summary>
    public sealed class STG_PlueschNoValidNeedleSelectionMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-query form. The pin is optional, so a null pinPosition leaves BackReferencePins
        /// untouched and only the query is recorded. A pin at X=5, Y=12 is stored as the tuple (5,
        /// 12, null), with the ControlDataKind? slot left empty.
        /// </summary>
        public STG_PlueschNoValidNeedleSelectionMessage(object context, string selectionQuery, Position<uint>? pinPosition) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_PlueschNoValidNeedleSelection, true)
        {
            if (pinPosition is not null)
            {
                // Position<uint>? is a nullable struct, so the coordinates are read through .Value
                // once the null check has passed.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // The text has no placeholder, and this class registers no parameters through
            // AddParameter.
            DevelopmentMessage = "Die Nadelauswahl des ersten und zweiten Plüschsystems ist nicht identisch.";
            // Target-typed new: the constructed type is whatever the Context property inherited
            // from EvidenceMessage declares, built from the caller's object.
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Multi-query form with a required pin. Position&lt;uint&gt; is not nullable here, so
        /// exactly one pin tuple is added, and it is added before any query.
        /// </summary>
        public STG_PlueschNoValidNeedleSelectionMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_PlueschNoValidNeedleSelection, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Die Nadelauswahl des ersten und zweiten Plüschsystems ist nicht identisch.";
            Context = new(context);
            // Each string in selectionQueryList is handed to SelectionQueries.Add. An empty list
            // adds no query, which leaves the single pin as the only back-reference.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Bulk form. The caller supplies whole pin tuples, so the first slot may be null and the
        /// third may carry a ControlDataKind; the other two constructors always write the third
        /// slot as null.
        /// </summary>
        public STG_PlueschNoValidNeedleSelectionMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)>? pinPositions) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_PlueschNoValidNeedleSelection, true)
        {
            DevelopmentMessage = "Die Nadelauswahl des ersten und zweiten Plüschsystems ist nicht identisch.";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null pinPositions is not the same as an empty one. Null calls Clear, so the
            // message ends with no pin entries even if the collection held some after the base
            // constructor ran. An empty sequence simply adds nothing.
            if (pinPositions is not null)
            {
                // Tuples are added unchanged, one per element; no duplicate filtering happens
                // here.
                pinPositions.ForEach(pinPosition => BackReferencePins.PinPositions.Add(pinPosition));
            }
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
    /// <summary>
    /// Summary description for system messages.
    /// </summary>
    public sealed class STG_StitchCamMaxStitchLengthMessage : EvidenceMessage
    {
        /// <summary>
        /// Holds the same string that is registered as the MaxStitchLength parameter. The private
        /// setter limits assignment to this class's constructors.
        /// </summary>
        public string MaxStitchLength { get; private set; }

        /// <summary>
        /// The parameter has the same name as the property. Inside the body, the bare name refers
        /// to the argument, and the property must be reached through this.
        /// </summary>
        public STG_StitchCamMaxStitchLengthMessage(string MaxStitchLength, object context, string selectionQuery, Position<uint>? pinPosition) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_StitchCamMaxStitchLength, true)
        {
            // ToString on a string returns that string, so the parameter value equals the
            // argument. A null argument throws NullReferenceException here, before any
            // back-reference is recorded.
            AddParameter("MaxStitchLength", MaxStitchLength.ToString());
            // Without the this qualifier, the argument would be assigned to itself and the
            // property would stay null.
            this.MaxStitchLength = MaxStitchLength;
            if (pinPosition is not null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // The text contains a {0} placeholder and ends with a newline. MaxStitchLength is the
            // only parameter this class registers.
            DevelopmentMessage = "Bei geteiltem Abzugsteil wird der maximale Maschenlängen-Wert {0} überschritten.\n";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Same parameter handling as the single-query form, followed by the required pin and then
        /// every query in the list.
        /// </summary>
        public STG_StitchCamMaxStitchLengthMessage(string MaxStitchLength, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_StitchCamMaxStitchLength, true)
        {
            // Registered before the pin and queries, so a null MaxStitchLength fails before any
            // back-reference state changes.
            AddParameter("MaxStitchLength", MaxStitchLength.ToString());
            this.MaxStitchLength = MaxStitchLength;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Bei geteiltem Abzugsteil wird der maximale Maschenlängen-Wert {0} überschritten.\n";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Bulk form. Parameter and text are set first, then queries, then the caller's pin tuples;
        /// a null pin list clears BackReferencePins.
        /// </summary>
        public STG_StitchCamMaxStitchLengthMessage(string MaxStitchLength, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)>? pinPositions) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_StitchCamMaxStitchLength, true)
        {
            AddParameter("MaxStitchLength", MaxStitchLength.ToString());
            this.MaxStitchLength = MaxStitchLength;
            DevelopmentMessage = "Bei geteiltem Abzugsteil wird der maximale Maschenlängen-Wert {0} überschritten.\n";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // The null-versus-empty distinction applies here too: only null clears the pin
            // collection.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(pinPosition => BackReferencePins.PinPositions.Add(pinPosition));
            }
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
    /// <summary>
    /// Summary description for system messages.
    /// </summary>
    public sealed class STG_HoldingDeepInSystemNotPossibleMessage : EvidenceMessage
    {
        /// <summary>
        /// Kept as a string, so the caller decides its formatting. For example, passing "2" stores
        /// "2" both here and as the SystemNumber parameter.
        /// </summary>
        public string SystemNumber { get; private set; }

        /// <summary>
        /// In each constructor of this class, the parameter is registered first, so it is present
        /// even when pinPosition is null and no pin is recorded.
        /// </summary>
        public STG_HoldingDeepInSystemNotPossibleMessage(string SystemNumber, object context, string selectionQuery, Position<uint>? pinPosition) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_HoldingDeepInSystemNotPossible, true)
        {
            // As with MaxStitchLength, ToString on the string argument returns it unchanged and
            // throws if it is null.
            AddParameter("SystemNumber", SystemNumber.ToString());
            this.SystemNumber = SystemNumber;
            if (pinPosition is not null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // SystemNumber is the single registered parameter this class adds next to the {0}
            // placeholder in this text.
            DevelopmentMessage = "Das System {0} kann nicht tiefhalten (Einstellung der Maschine).";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Required-pin form. The pin tuple is (X, Y, null), and every query in the list follows
        /// it.
        /// </summary>
        public STG_HoldingDeepInSystemNotPossibleMessage(string SystemNumber, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_HoldingDeepInSystemNotPossible, true)
        {
            AddParameter("SystemNumber", SystemNumber.ToString());
            this.SystemNumber = SystemNumber;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Das System {0} kann nicht tiefhalten (Einstellung der Maschine).";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Bulk form for the system-number message, ordered the same way: parameter, text, context,
        /// queries, then pins or a clear when the pin list is null.
        /// </summary>
        public STG_HoldingDeepInSystemNotPossibleMessage(string SystemNumber, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)>? pinPositions) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_HoldingDeepInSystemNotPossible, true)
        {
            AddParameter("SystemNumber", SystemNumber.ToString());
            this.SystemNumber = SystemNumber;
            DevelopmentMessage = "Das System {0} kann nicht tiefhalten (Einstellung der Maschine).";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions is not null)
            {
                pinPositions.ForEach(pinPosition => BackReferencePins.PinPositions.Add(pinPosition));
            }
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
    /// <summary>
    /// Summary description for system messages.
    /// </summary>
    public sealed class STG_PlatingYarnInRowWithDifferentPresserFootSettingMessage : EvidenceMessage
    {
        /// <summary>
        /// Parameterless message with the same three-constructor layout as the needle-selection
        /// message; only the kind and the fixed text differ.
        /// </summary>
        public STG_PlatingYarnInRowWithDifferentPresserFootSettingMessage(object context, string selectionQuery, Position<uint>? pinPosition) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_PlatingYarnInRowWithDifferentPresserFootSetting, true)
        {
            if (pinPosition is not null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "Es kommen Plattierfarben mit widersprüchlichen Einstreifervorgaben vor.";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Always records exactly one pin, because Position&lt;uint&gt; cannot be null in this
        /// overload.
        /// </summary>
        public STG_PlatingYarnInRowWithDifferentPresserFootSettingMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_PlatingYarnInRowWithDifferentPresserFootSetting, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Es kommen Plattierfarben mit widersprüchlichen Einstreifervorgaben vor.";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Pin tuples from the caller are copied as given, including any non-null ControlDataKind
        /// in the third slot.
        /// </summary>
        public STG_PlatingYarnInRowWithDifferentPresserFootSettingMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)>? pinPositions) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_PlatingYarnInRowWithDifferentPresserFootSetting, true)
        {
            DevelopmentMessage = "Es kommen Plattierfarben mit widersprüchlichen Einstreifervorgaben vor.";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Null empties BackReferencePins; an empty sequence leaves it as the base constructor
            // left it.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(pinPosition => BackReferencePins.PinPositions.Add(pinPosition));
            }
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
    /// <summary>
    /// Summary description for system messages.
    /// </summary>
    public sealed class STG_UsageOfQsInRowWithNeedleSelectionMessage : EvidenceMessage
    {
        /// <summary>
        /// The only message in this file that passes false as the third base argument. Every other
        /// construction step matches the other classes.
        /// </summary>
        public STG_UsageOfQsInRowWithNeedleSelectionMessage(object context, string selectionQuery, Position<uint>? pinPosition) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_UsageOfQsInRowWithNeedleSelection, false)
        {
            if (pinPosition is not null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // Unlike the other texts here, this one closes with a recommendation against the
            // combination ("nicht empfohlen") rather than a statement that something cannot be
            // done.
            DevelopmentMessage = "Es wird eine Schussfunktion Qs in Verbindung mit einer Nadelauswahl verwendet. Dies ist nicht empfohlen.";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public STG_UsageOfQsInRowWithNeedleSelectionMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_UsageOfQsInRowWithNeedleSelection, false)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Es wird eine Schussfunktion Qs in Verbindung mit einer Nadelauswahl verwendet. Dies ist nicht empfohlen.";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Bulk form; the differing false flag is fixed by the base call, whatever pins or queries
        /// are passed.
        /// </summary>
        public STG_UsageOfQsInRowWithNeedleSelectionMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)>? pinPositions) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_UsageOfQsInRowWithNeedleSelection, false)
        {
            DevelopmentMessage = "Es wird eine Schussfunktion Qs in Verbindung mit einer Nadelauswahl verwendet. Dies ist nicht empfohlen.";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions is not null)
            {
                pinPositions.ForEach(pinPosition => BackReferencePins.PinPositions.Add(pinPosition));
            }
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
    /// <summary>
    /// Summary description for system messages.
    /// </summary>
    public sealed class STG_UsageOfWeftNeedleActionWithoutWeftOfYcMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-query form for the weft-needle-action message. A null pinPosition records only
        /// the query.
        /// </summary>
        public STG_UsageOfWeftNeedleActionWithoutWeftOfYcMessage(object context, string selectionQuery, Position<uint>? pinPosition) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_UsageOfWeftNeedleActionWithoutWeftOfYc, true)
        {
            if (pinPosition is not null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // The text quotes two terms in single quotes. It is stored verbatim and has no
            // placeholder, so no parameter is registered.
            DevelopmentMessage = "Es ist eine 'Nadelaktion mit Schussfunktion' eingetragen ohne, dass ein Fadenführer als 'Schuss' verwendet wird.";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Required-pin form: one pin tuple with a null third slot, followed by all listed queries.
        /// </summary>
        public STG_UsageOfWeftNeedleActionWithoutWeftOfYcMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_UsageOfWeftNeedleActionWithoutWeftOfYc, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Es ist eine 'Nadelaktion mit Schussfunktion' eingetragen ohne, dass ein Fadenführer als 'Schuss' verwendet wird.";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Bulk form. Queries are added before pins, and a null pin list clears any existing pin
        /// entries.
        /// </summary>
        public STG_UsageOfWeftNeedleActionWithoutWeftOfYcMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)>? pinPositions) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_UsageOfWeftNeedleActionWithoutWeftOfYc, true)
        {
            DevelopmentMessage = "Es ist eine 'Nadelaktion mit Schussfunktion' eingetragen ohne, dass ein Fadenführer als 'Schuss' verwendet wird.";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions is not null)
            {
                pinPositions.ForEach(pinPosition => BackReferencePins.PinPositions.Add(pinPosition));
            }
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
    /// <summary>
    /// Summary description for system messages.
    /// </summary>
    public sealed class STG_MachineTypeCanNotSplitMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-query form for the split-action message. The pin is added before the text and
        /// context are set, which matters only if those setters read pins.
        /// </summary>
        public STG_MachineTypeCanNotSplitMessage(object context, string selectionQuery, Position<uint>? pinPosition) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_MachineTypeCanNotSplit, true)
        {
            if (pinPosition is not null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "Die aktuelle Maschine kann die Nadelaktion Split nicht stricken.";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Exactly one pin is recorded, then each query from the list.
        /// </summary>
        public STG_MachineTypeCanNotSplitMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_MachineTypeCanNotSplit, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Die aktuelle Maschine kann die Nadelaktion Split nicht stricken.";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Bulk form with the shared null-clears, empty-adds-nothing rule for pins.
        /// </summary>
        public STG_MachineTypeCanNotSplitMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)>? pinPositions) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_MachineTypeCanNotSplit, true)
        {
            DevelopmentMessage = "Die aktuelle Maschine kann die Nadelaktion Split nicht stricken.";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions is not null)
            {
                pinPositions.ForEach(pinPosition => BackReferencePins.PinPositions.Add(pinPosition));
            }
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
    /// <summary>
    /// Summary description for system messages.
    /// </summary>
    public sealed class STG_MachineCanNotKnitPtsMessage : EvidenceMessage
    {
        /// <summary>
        /// Last message in the file, with the same construction steps and no parameters. Its text
        /// names PTS.
        /// </summary>
        public STG_MachineCanNotKnitPtsMessage(object context, string selectionQuery, Position<uint>? pinPosition) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_MachineCanNotKnitPts, true)
        {
            if (pinPosition is not null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "Die aktuelle Maschine kann nicht mehrere Maschenlängen stricken (PTS).";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Required-pin form: the pin tuple is (X, Y, null), and the queries are added afterwards
        /// in a single pass over the list.
        /// </summary>
        public STG_MachineCanNotKnitPtsMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_MachineCanNotKnitPts, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Die aktuelle Maschine kann nicht mehrere Maschenlängen stricken (PTS).";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Bulk form. When pinPositions is null, the message keeps its queries but carries no pin
        /// back-reference at all.
        /// </summary>
        public STG_MachineCanNotKnitPtsMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)>? pinPositions) :
            base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_MachineCanNotKnitPts, true)
        {
            DevelopmentMessage = "Die aktuelle Maschine kann nicht mehrere Maschenlängen stricken (PTS).";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions is not null)
            {
                pinPositions.ForEach(pinPosition => BackReferencePins.PinPositions.Add(pinPosition));
            }
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
}
