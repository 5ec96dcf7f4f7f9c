/*
 * Builds an evidence message saying that, under the system configuration, no system can knit the
 * hold-deep-over-tuck needle action on a given needle bed. The bed is recorded both as a message
 * parameter and as a property. The three constructors share the kind pair and a true base flag.
 * They differ only in how queries and pins are supplied: one query with an optional position, a
 * query list with one required position, or a query list with ready-made pin tuples.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;

namespace Phx.Components.Technic.Messages
{
    public sealed class STG_NoSystemIsConfiguredForHoldingDeepMessage : EvidenceMessage
    {
        public STG_NoSystemIsConfiguredForHoldingDeepMessage(
            string Needlebed,
            object context,
            string selectionQuery,
            Position<uint>? pinPosition)
            : base(EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForHoldingDeep,
                 true)
        {
            // The bed is added as the "Needlebed" parameter, which fills {0} in the development
            // text. Calling ToString on a null argument throws a NullReferenceException before any
            // pin, text or context is set.
            AddParameter("Needlebed", Needlebed.ToString());
            this.Needlebed = Needlebed;
            // Only a present position becomes a pin, with its ControlDataKind left null.
            if (pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Tiefhalten über Fang auf dem Nadelbett {0} stricken.";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public STG_NoSystemIsConfiguredForHoldingDeepMessage(
            string Needlebed,
            object context,
            System.Collections.Generic.IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForHoldingDeep,
                 true)
        {
            AddParameter("Needlebed", Needlebed.ToString());
            this.Needlebed = Needlebed;
            // The position here is not nullable, so this overload always records exactly one pin.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Tiefhalten über Fang auf dem Nadelbett {0} stricken.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
        }

        /// <summary>
        /// Tuple form: pins are taken as given, including any ControlDataKind values.
        /// </summary>
        public STG_NoSystemIsConfiguredForHoldingDeepMessage(
            string Needlebed,
            object context,
            System.Collections.Generic.IEnumerable<string> selectionQueryList,
            System.Collections.Generic.IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForHoldingDeep,
                 true)
        {
            AddParameter("Needlebed", Needlebed.ToString());
            this.Needlebed = Needlebed;
            DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Tiefhalten über Fang auf dem Nadelbett {0} stricken.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
            // Null clears the pin list instead of leaving it as it is. An empty sequence adds
            // nothing.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }

        /// <summary>
        /// Holds the same value passed as the "Needlebed" parameter, so callers can read it
        /// directly. Only the constructors set it.
        /// </summary>
        public string Needlebed { get; private set; }
    }
}
