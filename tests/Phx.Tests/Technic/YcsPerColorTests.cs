using System.Linq;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The combinations of magazine slots and yarn carriers per design colour that recolouring
    // yarn carriers to a magazine tries one after the other.
    public class YcsPerColorTests
    {
        [Fact]
        public void Every_ordering_of_the_carriers_of_each_colour_is_combined_with_the_others()
        {
            var ycs = new YcsPerColor();
            ycs.AddMagazin(1, 10, 0);
            ycs.AddMagazin(1, 11, 1);
            ycs.AddYc(1, 20, 5);
            ycs.AddYc(1, 21, 6);
            ycs.magazinActive = true;
            ycs.Add(2, 12, 2);
            ycs.magazinActive = false;
            ycs.Add(2, 22, 7);
            ycs.Add(2, 23, 8);

            int[][] all = ycs.AllCombinations();

            // colour 1: 2 magazines onto 2 carriers in both orders, colour 2: one magazine onto
            // either of two carriers
            Assert.Equal(4, all.Length);
            Assert.All(all, c => Assert.Equal(3, c.Length));
            Assert.Equal(4, all.Select(c => string.Join(",", c)).Distinct().Count());
            Assert.All(all, c => Assert.Equal(new[] { 5, 6 }, c.Take(2).OrderBy(v => v)));
            Assert.Equal(new[] { 7, 8 }, all.Select(c => c[2]).Distinct().OrderBy(v => v));
        }

        [Fact]
        public void Magazines_without_carriers_are_left_unassigned_and_extra_magazines_reset()
        {
            var none = new YcsPerColor();
            none.AddMagazin(3, 10, 0);
            none.AddMagazin(3, 11, 1);
            var only = Assert.Single(none.AllCombinations());
            Assert.Equal(new[] { -1, -1 }, only);

            // three magazines, one carrier: the carrier goes to each magazine in turn, the others
            // stay -1
            var more = new YcsPerColor();
            more.AddMagazin(4, 10, 0);
            more.AddMagazin(4, 11, 1);
            more.AddMagazin(4, 12, 2);
            more.AddYc(4, 20, 9);
            int[][] all = more.AllCombinations();
            Assert.Equal(3, all.Length);
            Assert.All(all, c => Assert.Equal(1, c.Count(v => v == 9)));
            Assert.All(all, c => Assert.Equal(2, c.Count(v => v == -1)));
        }

        [Fact]
        public void More_than_1024_combinations_are_not_computed()
        {
            var ycs = new YcsPerColor();
            // 5 magazines onto 5 carriers: 120 orderings; two such colours give 14400
            for (int colour = 0; colour < 2; colour++)
                for (int i = 0; i < 5; i++)
                {
                    ycs.AddMagazin(colour, 10 + i, colour * 5 + i);
                    ycs.AddYc(colour, 20 + i, 100 + i);
                }
            Assert.Null(ycs.AllCombinations());
        }
    }
}
