using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    /// A pattern or pattern element holds a jacquard that the jacquard table does not hold.
    /// Declared nowhere; written from the jacquard design's check (the state's name, the
    /// jacquard's key, the state, the search query of the jacquard's needles and the first needle
    /// found), in the form of the other CJA messages.
    /// </summary>
    public sealed class CJA_TestStateForNotExistingJacquardsInTableMessage : EvidenceMessage
    {
        public CJA_TestStateForNotExistingJacquardsInTableMessage(string StateTitle, string JacquardKey,
            object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CJA, CreateDesignJacquardMessageKind.CJA_TestStateForNotExistingJacquardsInTable, false)
        {
            AddParameter("StateTitle", StateTitle);
            AddParameter("JacquardKey", JacquardKey);

            if (pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            DevelopmentMessage = @"{0}: the jacquard {1} is not in the jacquard table";

            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
    }
}
