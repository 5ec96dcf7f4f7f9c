/*
 * Defines the sealed pre-condition evidence messages, one class per CheckPreConditionsMessageKind
 * value, each passing EvidenceMessageKind.PRE and that kind to the EvidenceMessage base. Every
 * constructor fills the inherited BackReferencePins list, either from one Position<uint> turned
 * into an (x, y, controlKind) tuple or by copying a whole sequence of such tuples. It then sets a
 * fixed DevelopmentMessage text. The table, counter and track messages also register their values
 * through AddParameter and keep them in read-only properties. The carrier-clamp and multi-system
 * messages instead hold their caller's context weakly and record one or more state selection
 * queries.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Pre Condition Check messages
    /// </summary>
    public sealed class PRE_ClampEnabledAfterKnitInConflictMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-pin form: the position becomes one back-reference tuple with no control kind.
        /// </summary>
        public PRE_ClampEnabledAfterKnitInConflictMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ClampEnabledAfterKnitInConflict, true)
        {
            // X is widened to uint? to fit the tuple shape, and controlKind is left null. A pin at
            // X=12, Y=40 is stored as (12, 40, null).
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Konfiguration: Falsches Modul für 'Einstricken vor Anfang' zugewiesen. Bei der Einstellung 'Klemmen nach Einstricken der Fadenführer deaktivieren' muss das Einstrickmodul folgende Sintralbefehle enthalten: Y-CR0L Y-CR0R.";
        }

        /// <summary>
        /// Multi-pin form: tuples are copied as given, so their control kinds and null X values are
        /// kept.
        /// </summary>
        public PRE_ClampEnabledAfterKnitInConflictMessage(IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)> pinPositions)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ClampEnabledAfterKnitInConflict, true)
        {
            // A null sequence takes the else branch and empties the pin list instead of
            // enumerating it, so the message is built with no pin back-references.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }

            this.DevelopmentMessage = "Konfiguration: Falsches Modul für 'Einstricken vor Anfang' zugewiesen. Bei der Einstellung 'Klemmen nach Einstricken der Fadenführer deaktivieren' muss das Einstrickmodul folgende Sintralbefehle enthalten: Y-CR0L Y-CR0R.";
        }
    }

    /// <summary>
    /// Pre Condition Check messages
    /// </summary>
    public sealed class PRE_YcClampConflictMachineMessage : EvidenceMessage
    {
        /// <summary>
        /// pinPosition is nullable here, so this message can be raised without pointing at any pin.
        /// </summary>
        public PRE_YcClampConflictMachineMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_YcClampConflictMachine, true)
        {
            // Without a position no tuple is added, and the message refers only to the state
            // selection.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Fadenführer fährt in die Klemme obwohl Klemmen deaktiviert ist.";
            // Wrapping the context in a WeakReference lets the message point back to its source
            // without keeping that object alive for the garbage collector.
            Context = new System.WeakReference<object>(context);
            // The single query is added as it is, even if it is null or empty.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Same as the previous constructor, except that the position is required and several
        /// selection queries are copied in their given order.
        /// </summary>
        public PRE_YcClampConflictMachineMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_YcClampConflictMachine, true)
        {
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Fadenführer fährt in die Klemme obwohl Klemmen deaktiviert ist.";
            Context = new System.WeakReference<object>(context);
            // The method group adds each query to the selection list one by one, keeping
            // duplicates.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Unlike the other constructors, the context and queries are set before the pins, and a
        /// null pin sequence is allowed.
        /// </summary>
        public PRE_YcClampConflictMachineMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)> pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_YcClampConflictMachine, true)
        {
            DevelopmentMessage = "Fadenführer fährt in die Klemme obwohl Klemmen deaktiviert ist.";
            Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // As in the other multi-pin constructors, a null sequence empties the pin list rather
            // than failing.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }



    /// <summary>
    /// Pre Condition Check messages
    /// </summary>
    public sealed class PRE_DuplicateIndexInTableMessage : EvidenceMessage
    {
        /// <summary>
        /// Table is dereferenced through ToString, so a null table name throws
        /// NullReferenceException before anything is recorded.
        /// </summary>
        public PRE_DuplicateIndexInTableMessage(string Table, ushort Index, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_DuplicateIndexInTable, true)
        {
            // The parameters are added in the same order as the {0} and {1} placeholders in the
            // text below. Table "YC" with Index 7 adds "YC" and then "7".
            AddParameter(nameof(Table), Table.ToString());
            AddParameter(nameof(Index), Index.ToString());
            // Both values are also kept as typed properties, so callers can read the index as a
            // ushort without parsing the parameter string.
            this.Table = Table;
            this.Index = Index;
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "In der Tabelle {0} wird der Index {1} mehrfach verwendet.";
        }

        /// <summary>
        /// Same parameters and properties as the single-pin form; only the way pins are filled
        /// differs.
        /// </summary>
        public PRE_DuplicateIndexInTableMessage(string Table, ushort Index, IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)> pinPositions)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_DuplicateIndexInTable, true)
        {
            AddParameter(nameof(Table), Table.ToString());
            AddParameter(nameof(Index), Index.ToString());
            this.Table = Table;
            this.Index = Index;
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "In der Tabelle {0} wird der Index {1} mehrfach verwendet.";
        }

        /// <summary>
        /// Tabelle Party
        /// </summary>
        public string Table { get; private set; }

        /// <summary>
        /// Index Party
        /// </summary>
        public ushort Index { get; private set; }
    }

    /// <summary>
    /// Pre Condition Check messages
    /// </summary>
    public sealed class PRE_DuplicateCounterInCycleTableMessage : EvidenceMessage
    {
        /// <summary>
        /// Counter is a string here, so its ToString call only returns it unchanged; a null counter
        /// still throws NullReferenceException.
        /// </summary>
        public PRE_DuplicateCounterInCycleTableMessage(string Counter, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_DuplicateCounterInCycleTable, true)
        {
            // This is the only parameter, and it matches the single {0} placeholder.
            AddParameter(nameof(Counter), Counter.ToString());
            this.Counter = Counter;
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "There are more than one entries in the cycle table with counter {0}";
        }

        /// <summary>
        /// A null pin sequence leaves the message with an empty pin list.
        /// </summary>
        public PRE_DuplicateCounterInCycleTableMessage(string Counter, IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)> pinPositions)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_DuplicateCounterInCycleTable, true)
        {
            AddParameter(nameof(Counter), Counter.ToString());
            this.Counter = Counter;
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "There are more than one entries in the cycle table with counter {0}";
        }

        /// <summary>
        /// Holds the counter value given to the constructor; it is set once and never changed
        /// afterwards.
        /// </summary>
        public string Counter { get; private set; }
    }

    /// <summary>
    /// Pre Condition Check messages
    /// </summary>
    public sealed class PRE_MissingIndexInTableMessage : EvidenceMessage
    {
        /// <summary>
        /// The table name is the only parameter, matching the {0} in the message text.
        /// </summary>
        public PRE_MissingIndexInTableMessage(string Table, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MissingIndexInTable, true)
        {
            AddParameter(nameof(Table), Table.ToString());
            this.Table = Table;
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "In der Tabelle {0} werden Einträge ohne gültigen Index verwendet";
        }

        /// <summary>
        /// Multi-pin variant that keeps each tuple's control kind as supplied.
        /// </summary>
        public PRE_MissingIndexInTableMessage(string Table, IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)> pinPositions)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MissingIndexInTable, true)
        {
            AddParameter(nameof(Table), Table.ToString());
            this.Table = Table;
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "In der Tabelle {0} werden Einträge ohne gültigen Index verwendet";
        }

        /// <summary>
        /// Tabelle Party
        /// </summary>
        public string Table { get; private set; }
    }

    /// <summary>
    /// Pre Condition Check messages
    /// </summary>
    public sealed class PRE_MultiSystemColorInKnitRowMessage : EvidenceMessage
    {
        /// <summary>
        /// Same construction as the carrier-clamp message, but with its own kind and text. A null
        /// position adds no pin.
        /// </summary>
        public PRE_MultiSystemColorInKnitRowMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiSystemColorInKnitRow, true)
        {
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Mehrsystemiges Stricken ist nur über die ganze Breite erlaubt";
            // The context is held weakly, as in the other context-carrying messages.
            Context = new System.WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Requires a position and takes a list of selection queries, which are added in order.
        /// </summary>
        public PRE_MultiSystemColorInKnitRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiSystemColorInKnitRow, true)
        {
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Mehrsystemiges Stricken ist nur über die ganze Breite erlaubt";
            Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// A null pinPositions is tolerated, but selectionQueryList is enumerated before that
        /// check.
        /// </summary>
        public PRE_MultiSystemColorInKnitRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)> pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiSystemColorInKnitRow, true)
        {
            DevelopmentMessage = "Mehrsystemiges Stricken ist nur über die ganze Breite erlaubt";
            Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
    /// <summary>
    /// Pre Condition Check messages
    /// </summary>
    public sealed class PRE_CheckYcTableForSintralCarrierMessage : EvidenceMessage
    {
        /// <summary>
        /// The byte track is turned into its decimal string for the parameter; track 3 becomes "3".
        /// </summary>
        public PRE_CheckYcTableForSintralCarrierMessage(byte track, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_CheckYcTableForSintralCarrier, true)
        {
            // The parameter name comes from nameof, so it is the lower-case "track".
            AddParameter(nameof(track), track.ToString());
            this.track = track;
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Sintral-Funktion verwendet nicht vorhandenen Fadenführer";
        }

        /// <summary>
        /// Multi-pin variant with the same track parameter and property.
        /// </summary>
        public PRE_CheckYcTableForSintralCarrierMessage(byte track, IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)> pinPositions)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_CheckYcTableForSintralCarrier, true)
        {
            AddParameter(nameof(track), track.ToString());
            this.track = track;
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Sintral-Funktion verwendet nicht vorhandenen Fadenführer";
        }

        /// <summary>
        /// The raw byte is kept next to its string parameter, so callers can compare tracks
        /// numerically.
        /// </summary>
        public byte track { get; private set; }
    }
}
