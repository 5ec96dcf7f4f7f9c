/*
 * Builds the evidence messages for KIO findings. Each finding has its own sealed EvidenceMessage
 * subclass, which passes EvidenceMessageKind.KIO, its own ProcessUnitKnitInOutMessageKind and a
 * flag to the base constructor; the flag is true for the error and kicking classes and false for
 * the three warning classes. Seven of the nine classes offer three constructor shapes: a single
 * selection query with an optional pin, a query list with exactly one pin, and a query list with
 * any number of pin tuples. Every constructor fills state held by the base class: a named
 * parameter where the class has one, a fallback DevelopmentMessage, and where taken a weakly held
 * Context, the selection queries and the pin back-references. A single Position is turned into the
 * same (x, y, control kind) tuple the list constructors accept, so all pins share one shape.
 */
namespace Phx.Components.Technic.Messages
{
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
	using Phx.Extensions;
	using System;
    using System.Collections.Generic;
    using System.Xml.Linq;

    /// <summary>
    /// Error raised when no tile with the selected repetition width is found. The module name is
    /// kept twice: as the "Module" parameter and in the read-only Module property.
    /// </summary>
    public sealed class KIO_TileRepetitionWidthErrorMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-query form. When pinPosition is null no pin is recorded, so the message points
        /// back only through the selection query and the context. The query is added as it is
        /// passed in.
        /// </summary>
        public KIO_TileRepetitionWidthErrorMessage(string Module, object context, string selectionQuery, Data.Position<UInt32>? pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_TileRepetitionWidthError, true)
        {
            // String.ToString returns the same text. A null Module throws NullReferenceException
            // here, before any other state is set.
            AddParameter("Module", Module.ToString());
            this.Module = Module;
            // X and Y go into the tuple shape used by the list constructors, with the control kind
            // left null. For example, a pin at X=12, Y=3 is stored as (12, 3, null).
            if (pinPosition.HasValue)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(Data.PatternData.State.ControlDataKind?)));

            // The fallback text holds a {0} placeholder. The module name itself is stored as the
            // "Module" parameter and is not formatted into this string here.
            this.DevelopmentMessage = "{0}: Keine Kachel mit ausgewählter Wiederholungsbreite gefunden";// Fallback, should not be seen anywhere.
            // The context is held through a WeakReference, so this message does not keep the
            // object alive. A reader must allow for the target having been collected.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// List form with one required pin. Because pinPosition is not nullable, exactly one pin is
        /// always recorded, whatever the length of selectionQueryList.
        /// </summary>
        public KIO_TileRepetitionWidthErrorMessage(string Module, object context, IEnumerable<string> selectionQueryList, Data.Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_TileRepetitionWidthError, true)
        {
            AddParameter("Module", Module.ToString());
            this.Module = Module;
            // The pin is stored with a null control kind, the same as in the single-query form.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(Data.PatternData.State.ControlDataKind?)));

            this.DevelopmentMessage = "{0}: Keine Kachel mit ausgewählter Wiederholungsbreite gefunden";// Fallback, should not be seen anywhere.
            this.Context = new WeakReference<object>(context);
            // The ForEach extension passes each query, in enumeration order, to the Add method of
            // SelectionQueries. An empty list leaves the message with no query back-reference.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Most general form: pins arrive as ready-made tuples, so callers can give a control kind
        /// or leave x null. A null pinPositions clears BackReferencePins.PinPositions, so the
        /// message ends with no pins whatever was there before. An empty sequence adds nothing.
        /// </summary>
        public KIO_TileRepetitionWidthErrorMessage(string Module, object context, IEnumerable<string> selectionQueryList, IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? cp)> pinPositions)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_TileRepetitionWidthError, true)
        {
            AddParameter("Module", Module.ToString());
            this.Module = Module;

            this.DevelopmentMessage = "{0}: Keine Kachel mit ausgewählter Wiederholungsbreite gefunden";// Fallback, should not be seen anywhere.
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Add pins if given.
            if (pinPositions != null) pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else this.BackReferencePins.PinPositions.Clear();
        }

        /// <summary>
        /// Set only by the constructors; it matches the value stored as the "Module" parameter.
        /// </summary>
        public string Module { get; private set; }
    }
    /// <summary>
    /// Error for the selected processing order. Its three constructors behave like those of the
    /// repetition width message; only the message kind and the fallback text differ.
    /// </summary>
    public sealed class KIO_TileProcessingOrderErrorMessage : EvidenceMessage
    {
        /// <summary>
        /// As in the other single-query forms, a null pinPosition records no pin, while the query
        /// is still added and the context is still wrapped weakly.
        /// </summary>
        public KIO_TileProcessingOrderErrorMessage(string Module, object context, string selectionQuery, Data.Position<UInt32>? pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_TileProcessingOrderError, true)
        {
            AddParameter("Module", Module.ToString());
            this.Module = Module;
            if (pinPosition.HasValue)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(Data.PatternData.State.ControlDataKind?)));

            this.DevelopmentMessage = "{0}: Keine Kachel mit ausgewählter Verarbeitungsreihenfolge gefunden";// Fallback, should not be seen anywhere.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Exactly one pin is always recorded, followed by every query from the list in enumeration
        /// order.
        /// </summary>
        public KIO_TileProcessingOrderErrorMessage(string Module, object context, IEnumerable<string> selectionQueryList, Data.Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_TileProcessingOrderError, true)
        {
            AddParameter("Module", Module.ToString());
            this.Module = Module;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(Data.PatternData.State.ControlDataKind?)));

            this.DevelopmentMessage = "{0}: Keine Kachel mit ausgewählter Verarbeitungsreihenfolge gefunden";// Fallback, should not be seen anywhere.
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// A null pinPositions clears the pin list. Otherwise each tuple is added unchanged,
        /// including its possibly null x and control kind.
        /// </summary>
        public KIO_TileProcessingOrderErrorMessage(string Module, object context, IEnumerable<string> selectionQueryList, IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? cp)> pinPositions)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_TileProcessingOrderError, true)
        {
            AddParameter("Module", Module.ToString());
            this.Module = Module;

            this.DevelopmentMessage = "{0}: Keine Kachel mit ausgewählter Verarbeitungsreihenfolge gefunden";// Fallback, should not be seen anywhere.
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Add pins if given.
            if (pinPositions != null) pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else this.BackReferencePins.PinPositions.Clear();
        }

        /// <summary>
        /// Read-only outside the class and set once by whichever constructor ran.
        /// </summary>
        public string Module { get; private set; }
    }
    /// <summary>
    /// Tile error for a required direction and side. It has the same three constructor shapes as
    /// the other tile messages and differs only in kind and fallback text.
    /// </summary>
    public sealed class KIO_TileDirectionErrorMessage : EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition leaves the pin list untouched; a present one becomes (X, Y, null).
        /// </summary>
        public KIO_TileDirectionErrorMessage(string Module, object context, string selectionQuery, Data.Position<UInt32>? pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_TileDirectionError, true)
        {
            AddParameter("Module", Module.ToString());
            this.Module = Module;
            if (pinPosition.HasValue)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(Data.PatternData.State.ControlDataKind?)));

            this.DevelopmentMessage = "{0}: Keine Kachel mit benötigter Schlittenrichtung und Seite gefunden";// Fallback, should not be seen anywhere.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// The non-nullable pin guarantees at least one pin back-reference on this path.
        /// </summary>
        public KIO_TileDirectionErrorMessage(string Module, object context, IEnumerable<string> selectionQueryList, Data.Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_TileDirectionError, true)
        {
            AddParameter("Module", Module.ToString());
            this.Module = Module;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(Data.PatternData.State.ControlDataKind?)));

            this.DevelopmentMessage = "{0}: Keine Kachel mit benötigter Schlittenrichtung und Seite gefunden";// Fallback, should not be seen anywhere.
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Pins are added after the queries. A null sequence clears the pins, so the message then
        /// refers back only through queries and context.
        /// </summary>
        public KIO_TileDirectionErrorMessage(string Module, object context, IEnumerable<string> selectionQueryList, IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? cp)> pinPositions)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_TileDirectionError, true)
        {
            AddParameter("Module", Module.ToString());
            this.Module = Module;

            this.DevelopmentMessage = "{0}: Keine Kachel mit benötigter Schlittenrichtung und Seite gefunden";// Fallback, should not be seen anywhere.
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Add pins if given.
            if (pinPositions != null) pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else this.BackReferencePins.PinPositions.Clear();
        }

        public string Module { get; private set; }
    }
    /// <summary>
    /// Generic KIO_TileError counterpart of the three tile messages above, with the same parameter,
    /// context, query and pin handling.
    /// </summary>
    public sealed class KIO_TileErrorMessage : EvidenceMessage
    {
        /// <summary>
        /// A null Module throws at the ToString call. A null pinPosition records no pin.
        /// </summary>
        public KIO_TileErrorMessage(string Module, object context, string selectionQuery, Data.Position<UInt32>? pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_TileError, true)
        {
            AddParameter("Module", Module.ToString());
            this.Module = Module;
            if (pinPosition.HasValue)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(Data.PatternData.State.ControlDataKind?)));

            this.DevelopmentMessage = "{0}: Keine passende Kachel gefunden";// Fallback, should not be seen anywhere.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public KIO_TileErrorMessage(string Module, object context, IEnumerable<string> selectionQueryList, Data.Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_TileError, true)
        {
            AddParameter("Module", Module.ToString());
            this.Module = Module;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(Data.PatternData.State.ControlDataKind?)));

            this.DevelopmentMessage = "{0}: Keine passende Kachel gefunden";// Fallback, should not be seen anywhere.
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Accepts tuples directly; a null pinPositions empties the pin list instead of adding to
        /// it.
        /// </summary>
        public KIO_TileErrorMessage(string Module, object context, IEnumerable<string> selectionQueryList, IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? cp)> pinPositions)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_TileError, true)
        {
            AddParameter("Module", Module.ToString());
            this.Module = Module;

            this.DevelopmentMessage = "{0}: Keine passende Kachel gefunden";// Fallback, should not be seen anywhere.
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Add pins if given.
            if (pinPositions != null) pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else this.BackReferencePins.PinPositions.Clear();
        }

        /// <summary>
        /// Holds the same text as the "Module" parameter.
        /// </summary>
        public string Module { get; private set; }
    }
    /// <summary>
    /// Error with no module, context or selection query. Its constructors record only pins and the
    /// fallback text and call AddParameter nowhere, so the message has no named parameters.
    /// </summary>
    public sealed class KIO_KeMissingForKickingMessage : EvidenceMessage
    {
        /// <summary>
        /// Always exactly one pin, with a null control kind.
        /// </summary>
        public KIO_KeMissingForKickingMessage(Data.Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_KeMissingForKicking, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(Data.PatternData.State.ControlDataKind?)));

            this.DevelopmentMessage = "Strickelement für Fadenführer kicken nicht gefunden!";// Fallback, should not be seen anywhere.
        }

        /// <summary>
        /// Here the pins are handled before DevelopmentMessage is set; the two writes do not depend
        /// on each other. A null pinPositions clears the pin list and leaves the message with no
        /// back-reference at all.
        /// </summary>
        public KIO_KeMissingForKickingMessage(IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? cp)> pinPositions)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_KeMissingForKicking, true)
        {

            // Add pins if given.
            if (pinPositions != null) pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else this.BackReferencePins.PinPositions.Clear();

            // No placeholder in this text, since this class sets no parameter.
            this.DevelopmentMessage = "Strickelement für Fadenführer kicken nicht gefunden!";// Fallback, should not be seen anywhere.
        }
    }
    /// <summary>
    /// Warning: passes false to the base. It takes no module name, so no parameter is added;
    /// otherwise the three constructors match those of the tile messages.
    /// </summary>
    public sealed class KIO_FullWidthWarningMessage : EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition records no pin, but the query and the weakly held context are always
        /// set.
        /// </summary>
        public KIO_FullWidthWarningMessage(object context, string selectionQuery, Data.Position<UInt32>? pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_FullWidthWarning, false)
        {
            if (pinPosition.HasValue)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(Data.PatternData.State.ControlDataKind?)));

            // Fallback text without a placeholder, which matches the absence of any parameter in
            // this class.
            this.DevelopmentMessage = "Whole width knit in row necessary!";// Fallback, should not be seen anywhere.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// One pin is always added; the queries follow in enumeration order.
        /// </summary>
        public KIO_FullWidthWarningMessage(object context, IEnumerable<string> selectionQueryList, Data.Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_FullWidthWarning, false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(Data.PatternData.State.ControlDataKind?)));

            this.DevelopmentMessage = "Whole width knit in row necessary!";// Fallback, should not be seen anywhere.
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// A null pinPositions clears the pin list; a non-null sequence has every tuple added
        /// unchanged.
        /// </summary>
        public KIO_FullWidthWarningMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? cp)> pinPositions)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_FullWidthWarning, false)
        {

            this.DevelopmentMessage = "Whole width knit in row necessary!";// Fallback, should not be seen anywhere.
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Add pins if given.
            if (pinPositions != null) pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else this.BackReferencePins.PinPositions.Clear();
        }
    }
    /// <summary>
    /// Error keyed by a Name rather than a Module, stored as the "Name" parameter. It sets no
    /// Context and no selection queries, only pins and the fallback text.
    /// </summary>
    public sealed class KIO_NoSegmentErrorMessage : EvidenceMessage
    {
        /// <summary>
        /// A null Name throws at the ToString call. The single pin is always recorded with a null
        /// control kind.
        /// </summary>
        public KIO_NoSegmentErrorMessage(string Name, Data.Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_NoSegmentError, true)
        {
            AddParameter("Name", Name.ToString());
            this.Name = Name;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(Data.PatternData.State.ControlDataKind?)));

            this.DevelopmentMessage = "Das ausgewählte Modul enthält keine Bereichsabgrenzung in der Suchreihe";// Fallback, should not be seen anywhere.
        }

        /// <summary>
        /// Same parameter handling as the single-pin form. A null pinPositions clears the pins,
        /// leaving only the name to identify the finding.
        /// </summary>
        public KIO_NoSegmentErrorMessage(string Name, IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? cp)> pinPositions)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_NoSegmentError, true)
        {
            AddParameter("Name", Name.ToString());
            this.Name = Name;

            // Add pins if given.
            if (pinPositions != null) pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else this.BackReferencePins.PinPositions.Clear();

            this.DevelopmentMessage = "Das ausgewählte Modul enthält keine Bereichsabgrenzung in der Suchreihe";// Fallback, should not be seen anywhere.
        }

        /// <summary>
        /// Set once in either constructor; it matches the "Name" parameter.
        /// </summary>
        public string Name { get; private set; }
    }
    /// <summary>
    /// Warning with false passed to the base and no named parameter. Its constructors mirror those
    /// of the full width warning.
    /// </summary>
    public sealed class KIO_OffsetIgnoredWarningMessage : EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition means the message points back only through its query and context.
        /// </summary>
        public KIO_OffsetIgnoredWarningMessage(object context, string selectionQuery, Data.Position<UInt32>? pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_OffsetIgnoredWarning, false)
        {
            if (pinPosition.HasValue)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(Data.PatternData.State.ControlDataKind?)));

            this.DevelopmentMessage = "Der Reihenoffset beim Einstricken konnte nicht umgesetzt werden!";// Fallback, should not be seen anywhere.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// The pin is required here, so exactly one pin back-reference is always recorded.
        /// </summary>
        public KIO_OffsetIgnoredWarningMessage(object context, IEnumerable<string> selectionQueryList, Data.Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_OffsetIgnoredWarning, false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(Data.PatternData.State.ControlDataKind?)));

            this.DevelopmentMessage = "Der Reihenoffset beim Einstricken konnte nicht umgesetzt werden!";// Fallback, should not be seen anywhere.
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Pins come last: a null sequence clears them, while any tuples given are added unchanged.
        /// </summary>
        public KIO_OffsetIgnoredWarningMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? cp)> pinPositions)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_OffsetIgnoredWarning, false)
        {

            this.DevelopmentMessage = "Der Reihenoffset beim Einstricken konnte nicht umgesetzt werden!";// Fallback, should not be seen anywhere.
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Add pins if given.
            if (pinPositions != null) pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else this.BackReferencePins.PinPositions.Clear();
        }
    }
    /// <summary>
    /// Last warning class, also passing false to the base. It has the same three constructor shapes
    /// and no named parameter.
    /// </summary>
    public sealed class KIO_NoMatchWarningMessage : EvidenceMessage
    {
        /// <summary>
        /// A pin is recorded only when pinPosition has a value; the query is added as it is passed
        /// in.
        /// </summary>
        public KIO_NoMatchWarningMessage(object context, string selectionQuery, Data.Position<UInt32>? pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_NoMatchWarning, false)
        {
            if (pinPosition.HasValue)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(Data.PatternData.State.ControlDataKind?)));

            this.DevelopmentMessage = "Das ausgewählte Modul konnte nicht eingesetzt werden! Keine passende Nadelbelegung gefunden";// Fallback, should not be seen anywhere.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Always one pin with a null control kind; every query in the list follows.
        /// </summary>
        public KIO_NoMatchWarningMessage(object context, IEnumerable<string> selectionQueryList, Data.Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_NoMatchWarning, false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(Data.PatternData.State.ControlDataKind?)));

            this.DevelopmentMessage = "Das ausgewählte Modul konnte nicht eingesetzt werden! Keine passende Nadelbelegung gefunden";// Fallback, should not be seen anywhere.
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Queries are added first, then the pins. A null pinPositions clears the pin list.
        /// </summary>
        public KIO_NoMatchWarningMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? cp)> pinPositions)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_NoMatchWarning, false)
        {

            this.DevelopmentMessage = "Das ausgewählte Modul konnte nicht eingesetzt werden! Keine passende Nadelbelegung gefunden";// Fallback, should not be seen anywhere.
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Add pins if given.
            if (pinPositions != null) pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else this.BackReferencePins.PinPositions.Clear();
        }
    }
}
