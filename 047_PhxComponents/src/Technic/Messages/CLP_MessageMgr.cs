/*
 * Builds the evidence messages raised by the clamp step of a process unit: a yarn carrier left
 * unknitted before start, a clamping that was skipped for a carrier, and three conflicts between
 * the yarn-carrier control column and a colour parameter table. Each class is sealed and passes
 * the same cast kind value, plus its own ProcessUnitClampMessageKind, to the EvidenceMessage base.
 * Each fills only base state: parameters, a developer text, back-reference pins and, in all but
 * the first class, a weakly held context with state selection queries. The constructor overloads
 * differ only in how pins and queries arrive: one optional position, one required position, or a
 * list of pin tuples.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{

    #region "CLP_ProcessUnit"

    /// <summary>
    /// Reports a yarn carrier that is not knitted with and was not knitted in before start. Unlike
    /// the other classes it records no context or selection query, only the carrier and its pins.
    /// </summary>
    public sealed class CLP_UnusedYarnCarrierNotKnittedInBeforeStartMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-position form: exactly one pin is added, with no control data kind.
        /// </summary>
        public CLP_UnusedYarnCarrierNotKnittedInBeforeStartMessage(string YarnCarrier, Position<uint> pinPosition)
              : base((EvidenceMessageKind)86016,
                     ProcessUnitClampMessageKind.CLP_UnusedYarnCarrierNotKnittedInBeforeStart, false)
        {
            // ToString is called on the string argument, so YarnCarrier must not be null, or
            // construction throws a NullReferenceException.
            this.AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;

            // The Position is unpacked into the (x, y, kind) tuple that the pin collection holds.
            // Its uint X widens into the uint? slot, and the kind stays null because a bare
            // position carries none.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            // The {0} placeholder is not filled here; the text is stored as is, and the carrier is
            // passed separately as the "YarnCarrier" parameter.
            this.DevelopmentMessage = "Not knitting Yarn carrier {0} was not knitted in before start.";
        }

        /// <summary>
        /// List form: takes pin tuples as they are, keeping any null x and any control data kind
        /// they carry.
        /// </summary>
        public CLP_UnusedYarnCarrierNotKnittedInBeforeStartMessage(string YarnCarrier,
                                                                   IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)> pinPositions)
              : base((EvidenceMessageKind)86016,
                     ProcessUnitClampMessageKind.CLP_UnusedYarnCarrierNotKnittedInBeforeStart, false)
        {
            this.AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;

            // A null list is not an error: the pin collection is cleared instead, so the message
            // ends with no pins rather than throwing. With three tuples, all three are added in
            // enumeration order.
            if (pinPositions is not null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();

            this.DevelopmentMessage = "Not knitting Yarn carrier {0} was not knitted in before start.";
        }

        /// <summary>
        /// A typed copy of the carrier, kept alongside the string parameter and set only by the
        /// constructors.
        /// </summary>
        public string YarnCarrier { get; private set; }
    }

    /// <summary>
    /// Reports that a yarn carrier is not clamped because it stands on the wrong side, according to
    /// its developer text. It ties the message to the state selections and the context that led to
    /// that outcome.
    /// </summary>
    public sealed class CLP_ClampingSkippedMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-query form: the position is optional, and when it is null the message carries no
        /// pin at all, only the selection query.
        /// </summary>
        public CLP_ClampingSkippedMessage(string YarnCarrier, object context, string selectionQuery, Position<uint>? pinPosition)
              : base((EvidenceMessageKind)86016,
                     ProcessUnitClampMessageKind.CLP_ClampingSkipped, false)
        {
            this.AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;

            // Position<uint> is a struct here, so null means no position was given. For example,
            // (12, 40) adds the pin (12, 40, null), while null adds nothing.
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            this.DevelopmentMessage = "Fadenführer {0} steht auf der falschen Seite und wird deshalb nicht geklemmt.";

            // The context is held through a WeakReference, so the message does not keep it alive
            // for garbage collection. Readers must use TryGetTarget and handle a target that has
            // already been collected.
            Context = new WeakReference<object>(context);
            // The single query is added as given, with no check for null or empty.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// List-of-queries form with a required position: exactly one pin is added, and every query
        /// in the list is appended in order.
        /// </summary>
        public CLP_ClampingSkippedMessage(string YarnCarrier, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
              : base((EvidenceMessageKind)86016,
                     ProcessUnitClampMessageKind.CLP_ClampingSkipped, false)
        {
            this.AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;

            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Fadenführer {0} steht auf der falschen Seite und wird deshalb nicht geklemmt.";

            Context = new WeakReference<object>(context);
            // The method group passes each query to Add, so duplicates in the list remain
            // duplicated.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Full form: both queries and pins arrive as lists, and a null pin list clears the pins,
        /// as in the first class.
        /// </summary>
        public CLP_ClampingSkippedMessage(string YarnCarrier, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)> pinPositions)
              : base((EvidenceMessageKind)86016,
                     ProcessUnitClampMessageKind.CLP_ClampingSkipped, false)
        {
            this.AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;

            this.DevelopmentMessage = "Fadenführer {0} steht auf der falschen Seite und wird deshalb nicht geklemmt.";

            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // Pins are added after the queries here, but the two collections are independent, so
            // the order does not matter.
            if (pinPositions is not null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }

        /// <summary>
        /// The same typed carrier copy as in the previous class, set only by the constructors.
        /// </summary>
        public string YarnCarrier { get; private set; }
    }

    /// <summary>
    /// Reports differing clamp settings between the yarn-carrier control column and the "Klemmen"
    /// colour parameter table. It has no carrier parameter, so its text has no placeholder, and the
    /// case is identified only by pins, queries and context.
    /// </summary>
    public sealed class CLP_ClampConflictMessage : EvidenceMessage
    {
        /// <summary>
        /// Same overload shapes as the skipped-clamping message, without the carrier argument; this
        /// one takes an optional position.
        /// </summary>
        public CLP_ClampConflictMessage(object context, string selectionQuery, Position<uint>? pinPosition)
              : base((EvidenceMessageKind)86016,
                     ProcessUnitClampMessageKind.CLP_ClampConflict, false)
        {
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            this.DevelopmentMessage = "Unterschiedliche Vorgaben in der Steuerspalte „Fadenführer-Vorgaben“ und Farbparametertabelle „Klemmen“.";

            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Required-position form: always exactly one pin, with no control data kind.
        /// </summary>
        public CLP_ClampConflictMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
              : base((EvidenceMessageKind)86016,
                     ProcessUnitClampMessageKind.CLP_ClampConflict, false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Unterschiedliche Vorgaben in der Steuerspalte „Fadenführer-Vorgaben“ und Farbparametertabelle „Klemmen“.";

            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// List form: the query list is enumerated first, and a null pin list leaves the pin
        /// collection cleared.
        /// </summary>
        public CLP_ClampConflictMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)> pinPositions)
              : base((EvidenceMessageKind)86016,
                     ProcessUnitClampMessageKind.CLP_ClampConflict, false)
        {
            this.DevelopmentMessage = "Unterschiedliche Vorgaben in der Steuerspalte „Fadenführer-Vorgaben“ und Farbparametertabelle „Klemmen“.";

            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions is not null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }

    /// <summary>
    /// Built the same way as the clamp conflict but for the "Klemme öffnen" table; only the kind
    /// and the text differ. Changes to the shared pattern must be made in each conflict class
    /// separately.
    /// </summary>
    public sealed class CLP_ClampOpenConflictMessage : EvidenceMessage
    {
        public CLP_ClampOpenConflictMessage(object context, string selectionQuery, Position<uint>? pinPosition)
              : base((EvidenceMessageKind)86016,
                     ProcessUnitClampMessageKind.CLP_ClampOpenConflict, false)
        {
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            this.DevelopmentMessage = "Unterschiedliche Vorgaben in der Steuerspalte „Fadenführer-Vorgaben“ und Farbparametertabelle „Klemme öffnen“.";

            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CLP_ClampOpenConflictMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
              : base((EvidenceMessageKind)86016,
                     ProcessUnitClampMessageKind.CLP_ClampOpenConflict, false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Unterschiedliche Vorgaben in der Steuerspalte „Fadenführer-Vorgaben“ und Farbparametertabelle „Klemme öffnen“.";

            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CLP_ClampOpenConflictMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)> pinPositions)
              : base((EvidenceMessageKind)86016,
                     ProcessUnitClampMessageKind.CLP_ClampOpenConflict, false)
        {
            this.DevelopmentMessage = "Unterschiedliche Vorgaben in der Steuerspalte „Fadenführer-Vorgaben“ und Farbparametertabelle „Klemme öffnen“.";

            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions is not null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }

    /// <summary>
    /// The third conflict variant, for the "SEN-Rand" colour parameter table, built exactly like
    /// the other two conflict messages.
    /// </summary>
    public sealed class CLP_SenBorderConflictMessage : EvidenceMessage
    {
        public CLP_SenBorderConflictMessage(object context, string selectionQuery, Position<uint>? pinPosition)
              : base((EvidenceMessageKind)86016,
                     ProcessUnitClampMessageKind.CLP_SenBorderConflict, false)
        {
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            this.DevelopmentMessage = "Unterschiedliche Vorgaben in der Steuerspalte „Fadenführer-Vorgaben“ und Farbparametertabelle „SEN-Rand“.";

            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Required-position form: exactly one pin is added.
        /// </summary>
        public CLP_SenBorderConflictMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
              : base((EvidenceMessageKind)86016,
                     ProcessUnitClampMessageKind.CLP_SenBorderConflict, false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Unterschiedliche Vorgaben in der Steuerspalte „Fadenführer-Vorgaben“ und Farbparametertabelle „SEN-Rand“.";

            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CLP_SenBorderConflictMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)> pinPositions)
              : base((EvidenceMessageKind)86016,
                     ProcessUnitClampMessageKind.CLP_SenBorderConflict, false)
        {
            this.DevelopmentMessage = "Unterschiedliche Vorgaben in der Steuerspalte „Fadenführer-Vorgaben“ und Farbparametertabelle „SEN-Rand“.";

            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // A null pin list clears the pins here too, and an empty, non-null list adds nothing,
            // which gives the same empty result.
            if (pinPositions is not null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }

    #endregion
}
