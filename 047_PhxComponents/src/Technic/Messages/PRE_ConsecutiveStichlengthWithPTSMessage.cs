/*
 * Builds the pre-condition evidence message raised when a pattern uses different stitch lengths
 * marked with '!' one after another, which its German text says the machine does not support. The
 * three constructors each pass the same message kind to the base class, set the same development
 * text and wrap the caller's context. They then fill two back-reference lists: the state selection
 * queries that locate the affected pattern state, and the pin positions that mark it on the
 * pattern. They differ only in how many queries and pins they accept and whether a pin is
 * optional.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_ConsecutiveStichlengthWithPTSMessage
        : EvidenceMessage
    {
        /// <summary>
        /// Single-query form with an optional pin. A null position leaves the pin list as the base
        /// class created it. A value such as X=3, Y=7 is stored as the tuple (3, 7, null), so the
        /// pin carries no control data kind.
        /// </summary>
        public PRE_ConsecutiveStichlengthWithPTSMessage(
            object context,
            string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ConsecutiveStichlengthWithPTS, true)
        {
            if (pinPosition.HasValue)
            {
                this.BackReferencePins.PinPositions.Add(
                    (
                        pinPosition.Value.X,
                        pinPosition.Value.Y,
                        default(ControlDataKind?)
                    ));
            }

            // The same text is set in every constructor, so a change to the wording has to be
            // repeated in all three.
            this.DevelopmentMessage = "Im Muster werden unterschiedliche Maschenlängen mit '!' in Folge verwendet. Dies wird von der Maschine nicht unterstützt.";
            this.Context = new(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(
                selectionQuery);
        }

        /// <summary>
        /// Multi-query form with one required pin, which is recorded before any query. Queries are
        /// appended in the order the sequence yields them, and duplicates are kept.
        /// </summary>
        public PRE_ConsecutiveStichlengthWithPTSMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ConsecutiveStichlengthWithPTS, true)
        {
            this.BackReferencePins.PinPositions.Add(
                (
                    pinPosition.X,
                    pinPosition.Y,
                    default(ControlDataKind?)
                ));

            this.DevelopmentMessage = "Im Muster werden unterschiedliche Maschenlängen mit '!' in Folge verwendet. Dies wird von der Maschine nicht unterstützt.";
            this.Context = new(context);
            selectionQueryList.ForEach(query =>
            {
                this.BackReferenceStateSelections.SelectionQueries.Add(
                    query);
            });
        }

        /// <summary>
        /// Takes ready-made pin tuples, which may hold a null X and their own control data kind,
        /// and adds each one as given instead of rebuilding it from a position.
        /// </summary>
        public PRE_ConsecutiveStichlengthWithPTSMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ConsecutiveStichlengthWithPTS, true)
        {
            this.DevelopmentMessage = "Im Muster werden unterschiedliche Maschenlängen mit '!' in Folge verwendet. Dies wird von der Maschine nicht unterstützt.";
            this.Context = new(context);
            selectionQueryList.ForEach(query =>
            {
                this.BackReferenceStateSelections.SelectionQueries.Add(
                    query);
            });

            // A null pin sequence is accepted without an exception. In that case the pin list is
            // cleared, so the message ends with no pin reference at all.
            if (pinPositions != null)
            {
                pinPositions.ForEach(position =>
                {
                    this.BackReferencePins.PinPositions.Add(position);
                });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
