/*
 * Records, for 16 yarn carrier tracks, whether the left and right sides are locked for allocation,
 * read once from a track table in the constructor. Only lock entries are used. The table numbers
 * tracks from 1, while the query methods take a zero-based index.
 */
using Phx.Components.Data.PatternData.Tables;
using System.Collections.Generic;

namespace Phx.Components.Technic
{
    internal class YarnCarrierTrackInformation
    {
        private TrackInfo[] trackIfnos = null;

        internal YarnCarrierTrackInformation(ITableRefYcTrack tableYc)
        {
            // The array always has 16 entries, so a null table leaves every side unlocked and the
            // queries still work.
            trackIfnos = new TrackInfo[16];
            if (tableYc == null)
            {
                return;
            }

            foreach (ITableItemRefYcTrack item in tableYc)
            {
                byte trackIndex = item.Track;
                if (item.YcTrackEntryType == YcTrackEntryType.TrackAllocationLock)
                {
                    // A missing side value reads as unlocked, and a later entry for the same track
                    // overwrites an earlier one.
                    bool tbl = item.LeftSideForAllocationLocked.GetValueOrDefault();
                    bool tbr = item.RightSideForAllocationLocked.GetValueOrDefault();
                    // Table track numbers 1 to 16 map to slots 0 to 15; for example, track 3 fills
                    // slot 2, which IsLeftSideLocked(2) reads. Track 0 and numbers above 16 are
                    // ignored.
                    if (trackIndex > 0 && trackIndex <= trackIfnos.Length)
                    {
                        trackIfnos[trackIndex - 1].leftSideIsLocked = tbl;
                        trackIfnos[trackIndex - 1].rightSideIsLocked = tbr;                        
                    }
                }
            }
        }

        internal bool IsLeftSideLocked(int trackIndex)
        {
            // An index outside 0 to 15 reports unlocked instead of throwing.
            if (trackIndex >= 0 && trackIndex < trackIfnos.Length)
            {
                return trackIfnos[trackIndex].leftSideIsLocked;
            }
            return false;
        }

        internal bool IsRightSideLocked(int trackIndex)
        {
            if (trackIndex >= 0 && trackIndex < trackIfnos.Length)
            {
                return trackIfnos[trackIndex].rightSideIsLocked;
            }
            return false;
        }

        private struct TrackInfo
        {
            internal bool leftSideIsLocked;
            internal bool rightSideIsLocked;
            public override string ToString()
            {
                return "Lock l: " + leftSideIsLocked + " r: " + rightSideIsLocked;
            }
        }
    }
}
