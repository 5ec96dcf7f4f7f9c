/*
 * Creates the KEC evidence message for a design row that must read transparent when the first
 * technic row above it is undefined. Each constructor hands the same check kind and the flag true
 * to the EvidenceMessage base and stores the same German development text and context wrapper. The
 * constructors vary in whether they take one query or a sequence, and one optional pin, one
 * required pin or a ready list of pin tuples.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_DesignRowOnlyTransparentValidMessage : Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition is allowed here and simply skips the pin, while the single query is
        /// always appended.
        /// </summary>
        public KEC_DesignRowOnlyTransparentValidMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DesignRowOnlyTransparentValid, true)
        {
            if (pinPosition.HasValue)
            {
                // Only X and Y come from the position; the third tuple element stays default
                // because a Position carries no control data.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }
            DevelopmentMessage = $"In der Designreihe muss ´Transparent´ stehen, wenn in erster Technikreihe darüber NA ´Undefiniert´ steht.";

            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Requires a pin; a position of X 0, Y 12 becomes the single entry (0, 12, default).
        /// </summary>
        public KEC_DesignRowOnlyTransparentValidMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DesignRowOnlyTransparentValid, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            DevelopmentMessage = $"In der Designreihe muss ´Transparent´ stehen, wenn in erster Technikreihe darüber NA ´Undefiniert´ steht.";

            Context = new(context);
            // Copies every query in enumeration order, so the order given is the order stored.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Accepts prebuilt tuples whose x may be null and whose control data may be set, and keeps
        /// them unchanged.
        /// </summary>
        public KEC_DesignRowOnlyTransparentValidMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlData)> pinPositions)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DesignRowOnlyTransparentValid, true)
        {
            DevelopmentMessage = $"In der Designreihe muss ´Transparent´ stehen, wenn in erster Technikreihe darüber NA ´Undefiniert´ steht.";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // With no pin sequence the list is cleared rather than left untouched, so the
                // message ends with no pins.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
