/*
 * Validates a color arrangement through CheckColorArrangement, then records the outcome on the
 * data itself: a validity version in MetaData and evidence messages in StateData.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    internal partial class CACheck:ICACheck
    {
        public IColorArrangementData ColorArrangement { get; set; }
        public bool Check(bool showMismatchMessages = true)
        {
            // Cleared first so messages from an earlier run cannot leak into this one.
            cacErrorMessages.Clear();
            if (ColorArrangement == null)
            {
                System.Diagnostics.Trace.TraceError("No data set to check");
                return false;
            }
            // An empty grid fails without touching ValidOfVersion or EvidenceMessages, so their
            // previous values stay.
            if (ColorArrangement.StateData.Rows.Count == 0 || ColorArrangement.StateData.Columns.Count == 0)
                return false;
            if (!CheckColorArrangement())
            {
                List<IEvidenceMessageData> messages = new List<IEvidenceMessageData>();
                foreach (var m in cacErrorMessages)
                    if (m.Value!=null) messages.Add(m.Value.Data);
                // Only error-flagged messages invalidate the arrangement; warnings alone still
                // stamp the current version, so Check returns true.
                ColorArrangement.MetaData.ValidOfVersion = messages.Any(message => message.IsError) ? -1 : CACheckVersion;
                if (showMismatchMessages)
                    ColorArrangement.StateData.EvidenceMessages = messages.ToArray();
                else
                    ColorArrangement.StateData.EvidenceMessages = new IEvidenceMessageData[0];
            }
            else
            {
                ColorArrangement.MetaData.ValidOfVersion = CACheckVersion;
                ColorArrangement.StateData.EvidenceMessages = new IEvidenceMessageData[0];
            }
            // Success means a positive version, so 42 passes and -1 fails.
            return ColorArrangement.MetaData.ValidOfVersion>0;
        }

        public int CACheckVersion => 42;
    }
}
