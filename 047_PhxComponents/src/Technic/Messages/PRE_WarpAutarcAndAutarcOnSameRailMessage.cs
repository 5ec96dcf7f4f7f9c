/*
 * Builds a precondition evidence message that carries three byte values, Track1, Track2 and Rail,
 * together with a context object, selection queries and pin positions. Every constructor first
 * records the three bytes as named string parameters and as typed properties. It then sets a
 * German development text with three placeholders, keeps the context through a WeakReference, and
 * attaches queries and pins. The constructors differ only in input shape: one query with an
 * optional pin, a query list with a required pin, or a query list with an optional tuple
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_WarpAutarcAndAutarcOnSameRailMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-query form; a null position skips the pin, but all three byte parameters are
        /// still recorded.
        /// </summary>
        public PRE_WarpAutarcAndAutarcOnSameRailMessage(byte Track1, byte Track2, byte Rail, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpAutarcAndAutarcOnSameRail, true)
        {
            // Byte values print as plain decimal text, for example 3 becomes "3"; the parameter
            // order Track1, Track2, Rail matches placeholders {0}, {1} and {2}.
            AddParameter("Track1", Track1.ToString());
            AddParameter("Track2", Track2.ToString());
            AddParameter("Rail", Rail.ToString());
            this.Track1 = Track1;
            this.Track2 = Track2;
            this.Rail = Rail;
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // If the AddParameter calls above are reordered, the placeholders would no longer line
            // up with the same values.
            DevelopmentMessage = "Weder Spur {0} noch Spur {1} (= Schiene {2}) darf eine Kettbewegung enthalten.";
            Context = new WeakReference<object>(context);

            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Query-list form with a single required pin; the parameters and properties are set
        /// exactly as in the other constructors.
        /// </summary>
        public PRE_WarpAutarcAndAutarcOnSameRailMessage(byte Track1, byte Track2, byte Rail, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpAutarcAndAutarcOnSameRail, true)
        {
            AddParameter("Track1", Track1.ToString());
            AddParameter("Track2", Track2.ToString());
            AddParameter("Rail", Rail.ToString());
            this.Track1 = Track1;
            this.Track2 = Track2;
            this.Rail = Rail;

            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Weder Spur {0} noch Spur {1} (= Schiene {2}) darf eine Kettbewegung enthalten.";
            Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Collection form: the queries are added before the pins, and a null pin collection clears
        /// the pin list.
        /// </summary>
        public PRE_WarpAutarcAndAutarcOnSameRailMessage(byte Track1, byte Track2, byte Rail, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? State)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpAutarcAndAutarcOnSameRail, true)
        {
            AddParameter("Track1", Track1.ToString());
            AddParameter("Track2", Track2.ToString());
            AddParameter("Rail", Rail.ToString());
            this.Track1 = Track1;
            this.Track2 = Track2;
            this.Rail = Rail;
            DevelopmentMessage = "Weder Spur {0} noch Spur {1} (= Schiene {2}) darf eine Kettbewegung enthalten.";
            Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                // Tuples pass through unchanged, including a null column or state.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// These byte properties repeat the values already stored as string parameters, so
        /// consumers can read them as numbers.
        /// </summary>
        public byte Track1 { get; private set; }
        public byte Track2 { get; private set; }
        public byte Rail { get; private set; }
    }

}
