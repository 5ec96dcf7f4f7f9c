using System.Collections.Generic;
using System.Linq;
using Phx.Components.Infrastructure.Algorithms.Combinatorics;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The enumerations the yarn carrier track assignment searches with: the orders of the tracks
    // and the bit counts of the covered carrier sets.
    public class TrackAssignmentCombinatoricsTests
    {
        [Theory]
        [InlineData(1)]
        [InlineData(3)]
        [InlineData(5)]
        public void Every_order_of_the_tracks_comes_once_each_one_adjacent_swap_from_the_last(int tracks)
        {
            // The same array is handed out each time, so each order is copied.
            List<int[]> orders = CombinatoricalAlgorithms.Permutations(tracks).Select(p => p.ToArray()).ToList();

            int factorial = Enumerable.Range(1, tracks).Aggregate(1, (a, b) => a * b);
            Assert.Equal(factorial, orders.Count);
            Assert.Equal(factorial, orders.Select(o => string.Join(",", o)).Distinct().Count());
            Assert.All(orders, o => Assert.Equal(Enumerable.Range(0, tracks), o.OrderBy(v => v)));
            Assert.Equal(Enumerable.Range(0, tracks), orders[0]);
            for (int i = 1; i < orders.Count; i++)
            {
                int[] changed = Enumerable.Range(0, tracks).Where(k => orders[i][k] != orders[i - 1][k]).ToArray();
                Assert.Equal(2, changed.Length);
                Assert.Equal(changed[0] + 1, changed[1]);
            }
        }

        [Fact]
        public void Bits_of_32_and_64_bit_carrier_sets_are_counted()
        {
            NumberOfBitsSet.DoInit();
            Assert.Equal(0, NumberOfBitsSet.OnesCount(0u));
            Assert.Equal(32, NumberOfBitsSet.OnesCount(uint.MaxValue));
            Assert.Equal(3, NumberOfBitsSet.OnesCount(0x8001_0100u));
            Assert.Equal(64, NumberOfBitsSet.OnesCount(ulong.MaxValue));
            Assert.Equal(4, NumberOfBitsSet.OnesCount(0x8000_0001_0001_0001UL));
        }
    

        [Theory]
        [InlineData(4)]
        [InlineData(8)]
        public void Sets_of_k_tracks_out_of_32_are_numbered_one_to_one(int chosen)
        {
            // The track assignment stores a set of carriers by its number and reads the number of
            // a set from the two half-word tables.
            var index = new IndexOfCombination(32, chosen);
            NumberOfBitsSet.DoInit();

            Assert.Equal((1u << chosen) - 1, index.CombinationFromIndex(0));
            Assert.Equal(0xFFFFFFFFu << (32 - chosen), index.CombinationFromIndex((long)index.MaxIndex() - 1));

            var seen = new HashSet<uint>();
            // Every set for 4 tracks (35,960), a sample of those for 8.
            long count = (long)index.MaxIndex();
            for (long i = 0; i < count; i += chosen == 4 ? 1 : 9973)
            {
                uint set = index.CombinationFromIndex(i);
                Assert.Equal(chosen, NumberOfBitsSet.OnesCount(set));
                Assert.Equal((uint)i, index.HighWordTable[set >> 16] + index.LowWordTable[set & 0xFFFF]);
                Assert.True(seen.Add(set));
            }
        }

        [Fact]
        public void Sets_of_12_tracks_out_of_13_are_all_listed()
        {
            int[][] sets = NChoosK.AllPossibleCombinations(13, 12);

            Assert.Equal(13, sets.Length);
            Assert.Equal(Enumerable.Range(1, 12), sets[12]);
        }

        // The ordering reads the track layout of the last coverage call, which keeps it even when
        // no cover is found.
        private static FdfTrackAssignmentDLX Dlx(int tracks, int positionsPerTrack)
        {
            var dlx = new FdfTrackAssignmentDLX();
            dlx.FindCoverage64(new Valid4ElementSets64(tracks * positionsPerTrack, 0, tracks, positionsPerTrack, new bool[tracks * positionsPerTrack], 0), out _);
            return dlx;
        }

        [Fact]
        public void Carriers_each_above_the_last_are_stacked_one_track_each()
        {
            ulong[] below = { 0, 1, 2, 4 };
            bool found = Dlx(4, 1).FindLegalOrderOfTracks(below, null, null, new ulong[] { 8, 4, 2, 1 }, new int[4], out ulong[] ordered, 4, 0);

            Assert.True(found);
            Assert.Equal(new ulong[] { 1, 2, 4, 8 }, ordered);
        }

        [Fact]
        public void A_track_below_two_fixed_tracks_keeps_the_lower_bound()
        {
            // Carriers 0 and 3 must both lie below carrier 1, fixed to track 1; carrier 0 also
            // below carrier 2, fixed to track 3. Only one of them fits under track 1.
            ulong[] below = { 0, 1 | 8, 1, 0 };
            bool found = Dlx(4, 1).FindLegalOrderOfTracks(below, new[] { -1, 1, 3, -1 }, null, new ulong[] { 1, 2, 4, 8 }, new int[4], out _, 4, 0);

            Assert.False(found);
        }

        [Fact]
        public void Past_ten_tracks_a_fixed_track_keeps_its_place_and_every_track_comes_once()
        {
            ulong[] coverage = Enumerable.Range(0, 11).Select(i => 1UL << i).ToArray();
            int[] fixedTracks = Enumerable.Repeat(-1, 11).ToArray();
            fixedTracks[0] = 5;
            bool found = Dlx(11, 1).FindLegalOrderOfTracks(new ulong[11], fixedTracks, null, coverage, Enumerable.Range(1, 11).ToArray(), out ulong[] ordered, 11, 0);

            Assert.True(found);
            Assert.Equal(1UL, ordered[5]);
            Assert.Equal(coverage, ordered.OrderBy(c => c));
        }
    }
}
