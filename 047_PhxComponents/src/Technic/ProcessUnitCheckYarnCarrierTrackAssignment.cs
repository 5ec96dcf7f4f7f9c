using Phx.Components.Infrastructure;
using System.Collections.Generic;


namespace Phx.Components.Technic
{
    /// <summary>
    /// used e in- and outticket in the specified row segment
    /// </summary>
    public class UsedYcInfo
    {
        public UsedYcInfo() { }

        /// <summary>
        /// Stores the last row index and visual row number in which the carrier range was used.
        /// </summary>
        public UsedYcInfo(int lastRowIndex, int lastVisRowNr, YcRangeInfo ycRange)
        {
            LastUsedRowIndex = lastRowIndex;
            LastUsedVisualRowNr = lastVisRowNr;
            YcRange = ycRange;
        }

        public int LastUsedRowIndex { get; set; }

        public int LastUsedVisualRowNr { get; set; }

        public YcRangeInfo YcRange { get; set; }
    }


    public class ProcessUnitCheckYarnCarrierTrackAssignment : ProcessUnitBase, IProcessUnitCheckYarnCarrierTrackAssignment
    {
        public override string UnitAbbreviation => EvidenceMessageKind.CTA.ToString();

        /// <summary>
        /// only used for interface.
        /// </summary>
        public override void Start()
        {
            // Covers rows 0 to NrOfRows - 1; with zero rows this passes -1 as the end index.
            Start(0, State.NrOfRows - 1);
        }

        /// <summary>
        /// Runs the check over the whole pattern state. fromRowIndex and toRowIndex are accepted
        /// but never read, so every row is processed whatever range is passed.
        /// </summary>
        public void Start(int fromRowIndex, int toRowIndex)
        {
            // calculates "KnitIn" and "KnitOut" values for every rows. this these values
            // used by yarn carrier track assignment > < PÜB
            IMarkKnitInAndKnitOut processUnitMarkKnitInOut = DependencyInjectionFactory.GetInstance<IMarkKnitInAndKnitOut>();
            // Marking must run before the check below, because the check reads the KnitIn and
            // KnitOut values written here.
            processUnitMarkKnitInOut.SetStateData(State, SinglePattern);
            processUnitMarkKnitInOut.Run();

            // check yc track assignment.
            // test "< >" PÜB
            ICheckYarnCarrierTrackAssignment processUnitCheckYarnCarrierTrackAssignment = DependencyInjectionFactory.GetInstance<ICheckYarnCarrierTrackAssignment>();
            processUnitCheckYarnCarrierTrackAssignment.SetStateData(SinglePattern);
            processUnitCheckYarnCarrierTrackAssignment.Run();
            IEnumerable<EvidenceMessage> messages = processUnitCheckYarnCarrierTrackAssignment.GetMessages();
            // The checker may return null when it has nothing to report, so only a non-null result
            // is passed on.
            if (messages is not null)
            {
                AddMessage(messages);
            }
        }
    }
}
