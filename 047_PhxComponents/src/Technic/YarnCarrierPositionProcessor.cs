/*
 * Simulates where each yarn carrier sits on its track while a pattern's spans are knitted row by
 * row, and reports pairs of carriers whose paths cross. SetStartPositions must be called first: it
 * builds the tracks, places each carrier at its parking needle and clears the reported pairs. For
 * each row, a caller clears fade flags with StartNewRow and marks carriers that knit in or out
 * with ColorIsKnittingIn and ColorIsKnittingOut. It then passes each span to KnitSpan, which tests
 * the other carriers on the same track and moves the span's carrier to the span's end.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    /// <summary>
    /// This is an independent class for the YC position processor. 
    /// </summary>
    internal class YarnCarrierPositionProcessor
    {
        /// <summary>
        /// Holds one entry per track, indexed by ColorEntry.Track. It is null until
        /// SetStartPositions runs.
        /// </summary>
        private TrackDescriptor[] trackDescriptors;

        /// <summary>
        /// Pairs already reported for ordinary moves, for knit-in and for knit-out. A pair is
        /// reported at most once per set in a run, so it can appear once in each of the three.
        /// </summary>
        private HashSet<ColorPair> reportedColorPairs;
        private HashSet<ColorPair> reportedColorPairsFadeIn;
        private HashSet<ColorPair> reportedColorPairsFadeOut;

        /// <summary>
        /// KnitSpan reads both fields when it builds a message, and the parameterless constructor
        /// leaves them null.
        /// </summary>
        private ISinglePatternData pattern;
        private ISearchQueryBuilder searchSyntaxGenerator;

        /// <summary>
        /// This constructor is here because of FilmDataBuilder from the old FDF engine.
        /// </summary>
        internal YarnCarrierPositionProcessor()
        {
        }

        public YarnCarrierPositionProcessor(ISinglePatternData pattern, ISearchQueryBuilder searchQueryBuilder)
        {
            this.pattern = pattern;
            this.searchSyntaxGenerator = searchQueryBuilder;
        }


        internal void SetStartPositions(ColorFactory cFactory)
        {
            // Sixteen tracks, so a carrier's Track must lie in 0 to 15 or the indexing below
            // throws.
            trackDescriptors = new TrackDescriptor[16];

            for (int i = 0; i < trackDescriptors.Length; i++)
            {
                trackDescriptors[i] = new TrackDescriptor();
            }

            reportedColorPairs = new HashSet<ColorPair>();
            reportedColorPairsFadeIn = new HashSet<ColorPair>();
            reportedColorPairsFadeOut = new HashSet<ColorPair>();

            foreach (ColorEntry cEntry in cFactory.AtomicColors)
            {
                if (cEntry.IsYarnCarrier)
                {
                    int tIndex = cEntry.Track;

                    // Each carrier starts at its parking needle for automatic knit-out.
                    YCDescriptor yCDescriptor = new YCDescriptor(cEntry, cEntry.NeedlePositionOfParking(KnitOutDirection.Automatic));
                    trackDescriptors[tIndex].AddYarnCarrier(yCDescriptor);
                }
            }

            foreach (TrackDescriptor td in trackDescriptors)
            {
                // Sorts each track's carriers into ascending needle position, which is the order
                // CarriersOnTrack yields them in.
                td.CalculateInitialParkingPositions();
            }
        }

        /// <summary>
        /// Tests each yarn carrier color of the span against the other carriers on its track, then
        /// moves that carrier to the span's end column. Null and non-carrier colors are skipped.
        /// Returns false if at least one new collision message was added. A collision already
        /// reported for the same ordered pair adds nothing and leaves the result true.
        /// </summary>
        internal bool KnitSpan(YarnSegmentSpan span1, FormSpanRow formRow, List<EvidenceMessage> messages)
        {
            bool result = true; // No error found

            int spanL = span1.FromColTimes2 / 2;
            int spanR = span1.ToColTimes2 / 2;


            foreach (LinkedYarnSegmentSpan.PerColorData pcd in span1.dataPerColor)
            {
                ColorEntry ce = pcd.ExpandedColor.Color;

                if (ce is null)
                {
                    continue; // UNKNOWN color, should be checked by other checkers.
                }

                if (!ce.IsYarnCarrier)
                {
                    continue; // In this case we are not interested in this color.
                }


                int indexTrackDescr = ce.Track;

                TrackDescriptor trackDescr = this.trackDescriptors[indexTrackDescr];

                // Matched by reference. The carrier's own descriptor supplies its direction and
                // current position below.
                YCDescriptor ownDescriptor = null;

                foreach (YCDescriptor ycDescr in trackDescr.CarriersOnTrack)
                {
                    if (ycDescr.Color == ce)
                    {
                        ownDescriptor = ycDescr;
                        break;
                    }
                }


                // A knitting-in carrier collides with any carrier strictly inside the span's left
                // and right columns that is either not fading or has a recorded direction
                // different from this carrier's. A carrier sitting exactly on a border column is
                // not counted.
                if ((pcd.PerColorFlags & ExpandedColorFlags.KnitingIn) != 0)
                {
                    foreach (YCDescriptor ycDescr in trackDescr.CarriersOnTrack)
                    {
                        // First we cover cases, where we are hidden right next to the opponent at border

                        if (ycDescr.NeedlePosition > span1.LeftColTimes2 / 2 &&
                            ycDescr.NeedlePosition < span1.RightColTimes2 / 2 && (ycDescr.Flags == 0 | ycDescr.IsMovingLeft != ownDescriptor.IsMovingLeft))
                        {
                            ColorPair cp = new ColorPair(ce.ColorIndex, ycDescr.Color.ColorIndex);

                            if (!reportedColorPairsFadeIn.Contains(cp))
                            {
                                reportedColorPairsFadeIn.Add(cp);

                                var m = new CTA_CollisionBetweenYarnCarriersDuringKnitInMessage(
                                    ce.Name,
                                    ycDescr.Color.Name,
                                    (int)span1.RowNumber + 1,
                                    this.pattern.Order.RecolorSlimState,
                                    searchSyntaxGenerator.SearchRowByIndex(span1.RowNumber), null);
                                messages.Add(m);

                                result = false;
                            }
                        }
                    }
                }
                else if ((pcd.PerColorFlags & ExpandedColorFlags.KnitingOut) != 0)
                {
                    // The knit-out test matches the knit-in one, but records pairs in its own set
                    // and raises the knit-out message.
                    foreach (YCDescriptor ycDescr in trackDescr.CarriersOnTrack)
                    {
                        // First we cover cases, where we are hidden right next to the opponent at border

                        if (ycDescr.NeedlePosition > span1.LeftColTimes2 / 2 &&
                            ycDescr.NeedlePosition < span1.RightColTimes2 / 2 && (ycDescr.Flags == 0 | ycDescr.IsMovingLeft != ownDescriptor.IsMovingLeft))
                        {
                            ColorPair cp = new ColorPair(ce.ColorIndex, ycDescr.Color.ColorIndex);

                            if (!reportedColorPairsFadeOut.Contains(cp))
                            {
                                reportedColorPairsFadeOut.Add(cp);

                                var m = new CTA_CollisionBetweenYarnCarriersDuringKnitOutMessage(
                                    ce.Name,
                                    ycDescr.Color.Name,
                                    (int)span1.RowNumber + 1,
                                    this.pattern.Order.RecolorSlimState,
                                    searchSyntaxGenerator.SearchRowByIndex(span1.RowNumber), null);
                                messages.Add(m);

                                result = false;
                            }
                        }
                    }
                }
                else
                {
                    // Checks two ranges: the travel from the carrier's current position to the
                    // span start, and the span itself. For example, with own at 10 and a span from
                    // 20 to 30, a carrier at 15 lies in the first range and one at 25 in the
                    // second. One at exactly 20 lies in neither, since both bounds are exclusive.
                    int positionMinMin = Math.Min(ownDescriptor.NeedlePosition, spanL);
                    int positionMinMax = Math.Min(spanL, spanR);
                    int positionMaxMin = Math.Max(ownDescriptor.NeedlePosition, spanL);
                    int positionMaxMax = Math.Max(spanL, spanR);


                    foreach (YCDescriptor ycDescr in trackDescr.CarriersOnTrack)
                    {
                        if (ycDescr.Color == ce)
                        {
                            continue;
                        }

                        if (ycDescr.Flags != 0)
                        {
                            continue; // We do not support check with fading in or out YCs
                        }

                        // First we cover cases, where we are hidden right next to the opponent at border
                        if (ycDescr.NeedlePosition > positionMinMin && ycDescr.NeedlePosition < positionMaxMin)
                        {
                            ColorPair cp = new ColorPair(ce.ColorIndex, ycDescr.Color.ColorIndex);

                            if (!reportedColorPairs.Contains(cp))
                            {
                                reportedColorPairs.Add(cp);

                                var m = new CTA_CollisionBetweenYarnCarriersMessage(
                                    ce.Name,
                                    ycDescr.Color.Name,
                                    (int)span1.RowNumber + 1,
                                    this.pattern.Order.RecolorSlimState,
                                    searchSyntaxGenerator.SearchRowByIndex(span1.RowNumber), null);
                                messages.Add(m);

                                result = false;
                            }


                        }
                        // A carrier lying in both ranges still yields one message, because the
                        // pair is already in the set after the first test.
                        if (ycDescr.NeedlePosition > positionMinMax && ycDescr.NeedlePosition < positionMaxMax)
                        {
                            ColorPair cp = new ColorPair(ce.ColorIndex, ycDescr.Color.ColorIndex);

                            if (!reportedColorPairs.Contains(cp))
                            {
                                reportedColorPairs.Add(cp);

                                var m = new CTA_CollisionBetweenYarnCarriersMessage(
                                    ce.Name,
                                    ycDescr.Color.Name,
                                    (int)span1.RowNumber + 1,
                                    this.pattern.Order.RecolorSlimState,
                                    searchSyntaxGenerator.SearchRowByIndex(span1.RowNumber), null);
                                messages.Add(m);

                                result = false;
                            }
                        }
                    }
                }

                // The carrier ends at the span's To column, which, as the Min and Max above allow,
                // can lie left or right of From.
                ownDescriptor.NeedlePosition = span1.ToColTimes2 / 2;
            }



            return result;
        }

        /// <summary>
        /// Clears FadeIn and FadeOut on every carrier of every track, and always returns true.
        /// </summary>
        internal bool StartNewRow()
        {
            foreach (TrackDescriptor td in trackDescriptors)
            {
                foreach (YCDescriptor ycd in td.CarriersOnTrack)
                {
                    ycd.Flags = 0;
                }
            }

            return true;
        }



        /// <summary>
        /// Marks the carrier as fading in. A start column above zero records it as moving left;
        /// zero or below records it as not moving left. For example, knitting in from column 40
        /// sets IsMovingLeft.
        /// </summary>
        internal void ColorIsKnittingIn(ColorEntry color, int fromPosition)
        {
            if (!color.IsYarnCarrier)
                return;

            TrackDescriptor trackDescr = this.trackDescriptors[color.Track];

            foreach (YCDescriptor ycDescr in trackDescr.CarriersOnTrack)
            {
                if (ycDescr.Color == color)
                {
                    ycDescr.Flags |= YCDescriptor.YCFalgs.FadeIn;
                    ycDescr.IsMovingLeft = fromPosition > 0;
                }
            }
        }

        /// <summary>
        /// Marks the carrier as fading out. Only an end column below zero records it as moving
        /// left; for example, knitting out to column 40 leaves IsMovingLeft false.
        /// </summary>
        internal void ColorIsKnittingOut(ColorEntry color, int toPosition)
        {
            if (!color.IsYarnCarrier)
                return;


            TrackDescriptor trackDescr = this.trackDescriptors[color.Track];

            foreach (YCDescriptor ycDescr in trackDescr.CarriersOnTrack)
            {
                if (ycDescr.Color == color)
                {
                    ycDescr.Flags |= YCDescriptor.YCFalgs.FadeOut;
                    ycDescr.IsMovingLeft = toPosition < 0;
                }
            }
        }

        /// <summary>
        /// Mutable state of one carrier: its color, its current needle, its fade flags for the
        /// current row and the direction recorded when it fades.
        /// </summary>
        internal class YCDescriptor
        {
            internal YCDescriptor(ColorEntry color, int needlePosition)
            {
                Color = color;
                NeedlePosition = needlePosition;
                this.Flags = 0;
            }

            internal ColorEntry Color { get; set; }

            internal int NeedlePosition { get; set; }

            internal enum YCFalgs
            {
                FadeIn = 0x01,
                FadeOut = 0x02
            }

            internal YCFalgs Flags { get; set; }


            internal bool IsMovingLeft { get; set; }
        }


        /// <summary>
        /// Holds the carriers sharing one track in a list that CalculateInitialParkingPositions
        /// sorts.
        /// </summary>
        internal class TrackDescriptor
        {

            private List<YCDescriptor> yarnCarriersOnTrack;

            internal TrackDescriptor()
            {
                this.yarnCarriersOnTrack = new List<YCDescriptor>();
            }

            internal void AddYarnCarrier(YCDescriptor ycDescriptor)
            {
                this.yarnCarriersOnTrack.Add(ycDescriptor);
            }


            internal void CalculateInitialParkingPositions()
            {
                // The comparison subtracts positions, giving ascending NeedlePosition order.
                this.yarnCarriersOnTrack.Sort((a, b) => a.NeedlePosition - b.NeedlePosition);
            }

            /// <summary>
            /// Yields the list's items one by one, so callers cannot add or remove carriers through
            /// this property.
            /// </summary>
            public IEnumerable<YCDescriptor> CarriersOnTrack
            {
                get
                {
                    foreach (var ts in yarnCarriersOnTrack)
                    {
                        yield return ts;
                    }
                }
            }

        }


        /// <summary>
        /// Ordered pair of color indices used as a set key. Because (3, 5) and (5, 3) are different
        /// pairs, a collision can be reported once from each carrier's side. Equality uses the
        /// struct's default field comparison.
        /// </summary>
        internal struct ColorPair
        {
            private int c1;
            private int c2;

            public ColorPair(int c1, int c2)
            {
                this.c1 = c1;
                this.c2 = c2;
            }


            public override int GetHashCode()
            {
                // For example, the pair (3, 5) hashes to 3 * 257 + 5 = 776.
                return c1 * 257 + c2; // We do not expect more than 256 colors.
            }

        }
    }
}
