/*
 * Builds LongestCommonSubsequence over character lists with a comparer and checks the
 * modifications it reports. The kinds are Keep, Remove and Insert, plus ChangeTo when the comparer
 * matches two unequal values. Empty inputs produce only inserts or only removes.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Infrastructure.Algorithms.Differencer;
using Xunit;
using Kind = Phx.Components.Infrastructure.Algorithms.Differencer.ModificationDescription<char>.KindOfModification;

namespace Phx.Tests.CoreUI
{
  public class LongestCommonSubsequenceTests
  {
    private static List<ModificationDescription<char>> Diff(string oldText, string newText, System.Func<char, char, bool> comparer = null)
    {
      // Without a comparer, plain char equality decides what matches.
      return new LongestCommonSubsequence<char>(oldText.ToList(), newText.ToList(), comparer ?? ((a, b) => a == b)).GetModifications();
    }

    [Fact]
    public void Diff_KeepsTheCommonPartAndListsTheRestInSequenceOrder()
    {
      var lcs = new LongestCommonSubsequence<char>("ABCD".ToList(), "ACDE".ToList(), (a, b) => a == b);

      // ToString prints one line per element: "  " for kept, "- " for removed, "+ " for inserted.
      // Here A, C and D are common, B is removed and E is inserted.
      Assert.Equal("  A\n- B\n  C\n  D\n+ E\n", lcs.ToString());
    }

    [Fact]
    public void Diff_ReplacedValue_RemoveComesBeforeInsert()
    {
      var mods = Diff("A", "B");

      Assert.Equal(new[] { Kind.Remove, Kind.Insert }, mods.Select(m => m.Kind));
      Assert.Equal(new[] { 'A', 'B' }, mods.Select(m => m.Value));
    }

    [Fact]
    public void Diff_ComparerMatchOfUnequalValues_IsAChangeToTheNewValue()
    {
      var mods = Diff("ab", "aB", (a, b) => char.ToUpperInvariant(a) == char.ToUpperInvariant(b));

      // 'b' and 'B' match under the comparer but differ, so the pair is a ChangeTo carrying the
      // new value.
      Assert.Equal(new[] { Kind.Keep, Kind.ChangeTo }, mods.Select(m => m.Kind));
      Assert.Equal('B', mods[1].Value);
    }

    [Fact]
    public void Diff_EmptySides_OnlyInsertsOrRemoves()
    {
      Assert.Equal(new[] { Kind.Insert, Kind.Insert }, Diff("", "xy").Select(m => m.Kind));
      Assert.Equal(new[] { Kind.Remove, Kind.Remove }, Diff("xy", "").Select(m => m.Kind));
      // Two empty sides give no modifications at all.
      Assert.Empty(Diff("", ""));
    }
  }
}
