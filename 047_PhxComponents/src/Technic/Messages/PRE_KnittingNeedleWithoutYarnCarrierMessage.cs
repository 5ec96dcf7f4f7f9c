/*
 * Builds the PRE-kind evidence message that reports a knit row without a yarn carrier. All three
 * constructors pass the same message kind, check kind and true to the base class, set the same
 * fixed development text with no placeholders, wrap the caller's context and record back
 * references. The overloads differ only in the shape of their input: one query with an optional
 * pin, many queries with one required pin, or many queries with a pin tuple sequence.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_KnittingNeedleWithoutYarnCarrierMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// When pinPosition is null the message carries the query but no pin.
        /// </summary>
        public PRE_KnittingNeedleWithoutYarnCarrierMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_KnittingNeedleWithoutYarnCarrier, true)
        {
            if (pinPosition.HasValue)
            {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "There must exist at least one yarncarrier in a knitrow";
            Context = new(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Exactly one pin is recorded, with a null kind.
        /// </summary>
        public PRE_KnittingNeedleWithoutYarnCarrierMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_KnittingNeedleWithoutYarnCarrier, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "There must exist at least one yarncarrier in a knitrow";
            Context = new(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Each supplied tuple is added in enumeration order, keeping its own X, which may be null,
        /// and its own kind.
        /// </summary>
        public PRE_KnittingNeedleWithoutYarnCarrierMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_KnittingNeedleWithoutYarnCarrier, true)
        {
            this.DevelopmentMessage = "There must exist at least one yarncarrier in a knitrow";
            Context = new(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions is not null)
            {
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            }
            else
            {
                // Clearing on a null sequence guarantees the pin list ends empty.
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
