using Phx.Components.Technic.YarnAreaCalculator;
using Xunit;
using B = Phx.Components.Technic.YarnAreaCalculator.YarnAreaRestrictions.BinaryRes;
using U = Phx.Components.Technic.YarnAreaCalculator.YarnAreaRestrictions.UnaryRes;

namespace Phx.Tests.Technic
{
    // The positional rules between two yarn areas that the yarn carrier area assignment merges,
    // reverses and scores.
    public class YarnAreaRestrictionsTests
    {
        [Theory]
        // left of and right of B at once cannot hold
        [InlineData((ushort)B.AleftB, (ushort)B.ArightB, (ushort)B.Conflict)]
        // outer-or-other-side and inner-or-other-side leave only the other side
        [InlineData((ushort)B.R1_AOuterOrOtherSideThanB, (ushort)B.R3_AInnerOrOtherSideThanB, (ushort)B.R5_AotherSideThanB)]
        // same side and outer is the stronger form of outer-or-other-side
        [InlineData((ushort)B.R1_AOuterOrOtherSideThanB, (ushort)B.R4_ASameSideAndOuterB, (ushort)B.R4_ASameSideAndOuterB)]
        // same side and inner against other side
        [InlineData((ushort)B.R2_ASameSideAndInnerB, (ushort)B.R5_AotherSideThanB, (ushort)B.Conflict)]
        // same side inner against same side outer
        [InlineData((ushort)B.R2_ASameSideAndInnerB, (ushort)B.R4_ASameSideAndOuterB, (ushort)B.Conflict)]
        // unrelated rules are kept side by side
        [InlineData((ushort)B.AleftB, (ushort)B.R1_AOuterOrOtherSideThanB, (ushort)(B.AleftB | B.R1_AOuterOrOtherSideThanB))]
        // a conflict swallows every other rule
        [InlineData((ushort)B.Conflict, (ushort)B.AleftB, (ushort)B.Conflict)]
        public void Merging_two_binary_rules_normalises_them_or_reports_a_conflict(ushort a, ushort b, ushort expected)
        {
            Assert.Equal((B)expected, YarnAreaRestrictions.MergeBinaryRestrictions((B)a, (B)b));
            // merging is symmetric
            Assert.Equal((B)expected, YarnAreaRestrictions.MergeBinaryRestrictions((B)b, (B)a));
        }

        [Theory]
        [InlineData((ushort)B.AleftB, (ushort)B.ArightB)]
        [InlineData((ushort)B.R1_AOuterOrOtherSideThanB, (ushort)B.R3_AInnerOrOtherSideThanB)]
        [InlineData((ushort)B.R2_ASameSideAndInnerB, (ushort)B.R4_ASameSideAndOuterB)]
        [InlineData((ushort)B.R5_AotherSideThanB, (ushort)B.R5_AotherSideThanB)]
        [InlineData((ushort)(B.AleftB | B.R2_ASameSideAndInnerB), (ushort)(B.ArightB | B.R4_ASameSideAndOuterB))]
        public void Reversing_a_rule_states_it_from_the_other_area(ushort rule, ushort reversed)
        {
            Assert.Equal((B)reversed, YarnAreaRestrictions.ReverseRestrictions((B)rule));
            Assert.Equal((B)rule, YarnAreaRestrictions.ReverseRestrictions((B)reversed));
        }

        [Fact]
        public void Rules_print_as_their_symbols_in_flag_order()
        {
            Assert.Equal("<,O", YarnAreaRestrictions.ToString(B.AleftB | B.R1_AOuterOrOtherSideThanB));
            Assert.Equal("X", YarnAreaRestrictions.ToString(B.Conflict));
            Assert.Equal(string.Empty, YarnAreaRestrictions.ToString(0));
        }

        [Fact]
        public void Unary_border_rules_keep_their_bits_and_add_the_conflict()
        {
            var both = YarnAreaRestrictions.MergeUnaryRestrictions(U.AleftBorder, U.ArightBorder);
            Assert.Equal(U.AleftBorder | U.ArightBorder | U.Conflict, both);

            // a left border against a preference for the right only conflicts at that level
            var pref = YarnAreaRestrictions.MergeUnaryRestrictions(U.AleftBorder, U.ARightBorderPreferedLevel1);
            Assert.Equal(U.AleftBorder | U.ARightBorderPreferedLevel1 | U.PreferenceConflictLevel1, pref);

            Assert.Equal(U.AMustBeAloneOnTrack, YarnAreaRestrictions.MergeUnaryRestrictions(U.AMustBeAloneOnTrack, 0));
        }

        [Fact]
        public void A_level_0_preference_does_not_hide_a_conflict_at_level_1()
        {
            var merged = YarnAreaRestrictions.MergeUnaryRestrictions(U.ALeftBorderPreferedLevel0 | U.ALeftBorderPreferedLevel1, U.ARightBorderPreferedLevel1);
            Assert.Equal(U.ALeftBorderPreferedLevel0 | U.ALeftBorderPreferedLevel1 | U.ARightBorderPreferedLevel1 | U.PreferenceConflictLevel1, merged);
        }
    }
}
