/*
 * Defines error messages shared across processing units, all of kind SHA and flagged as errors.
 * Each constructor passes its message id to the base, which creates the message data. It then adds
 * named parameters through AddParameter, copies the same values into read-only properties, records
 * pin back-references and sets a development text. The {0} and {1} placeholders in that text are
 * left as written. The start-conditions message also stores a context and selection queries. The
 * overloads differ only in how pins are supplied: a single position, or a sequence of tuples,
 * where null means no pins.
 */
namespace Phx.Components.Technic.Messages
{
    using System.Collections.Generic;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;

    /// <summary>
    /// Pattern data: ERR_SHA_DifferentStartConditions
    /// </summary>
    public sealed class SHA_DifferentStartConditionsMessage : EvidenceMessage
    {
        /// <summary>
        /// Here pinPosition is nullable; when it has no value, no pin back-reference is added.
        /// </summary>
        public SHA_DifferentStartConditionsMessage(ushort MainColor, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.SHA, SharedMessageKind.SHA_DifferentStartConditions, true)
        {
            // MainColor is kept twice: as the string parameter "MainColor" (5 becomes "5") and as
            // the typed MainColor property.
            this.AddParameter("MainColor", MainColor.ToString());
            this.MainColor = MainColor;
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            this.DevelopmentMessage = "The yarn carrier knitting with color {0} has different start knitting conditions";
            // The context is held through a WeakReference, so the message does not keep the
            // context object alive. TryGetTarget returns false once that object has been
            // collected.
            this.Context = new System.WeakReference<object>(context);
            // Exactly one selection query is appended, as given.
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Unlike the first overload, pinPosition is not nullable, so exactly one pin is always
        /// added.
        /// </summary>
        public SHA_DifferentStartConditionsMessage(ushort MainColor, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.SHA, SharedMessageKind.SHA_DifferentStartConditions, true)
        {
            this.AddParameter("MainColor", MainColor.ToString());
            this.MainColor = MainColor;
            this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
            this.DevelopmentMessage = "The yarn carrier knitting with color {0} has different start knitting conditions";
            this.Context = new System.WeakReference<object>(context);
            // The method group adds each query to the selection list in sequence order.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        public SHA_DifferentStartConditionsMessage(ushort MainColor, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlKind)> pinPositions)
            : base(EvidenceMessageKind.SHA, SharedMessageKind.SHA_DifferentStartConditions, true)
        {
            this.AddParameter("MainColor", MainColor.ToString());
            this.MainColor = MainColor;
            this.DevelopmentMessage = "The yarn carrier knitting with color {0} has different start knitting conditions";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // A null pin sequence clears the pin list instead of adding to it.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }
        /// <summary>
        /// Typed copy of the colour, set only by the constructors together with the matching
        /// parameter.
        /// </summary>
        public ushort MainColor { get; private set; }
    }

    /// <summary>
    /// Pattern data: ERR_SHA_NoMachineData 
    /// </summary>
    public sealed class SHA_NoMachineDataMessage : EvidenceMessage
    {
        /// <summary>
        /// No parameters are added; the text has no placeholders and only the pin back-reference is
        /// recorded.
        /// </summary>
        public SHA_NoMachineDataMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.SHA, SharedMessageKind.SHA_NoMachineData, true)
        {
            this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
            this.DevelopmentMessage = "Internal error: No machine data found!";
        }
        /// <summary>
        /// Takes any number of pin tuples with their control kinds; null leaves the message without
        /// pins.
        /// </summary>
        public SHA_NoMachineDataMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlKind)> pinPositions)
            : base(EvidenceMessageKind.SHA, SharedMessageKind.SHA_NoMachineData, true)
        {
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Internal error: No machine data found!";
        }
    }

    /// <summary>
    /// Pattern data: ERR_SHA_NotSupportedYcType 
    /// </summary>
    public sealed class SHA_NotSupportedYcTypeMessage : EvidenceMessage
    {
        public SHA_NotSupportedYcTypeMessage(string YarnCarrier, Position<uint> pinPosition)
            : base(EvidenceMessageKind.SHA, SharedMessageKind.SHA_NotSupportedYcType, true)
        {
            // YarnCarrier is already a string. Calling ToString on it means a null argument throws
            // NullReferenceException before anything else is set.
            this.AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
            // The {0} placeholder stays in the text; the carrier value travels separately as the
            // "YarnCarrier" parameter.
            this.DevelopmentMessage = "Dem Fadenführer {0} ist ein Typ zugewiesen, der auf dieser Maschine nicht unterstützt wird!";
        }
        /// <summary>
        /// Same steps as the single-position overload, except that the pins come from a sequence.
        /// </summary>
        public SHA_NotSupportedYcTypeMessage(string YarnCarrier, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlKind)> pinPositions)
            : base(EvidenceMessageKind.SHA, SharedMessageKind.SHA_NotSupportedYcType, true)
        {
            this.AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Dem Fadenführer {0} ist ein Typ zugewiesen, der auf dieser Maschine nicht unterstützt wird!";
        }
        public string YarnCarrier { get; private set; }
    }

    /// <summary>
    /// Pattern data: ERR_SHA_NotSupportedYcTypeOnTrack 
    /// </summary>
    public sealed class SHA_NotSupportedYcTypeOnTrackMessage : EvidenceMessage
    {
        /// <summary>
        /// Built like SHA_NotSupportedYcTypeMessage; only the message id and text differ.
        /// </summary>
        public SHA_NotSupportedYcTypeOnTrackMessage(string YarnCarrier, Position<uint> pinPosition)
            : base(EvidenceMessageKind.SHA, SharedMessageKind.SHA_NotSupportedYcTypeOnTrack, true)
        {
            this.AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
            this.DevelopmentMessage = "Dem Fadenführer {0} ist ein Typ zugewiesen, der auf dieser Schiene nicht zulässig ist!";
        }
        public SHA_NotSupportedYcTypeOnTrackMessage(string YarnCarrier, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlKind)> pinPositions)
            : base(EvidenceMessageKind.SHA, SharedMessageKind.SHA_NotSupportedYcTypeOnTrack, true)
        {
            this.AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Dem Fadenführer {0} ist ein Typ zugewiesen, der auf dieser Schiene nicht zulässig ist!";
        }
        /// <summary>
        /// Typed copy of the carrier name, set only in the constructors.
        /// </summary>
        public string YarnCarrier { get; private set; }
    }

    /// <summary>
    /// Pattern data: ERR_SHA_IncompatibleYcTypes
    /// </summary>
    public sealed class SHA_IncompatibleYcTypesMessage : EvidenceMessage
    {
        /// <summary>
        /// Both carrier names go through ToString, so either one being null throws before any state
        /// is set.
        /// </summary>
        public SHA_IncompatibleYcTypesMessage(string YarnCarrier1, string YarnCarrier2, Position<uint> pinPosition)
            : base(EvidenceMessageKind.SHA, SharedMessageKind.SHA_IncompatibleYcTypes, true)
        {
            // Parameters are added in argument order, YarnCarrier1 before YarnCarrier2, the same
            // order as {0} and {1} appear in the text.
            this.AddParameter("YarnCarrier1", YarnCarrier1.ToString());
            this.AddParameter("YarnCarrier2", YarnCarrier2.ToString());
            this.YarnCarrier1 = YarnCarrier1;
            this.YarnCarrier2 = YarnCarrier2;
            this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
            this.DevelopmentMessage = "Die Typen der Fadenführer {0} und {1} sind nicht miteinander kompatibel!";
        }
        public SHA_IncompatibleYcTypesMessage(string YarnCarrier1, string YarnCarrier2, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlKind)> pinPositions)
            : base(EvidenceMessageKind.SHA, SharedMessageKind.SHA_IncompatibleYcTypes, true)
        {
            this.AddParameter("YarnCarrier1", YarnCarrier1.ToString());
            this.AddParameter("YarnCarrier2", YarnCarrier2.ToString());
            this.YarnCarrier1 = YarnCarrier1;
            this.YarnCarrier2 = YarnCarrier2;
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Die Typen der Fadenführer {0} und {1} sind nicht miteinander kompatibel!";
        }
        /// <summary>
        /// Typed copies of the two carrier names, matching the "YarnCarrier1" and "YarnCarrier2"
        /// parameters.
        /// </summary>
        public string YarnCarrier1 { get; private set; }
        public string YarnCarrier2 { get; private set; }
    }

    /// <summary>
    /// Pattern data: ERR_SHA_InvalidTrackOrder
    /// </summary>
    public sealed class SHA_InvalidTrackOrderMessage : EvidenceMessage
    {
        /// <summary>
        /// The tracks are plain ints turned into parameter strings; Track1 = 2 gives parameter
        /// "Track1" with value "2".
        /// </summary>
        public SHA_InvalidTrackOrderMessage(int Track1, int Track2, Position<uint> pinPosition)
            : base(EvidenceMessageKind.SHA, SharedMessageKind.SHA_InvalidTrackOrder, true)
        {
            this.AddParameter("Track1", Track1.ToString());
            this.AddParameter("Track2", Track2.ToString());
            this.Track1 = Track1;
            this.Track2 = Track2;
            this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
            this.DevelopmentMessage = "Die Typen der Fadenführer auf Spur {0} und Spur {1} sind nicht miteinander kompatibel!";
        }
        /// <summary>
        /// Same as the single-position overload but takes any number of pin tuples; null gives
        /// none.
        /// </summary>
        public SHA_InvalidTrackOrderMessage(int Track1, int Track2, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlKind)> pinPositions)
            : base(EvidenceMessageKind.SHA, SharedMessageKind.SHA_InvalidTrackOrder, true)
        {
            this.AddParameter("Track1", Track1.ToString());
            this.AddParameter("Track2", Track2.ToString());
            this.Track1 = Track1;
            this.Track2 = Track2;
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Die Typen der Fadenführer auf Spur {0} und Spur {1} sind nicht miteinander kompatibel!";
        }
        /// <summary>
        /// Typed copies of the track numbers, set only by the constructors.
        /// </summary>
        public int Track1 { get; private set; }
        public int Track2 { get; private set; }
    }
}
