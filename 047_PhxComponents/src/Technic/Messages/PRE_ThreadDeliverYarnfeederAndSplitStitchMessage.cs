/*
 * Builds a precondition-check evidence message stating that no split stitch can be produced with a
 * leading Q yarn carrier. The constructors share one pattern: the base receives the message kind
 * and a false flag, a fixed German development text is set, the context object is wrapped, and
 * then selection queries and pin positions are stored as back-references. The overloads cover a
 * single query with an optional pin, a query list with one required pin, and a query list with
 * pins that are already in tuple form and may be null.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_ThreadDeliverYarnfeederAndSplitStitchMessage : EvidenceMessage
    {
        public PRE_ThreadDeliverYarnfeederAndSplitStitchMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ThreadDeliverYarnfeederAndSplitStitch, false)
        {
            // Only a present pin is recorded, as (X, Y, null), where the null is the control kind.
            if (pinPosition != null) this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            DevelopmentMessage = "Mit vorlaufendem Q-Fadenführer kann keine Split-Masche erzeugt werden.";
            Context = new(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public PRE_ThreadDeliverYarnfeederAndSplitStitchMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ThreadDeliverYarnfeederAndSplitStitch, false)
        {
            // Always adds exactly one pin entry, because the parameter cannot be null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Mit vorlaufendem Q-Fadenführer kann keine Split-Masche erzeugt werden.";
            Context = new(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        public PRE_ThreadDeliverYarnfeederAndSplitStitchMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? CtlTopIdx, uint UntIdx, ControlDataKind? CtlKind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ThreadDeliverYarnfeederAndSplitStitch, false)
        {
            DevelopmentMessage = "Mit vorlaufendem Q-Fadenführer kann keine Split-Masche erzeugt werden.";
            Context = new(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Passes each tuple through as is. A null sequence instead clears BackReferencePins.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else this.BackReferencePins.PinPositions.Clear();
        }
    }
}
