/*
 * Tracks earlier yarn spans that lie under newly added ones, by depth level. The flag extensions
 * turn a span's separation and border bits into yes/no answers about connecting, knitting in and
 * knitting out on each side. LinkedSpansBelow keeps one linked list per level. Add pushes
 * overlapped old spans one level deeper or drops them, then places the new row at level 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic
{
    internal static class LinkedSpanFlagsExtensions
    {
        internal static bool CanConnectToTheLeft(this LinkedSpanFlags flags)
        {
            return (flags & LinkedSpanFlags.separationLeft) == 0;
        }

        internal static bool CanConnectToTheRight(this LinkedSpanFlags flags)
        {
            return (flags & LinkedSpanFlags.separationRight) == 0;
        }
        internal static bool CanKnitOutOnLeftSide(this LinkedSpanFlags flags)
        {
            // True unless only separationLeft is set: no bits gives true, left alone false, right
            // alone true, both true. The knit-in variants use the same rule.
            return ((flags & LinkedSpanFlags.separationLeft) == 0) || ((flags & LinkedSpanFlags.separationLeft) != 0 && (flags & LinkedSpanFlags.separationRight) != 0);
        }
        internal static bool CanKnitOutOnRightSide(this LinkedSpanFlags flags)
        {
            return ((flags & LinkedSpanFlags.separationRight) == 0) || ((flags & LinkedSpanFlags.separationLeft) != 0 && (flags & LinkedSpanFlags.separationRight) != 0);
        }
        internal static bool CanKnitInOnLeftSide(this LinkedSpanFlags flags)
        {
            return ((flags & LinkedSpanFlags.separationLeft) == 0) || ((flags & LinkedSpanFlags.separationLeft) != 0 && (flags & LinkedSpanFlags.separationRight) != 0);
        }
        internal static bool CanKnitInOnRightSide(this LinkedSpanFlags flags)
        {
            return ((flags & LinkedSpanFlags.separationRight) == 0) || ((flags & LinkedSpanFlags.separationLeft) != 0 && (flags & LinkedSpanFlags.separationRight) != 0);
        }

        internal static bool CanConnectToLeftBorder(this LinkedSpanFlags flags)
        {
            // Requires both the knit-out rule for that side and the explicit
            // canConnectToLeftBorder bit, so with only separationLeft set the result is false
            // whatever the border bit says.
            return flags.CanKnitOutOnLeftSide() && (flags & LinkedSpanFlags.canConnectToLeftBorder) != 0;
        }
        internal static bool CanConnectToRightBorder(this LinkedSpanFlags flags)
        {
            return flags.CanKnitOutOnRightSide() && (flags & LinkedSpanFlags.canConnectToRightBorder) != 0;
        }
    }

    /// <summary>
    /// maintains data about all overlapping spans below one specific span
    /// </summary>
    internal class LinkedSpansBelow
    {
        private int numOverlaps;
        private int numOverlapsBeforeDropMultisystemMember;
        private LinkedList<LinkedYarnSegmentSpan.PerColorData>[] oldSpans;

        internal LinkedSpansBelow(int numOverlaps, int numOverlapsBeforeDropMultisystemMember)
        {
            this.numOverlaps = numOverlaps;
            this.numOverlapsBeforeDropMultisystemMember = numOverlapsBeforeDropMultisystemMember;
            // At least one level always exists, even when both counts are zero; for example,
            // counts 2 and 3 give three levels.
            int arrayLength = 1;
            arrayLength = Math.Max(arrayLength, numOverlaps);
            arrayLength = Math.Max(arrayLength, numOverlapsBeforeDropMultisystemMember);
            oldSpans = new LinkedList<LinkedYarnSegmentSpan.PerColorData>[arrayLength];
            for (int i = 0; i < oldSpans.Length; ++i)
            {
                oldSpans[i] = new LinkedList<LinkedYarnSegmentSpan.PerColorData>();
            }
        }

        /// <summary>
        /// Yields level 0 first, then each deeper level in list order. The class does not implement
        /// IEnumerable, but foreach accepts this public GetEnumerator.
        /// </summary>
        public IEnumerator<LinkedYarnSegmentSpan.PerColorData> GetEnumerator()
        {
            foreach (var listOfLevel in oldSpans)
            {
                foreach (var record in listOfLevel)
                    yield return record;
            }
        }

        //checking kottbreite:		
        public IEnumerable<LinkedYarnSegmentSpan.PerColorData> Level0Spans
        {
            get
            {
                // Returns the live level-0 list, so Add or Remove during iteration makes
                // LinkedList throw.
                return oldSpans[0]; //... this is OK enough for the looping checks we are going to do here... 
            }
        }

        //methods
        internal void Remove(LinkedYarnSegmentSpan.PerColorData span)
        {
            foreach (var listOfLevel in oldSpans)
            {
                if (listOfLevel.Remove(span)) break;
            }
        }

        internal void Add(List<LinkedYarnSegmentSpan.PerColorData> spans) //spans is expected to be sorted with regards to lColHalf:
        {
            // An empty row changes nothing: old spans keep their levels and flags.
            if (spans.Count == 0) return;

            // belowLevel is the level one deeper than the one being scanned and is null for the
            // deepest, so overlapping spans there are dropped. Scanning from deep to shallow means
            // a span pushed down is not examined again, so each Add moves a span by at most one
            // level.
            LinkedList<LinkedYarnSegmentSpan.PerColorData> belowLevel = null;

            //to catch the change to default knitting we have to go from the most important Levels to the least important ones:
            for (int i = numOverlapsBeforeDropMultisystemMember - 1; i >= 0; --i)
            {
                LinkedList<LinkedYarnSegmentSpan.PerColorData> actualLevel = oldSpans[i];
                foreach (var record in spans)
                {
                    var node = actualLevel.First;
                    while (node != null)
                    {
                        var nextNode = node.Next;
                        bool overlapps = node.Value.LinkedParentSpan.Overlapps(record.LinkedParentSpan);

                        // The narrow-neighbour rule applies only when OverlappsOrIsClose holds and
                        // both widths in doubled units are 0 or 1.
                        if (!overlapps && node.Value.LinkedParentSpan.OverlappsOrIsClose(record.LinkedParentSpan))
                        { //these are direct neighbors at least
                            if (node.Value.LinkedParentSpan.RightColTimes2 - node.Value.LinkedParentSpan.LeftColTimes2 <= 1 &&
                                record.LinkedParentSpan.RightColTimes2 - record.LinkedParentSpan.LeftColTimes2 <= 1)
                            {   //both in question are only one stitch wide or less, let them count as overlapping
                                overlapps = true;
                            }
                        }

                        if (overlapps)
                        {
                            actualLevel.Remove(node);
                            bool isMultiSystemMember = node.Value.ExpandedColor.MultisystemColor != null;
                            // For example, with numOverlaps 2 and 3 drop levels, an overlapping
                            // span at level 1 reaches level 2 only as a multisystem member, and
                            // one at level 0 always moves to level 1.
                            bool hasPlaceForIt = i + 1 < numOverlaps;
                            if (belowLevel != null && (hasPlaceForIt || isMultiSystemMember))
                            {
                                belowLevel.AddLast(node);
                                node.Value.LinkedParentSpan.yarnAreaCalculationParameters.positionInSpansBelow = i + 1;
                            }
                            else
                            {
                                // -1 marks a span that has left every level.
                                node.Value.LinkedParentSpan.yarnAreaCalculationParameters.positionInSpansBelow = -1;
                            }
                        }
                        node = nextNode;
                    }
                }
                belowLevel = actualLevel;
            }
            // Only levels below numOverlaps lose LinkWasAdded; deeper levels, reached only by
            // multisystem members, keep it.
            for (int i = numOverlaps - 1; i >= 0; --i)
            {
                if (oldSpans[i] != null)
                {
                    foreach (var item in oldSpans[i])
                    {
                        // Clears LinkWasAdded (bit 16) on every span in levels below numOverlaps before the new
                        // row is added.
                        item.PerColorFlags &= ~ExpandedColorFlags.LinkWasAdded;
                    }
                }
            }
            // With numOverlaps zero, old level-0 spans are discarded before the new ones go in.
            if (numOverlaps == 0 && oldSpans[0].Count != 0) // this is just a save-guard against messed up color count / assignment problems
            {
                oldSpans[0].Clear();
            }
            // New spans are appended after the shift, so they are never compared with each other
            // and keep the caller's order at level 0.
            foreach (LinkedYarnSegmentSpan.PerColorData record in spans)
            {
                record.LinkedParentSpan.yarnAreaCalculationParameters.positionInSpansBelow = 0;
                oldSpans[0].AddLast(record);
            }

        }

    }
}
