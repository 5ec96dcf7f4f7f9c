/*
 * Each test writes a needle data row with ToStream and reads it back by passing the same
 * CompressionKind to the static Create. Two element types are covered: uint row numbers and needle
 * actions. The theory runs every round trip once plain, once gzip and once LZ4.
 */
using Phx.Components.Data.PatternData.State;
using Xunit;

namespace Phx.Tests.Data.State
{
  /// <summary>
  /// A row stores its needle data as bytes (ToStream) and reads them back (Create): plain, zipped
  /// or LZ4 (the needle data booster), in the element size of the data.
  /// </summary>
  public class NeedleDataStreamTests
  {
    [Theory]
    [InlineData(CompressionKind.None)]
    [InlineData(CompressionKind.Gzip)]
    [InlineData(CompressionKind.Lz4)]
    public void NeedleData_ReadBackWhatTheyWrite(CompressionKind compression)
    {
      // The values cover zero, a small number, one above 16 bits and the largest uint, so a round
      // trip that narrowed them would fail.
      var rows = new NeedleDataSourceRow(new uint[] { 0, 7, 70000, uint.MaxValue }, 0);
      var back = NeedleDataSourceRow.Create(rows.ToStream(compression), compression, 0);
      Assert.Equal(rows.CopyToArray(), back.CopyToArray());

      var actions = new NeedleDataNeedleActionFront(new[] { NeedleActionId.Stitch, NeedleActionId.Not, NeedleActionId.Tuck }, NeedleActionId.Not);
      var actionsBack = NeedleDataNeedleActionFront.Create(actions.ToStream(compression), compression, NeedleActionId.Not);
      Assert.Equal(actions.CopyToArray(), actionsBack.CopyToArray());
    }

    [Fact]
    public void NeedleData_TakeFourBytesPerRowNumberAndOnePerAction()
    {
      // Two row numbers at four bytes each give 8 bytes.
      Assert.Equal(8, new NeedleDataSourceRow(new uint[] { 1, 2 }, 0).ToStream(CompressionKind.None).Length);
      // Three actions at one byte each give 3 bytes.
      Assert.Equal(3, new NeedleDataNeedleActionFront(3, NeedleActionId.Tuck, NeedleActionId.Not).ToStream(CompressionKind.None).Length);
    }

    [Fact]
    public void AnEmptyRow_WritesNoBytes_AndHoldsNoValues()
    {
      var empty = new NeedleDataSourceRow(new uint[0], 0);
      Assert.Empty(empty.ToStream(CompressionKind.None));
      // The empty row reports 0 as not held, even though 0 is the value passed as its last
      // constructor argument.
      Assert.False(empty.Contains(0));
    }
  }
}
