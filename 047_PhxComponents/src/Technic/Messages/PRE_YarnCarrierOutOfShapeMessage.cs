/*
 * Builds the PRE-kind evidence message that reports a yarn carrier outside the shape in a given
 * row. Every constructor first records the row number, the yarn carrier and the needle position
 * twice: as string parameters through AddParameter, and as properties. It then sets the
 * development text, wraps the caller's context and fills the pin and selection-query
 * back-reference lists. The three overloads differ only in how queries and pins are supplied: one
 * query with an optional pin, many queries with one pin, or many queries with pin tuples.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_YarnCarrierOutOfShapeMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition records no pin. Otherwise one pin is added with a null kind.
        /// </summary>
        public PRE_YarnCarrierOutOfShapeMessage(int RowNumber, ushort YarnCarrier, ushort ColorPosNeedle, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_YarnCarrierOutOfShape, true)
        {
            // The parameters are added in placeholder order: RowNumber fills {0}, YarnCarrier
            // fills {1} and ColorPosNeedle fills {2}. For example, row 12, carrier 3 and needle
            // position 40 give "12", "3" and "40". Keep the order in step with the text.
            AddParameter(nameof(RowNumber), RowNumber.ToString());
            AddParameter(nameof(YarnCarrier), YarnCarrier.ToString());
            AddParameter(nameof(ColorPosNeedle), ColorPosNeedle.ToString());
            // The parameters share the property names, so this. selects the properties.
            this.RowNumber = RowNumber;
            this.YarnCarrier = YarnCarrier;
            this.ColorPosNeedle = ColorPosNeedle;
            if (pinPosition.HasValue)
            {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "Row {0}: YarnCarrier (color={1}, left pos={2} => outside of shape";
            Context = new(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// The required pinPosition always becomes exactly one pin.
        /// </summary>
        public PRE_YarnCarrierOutOfShapeMessage(int RowNumber, ushort YarnCarrier, ushort ColorPosNeedle, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_YarnCarrierOutOfShape, true)
        {
            AddParameter(nameof(RowNumber), RowNumber.ToString());
            AddParameter(nameof(YarnCarrier), YarnCarrier.ToString());
            AddParameter(nameof(ColorPosNeedle), ColorPosNeedle.ToString());
            this.RowNumber = RowNumber;
            this.YarnCarrier = YarnCarrier;
            this.ColorPosNeedle = ColorPosNeedle;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Row {0}: YarnCarrier (color={1}, left pos={2} => outside of shape";
            Context = new(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Each pin tuple is copied with its own nullable X and its own kind.
        /// </summary>
        public PRE_YarnCarrierOutOfShapeMessage(int RowNumber, ushort YarnCarrier, ushort ColorPosNeedle, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_YarnCarrierOutOfShape, true)
        {
            AddParameter(nameof(RowNumber), RowNumber.ToString());
            AddParameter(nameof(YarnCarrier), YarnCarrier.ToString());
            AddParameter(nameof(ColorPosNeedle), ColorPosNeedle.ToString());
            this.RowNumber = RowNumber;
            this.YarnCarrier = YarnCarrier;
            this.ColorPosNeedle = ColorPosNeedle;
            this.DevelopmentMessage = "Row {0}: YarnCarrier (color={1}, left pos={2} => outside of shape";
            Context = new(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions is not null)
            {
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            }
            else
            {
                // A null pin sequence results in an empty pin list.
                this.BackReferencePins.PinPositions.Clear();
            }
        }


        /// <summary>
        /// RowNumber is an int while the carrier and the needle position are ushort, so each
        /// property keeps the range of its constructor parameter.
        /// </summary>
        public int RowNumber { get; private set; }
        public ushort YarnCarrier { get; private set; }
        public ushort ColorPosNeedle { get; private set; }

    }
}
