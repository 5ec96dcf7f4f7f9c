/*
 * Defines sealed EvidenceMessage subclasses of kind EvidenceMessageKind.KEC, one per
 * KECheckMessageKind value, each with a fixed DevelopmentMessage text. Most classes offer the same
 * three constructors. Each stores the context object as a weak reference, adds selection queries
 * to BackReferenceStateSelections and adds pin positions to BackReferencePins. The constructors
 * differ only in taking one query or a list, and one position or a list of position tuples.
 * KEC_InvalidSizeOfModuleMessage takes pins only, and KEC_DifferentRackingMessage is the only
 * class that passes false as the base constructor's last argument.
 */
#nullable disable
namespace Phx.Components.Technic.Messages
{
    using System;
    using System.Collections.Generic;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;

    #region Column layer

    /// <summary>
    /// Message for KECheckMessageKind.KEC_NoColumnLayerDefined; every constructor passes true as
    /// the last base argument and sets the same development text, so callers choose a constructor
    /// only by the shape of their query and pin data.
    /// </summary>
    public sealed class KEC_NoColumnLayerDefinedMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-query form: a null pinPosition adds no pin, while selectionQuery is added as
        /// given, with no null or empty check, because nullable checks are disabled for this file.
        /// </summary>
        public KEC_NoColumnLayerDefinedMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(
            EvidenceMessageKind.KEC,
                KECheckMessageKind.KEC_NoColumnLayerDefined, true)
        {
            // A Position<uint> becomes a pin tuple by widening X to uint? and leaving ControlData
            // null, so a position of (3, 7) is stored as (3, 7, null).
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            this.DevelopmentMessage = "Fehlende Spaltenlage.";
            // The context is held through a WeakReference, so this message does not keep the
            // context alive; readers must handle TryGetTarget returning false once it has been
            // collected.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// List form with one position: the Position&lt;uint&gt; parameter is not nullable, so this
        /// constructor always adds exactly one pin, and it adds every query from the list in
        /// enumeration order.
        /// </summary>
        public KEC_NoColumnLayerDefinedMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.KEC,
                KECheckMessageKind.KEC_NoColumnLayerDefined, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Fehlende Spaltenlage.";
            this.Context = new WeakReference<object>(context);
            // The list is walked once, so a lazily evaluated sequence is evaluated here, when the
            // message is built.
            selectionQueryList.ForEach(a => this.BackReferenceStateSelections.SelectionQueries.Add(a));
        }

        /// <summary>
        /// Tuple form: tuples are stored unchanged, so a null X and any ControlDataKind value reach
        /// BackReferencePins as given, which the other two constructors cannot express.
        /// </summary>
        public KEC_NoColumnLayerDefinedMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(
                EvidenceMessageKind.KEC,
                KECheckMessageKind.KEC_NoColumnLayerDefined, true)
        {
            this.DevelopmentMessage = "Fehlende Spaltenlage.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => this.BackReferenceStateSelections.SelectionQueries.Add(a));
            // A null pinPositions is not enumerated; PinPositions is cleared instead, which leaves
            // the message with no pins at all.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }

    /// <summary>
    /// Message for KECheckMessageKind.KEC_InvalidColumnLayer, built the same way as the class
    /// above, with the same three constructor shapes and a different development text.
    /// </summary>
    public sealed class KEC_InvalidColumnLayerMessage : EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition adds no pin; the query is added even when it is null.
        /// </summary>
        public KEC_InvalidColumnLayerMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidColumnLayer, true)
        {
            // Converts a position of (x, y) to the tuple (x, y, null); no ControlData is attached
            // in this form.
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            this.DevelopmentMessage = "Unzulässige Spaltenlage.";
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Always adds one pin from the non-nullable position, then adds every query in the list in
        /// order.
        /// </summary>
        public KEC_InvalidColumnLayerMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(
            EvidenceMessageKind.KEC,
                KECheckMessageKind.KEC_InvalidColumnLayer, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Unzulässige Spaltenlage.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => this.BackReferenceStateSelections.SelectionQueries.Add(a));
        }

        /// <summary>
        /// Tuple form: the pins keep their nullable X and their ControlData as passed.
        /// </summary>
        public KEC_InvalidColumnLayerMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(
                EvidenceMessageKind.KEC,
                KECheckMessageKind.KEC_InvalidColumnLayer, true)
        {
            this.DevelopmentMessage = "Unzulässige Spaltenlage.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => this.BackReferenceStateSelections.SelectionQueries.Add(a));
            // When pinPositions is null, the pin collection is cleared rather than filled.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }

    /// <summary>
    /// Message for KECheckMessageKind.KEC_WrongColumnLayerInColumn, with the three constructor
    /// shapes shared across this file.
    /// </summary>
    public sealed class KEC_WrongColumnLayerInColumnMessage : EvidenceMessage
    {
        /// <summary>
        /// Optional pin: a null position leaves BackReferencePins without an added entry, while the
        /// single query is still recorded.
        /// </summary>
        public KEC_WrongColumnLayerInColumnMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_WrongColumnLayerInColumn, true)
        {
            // The pin tuple is (X, Y, null), so ControlData stays unset for positions given as
            // Position<uint>.
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            this.DevelopmentMessage = "Falsche Spaltenlage definiert.";
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// One mandatory pin plus a query list whose items are added one by one in enumeration
        /// order.
        /// </summary>
        public KEC_WrongColumnLayerInColumnMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(
            EvidenceMessageKind.KEC,
                KECheckMessageKind.KEC_WrongColumnLayerInColumn, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Falsche Spaltenlage definiert.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => this.BackReferenceStateSelections.SelectionQueries.Add(a));
        }

        /// <summary>
        /// Pin tuples are passed through unchanged, so a caller can record a pin with no X value.
        /// </summary>
        public KEC_WrongColumnLayerInColumnMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(
                EvidenceMessageKind.KEC,
                KECheckMessageKind.KEC_WrongColumnLayerInColumn, true)
        {
            this.DevelopmentMessage = "Falsche Spaltenlage definiert.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => this.BackReferenceStateSelections.SelectionQueries.Add(a));
            // A null sequence clears PinPositions; an empty sequence adds nothing and leaves the
            // collection as the base constructor left it.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }

    #endregion

    #region Colors

    /// <summary>
    /// Message for KECheckMessageKind.KEC_BindOffSymbolsWithoutColor; its development text is
    /// English, unlike the column-layer messages above.
    /// </summary>
    public sealed class KEC_BindOffSymbolsWithoutColorMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-query form; a null pinPosition means no pin is added.
        /// </summary>
        public KEC_BindOffSymbolsWithoutColorMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KEC,
                KECheckMessageKind.KEC_BindOffSymbolsWithoutColor, true)
        {
            // Stores the nullable position's value as (X, Y, null) only when HasValue is true.
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            this.DevelopmentMessage = "Bind off symbols need a definition color.";
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Adds one pin from the non-nullable position and every query from the list.
        /// </summary>
        public KEC_BindOffSymbolsWithoutColorMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(
            EvidenceMessageKind.KEC,
                KECheckMessageKind.KEC_BindOffSymbolsWithoutColor, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Bind off symbols need a definition color.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => this.BackReferenceStateSelections.SelectionQueries.Add(a));
        }

        /// <summary>
        /// Tuple form: queries are added first, then pins, or the pins are cleared when the
        /// sequence is null.
        /// </summary>
        public KEC_BindOffSymbolsWithoutColorMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(
                EvidenceMessageKind.KEC,
                KECheckMessageKind.KEC_BindOffSymbolsWithoutColor, true)
        {
            this.DevelopmentMessage = "Bind off symbols need a definition color.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => this.BackReferenceStateSelections.SelectionQueries.Add(a));
            // A null pinPositions clears the pin collection instead of throwing on enumeration.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }

    /// <summary>
    /// Message for KECheckMessageKind.KEC_BindOffSymbolsWithDifferentColors, parallel to the
    /// without-color message, with its own text.
    /// </summary>
    public sealed class KEC_BindOffSymbolsWithDifferentColorsMessage : EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition skips the pin, and the query is recorded as given.
        /// </summary>
        public KEC_BindOffSymbolsWithDifferentColorsMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KEC,
                KECheckMessageKind.KEC_BindOffSymbolsWithDifferentColors, true)
        {
            // Same conversion as elsewhere: position (x, y) is stored as (x, y, null).
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            this.DevelopmentMessage = "Bind off symbols need one definition color.";
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Always records one pin, then adds every query in the list in order.
        /// </summary>
        public KEC_BindOffSymbolsWithDifferentColorsMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(
            EvidenceMessageKind.KEC,
                KECheckMessageKind.KEC_BindOffSymbolsWithDifferentColors, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Bind off symbols need one definition color.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => this.BackReferenceStateSelections.SelectionQueries.Add(a));
        }

        /// <summary>
        /// Tuple form keeps each pin's nullable X and its ControlData.
        /// </summary>
        public KEC_BindOffSymbolsWithDifferentColorsMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(
                EvidenceMessageKind.KEC,
                KECheckMessageKind.KEC_BindOffSymbolsWithDifferentColors, true)
        {
            this.DevelopmentMessage = "Bind off symbols need one definition color.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => this.BackReferenceStateSelections.SelectionQueries.Add(a));
            // A null sequence clears the pins; a non-null sequence is copied entry by entry.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }

    #endregion

    /// <summary>
    /// Message for KECheckMessageKind.KEC_InvalidSizeOfModule; its constructors take pins only, so
    /// Context and the selection queries are not set here.
    /// </summary>
    public sealed class KEC_InvalidSizeOfModuleMessage : EvidenceMessage
    {
        /// <summary>
        /// Records exactly one pin, with ControlData null, and the development text.
        /// </summary>
        public KEC_InvalidSizeOfModuleMessage(Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.KEC,
                KECheckMessageKind.KEC_InvalidSizeOfModule, true)
        {
            // The position (x, y) is stored as the tuple (x, y, null).
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Invalid size of module.";
        }

        /// <summary>
        /// Tuple form without context or queries; the pins are copied as given.
        /// </summary>
        public KEC_InvalidSizeOfModuleMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(
                EvidenceMessageKind.KEC,
                KECheckMessageKind.KEC_InvalidSizeOfModule, true)
        {
            // A null sequence clears PinPositions. Here the development text is set after the
            // pins, an order that does not matter because the two assignments touch different
            // members.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
            this.DevelopmentMessage = "Invalid size of module.";
        }
    }
    
    /// <summary>
    /// Message for KECheckMessageKind.KEC_DifferentRacking; every constructor passes false as the
    /// last base argument, the only class in this file to do so.
    /// </summary>
    public sealed class KEC_DifferentRackingMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-query form; a null pinPosition adds no pin.
        /// </summary>
        public KEC_DifferentRackingMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DifferentRacking, false)
        {
            // The pin is stored as (X, Y, null) when a position is present.
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            // The text states that the design row's racking is used when it differs from the first
            // knitting technique row, and the same text is repeated in all three constructors.
            this.DevelopmentMessage = "Designreihe und erste strickende Technikreihe enthalten unterschiedlichen Versatzdaten. Es wird der Versatz der Designreihe verwendet.";
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Always adds one pin from the non-nullable position, then every query from the list.
        /// </summary>
        public KEC_DifferentRackingMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.KEC,
                KECheckMessageKind.KEC_DifferentRacking, false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Designreihe und erste strickende Technikreihe enthalten unterschiedlichen Versatzdaten. Es wird der Versatz der Designreihe verwendet.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => this.BackReferenceStateSelections.SelectionQueries.Add(a));
        }

        /// <summary>
        /// Tuple form: queries first, then the pins copied unchanged, keeping nullable X and
        /// ControlData.
        /// </summary>
        public KEC_DifferentRackingMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(
                EvidenceMessageKind.KEC,
                KECheckMessageKind.KEC_DifferentRacking, false)
        {
            this.DevelopmentMessage = "Designreihe und erste strickende Technikreihe enthalten unterschiedlichen Versatzdaten. Es wird der Versatz der Designreihe verwendet.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => this.BackReferenceStateSelections.SelectionQueries.Add(a));
            // When pinPositions is null, the pin collection is cleared instead.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }

    /// <summary>
    /// Message for KECheckMessageKind.KEC_ExecutingRowMissing, with the three constructor shapes
    /// used throughout this file.
    /// </summary>
    public sealed class KEC_ExecutingRowMissingMessage : EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition skips the pin; the single query is added as given.
        /// </summary>
        public KEC_ExecutingRowMissingMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_ExecutingRowMissing, true)
        {
            // Converts the position to a tuple whose ControlData is null.
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            this.DevelopmentMessage = "Eine Kachel benötigt mindestens eine ausführende Reihe.";
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// One mandatory pin plus every query from the list, in enumeration order.
        /// </summary>
        public KEC_ExecutingRowMissingMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(
            EvidenceMessageKind.KEC,
                KECheckMessageKind.KEC_ExecutingRowMissing, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Eine Kachel benötigt mindestens eine ausführende Reihe.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => this.BackReferenceStateSelections.SelectionQueries.Add(a));
        }

        /// <summary>
        /// Tuple form: pins keep their ControlData and nullable X.
        /// </summary>
        public KEC_ExecutingRowMissingMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(
                EvidenceMessageKind.KEC,
                KECheckMessageKind.KEC_ExecutingRowMissing, true)
        {
            this.DevelopmentMessage = "Eine Kachel benötigt mindestens eine ausführende Reihe.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => this.BackReferenceStateSelections.SelectionQueries.Add(a));
            // A null pin sequence clears the collection rather than leaving it unchanged.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }

    /// <summary>
    /// Message for KECheckMessageKind.KEC_OutsideShapeSegmentAtStartEnd, built the same way as the
    /// other context-bearing messages.
    /// </summary>
    public sealed class KEC_OutsideShapeSegmentAtStartEndMessage : EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition adds no pin, and the query is still recorded.
        /// </summary>
        public KEC_OutsideShapeSegmentAtStartEndMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_OutsideShapeSegmentAtStartEnd, true)
        {
            // The pin is stored as (X, Y, null) only when the nullable position has a value.
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            this.DevelopmentMessage = "Anfangsmodule mit alternativen Endbereichen und erstem/letztem Segment 'außerhalb Form' werden noch nicht unterstützt.";
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Always adds one pin, then adds the queries in list order.
        /// </summary>
        public KEC_OutsideShapeSegmentAtStartEndMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(
            EvidenceMessageKind.KEC,
                KECheckMessageKind.KEC_OutsideShapeSegmentAtStartEnd, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Anfangsmodule mit alternativen Endbereichen und erstem/letztem Segment 'außerhalb Form' werden noch nicht unterstützt.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => this.BackReferenceStateSelections.SelectionQueries.Add(a));
        }

        /// <summary>
        /// Tuple form: queries are added, then the pins are copied, or cleared when the sequence is
        /// null.
        /// </summary>
        public KEC_OutsideShapeSegmentAtStartEndMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(
                EvidenceMessageKind.KEC,
                KECheckMessageKind.KEC_OutsideShapeSegmentAtStartEnd, true)
        {
            this.DevelopmentMessage = "Anfangsmodule mit alternativen Endbereichen und erstem/letztem Segment 'außerhalb Form' werden noch nicht unterstützt.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => this.BackReferenceStateSelections.SelectionQueries.Add(a));
            // Clearing on null leaves the message without pins, matching the tuple constructors of
            // every other class in this file.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }
}
