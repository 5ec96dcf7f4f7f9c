/*
 * Defines three message types that report stroke-generation conditions, each passing
 * EvidenceMessageKind.STG, its own ProcessUnitStrokeGenerationMessageKind and a fixed flag to the
 * EvidenceMessage base. Each constructor fills the inherited back-reference collections with pin
 * positions and, for two of the types, state-selection queries. Each also sets a German
 * DevelopmentMessage. The overloads differ only in how the caller supplies these: one optional pin
 * with one query, one required pin with a query list, or a query list with an optional pin
 * sequence.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Raised with the flag true; the message text carries a {0} placeholder, and Needlebed is the
    /// only parameter it registers.
    /// </summary>
    public sealed class STG_NoSystemIsConfiguredForDevorreOneSystemMessage
        : EvidenceMessage
    {
        /// <summary>
        /// Single-query overload: the pin is optional, and a missing pin leaves the pin list as the
        /// base constructor set it up.
        /// </summary>
        public STG_NoSystemIsConfiguredForDevorreOneSystemMessage(
            string Needlebed,
            object context,
            string selectionQuery,
            Position<uint>? pinPosition)
            : base(
                 EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForDevorreOneSystem,
                 true)
        {
            // Calling ToString on the string throws NullReferenceException when Needlebed is null,
            // so callers must pass a non-null bed name.
            AddParameter(nameof(Needlebed), Needlebed.ToString());
            this.Needlebed = Needlebed;

            if (pinPosition.HasValue)
            {
                // The third tuple element is the ControlDataKind slot and is always null for pins
                // built from a Position; X and Y widen from uint to the tuple's uint? and uint
                // fields.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Devoree-1-Systemig auf dem Nadelbett {0} stricken.";
            // Target-typed new wraps the raw context object in an instance of the Context
            // property's type.
            Context = new(context);

            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Query-list overload with a mandatory pin, so this path always appends exactly one pin.
        /// </summary>
        public STG_NoSystemIsConfiguredForDevorreOneSystemMessage(
            string Needlebed,
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(
                 EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForDevorreOneSystem,
                 true)
        {
            AddParameter(nameof(Needlebed), Needlebed.ToString());
            this.Needlebed = Needlebed;

            // Target-typed tuple construction, equivalent to the tuple literal used in the first
            // overload.
            BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Devoree-1-Systemig auf dem Nadelbett {0} stricken.";
            Context = new(context);

            // Passes each query in the list to SelectionQueries.Add; an empty list adds none.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Sequence overload: a pin sequence with explicit ControlDataKind values is copied as
        /// given.
        /// </summary>
        public STG_NoSystemIsConfiguredForDevorreOneSystemMessage(
            string Needlebed,
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)>? pinPositions)
            : base(
                 EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForDevorreOneSystem,
                 true)
        {
            AddParameter(nameof(Needlebed), Needlebed.ToString());
            this.Needlebed = Needlebed;

            DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Devoree-1-Systemig auf dem Nadelbett {0} stricken.";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // A non-null but empty sequence adds nothing and leaves any existing entries in place.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(BackReferencePins.PinPositions.Add);
            }
            else
            {
                // A null sequence empties the pin list entirely, including anything the base
                // constructor may have put there.
                BackReferencePins.PinPositions.Clear();
            }
        }
        /// <summary>
        /// Set only in the constructors, from the same value registered as the message parameter.
        /// </summary>
        public string Needlebed { get; private set; }
    }

    /// <summary>
    /// Raised with the flag true; unlike its siblings it sets no Context, no selection queries and
    /// no parameters, only pins and the message text.
    /// </summary>
    public sealed class STG_ClampOfYcsNotPossibleMessage
        : EvidenceMessage
    {
        /// <summary>
        /// The pin is required here, so the message always carries at least this one position.
        /// </summary>
        public STG_ClampOfYcsNotPossibleMessage(Position<uint> pinPosition)
            : base(
                 EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_ClampOfYcsNotPossible,
                 true)
        {
            // ControlDataKind is left null, as in every Position-based overload in this document.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Auf Grund von Systemumbauten in der Maschinenkonfiguration ist das Klemmen von einem oder mehrerer Fadenführer nicht möglich.";
        }

        /// <summary>
        /// Example: passing two tuples appends both as given, while passing null leaves the message
        /// with an empty pin list.
        /// </summary>
        public STG_ClampOfYcsNotPossibleMessage(
            IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)>? pinPositions)
            : base(
                 EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_ClampOfYcsNotPossible,
                 true)
        {
            // The message text is assigned after the pins here, but the order has no effect
            // because the two steps touch separate members.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(BackReferencePins.PinPositions.Add);
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = "Auf Grund von Systemumbauten in der Maschinenkonfiguration ist das Klemmen von einem oder mehrerer Fadenführer nicht möglich.";
        }
    }

    /// <summary>
    /// Same three-overload pattern as the Devorre message above, differing only in message kind and
    /// text; it also exposes Needlebed.
    /// </summary>
    public sealed class STG_NoSystemIsConfiguredForFlexPlyMessage
        : EvidenceMessage
    {
        /// <summary>
        /// Only pins that are present are added; the single query is always appended, even if it is
        /// null or empty.
        /// </summary>
        public STG_NoSystemIsConfiguredForFlexPlyMessage(
            string Needlebed,
            object context,
            string selectionQuery,
            Position<uint>? pinPosition)
            : base(
                 EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForFlexPly,
                 true)
        {
            AddParameter(nameof(Needlebed), Needlebed.ToString());
            this.Needlebed = Needlebed;

            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration FlexPly auf dem Nadelbett {0} stricken.";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Always appends exactly one pin before the queries are added.
        /// </summary>
        public STG_NoSystemIsConfiguredForFlexPlyMessage(
            string Needlebed,
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(
                 EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForFlexPly,
                 true)
        {
            AddParameter(nameof(Needlebed), Needlebed.ToString());
            this.Needlebed = Needlebed;
            BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration FlexPly auf dem Nadelbett {0} stricken.";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// The null-versus-empty distinction for pinPositions matches the Devorre message: null
        /// clears and empty adds nothing.
        /// </summary>
        public STG_NoSystemIsConfiguredForFlexPlyMessage(
            string Needlebed,
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)>? pinPositions)
            : base(
                 EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForFlexPly,
                 true)
        {
            AddParameter(nameof(Needlebed), Needlebed.ToString());
            this.Needlebed = Needlebed;

            DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration FlexPly auf dem Nadelbett {0} stricken.";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions is not null)
            {
                pinPositions.ForEach(BackReferencePins.PinPositions.Add);
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// Holds the same value passed to AddParameter, so callers can read the bed without parsing
        /// parameters.
        /// </summary>
        public string Needlebed { get; private set; }
    }

    /// <summary>
    /// The only type here built with the flag false, and it takes no needlebed, so the message text
    /// has no placeholder and no parameter is registered.
    /// </summary>
    public sealed class STG_QtWithWeftFunctionWithoutPresserFootUsageMessage
        : EvidenceMessage
    {
        /// <summary>
        /// As with the other single-query overloads, a null pinPosition simply skips the pin.
        /// </summary>
        public STG_QtWithWeftFunctionWithoutPresserFootUsageMessage(
            object context,
            string selectionQuery,
            Position<uint>? pinPosition)
            : base(
                 EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_QtWithWeftFunctionWithoutPresserFootUsage,
                 false)
        {
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // The embedded \n splits the message into two lines.
            DevelopmentMessage = "Der Fadenführertyp Qt wird mit Schussfunktion ohne Schusseinstreifer verwendet.\nDies ist nicht empfohlen.";

            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Mandatory-pin overload; the pin is added first, then the context and queries.
        /// </summary>
        public STG_QtWithWeftFunctionWithoutPresserFootUsageMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(
                 EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_QtWithWeftFunctionWithoutPresserFootUsage,
                 false)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Der Fadenführertyp Qt wird mit Schussfunktion ohne Schusseinstreifer verwendet.\nDies ist nicht empfohlen.";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// <paramref name="pinPositions"/> can be <see langword="null"/> anyway.
        /// </summary>
        public STG_QtWithWeftFunctionWithoutPresserFootUsageMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)>? pinPositions)
            : base(
                 EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_QtWithWeftFunctionWithoutPresserFootUsage,
                 false)
        {
            // The message text is set before the pin handling, so it is assigned whichever pin
            // branch runs.
            DevelopmentMessage = "Der Fadenführertyp Qt wird mit Schussfunktion ohne Schusseinstreifer verwendet.\nDies ist nicht empfohlen.";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // Null clears the pin list and empty adds nothing, so a message built with null always
            // ends with zero pins.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(BackReferencePins.PinPositions.Add);
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
